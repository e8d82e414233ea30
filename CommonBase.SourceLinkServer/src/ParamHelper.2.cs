/*
 * Works out what kind of parameter an id is (virtual, common, row or table-attach) and which block
 * it belongs to, then uses that to find the table or row in a template that holds a given
 * parameter instance. GetParamType and GetBlockByParamId run the same resolution and both fill the
 * two shared caches, so whichever is called first does the work and later calls of either read the
 * cache. Resolution tries three sources in turn: the param-block map config, then for negative ids
 * the row-link items of the source link config, then the database block that owns the id.
 * GetTableInTable2d and GetSourceRow call both lookups first and then match candidates by Id and
 * UniqueId.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WELRITO.Data.BusinessData;
using CommonBase.CommonLib;
using CommonBase.LinkBase;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 参数的辅助类。
    /// </summary>
    class ParamHelper : InstanceBase<ParamHelper>
    {
        #region property

        /// <summary>
        /// 取得参数类型。如果返回null，表示参数不存在或者不是有效的参数类型。
        /// </summary>
        public ParamType? GetParamType(int paramId)
        {
            // A cache hit also covers ids that resolved to null, so a failed lookup is not
            // repeated on later calls.
            if (_paramTypes.ContainsKey(paramId))
            {
                return _paramTypes[paramId];
            }

            ParamType? paramType = null;
            int? blockId = null;

            // 1，先考虑配置文件。从已配置的表里把块Id找到，查是否有关联该参数的项
            if (ParamBlockMapConfigHelper.Instance.ContainsParamId(paramId))
            {
                // A config-mapped id with no block gets no type, and it is cached as null below.
                blockId = ParamBlockMapConfigHelper.Instance.GetBlockId(paramId);
                if (blockId.HasValue)
                {
                    paramType = ParamType.VirtualParam;
                }
            }
            else if (paramId < 0)
            {
                // 这里能配置的virtual param只有基于行的虚拟参数
                IEnumerable<SourceLinkItem> soureLinks = SourceLinkConfigHelper.Instance.SourceLinkItems.Where(p => !p.ParamId.HasValue && p.BlockId.HasValue);
                // Only row-link items (a BlockId but no ParamId) are searched; the first one whose
                // data maps hold a CommonSourceMap with this id supplies the block.
                foreach (var item in soureLinks)
                {
                    List<IDataMap> dataMapList = item.DataMapItems;
                    if (dataMapList.Any(p => (p is CommonSourceMap) && ((p as CommonSourceMap).ParamId == paramId)))
                    {
                        blockId = item.BlockId;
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
                // 2，private coma block：有private common
                // 3，private row block：无private common
                // 4, condition table : with table attach 
                // 5, normal table
                // 上面4，5点切换到基于表格的了。通过block是否为table attach data去关联一次来判断
                WELRITO.DataBaseService.DataBaseAdapter dataBase = WELRITO.DataBaseService.DataBaseAdapter.Instance;
                DBService.DBData.DBBlock block = dataBase.FindBlockByParamId(paramId);
                if (block != null)
                {
                    // Block types 0 to 3 are the only ones mapped; any other value leaves the type
                    // null, and the id is cached as unknown.
                    switch (block.BlockType)
                    {
                        case 0:
                            paramType = ParamType.CommonParam;
                            // common的不考虑block，为空即可
                            break;
                        case 1:
                        case 3:
                            // A row-style block that is the one-dimensional side of a 2D link
                            // makes a table-attach parameter, and its block becomes the linked
                            // two-dimensional block; for example, block 5 linked to 2D block 9
                            // gives TableAttachParam with block 9.
                            if (dataBase.Table2DLinkDatas.Exists(p => p.OneDimenBlockId == block.Id))
                            {
                                blockId = dataBase.Table2DLinkDatas.FirstOrDefault(p => p.OneDimenBlockId == block.Id).TwoDimenBlockId;
                                paramType = ParamType.TableAttachParam;
                            }
                            else
                            {
                                paramType = ParamType.RowParam;
                            }

                            break;
                        case 2:
                            paramType = ParamType.RowParam;
                            break;
                    }

                    // Any typed result that has no block yet, CommonParam included, takes the
                    // found database block's own Id.
                    if (paramType.HasValue && !blockId.HasValue)
                    {
                        blockId = block.Id;
                    }
                }
            }

            // The cache check at the top means the key is new here, so Add cannot meet a
            // duplicate.
            _paramTypes.Add(paramId, paramType);
            // Only ids that resolved to a block enter the block cache, which is why the two
            // dictionaries can differ in size.
            if (blockId.HasValue && !_paramBlocks.ContainsKey(paramId))
            {
                _paramBlocks.Add(paramId, blockId.Value);
            }

            return paramType;
        }

        /// <summary>
        /// 取得参数所在的Block的Id。如果返回null，表示参数不存在或者不是有效的参数类型。
        /// </summary>
        public int? GetBlockByParamId(int paramId)
        {
            // The block cache is checked first; a type-cache hit without a block entry means
            // resolution already ran and found no block, so null is returned without running it
            // again.
            if (_paramBlocks.ContainsKey(paramId))
            {
                return _paramBlocks[paramId];
            }

            if (_paramTypes.ContainsKey(paramId))
            {
                return null;
            }

            ParamType? paramType = null;
            int? blockId = null;

            // 1，先考虑配置文件。从已配置的表里把块Id找到，查是否有关联该参数的项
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
                // 这里能配置的virtual param只有基于行的虚拟参数
                IEnumerable<SourceLinkItem> soureLinks = SourceLinkConfigHelper.Instance.SourceLinkItems.Where(p => !p.ParamId.HasValue && p.BlockId.HasValue);
                foreach (var item in soureLinks)
                {
                    List<IDataMap> dataMapList = item.DataMapItems;
                    if (dataMapList.Any(p => (p is CommonSourceMap) && ((p as CommonSourceMap).ParamId == paramId)))
                    {
                        blockId = item.BlockId;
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
                // 2，private coma block：有private common
                // 3，private row block：无private common
                // 4, condition table : with table attach 
                // 5, normal table
                // 上面4，5点切换到基于表格的了。通过block是否为table attach data去关联一次来判断
                WELRITO.DataBaseService.DataBaseAdapter dataBase = WELRITO.DataBaseService.DataBaseAdapter.Instance;
                DBService.DBData.DBBlock block = dataBase.FindBlockByParamId(paramId);
                if (block != null)
                {
                    switch (block.BlockType)
                    {
                        case 0:
                            paramType = ParamType.CommonParam;
                            // common的不考虑block，为空即可
                            break;
                        case 1:
                        case 3:
                            // Same rule as in GetParamType: a linked one-dimensional block points
                            // the parameter at the two-dimensional block.
                            if (dataBase.Table2DLinkDatas.Exists(p => p.OneDimenBlockId == block.Id))
                            {
                                paramType = ParamType.TableAttachParam;
                                blockId = dataBase.Table2DLinkDatas.FirstOrDefault(p => p.OneDimenBlockId == block.Id).TwoDimenBlockId;
                            }
                            else
                            {
                                paramType = ParamType.RowParam;
                            }

                            break;
                        case 2:
                            paramType = ParamType.RowParam;
                            break;
                    }

                    if (paramType.HasValue && !blockId.HasValue)
                    {
                        blockId = block.Id;
                    }
                }
            }

            // Filling the type cache here lets a later GetParamType call skip resolution for this
            // id.
            _paramTypes.Add(paramId, paramType);
            if (blockId.HasValue && !_paramBlocks.ContainsKey(paramId))
            {
                _paramBlocks.Add(paramId, blockId.Value);
            }

            // Null covers unknown ids, config ids with no block, and database blocks of an
            // unmapped type.
            return blockId;
        }

        /// <summary>
        /// 根据高2d的Table容器和和值参数，查找到其所在的Table。
        /// </summary>
        public TableParam GetTableInTable2d(Table2dParam table2d, ParamBase param)
        {
            // Only table-attach, row and virtual parameters can sit inside a table of a 2D
            // container; any other type, or an unknown id, gives null.
            ParamType? paramType = GetParamType(param.Id);
            if (ParamType.TableAttachParam != paramType && ParamType.RowParam != paramType && ParamType.VirtualParam != paramType)
            {
                return null;
            }

            int? blockId = GetBlockByParamId(param.Id);
            if (!blockId.HasValue)
            {
                return null;
            }

            foreach (var item in table2d.TableParams)
            {
                if (ParamType.TableAttachParam == paramType)
                {
                    // The Id locates the attached slot and the UniqueId picks out this exact
                    // instance, so tables holding a different instance of the same parameter are
                    // passed over.
                    ParamBase attachParam = item.AttachedData.FirstOrDefault(p => p.Id == param.Id);
                    if ((null != attachParam) && (attachParam.UniqueId == param.UniqueId))
                    {
                        return item;
                    }

                    continue;
                }
                else if (ParamType.RowParam == paramType || ParamType.VirtualParam == paramType)
                {
                    // 要考虑参数本身是二级行参数的情况
                    ParamBase paramBase = item.DataTemplate.GetParamByParamId(param.Id);
                    if (null != paramBase)
                    {
                        // The parameter's position in the container template's list serves as a
                        // column index into each row's parameter list; a row whose entry at that
                        // index has the same UniqueId identifies the table.
                        int index = table2d.DataTemplate.GetParamList().IndexOf(paramBase);
                        foreach (RowItemParam row in item.RowParams)
                        {
                            if (row.GetParamList()[index].UniqueId != param.UniqueId)
                            {
                                continue;
                            }

                            return item;
                        }
                    }
                    continue;
                }
            }

            // Null means no table of the container holds this instance.
            return null;
        }

        /// <summary>
        /// 根据高2d的Table容器和和值参数，查找到其所在的Row，并制定模板的Table。
        /// 
        /// 返回RowItemParam为null，即表示失败。
        /// </summary>
        public RowItemParam GetSourceRow(TemplateBase template, ParamBase param)
        {
            // Only row and virtual parameters live in rows, so any other type ends the search at
            // once.
            ParamType? paramType = GetParamType(param.Id);
            if (ParamType.RowParam != paramType && ParamType.VirtualParam != paramType)
            {
                return null;
            }

            int? blockId = GetBlockByParamId(param.Id);
            if (!blockId.HasValue)
            {
                return null;
            }

            BlockType? blockType = TemplateHelper.Instance.GetBlockType(blockId.Value);
            // A block that the template helper classes as virtual has no rows to search.
            if (blockType.HasValue && (BlockType.VirtualBlock == blockType.Value))
            {
                return null;
            }

            // 获取所有table表格
            List<TableParam> tableList = new List<TableParam>();
            // A row block maps to a single table; any other block type, or an unknown one, is
            // treated as a 2D container, and all of its tables are searched.
            if (blockType.HasValue && (BlockType.RowBlock == blockType.Value))
            {
                TableParam table = TemplateHelper.Instance.GetTable(template, blockId.Value);
                if (null == table)
                {
                    return null;
                }

                tableList.Add(table);
            }
            else
            {
                Table2dParam table2d = TemplateHelper.Instance.GetTable2d(template, blockId.Value);
                if (null == table2d)
                {
                    return null;
                }

                tableList.AddRange(table2d.TableParams);
            }
            if (!tableList.Any())
            {
                return null;
            }

            // 取出一个table在检查
            TableParam tableParam = tableList.FirstOrDefault(p => p.RowParams.Any());
            // The first table that has rows serves as the sample from which the column index is
            // taken, and that index is then used on every row of every table.
            if (null == tableParam)
            {
                return null;
            }
            if (!tableParam.RowParams.Any())
            {
                return null;
            }
            RowItemParam row = tableParam.RowParams.FirstOrDefault();
            ParamBase rowPara = row.GetParamByParamId(param.Id);
            if (null == rowPara)
            {
                return null;
            }

            int findIndex = -1;
            // Row parameters are indexed in the regular parameter list and virtual parameters in
            // the virtual parameter list, and the same list is read again in the loop below.
            if (ParamType.RowParam == paramType)
            {
                findIndex = row.GetParamList().IndexOf(rowPara);
            }
            else
            {
                findIndex = row.GetVirtualParamList().IndexOf(rowPara as VirtualParam);
            }

            if (findIndex < 0)
            {
                return null;
            }

            // The first row whose entry at findIndex has the given UniqueId is returned; for
            // example, with findIndex 2, a row matches when GetParam(2).UniqueId equals
            // param.UniqueId.
            foreach (var table in tableList)
            {
                foreach (var item in table.RowParams)
                {
                    if (ParamType.RowParam == paramType)
                    {
                        rowPara = item.GetParam(findIndex);
                        if (rowPara.UniqueId != param.UniqueId)
                        {
                            continue;
                        }
                        return item;
                    }
                    else if (ParamType.VirtualParam == paramType)
                    {
                        rowPara = item.GetVirtualParam(findIndex);
                        if (rowPara.UniqueId == param.UniqueId)
                        {
                            return item;
                        }
                        continue;
                    }
                }
            }

            return null;
        }

        #endregion

        #region member

        /// <summary>
        /// Holds every id that has gone through resolution, with null for those that gave no valid
        /// type.
        /// </summary>
        private readonly Dictionary<int, ParamType?> _paramTypes = new Dictionary<int, ParamType?>();
        /// <summary>
        /// Holds only the ids that resolved to a block; a missing key together with a present type
        /// entry means there is no block.
        /// </summary>
        private readonly Dictionary<int, int> _paramBlocks = new Dictionary<int, int>();

        #endregion
    }
}
