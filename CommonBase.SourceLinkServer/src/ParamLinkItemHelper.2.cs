/*
 * Resolves parameter-type source links: it checks a link's configuration, works out which source
 * blocks feed it, pulls table or row data from those blocks, finds the parameter that receives the
 * data, and turns a source data code into a source value paired with its mapped value.
 * VerifyParamSourceLink runs four checks in a fixed order. GetOrientateSourcedData gets block ids
 * from GetSourceBlockIds and then fetches each block through GetSourcedData. The class holds no
 * fields and reaches other helpers through InstanceBase<T>.Instance singletons. Each table or row
 * orientate item is found as the first item whose orientate blocks include the block id in
 * question.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.LinkBase;
using CommonBase.CommonLib;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 参数帮助器
    /// </summary>
    internal class ParamLinkItemHelper : InstanceBase<ParamLinkItemHelper>
    {
        /// <summary>
        /// 获取源数据块的定位数据
        /// </summary>
        /// <param name="template">原始模板</param>
        /// <param name="linkItem">连接关系</param>
        /// <param name="targetTable">目标数据表格(默认null)</param>
        /// <param name="targetRow">目标数据行(默认null)</param>
        /// <returns>定位数据列表</returns>
        public List<CollectionDataBase> GetOrientateSourcedData(TemplateBase template, SourceLinkItem linkItem,
            TableParam targetTable = null, RowItemParam targetRow = null)
        {
            // A missing template or link item stops the call at once with ArgumentNullException,
            // before any helper is consulted.
            if (template == null || linkItem == null)
            {
                throw new ArgumentNullException("GetOrientateSourcedData Argument null!");
            }

            // linkType必须为ParamLink
            SourceLinkType? linkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
            // Only ParamLink links are handled here; any other or unresolvable link type is passed
            // to ThrowLinkConfigError.
            if (!linkType.HasValue || linkType.Value != SourceLinkType.ParamLink)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetOrientateSourcedData");
            }

            // 获取SourceBlockId
            List<int> sourceBlockIds = GetSourceBlockIds(template, linkItem, targetTable, targetRow);
            // An empty id list occurs when BlockOrientate resolves no block; the caller then gets
            // null rather than an empty list.
            if (sourceBlockIds == null || !sourceBlockIds.Any())
            {
                return null;
            }

            // 准备
            List<SourceOrientateDataType> sourceBlockOrientateTypes = new List<SourceOrientateDataType>();
            // Each block's orientation (table or row) is collected first, so the mixed-type check
            // below can compare all of them before any data is fetched.
            foreach (int sourceBlockId in sourceBlockIds)
            {
                SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>
                    .Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
                if (!orientateType.HasValue)
                {
                    InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetOrientateSourcedData");
                }

                sourceBlockOrientateTypes.Add(orientateType.Value);
            }

            // 仅有一种数据类型, 从而判断表格还是行
            // 不存在多种的情况
            if (sourceBlockOrientateTypes.Exists(
                    p => { return sourceBlockOrientateTypes.Exists(q => { return (p != q); }); }
                ))
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetOrientateSourcedData");
            }

            // return
            List<CollectionDataBase> collections = null;
            // The list is created only when the first non-null collection appears, so if every
            // block yields null the method returns null, not an empty list.
            foreach (int sourceBlockId in sourceBlockIds)
            {
                CollectionDataBase collection = GetSourcedData(template, linkItem, sourceBlockId, targetTable, targetRow);
                if (collection != null)
                {
                    if (collections == null)
                    {
                        collections = new List<CollectionDataBase>();
                    }
                    collections.Add(collection);
                }
            }
            return collections;
        }

        /// <summary>
        /// 获取所有SourceBlockId
        /// </summary>
        /// <param name="template">原始模板</param>
        /// <param name="linkItem">连接关系</param>
        /// <param name="targetTable">目标数据表格(默认null)</param>
        /// <param name="targetRow">目标数据行(默认null)</param>
        /// <returns>SourceBlockId集合</returns>
        public List<int> GetSourceBlockIds(TemplateBase template, SourceLinkItem linkItem,
            TableParam targetTable = null, RowItemParam targetRow = null)
        {
            // Unlike the public getters, this method does not check the link type; it only needs
            // SourceBlocks to be present.
            if (template == null || linkItem == null)
            {
                throw new ArgumentNullException("GetSourceBlockIds Argument null!");
            }

            // SourceBlocks不能为空
            if (linkItem.SourceBlocks == null || !linkItem.SourceBlocks.Any())
            {
                // An empty or null SourceBlocks list is a configuration error even when
                // BlockOrientate would pick a block by itself.
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetSourceBlockIds");
            }

            List<int> sourceBlockIds = new List<int>();

            // 直接指定BlockOrientate
            if (linkItem.BlockOrientate != null)
            {
                // With BlockOrientate set, at most one id is returned: the block it picks for this
                // template, table and row. If it picks none, the list stays empty.
                int? blockId = linkItem.BlockOrientate.GetSourceBlockId(template, targetTable, targetRow);
                if (blockId.HasValue)
                {
                    sourceBlockIds.Add(blockId.Value);
                }
            }
            // 未直接指定BlockOrientate
            else
            {
                // Without BlockOrientate, every configured block id is returned in list order;
                // duplicates are kept.
                foreach (SourceBlock sourceItem in linkItem.SourceBlocks)
                {
                    sourceBlockIds.Add(sourceItem.BlockId);
                }
            }

            return sourceBlockIds;
        }

        /// <summary>
        /// 获取目标参数 (用于设置得到的源数据)
        /// </summary>
        /// <param name="template">原始模板</param>
        /// <param name="linkItem">连接关系</param>
        /// <param name="targetTable">目标数据表格(默认null)</param>
        /// <param name="targetRow">目标数据行(默认null)</param>
        /// <returns>目标参数</returns>
        public ParamBase GetTargetParam(TemplateBase template, SourceLinkItem linkItem,
            TableParam targetTable = null, RowItemParam targetRow = null)
        {
            if (template == null || linkItem == null)
            {
                throw new ArgumentNullException("GetTargetParam Argument null!");
            }

            // linkType必须为ParamLink
            SourceLinkType? linkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
            if (!linkType.HasValue || linkType.Value != SourceLinkType.ParamLink)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetTargetParam");
            }

            // 使用ParamId, 获取ParamType
            ParamType? paramType = InstanceBase<ParamHelper>
                .Instance.GetParamType(linkItem.ParamId.Value);
            // The parameter type decides where the target lives: on the template, on the target
            // table's attached data, or in the target row. ParamId must hold a value, because
            // calling .Value on a null nullable throws InvalidOperationException.
            if (!paramType.HasValue)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetTargetParam");
            }

            ParamBase targetParam = null;
            // A normal parameter is read straight from the template; targetTable and targetRow are
            // ignored for it.
            if (ParamType.NormalParam == paramType.Value)
            {
                targetParam = template.GetParamBase(linkItem.ParamId.Value, false);
            }
            else if (ParamType.TableAttachParam == paramType.Value && targetTable != null)
            {
                // A table attached parameter is searched only when targetTable is supplied; the
                // first attached item with a matching Id wins.
                targetParam = targetTable.AttachedData.FirstOrDefault(
                    p => p.Id == linkItem.ParamId.Value);
            }
            else if (ParamType.RowParam == paramType.Value || ParamType.VirtualParam == paramType.Value)
            {
                // Row and virtual parameters both come from the target row, so without targetRow
                // the result stays null.
                if (targetRow != null)
                {
                    targetParam = targetRow.GetParamByParamId(linkItem.ParamId.Value);
                }
            }

            if (targetParam == null)
            {
                // Every case that found nothing ends here, including a parameter type that matched
                // no branch, so the method returns a parameter or throws error code 1180161.
                throw new ErrorCodeException(
                    1180161,
                    "GetTargetParam NotFindData! Target Param ID : " + linkItem.ParamId);
            }
            return targetParam;
        }

        /// <summary>
        /// 获取源数据
        /// </summary>
        /// <param name="template">原始模板</param>
        /// <param name="linkItem">连接关系</param>
        /// <param name="sourceDataCode">源数据代码</param>
        /// <returns>得到的数据标识码以及对应的值</returns>
        public Dictionary<string, string> GetSourceData(TemplateBase template, SourceLinkItem linkItem, long sourceDataCode)
        {
            if (template == null || linkItem == null)
            {
                throw new ArgumentNullException("GetSourceData Argument null!");
            }

            SourceLinkType? linkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
            if (!linkType.HasValue || linkType.Value != SourceLinkType.ParamLink)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetSourceData");
            }

            // 得到数据指定的Block是否合法?
            int? sourceBlockId = InstanceBase<SourceDataCodeHelper>.Instance.GetBlockId(sourceDataCode);
            // The block id encoded in the data code must be one of the link's SourceBlocks; a code
            // that points elsewhere, or decodes to no block, throws error code 1180161 with the
            // decoded id.
            if (!sourceBlockId.HasValue || !linkItem.SourceBlocks.Exists(p => p.BlockId == sourceBlockId))
            {
                throw new ErrorCodeException(1180161,
                    "GetSourceData NotFindData ! Source Block ID : " + sourceBlockId);
            }

            // The decoded block's orientation picks which RowLinkItemHelper lookup supplies the
            // values keyed by parameter id.
            SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>
                .Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId.Value);
            if (!orientateType.HasValue)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetSourceData");
            }

            // 数据对应索引
            Dictionary<int, string> dataCodeValues = null;
            // Table orientation uses the table lookup; every other orientation value falls through
            // to the row lookup.
            if (SourceOrientateDataType.Table == orientateType)
            {
                dataCodeValues = InstanceBase<RowLinkItemHelper>
                    .Instance.GetTableOrientateValue(template, linkItem, sourceDataCode); 
            }
            else
            {
                dataCodeValues = InstanceBase<RowLinkItemHelper>
                    .Instance.GetRowOrientateValue(template, linkItem, sourceDataCode);
            }

            // 数据映射
            Dictionary<int, string> dataMapValues = InstanceBase<RowLinkItemHelper>
                .Instance.GetMapValue(template, linkItem, sourceDataCode);

            // Both the value lookup and the map lookup must contain an entry for the link's
            // ParamId; a missing entry in either one is treated as a configuration error.
            if (dataCodeValues == null || !dataCodeValues.ContainsKey(linkItem.ParamId.Value))
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetSourceData");
            }
            if (dataMapValues == null || !dataMapValues.ContainsKey(linkItem.ParamId.Value))
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetSourceData");
            }

            // A null source value means there is no data for this code, so null is returned
            // instead of a dictionary.
            string sourceValue = dataCodeValues[linkItem.ParamId.Value];
            if (sourceValue == null)
            {
                return null;
            }
            // The result always has exactly one entry: the source value as key and its mapped
            // value from the data map as value. For example, a source value "A" that maps to
            // "Alpha" gives { "A": "Alpha" }.
            return new Dictionary<string, string>() 
            { 
                { sourceValue, dataMapValues[linkItem.ParamId.Value] } 
            };
        }

        /// <summary>
        /// 验证参数源 : 只能验证结构类型:Row - Row, Row - Table, Table - Row, Table - Table 
        /// </summary>
        public bool VerifyParamSourceLink(SourceLinkItem linkItem)
        {
            // linkType必须为ParamLink
            SourceLinkType? linkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
            // Unlike the getters, verification reports failure as false instead of raising a
            // configuration error.
            if (!linkType.HasValue || linkType.Value != SourceLinkType.ParamLink)
            {
                return false;
            }

            // 验证SourceItems
            if (!VerifySourceItems(linkItem))
            {
                return false;
            }

            // 验证TableOrientateItems
            if (!VerifyTableOrientateItems(linkItem))
            {
                return false;
            }

            // 验证RowOrientateItems
            if (!VerifyRowOrientateItems(linkItem))
            {
                return false;
            }

            // 验证DataMapItems
            if (!VerifyDataMapItems(linkItem))
            {
                return false;
            }

            // All four checks run in order and stop at the first failure, so later checks can rely
            // on the rules earlier ones enforced, such as every source block being referenced by
            // some orientate item.
            return true;
        }

        /// <summary>
        /// 验证SourceItems
        /// </summary>
        private bool VerifySourceItems(SourceLinkItem linkItem)
        {
            // SourceBlocks不能为空
            if (linkItem.SourceBlocks == null || !linkItem.SourceBlocks.Any())
            {          
                // An empty source list fails verification, matching the configuration error
                // GetSourceBlockIds raises for the same case.
                return false;
            }

            foreach (SourceBlock sourceItem in linkItem.SourceBlocks)
            {
                BlockType? blockType = InstanceBase<TemplateHelper>
                    .Instance.GetBlockType(sourceItem.BlockId);
                // Photo blocks cannot be sources. A block whose type cannot be resolved is not
                // rejected by this check.
                if (blockType.HasValue && blockType.Value == BlockType.PhotoBlock)
                {
                    return false;
                }

                // 必须出现在TableOrientateItems或RowOrientateItems中
                bool isTableContain = linkItem.TableOrientateItems == null ? false :
                    linkItem.TableOrientateItems.Exists(p => p.GetOrientateBlockItems()
                    .Exists(q => q.BlockId == sourceItem.BlockId));
                bool isRowContain = linkItem.RowOrientateItems == null ? false :
                    linkItem.RowOrientateItems.Exists(p => p.GetOrientateBlockItems()
                    .Exists(q => q.BlockId == sourceItem.BlockId));
                // Each source block must be referenced by at least one table or row orientate
                // item, so GetSourcedData can always find an orientate item for it.
                if (!isTableContain && !isRowContain)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 验证TableOrientateItems
        /// </summary>
        private bool VerifyTableOrientateItems(SourceLinkItem linkItem)
        {
            // A link with no table orientate items is valid here; VerifyRowOrientateItems then
            // rejects any large-table block that lacks one.
            if (linkItem.TableOrientateItems == null)
            {
                return true;
            }

            // 验证所有表格定位选项
            foreach (ITableOrientate tableOrientate in linkItem.TableOrientateItems)
            {
                // Each table orientate item needs at least one block and at least one orientate
                // parameter id.
                List<OrientateBlockItem> orientateBlockItems = tableOrientate.GetOrientateBlockItems();
                if (orientateBlockItems == null || !orientateBlockItems.Any())
                {
                    return false;
                }

                List<int> orientateParamIds = tableOrientate.GetOrientateParamIds();
                if (orientateParamIds == null || !orientateParamIds.Any())
                {
                    return false;
                }

                // OrientateBlockItem: 'BlockId', 'BlockType', 'OrientateType'
                // RowOrientateItems包含该BlockId时, OrientateParamIds不能包含该ParamId
                // RowOrientateItems中没有该BlockId, OrientateParamIds必须且仅有linkItem.ParamId
                foreach (OrientateBlockItem blockItem in orientateBlockItems)
                {
                    BlockType? blockType = InstanceBase<TemplateHelper>
                        .Instance.GetBlockType(blockItem.BlockId);
                    // Table orientation is allowed only on large-table blocks, and, per the next
                    // check, only on blocks listed in SourceBlocks.
                    if (!blockType.HasValue || blockType.Value != BlockType.LargeTableBlock)
                    {
                        return false;
                    }
                    if (linkItem.SourceBlocks.Exists(p => p.BlockId == blockItem.BlockId) == false)
                    {
                        return false;
                    }
                    // 表格---定位信息类型
                    if (OrientateType.Fixed != blockItem.OrientateType)
                    {
                        // Fixed orientation skips all parameter checks below; other orientation
                        // types must name parameters for locating the table.
                        if (blockItem.ParamIds == null || !blockItem.ParamIds.Any())
                        {
                            return false;
                        }
                        foreach (int paramId in blockItem.ParamIds)
                        {
                            // ParamIds校验--必须来源于当前BlockId
                            int? blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(paramId);
                            // Each locating parameter must belong to the same block it locates, as
                            // reported by ParamHelper.GetBlockByParamId.
                            if (!blockId.HasValue || blockId.Value != blockItem.BlockId)
                            {
                                return false;
                            }
                        }

                        bool isContainRow = linkItem.RowOrientateItems == null ? false :
                            linkItem.RowOrientateItems.Exists(p => p.GetOrientateBlockItems()
                                .Exists(q => q.BlockId == blockItem.BlockId));
                        // When a row orientate item also covers this block, the target row is
                        // found by the row step, so the table item must not name the link's
                        // ParamId.
                        if (isContainRow)
                        {
                            if (orientateParamIds.Contains(linkItem.ParamId.Value))
                            {
                                return false;
                            }
                        }
                        else
                        {
                            // For a block with table orientation only, the orientate ids must be
                            // exactly [ParamId]. With ParamId 7, [7] passes while [7, 8] or [8]
                            // fail.
                            if (1 != orientateParamIds.Count
                                || orientateParamIds.FirstOrDefault() != linkItem.ParamId.Value)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 验证RowOrientateItems
        /// </summary>
        private bool VerifyRowOrientateItems(SourceLinkItem linkItem)
        {
            // No row orientate items is valid; in that case only table-oriented source blocks can
            // pass VerifySourceItems.
            if (linkItem.RowOrientateItems == null)
            {
                return true;
            }

            // 验证所有行定位选项
            foreach (IRowOrientate rowOrientate in linkItem.RowOrientateItems)
            {
                List<OrientateBlockItem> orientateBlockItems = rowOrientate.GetOrientateBlockItems();
                if (orientateBlockItems == null || !orientateBlockItems.Any())
                {
                    return false;
                }

                // OrientateParamIds: 只能为LinkItem.ParamId
                List<int> orientateParamIds = rowOrientate.GetOrientateParamIds();
                // Each row orientate item must target exactly the link's ParamId, the same
                // single-id rule applied to table-only blocks.
                if (1 != orientateParamIds.Count
                    || orientateParamIds.FirstOrDefault() != linkItem.ParamId.Value)
                {
                    return false;
                }

                // OrientateBlockItem: 1.'BlockId', 2.'BlockType', 3.'OrientateType'
                // TableOrientateItems 中包含该BlockId, 该Item中不能包含ParamId
                foreach (OrientateBlockItem blockItem in orientateBlockItems)
                {
                    // Every block a row orientate item names must be one of the link's
                    // SourceBlocks.
                    if (linkItem.SourceBlocks.Exists(p => p.BlockId == blockItem.BlockId) == false)
                    {
                        return false;
                    }

                    BlockType? blockType = InstanceBase<TemplateHelper>
                        .Instance.GetBlockType(blockItem.BlockId);
                    // Unlike VerifySourceItems, an unresolvable block type fails here.
                    if (!blockType.HasValue)
                    {
                        return false;
                    }
                    // A large-table row source first needs a table to search, so a table orientate
                    // item must cover the block. This mirrors the table-side rule: that item must
                    // not name ParamId.
                    if (BlockType.LargeTableBlock == blockType.Value)
                    {
                        if (linkItem.TableOrientateItems == null)
                        {
                            return false;
                        }

                        // Only the first table orientate item covering the block is checked, the
                        // same one GetSourcedData later uses to find the source table.
                        ITableOrientate tableOrientate = linkItem.TableOrientateItems
                            .FirstOrDefault(p => p.GetOrientateBlockItems()
                                .Exists(q => q.BlockId == blockItem.BlockId));
                        if (tableOrientate == null)
                        {
                            return false;
                        }
                        if (tableOrientate.GetOrientateParamIds()
                            .Contains(linkItem.ParamId.Value))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 验证DataMapItems
        /// </summary>
        private bool VerifyDataMapItems(SourceLinkItem linkItem)
        {
            // DataMapItems: 只能有一个条目
            if (linkItem.DataMapItems == null || linkItem.DataMapItems.Count != 1)
            {
                // The data map must contain exactly one item; GetSourceData relies on it to map
                // the source value.
                return false;
            }
            List<int> dataMapParamIds = linkItem.DataMapItems.FirstOrDefault().GetMapParamIds();
            if (dataMapParamIds == null || dataMapParamIds.Count != 1)
            {
                return false;
            }
            // That single map item must map exactly the link's ParamId, so the map lookup in
            // GetSourceData is keyed by that id.
            if (dataMapParamIds.FirstOrDefault() != linkItem.ParamId.Value)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取源数据
        /// </summary>
        private CollectionDataBase GetSourcedData(TemplateBase template, SourceLinkItem linkItem,
            int sourceBlockId, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            // The orientation is looked up again per block, so this method can also be called for
            // a single block id.
            SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>
                .Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
            if (!orientateType.HasValue)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetSourcedData");
            }

            // 获取表格数据
            if (SourceOrientateDataType.Table == orientateType.Value)
            {
                // Table orientation needs the block's 2D table definition; without it the call
                // throws error code 1180161 naming the block.
                Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlockId);
                if (table2d == null)
                {
                    throw new ErrorCodeException(1180161, 
                        "GetSourcedData NotFindData! Source Block ID : " + sourceBlockId);
                }
                // The first table orientate item that covers the block resolves the source table
                // from the target context. If it resolves none, that block contributes null.
                ITableOrientate tableOrientate = linkItem.TableOrientateItems.FirstOrDefault(
                    p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
                TableParam sourceTable = tableOrientate.GetSourceTable(template, sourceBlockId, targetTable, targetRow);
                if (sourceTable == null)
                {
                    return null;
                }
                // The result wraps the 2D definition with exactly one resolved table.
                return new TableCollection(table2d, null) { Tables = { sourceTable } };
            }

            // 获取行数据
            TableParam table = null;
            // For row orientation, the block type decides where the containing table comes from: a
            // plain table block is read from the template, and a large table block is resolved
            // through its table orientate item.
            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(sourceBlockId);
            if (blockType.HasValue && BlockType.TableBlock == blockType.Value)
            {
                table = InstanceBase<TemplateHelper>.Instance.GetTable(template, sourceBlockId);
                if (table == null)
                {
                    throw new ErrorCodeException(1180161,
                        "GetSourcedData NotFindData! Source Block ID : " + sourceBlockId);
                }
            }
            // A large-table block repeats the 2D-definition check, then takes its table from the
            // table orientate item; a null table makes this block yield null.
            if (blockType.HasValue && BlockType.LargeTableBlock == blockType.Value)
            {
                Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlockId);
                if (table2d == null)
                {
                    throw new ErrorCodeException(1180161,
                        "GetSourcedData NotFindData! Source Block ID : " + sourceBlockId);
                }
                ITableOrientate tableOrientate = linkItem.TableOrientateItems.FirstOrDefault(
                    p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
                table = tableOrientate.GetSourceTable(template, sourceBlockId, targetTable, targetRow);
                if (table == null)
                {
                    return null;
                }
            }

            // The first row orientate item covering the block picks the row from the table found
            // above, using the target table and row as context.
            IRowOrientate rowOrientate = linkItem.RowOrientateItems.FirstOrDefault(
                p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            // For block types other than plain or large tables, table stays null, so the check
            // below returns null for such blocks.
            RowItemParam rowItem = rowOrientate.GetSourceRow(template, table, targetTable, targetRow);
            if (table == null || rowItem == null)
            {
                return null;
            }
            // The result holds the containing table and exactly one source row.
            return new RowCollection(table, null) { Rows = { rowItem } };
        }
    }
}
