/*
 * Works out, for a parameter ID, what kind of parameter it is (common, row, table-attached or
 * virtual) and which block it belongs to. It checks the virtual-parameter block map first, then
 * the SourceLink configuration for negative IDs, then the database block and 2D-table link data.
 * GetParamType and GetBlockByParamId run the same resolution and fill the same two per-instance
 * caches. Whichever is called first for an ID therefore fixes both answers for the life of the
 * singleton, null results included. GetTableInTable2d and GetSourceRow build on both methods to
 * find, by UniqueId, the 1D table inside a 2D table or the row that holds a given parameter
 * instance.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 参数帮助类
    /// </summary>
    internal class ParamHelper : InstanceBase<ParamHelper>
    {
        /// <summary>
        /// 参数ID与参数类型的缓存
        /// </summary>
        private readonly Dictionary<int, ParamType?> _paramTypes = new Dictionary<int, ParamType?>();
        /// <summary>
        /// 参数ID与参数所在块ID的缓存
        /// </summary>
        private readonly Dictionary<int, int> _paramBlocks = new Dictionary<int, int>();

        /// <summary>
        /// 获取参数的参数类型
        /// </summary>
        /// <param name="paramId"></param>
        /// <returns></returns>
        public ParamType? GetParamType(int paramId)
        {
            // A cached entry may be null, because IDs that resolved to no type are stored too and
            // are never looked up again.
            if (_paramTypes.ContainsKey(paramId))
            {
                return _paramTypes[paramId];
            }

            ParamType? paramType = null;
            int? blockId = null;
            //如果是虚拟参数
            if (ParamBlockMapConfigHelper.Instance.ContainsParamId(paramId))
            {
                // An ID that is in the block map but has no block leaves the type null and does
                // not fall through to the negative-ID search below.
                blockId = ParamBlockMapConfigHelper.Instance.GetBlockId(paramId);
                if (blockId.HasValue)
                {
                    paramType = ParamType.VirtualParam;
                }
            }
            else if (paramId < 0)
            {
                //虚拟参数
                var sourceLinks = SourceLinkConfigHelper.Instance.SourceLinkItems.Where(p => p.ParamId == null && p.BlockId != null);
                // Only items with a BlockId and no ParamId are scanned, and the first one whose
                // map items include a CommonSourceMap for this ID supplies the block.
                foreach (var sourceLink in sourceLinks)
                {
                    bool isVirtual = sourceLink.DataMapItems.Any(p => p is CommonSourceMap && (p as CommonSourceMap).ParamId == paramId);
                    if (isVirtual)
                    {
                        blockId = sourceLink.BlockId;
                        break;
                    }
                }

                if (blockId.HasValue)
                {
                    paramType = ParamType.VirtualParam;
                }
            }
            else
            {
                // Non-negative IDs that are not in the block map are resolved from the database
                // block that owns the parameter.
                var block = DataBaseAdapter.Instance.FindBlockByParamId(paramId);
                if (block != null)
                {
                    switch (block.BlockType)
                    {
                        // Block types 0 to 3 are handled here; any other block type leaves both
                        // the type and the block null, and that null type is cached.
                        case 0:
                            //公共参数
                            paramType = ParamType.CommonParam;
                            break;
                        case 1:
                        case 3:
                            //现在的数据库 二维表配置了的一维表的blocktype不为1 所以这里特殊处理一下
                            if (DataBaseAdapter.Instance.Table2DLinkDatas.Exists(p=>p.OneDimenBlockId==block.Id))
                            {
                                // A 1D block linked to a 2D table is recorded under the 2D block's
                                // ID rather than its own; for example, 1D block 10 linked to 2D
                                // block 20 caches block 20.
                                blockId = DataBaseAdapter.Instance.Table2DLinkDatas.FirstOrDefault(p => p.OneDimenBlockId == block.Id).TwoDimenBlockId;
                                paramType = ParamType.TableAttachParam;
                            }
                            else
                            {
                                //自由表
                                paramType = ParamType.RowParam;
                            }
                            break;
                        case 2:
                            //二维表
                            paramType = ParamType.RowParam;
                            break;
                    }

                    //二维表和一维表看是否属于二维表
                    if (paramType.HasValue && (!blockId.HasValue))
                    {
                        // This is reached only when no 2D link set a block, so common, free-table
                        // and 2D row parameters map to their own block.
                        blockId = block.Id;
                    }
                }
            }

            // Add cannot meet a duplicate key because cached IDs returned early above; the block
            // cache gets an entry only when a block was found.
            _paramTypes.Add(paramId, paramType);
            if (blockId != null && !_paramBlocks.ContainsKey(paramId))
            {
                _paramBlocks.Add(paramId, blockId.Value);
            }
            return paramType;
        }

        /// <summary>
        /// 获取参数的块Id
        /// </summary>
        /// <param name="paramId"></param>
        /// <returns></returns>
        public int? GetBlockByParamId(int paramId)
        {
            // The block cache is checked first, since it holds entries only for IDs that resolved
            // to a block.
            if (_paramBlocks.ContainsKey(paramId))
            {
                return _paramBlocks[paramId];
            }

            //之前没有获取过且没有设置过关联关系
            if (_paramTypes.ContainsKey(paramId))
            {
                // A type entry without a block entry means the ID was already resolved and had no
                // block, so null is returned without repeating the lookups.
                return null;
            }

            // The resolution below matches GetParamType's, so either method can be called first
            // and both caches end up filled the same way.
            ParamType? paramType = null;
            int? blockId = null;
            //如果是虚拟参数
            if (ParamBlockMapConfigHelper.Instance.ContainsParamId(paramId))
            {
                blockId = ParamBlockMapConfigHelper.Instance.GetBlockId(paramId);
                if (blockId.HasValue)
                {
                    paramType = ParamType.VirtualParam;
                }
            }
            else if (paramId < 0)
            {
                //虚拟参数
                var sourceLinks = SourceLinkConfigHelper.Instance.SourceLinkItems.Where(p => p.ParamId == null && p.BlockId != null);
                foreach (var sourceLink in sourceLinks)
                {
                    bool isVirtual = sourceLink.DataMapItems.Any(p => p is CommonSourceMap && (p as CommonSourceMap).ParamId == paramId);
                    if (isVirtual)
                    {
                        blockId = sourceLink.BlockId;
                        break;
                    }
                }

                if (blockId.HasValue)
                {
                    paramType = ParamType.VirtualParam;
                }
            }
            else
            {
                var block = DataBaseAdapter.Instance.FindBlockByParamId(paramId);
                if (block != null)
                {
                    switch (block.BlockType)
                    {
                        case 0:
                            //公共参数
                            paramType = ParamType.CommonParam;
                            break;
                        case 1:
                        case 3:
                            //现在的数据库 二维表配置了的一维表的blocktype不为1 所以这里特殊处理一下
                            if (DataBaseAdapter.Instance.Table2DLinkDatas.Exists(p => p.OneDimenBlockId == block.Id))
                            {
                                paramType = ParamType.TableAttachParam;
                                blockId = DataBaseAdapter.Instance.Table2DLinkDatas.FirstOrDefault(p => p.OneDimenBlockId == block.Id).TwoDimenBlockId;
                            }
                            else
                            {
                                //自由表
                                paramType = ParamType.RowParam;
                            }
                            break;
                        case 2:
                            //二维表
                            paramType = ParamType.RowParam;
                            break;
                    }

                    //二维表和一维表看是否属于二维表
                    if (paramType.HasValue && (!blockId.HasValue))
                    {
                        blockId = block.Id;
                    }
                }
            }

            _paramTypes.Add(paramId, paramType);
            if (blockId != null && !_paramBlocks.ContainsKey(paramId))
            {
                _paramBlocks.Add(paramId, blockId.Value);
            }
            // Null is returned when no block was found, including for unknown IDs and unhandled
            // block types.
            return blockId;
        }

        /// <summary>
        /// 获取二维表中包含关联的参数的一维表
        /// </summary>
        /// <param name="table2d"></param>
        /// <param name="param"></param>
        /// <returns>一维表</returns>
        public TableParam GetTableInTable2d(Table2dParam table2d, ParamBase param)
        {
            // Virtual parameters and IDs that resolve to no type give null.
            var paramType = GetParamType(param.Id);
            if ((paramType != ParamType.CommonParam) && (paramType != ParamType.RowParam) && (paramType != ParamType.TableAttachParam))
            {
                return null;
            }

            var blockId = GetBlockByParamId(param.Id);
            if (!blockId.HasValue)
            {
                return null;
            }

            // Tables are searched in order and the first match is returned.
            foreach (var table in table2d.TableParams)
            {
                if (paramType == ParamType.CommonParam)
                {
                    // A common parameter is matched among the table's attached data by ID and then
                    // by UniqueId, so the specific instance decides which 1D table is returned.
                    var attachParam = table.AttachedData.FirstOrDefault(q => q.Id == param.Id);
                    if ((attachParam == null) || attachParam.UniqueId != param.UniqueId)
                        continue;
                    return table;
                }

                if (paramType == ParamType.RowParam || paramType == ParamType.TableAttachParam)
                {
                    var sameParam = table.DataTemplate.GetParamByParamId(param.Id);
                    if (sameParam == null)
                    {
                        continue;
                    }

                    // The position comes from the 2D table's template parameter list, and each
                    // row's parameter at that position is compared by UniqueId.
                    var index = table2d.DataTemplate.GetParamList().IndexOf(sameParam);
                    foreach (var row in table.RowParams)
                    {
                        if (row.GetParamList()[index].UniqueId == param.UniqueId)
                        {
                            return table;
                        }
                    }
                }
            }
            // Null is returned when no 1D table in the 2D table holds this parameter instance.
            return null;
        }

        /// <summary>
        /// 获取参数的行关联获得参数所在行
        /// </summary>
        /// <param name="template"></param>
        /// <param name="param"></param>
        /// <returns>参数所在行</returns>
        public RowItemParam GetSourceRow(TemplateBase template, ParamBase param)
        {
            // Only row parameters and virtual parameters can have a source row.
            var paramType = GetParamType(param.Id);
            if ((paramType != ParamType.RowParam) && (paramType != ParamType.VirtualParam))
            {
                return null;
            }

            var blockId = GetBlockByParamId(param.Id);
            if (!blockId.HasValue)
            {
                return null;
            }

            // The block type comes from the template helper, not from the database block type used
            // during resolution.
            var blockType = TemplateHelper.Instance.GetBlockType(blockId.Value);
            if (blockType == CommonBase.LinkBase.BlockType.Common)
            {
                return null;
            }

            var findTables = new List<TableParam>();
            if (blockType == CommonBase.LinkBase.BlockType.OneDimen)
            {
                var tableParam = TemplateHelper.Instance.GetTable(template, blockId.Value);
                if (tableParam == null)
                {
                    return null;
                }

                findTables.Add(tableParam);
            }
            else
            {
                // For a 2D block every 1D table inside it is searched.
                var table2d = TemplateHelper.Instance.GetTable2d(template, blockId.Value);
                if (table2d == null)
                {
                    return null;
                }

                findTables.AddRange(table2d.TableParams);
            }

            if (!findTables.Any())
            {
                return null;
            }

            // The first table with any rows supplies the template row; tables without rows stay in
            // the list but add nothing to the scan.
            var table = findTables.FirstOrDefault(p => p.RowParams.Any());
            if (table == null)
            {
                return null;
            }

            if (!table.RowParams.Any())
            {
                return null;
            }

            //一维表参数的唯一id会变 所以找到模板位置
            var sourceRow = table.RowParams.FirstOrDefault();
            // The parameter is located in the first row to learn its position, which is then used
            // to compare the same slot in every row.
            var sourceParam = sourceRow.GetParamByParamId(param.Id);
            if (sourceParam == null)
            {
                return null;
            }

            var index = -1;
            // Row parameters and virtual parameters sit in separate lists, so the index and the
            // later lookup must use the same kind of list.
            if (paramType == ParamType.RowParam)
            {
                index = sourceRow.GetParamList().IndexOf(sourceParam);
            }
            else
            {
                index = sourceRow.GetVirtualParamList().IndexOf(sourceParam as VirtualParam);
            }

            if (index < 0)
            {
                return null;
            }

            // For example, if the parameter sits at index 2 in the first row, the row whose
            // parameter at index 2 carries param.UniqueId is returned.
            foreach (var aTable in findTables)
            {
                foreach (var row in aTable.RowParams)
                {
                    if (paramType == ParamType.RowParam)
                    {
                        sourceParam = row.GetParam(index);
                        if (sourceParam.UniqueId != param.UniqueId)
                        {
                            continue;
                        }
                        return row;
                    }

                    if (paramType == ParamType.VirtualParam)
                    {
                        sourceParam = row.GetVirtualParam(index);
                        if (sourceParam.UniqueId == param.UniqueId)
                        {
                            return row;
                        }
                    }
                }
            }
            // Null is returned when no row in any searched table holds this parameter instance.
            return null;
        }
    }
}
