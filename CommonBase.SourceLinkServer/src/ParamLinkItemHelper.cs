/*
 * Resolves parameter-type source links. Given a template and a SourceLinkItem whose link type is
 * ParamLink, it works out which source blocks feed the link, fetches table or row data from each
 * block, finds the target parameter the link writes to, and reads the single mapped source value
 * for a data code. GetOrientateSourcedData drives the fetch: GetSourceBlockIds picks the blocks,
 * their orientation types are checked for agreement, and the private GetSourcedData builds one
 * TableCollection or RowCollection per block. VerifyParamSourceLink runs four private checks in a
 * fixed order and returns false at the first failure. Block types, tables and param types come
 * from shared helper instances reached through InstanceBase, not from state kept in this class.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;

#endregion

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// Derives from InstanceBase over its own type, the same pattern this code uses to reach
    /// SourceLinkItemHelper, LinkHelper, TemplateHelper and the other helpers through their
    /// Instance property.
    /// </summary>
    internal class ParamLinkItemHelper : InstanceBase<ParamLinkItemHelper>
    {
        /// <summary>
        /// Code carried by every ErrorCodeException thrown here when a target param, source block
        /// or source table cannot be found in the template data; configuration problems go through
        /// LinkHelper.ThrowLinkConfigError instead.
        /// </summary>
        private const int NotFindDataErrorCode = 1180161;

        /// <summary>
        /// 根据方位链接项获取数据
        /// </summary>
        public List<CollectionDataBase> GetOrientateSourcedData(TemplateBase template, SourceLinkItem linkItem,
            TableParam targetTable = null, RowItemParam targetRow = null)
        {
            // Template and link item are required, while targetTable and targetRow may be null;
            // they are only passed on to the block and table locators as context for the current
            // target position.
            if (template == null || linkItem == null)
            {
                throw new ArgumentNullException("GetOrientateSourcedData Argument null!");
            }
            var linkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
            // Only ParamLink items are handled here; a missing or different link type is reported
            // as a link configuration error through LinkHelper.
            if (!linkType.HasValue || linkType != SourceLinkType.ParamLink)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetOrientateSourcedData");
            }
            // An empty block list makes the method return null rather than an empty list, so
            // callers must test for null.
            var sourceBlockIds = GetSourceBlockIds(template, linkItem, targetTable, targetRow);
            if (sourceBlockIds == null || !sourceBlockIds.Any())
            {
                return null;
            }
            var sourceBlockOrientateTypes = new List<SourceOrientateDataType>();
            // Each source block must resolve to an orientation type; a block without one is
            // reported as a configuration error before any data is fetched.
            foreach (var id in sourceBlockIds)
            {
                var orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, id);
                if (!orientateType.HasValue)
                {
                    InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetOrientateSourcedData");
                }
                sourceBlockOrientateTypes.Add(orientateType.Value);
            }
            // The nested Exists is true as soon as any two collected types differ, so all blocks
            // of one link must share a single orientation. For example Table, Table passes, while
            // Table, Row is reported as a configuration error.
            if (
                sourceBlockOrientateTypes.Exists(
                    p => sourceBlockOrientateTypes.Exists(q => !p.Equals(q))))
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetOrientateSourcedData");
            }
            // Stays null until the first non-null block result, so the method returns null, never
            // an empty list, when every block yields no data.
            List<CollectionDataBase> sourceDatas = null;
            foreach (var id in sourceBlockIds)
            {
                // A block whose table or row cannot be located gives null and is skipped; a block
                // whose table is missing from the template throws from GetSourcedData instead.
                var sourceData = GetSourcedData(template, linkItem, id, targetTable, targetRow);
                if (sourceData != null)
                {
                    if (sourceDatas == null)
                    {
                        sourceDatas = new List<CollectionDataBase>();
                    }
                    sourceDatas.Add(sourceData);
                }
            }
            return sourceDatas;
        }

        /// <summary>
        /// 获取源blockid
        /// </summary>
        public List<int> GetSourceBlockIds(TemplateBase template, SourceLinkItem linkItem,
            TableParam targetTable = null, RowItemParam targetRow = null)
        {
            // Null template or link item throws at once, before any configuration checks.
            if (template == null || linkItem == null)
            {
                throw new ArgumentNullException("GetSourceBlockIds Argument null!");
            }
            // A link with no source blocks is a configuration error even when a BlockOrientate is
            // set.
            if (linkItem.SourceBlocks == null || !linkItem.SourceBlocks.Any())
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetSourceBlockIds");
            }
            var result = new List<int>();
            // When BlockOrientate is set it picks one block from the template and the current
            // table and row, and the listed SourceBlocks are not used for the result; otherwise
            // every listed block id is returned in list order, duplicates included.
            if (linkItem.BlockOrientate != null)
            {
                var blockId = linkItem.BlockOrientate.GetSourceBlockId(template, targetTable, targetRow);
                // A null block id from the orientation leaves the list empty, which
                // GetOrientateSourcedData turns into a null result.
                if (blockId != null)
                {
                    result.Add(blockId.Value);
                }
            }
            else
            {
                foreach (var item in linkItem.SourceBlocks)
                {
                    result.Add(item.BlockId);
                }
            }
            // The returned list is always the freshly created one, so it may be empty but is never
            // null.
            return result;
        } 

        /// <summary>
        /// 根据paramId获取目标Param
        /// </summary>
        public ParamBase GetTargetParam(TemplateBase template, SourceLinkItem linkItem,
            TableParam targetTable = null, RowItemParam targetRow = null)
        {
            if (template == null || linkItem == null)
            {
                throw new ArgumentNullException("GetTargetParam Argument null!");
            }
            // The same ParamLink check as in GetOrientateSourcedData guards this lookup.
            var linkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
            if (!linkType.HasValue || linkType != SourceLinkType.ParamLink)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetTargetParam");
            }
            // ParamId.Value is read directly, so the link must carry a param id; its param type
            // decides where the target is searched for.
            var linkParamType = InstanceBase<ParamHelper>.Instance.GetParamType(linkItem.ParamId.Value);
            if (!linkParamType.HasValue)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetTargetParam");
            }
            ParamBase targetParam = null;
            // CommonParam is looked up in the template itself, TableAttachParam in the target
            // table's attached data, and RowParam and VirtualParam in the target row. Any other
            // param type, or a missing target table or row, leaves targetParam null.
            switch (linkParamType.Value)
            {
                case ParamType.CommonParam:
                    targetParam = template.GetParamBase(linkItem.ParamId.Value, false);
                    break;
                case ParamType.TableAttachParam:
                    if (targetTable != null)
                    {
                        targetParam = targetTable.AttachedData.FirstOrDefault(p => p.Id == linkItem.ParamId);
                    }
                    break;
                case ParamType.RowParam:
                case ParamType.VirtualParam:
                    if (targetRow != null)
                    {
                        targetParam = targetRow.GetParamByParamId(linkItem.ParamId.Value);
                    }
                    break;
            }
            // Every path that finds nothing ends here and throws with NotFindDataErrorCode, so
            // this method never returns null.
            if (targetParam == null)
            {
                throw new ErrorCodeException(NotFindDataErrorCode,
                    "GetTargetParam NotFindData! Target Param ID : " + linkItem.ParamId);
            }
            return targetParam;
        }

        /// <summary>
        /// 根据源数据code 获取数据 字典(ParamDateUnitType，Value)
        /// </summary>
        public Dictionary<string, string> GetSourceData(TemplateBase template, SourceLinkItem linkItem,
            long sourceDataCode)
        {
            if (template == null || linkItem == null)
            {
                throw new ArgumentNullException("GetSourceData Argument null!");
            }
            // Non-ParamLink items are reported as configuration errors, as in the other public
            // methods.
            var linkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
            if (!linkType.HasValue || linkType != SourceLinkType.ParamLink)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetSourceData");
            }
            // The block id is derived from the data code by SourceDataCodeHelper and must be one
            // of the link's SourceBlocks; otherwise NotFindDataErrorCode is thrown with the
            // derived id in the message.
            var sourceBlockId = InstanceBase<SourceDataCodeHelper>.Instance.GetBlockId(sourceDataCode);
            if (sourceBlockId == null || !linkItem.SourceBlocks.Exists(p => p.BlockId == sourceBlockId))
            {
                throw new ErrorCodeException(NotFindDataErrorCode,
                    "GetSourceData NotFindData ! Source Block ID : " + sourceBlockId);
            }
            // The orientation type of that block chooses which RowLinkItemHelper call builds the
            // param-id-to-type map below.
            var orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem,
                sourceBlockId.Value);
            if (!orientateType.HasValue)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetSourceData");
            }
            Dictionary<int, string> paramIdType;
            // Table-oriented blocks use the table variant of the lookup; every other orientation
            // uses the row variant.
            if (orientateType == SourceOrientateDataType.Table)
            {
                paramIdType = InstanceBase<RowLinkItemHelper>.Instance.GetTableOrientateValue(template,
                    linkItem, sourceDataCode);
            }
            else
            {
                paramIdType = InstanceBase<RowLinkItemHelper>.Instance.GetRowOrientateValue(template,
                    linkItem, sourceDataCode);
            }
            // The param-id-to-value map is read from the same data code whatever the orientation
            // is.
            Dictionary<int, string> paramIdValue = InstanceBase<RowLinkItemHelper>.Instance.GetMapValue(template,
                linkItem, sourceDataCode);
            // Both maps must contain the link's ParamId; a missing map or a missing entry is a
            // configuration error.
            if (paramIdType == null || !paramIdType.ContainsKey(linkItem.ParamId.Value))
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetSourceData");
            }
            if (paramIdValue == null || !paramIdValue.ContainsKey(linkItem.ParamId.Value))
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetSourceData");
            }
            var type = paramIdType[linkItem.ParamId.Value];
            // A null type makes the whole result null rather than a dictionary with a null key,
            // which Dictionary would reject.
            if (type == null)
            {
                return null;
            }
            // The result always has exactly one entry, mapping the type string to the value; for
            // example type "Int" and value "5" give { "Int": "5" }.
            return new Dictionary<string, string> { { type, paramIdValue[linkItem.ParamId.Value] } };
        }

        /// <summary>
        /// 验证参数数据类型链接Item合法性
        /// </summary>
        public bool VerifyParamSourceLink(SourceLinkItem linkItem)
        {
            // This returns false instead of reporting configuration errors, so it can be used to
            // test a link before the data methods are called.
            var linkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
            if (!linkType.HasValue || linkType != SourceLinkType.ParamLink)
            {
                return false;
            }
            // The checks run in this order and the first failure returns false; the later checks
            // look up linkItem.SourceBlocks, which VerifySourceItems has already confirmed is a
            // non-empty list.
            if (!VerifySourceItems(linkItem))
            {
                return false;
            }
            if (!VerifyTableOrientateItems(linkItem))
            {
                return false;
            }
            if (!VerifyRowOrientateItems(linkItem))
            {
                return false;
            }
            if (!VerifyDataMapItems(linkItem))
            {
                return false;
            }
            return true;
        }

        #region 校验

        /// <summary>
        /// Requires at least one source block, each with a block type from TemplateHelper and
        /// covered by at least one table or row orientation item.
        /// </summary>
        private bool VerifySourceItems(SourceLinkItem linkItem)
        {
            if (linkItem.SourceBlocks == null || !linkItem.SourceBlocks.Any())
            {
                return false;
            }
            foreach (var sourceItem in linkItem.SourceBlocks)
            {
                var blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(sourceItem.BlockId);
                if (blockType == default(BlockType))
                {
                    return false;
                }
                // A block counts as covered if any table orientation item lists it among its
                // orientate block items, or any row orientation item does; a block in neither
                // fails the whole link.
                var exisTableOrientate = linkItem.TableOrientateItems != null &&
                    linkItem.TableOrientateItems.Exists(
                        p =>
                            p.GetOrientateBlockItems()
                                .Exists(q => q.BlockId.Equals(sourceItem.BlockId)));
                var exisRowOrientate = linkItem.RowOrientateItems != null &&
                    linkItem.RowOrientateItems.Exists(
                        p =>
                            p.GetOrientateBlockItems()
                                .Exists(q => q.BlockId.Equals(sourceItem.BlockId)));
                if (!exisTableOrientate && !exisRowOrientate)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// No table orientation items at all is valid. Each item that is present must list block
        /// items and param ids, and each of its blocks must be a two-dimensional block that is also
        /// one of the link's source blocks.
        /// </summary>
        private bool VerifyTableOrientateItems(SourceLinkItem linkItem)
        {
            if (linkItem.TableOrientateItems == null)
            {
                return true;
            }
            foreach (var tableOrientate in linkItem.TableOrientateItems)
            {
                var blockItems = tableOrientate.GetOrientateBlockItems();
                if (blockItems == null || !blockItems.Any())
                {
                    return false;
                }
                var paramIds = tableOrientate.GetOrientateParamIds();
                if (paramIds == null || !paramIds.Any())
                {
                    return false;
                }
                foreach (var blockItem in blockItems)
                {
                    var blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(blockItem.BlockId);
                    if (!blockType.HasValue || blockType != BlockType.TwoDimen)
                    {
                        return false;
                    }
                    if (!linkItem.SourceBlocks.Exists(p => p.BlockId.Equals(blockItem.BlockId)))
                    {
                        return false;
                    }
                    // Index block items skip the param checks below.
                    if (blockItem.OrientateType != OrientateType.Index)
                    {
                        if (blockItem.ParamIds == null || !blockItem.ParamIds.Any())
                        {
                            return false;
                        }
                        foreach (var paramId in blockItem.ParamIds)
                        {
                            // Each param id a non-index block item lists must belong to that same
                            // block according to ParamHelper.
                            var blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(paramId);
                            if (blockId == null || blockId.Value != blockItem.BlockId)
                            {
                                return false;
                            }
                        }
                        // When a row orientation also covers the block, the table orientation must
                        // not name the link's own ParamId; when none does, it must name exactly
                        // that ParamId. For example, with ParamId 7 and no row orientation,
                        // paramIds must be [7]; with a row orientation, [3, 4] passes and [3, 7]
                        // fails.
                        var exisRowOrientate = linkItem.RowOrientateItems != null &&
                            linkItem.RowOrientateItems.Exists(
                                p => p.GetOrientateBlockItems().Exists(q => q.BlockId.Equals(blockItem.BlockId)));
                        if (exisRowOrientate)
                        {
                            if (paramIds.Contains(linkItem.ParamId.Value))
                            {
                                return false;
                            }
                        }
                        if (!exisRowOrientate)
                        {
                            if (1 != paramIds.Count)
                            {
                                return false;
                            }
                            if (paramIds.FirstOrDefault() != linkItem.ParamId)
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
        /// No row orientation items is valid. Each item present must list block items and exactly
        /// one param id, equal to the link's ParamId, and every block must be a source block with a
        /// known type.
        /// </summary>
        private bool VerifyRowOrientateItems(SourceLinkItem linkItem)
        {
            if (linkItem.RowOrientateItems == null)
            {
                return true;
            }
            foreach (var rowOrientate in linkItem.RowOrientateItems)
            {
                var blockItems = rowOrientate.GetOrientateBlockItems();
                if (blockItems == null || !blockItems.Any())
                {
                    return false;
                }
                var paramIds = rowOrientate.GetOrientateParamIds();
                if (1 != paramIds.Count)
                {
                    return false;
                }
                if (paramIds.FirstOrDefault() != linkItem.ParamId)
                {
                    return false;
                }
                foreach (var blockItem in blockItems)
                {
                    // A row orientation may only cover blocks that are listed among the link's
                    // SourceBlocks.
                    if (!linkItem.SourceBlocks.Exists(p => p.BlockId.Equals(blockItem.BlockId)))
                    {
                        return false;
                    }
                    var blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(blockItem.BlockId);
                    if (!blockType.HasValue)
                    {
                        return false;
                    }
                    // A two-dimensional block needs a table orientation covering it as well, and
                    // that table orientation must not name the link's ParamId, matching the
                    // row-covered rule in VerifyTableOrientateItems.
                    if (blockType.Value == BlockType.TwoDimen)
                    {
                        if (linkItem.TableOrientateItems == null)
                        {
                            return false;
                        }
                        // Only the first table orientation covering the block is examined; later
                        // ones that also cover it are not checked here.
                        var tableOrientate = linkItem.TableOrientateItems.FirstOrDefault(
                            p => p.GetOrientateBlockItems().Exists(q => q.BlockId.Equals(blockItem.BlockId)));
                        if (tableOrientate == null)
                        {
                            return false;
                        }
                        var tableParamIds = tableOrientate.GetOrientateParamIds();
                        if (tableParamIds.Contains(linkItem.ParamId.Value))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The link must have exactly one data map item, mapping exactly one param id, and that id
        /// must be the link's own ParamId; a null list or any other count fails.
        /// </summary>
        private bool VerifyDataMapItems(SourceLinkItem linkItem)
        {
            if (linkItem.DataMapItems == null || linkItem.DataMapItems.Count != 1)
            {
                return false;
            }
            var paramIds = linkItem.DataMapItems.FirstOrDefault().GetMapParamIds();
            if (paramIds == null || paramIds.Count != 1)
            {
                return false;
            }
            if (paramIds.FirstOrDefault() != linkItem.ParamId)
            {
                return false;
            }
            return true;
        }

        #endregion

        /// <summary>
        /// 根据源BlockId 获取对应数据
        /// </summary>
        private CollectionDataBase GetSourcedData(TemplateBase template, SourceLinkItem linkItem, int sourceBlockId,
            TableParam targetTable = null, RowItemParam targetRow = null)
        {
            // A block with no orientation type is a configuration error, though
            // GetOrientateSourcedData has already checked this for every block it passes in.
            var orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem,
                sourceBlockId);
            if (orientateType == null)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetSourcedData");
            }
            // Table-oriented blocks return one located table wrapped in a TableCollection built
            // from the two-dimensional block; all other orientations fall through to return one
            // row wrapped in a RowCollection.
            if (SourceOrientateDataType.Table == orientateType.Value)
            {
                var table = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlockId);
                if (table == null)
                {
                    throw new ErrorCodeException(NotFindDataErrorCode,
                        "GetSourcedData NotFindData! Source Block ID : " + sourceBlockId);
                }
                // TableCollection 这里的TableParam集合在下面赋值
                var result = new TableCollection(table, null);
                // The first table orientation covering this block locates the source table from
                // the target table and row; a null table means no data for this block, not an
                // error.
                var sourceTable =
                    linkItem.TableOrientateItems.FirstOrDefault(
                        p => p.GetOrientateBlockItems().Exists(q => q.BlockId.Equals(sourceBlockId)))
                        .GetSourceTable(template, sourceBlockId, targetTable, targetRow);
                if (sourceTable == null)
                {
                    return null;
                }
                result.Tables.Add(sourceTable);
                return result;
            }
            // For row orientation the containing table depends on the block type: a
            // one-dimensional block uses its own table, and a two-dimensional block uses the table
            // its table orientation locates. Any other type leaves subTable null.
            TableParam subTable = null;
            var blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(sourceBlockId);
            if (BlockType.OneDimen == blockType)
            {
                subTable = InstanceBase<TemplateHelper>.Instance.GetTable(template, sourceBlockId);
                if (subTable == null)
                {
                    throw new ErrorCodeException(NotFindDataErrorCode,
                        "GetSourcedData NotFindData! Source Block ID : " + sourceBlockId);
                }
            }
            if (BlockType.TwoDimen == blockType)
            {
                // A missing two-dimensional table throws before the table orientation is asked to
                // locate a sub-table.
                var table = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlockId);
                if (table == null)
                {
                    throw new ErrorCodeException(NotFindDataErrorCode,
                        "GetSourcedData NotFindData! Source Block ID : " + sourceBlockId);
                }
                subTable =
                    linkItem.TableOrientateItems.FirstOrDefault(
                        p => p.GetOrientateBlockItems().Exists(q => q.BlockId.Equals(sourceBlockId)))
                        .GetSourceTable(template, sourceBlockId, targetTable, targetRow);
                if (subTable == null)
                {
                    return null;
                }
            }
            // The first row orientation covering the block picks one row inside subTable, using
            // the target table and row as context.
            var rowParam = linkItem.RowOrientateItems.FirstOrDefault(
                p => p.GetOrientateBlockItems().Exists(q => q.BlockId.Equals(sourceBlockId))).GetSourceRow(template,
                    subTable, targetTable, targetRow);
            // A null subTable or a null row gives null for this block, which
            // GetOrientateSourcedData skips without error.
            if (subTable == null || rowParam == null)
            {
                return null;
            }
            // RowCollection 这里的行集合在下面赋值
            var rowCollection = new RowCollection(subTable, null);
            rowCollection.Rows.Add(rowParam);
            return rowCollection;
        }
    }
}
