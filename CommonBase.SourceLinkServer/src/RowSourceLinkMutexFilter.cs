/*
 * Removes from a table or row collection every entry that appears in the sourced data of the row
 * link configured for BlockId. ParseData accepts param-type or row-type links, fixes
 * FilterDataType from a source block orientation and registers row-count triggers on BlockId
 * according to the block's dimension; repeated calls return at once. FilterData works only for a
 * row-type LinkItem: it resolves the block of the incoming collection, requires it among the row
 * link's source blocks and subtracts the sets returned for that block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;

namespace CommonBase.SourceLinkServer
{
    //注意：此检查器只能针对一个拥有行链接的参数
    /// <summary>
    /// 此检查器过滤的行数据 只能有一个SourceBlock拥有 此检查器
    /// </summary>
    public class RowSourceLinkMutexFilter : DataFilterBase
    {
        /// <summary>
        /// Block whose configured row link is followed; its block type also decides which triggers
        /// ParseData adds.
        /// </summary>
        public int BlockId { get; set; }

        public RowSourceLinkMutexFilter() { }

        /// <summary>
        /// Needs a successful ParseData first. Only row-type links are filtered here; param-type or
        /// undetermined link types throw.
        /// </summary>
        public override void FilterData(TemplateBase template, CollectionDataBase dataCollection,
            TableParam targetTable = null, RowItemParam targetRow = null)
        {
            // targetTable and targetRow may be null here; neither is read.
            if (template == null || dataCollection == null)
            {
                throw new System.ArgumentNullException("FilterData Argument null!");
            }
            if (!ParseDataRight)
            {
                throw new ErrorCodeException(1179667, "FilterData NotParseData!");
            }
            var sourceLinkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(LinkItem);
            if (sourceLinkType == null || SourceLinkType.ParamLink == sourceLinkType)
            {
                ThrowFilterDataError();
            }

            // The row link for BlockId is read from configuration, not taken from LinkItem.
            SourceLinkItem filteredLinkItem = InstanceBase<SourceLinkConfigHelper>.Instance.GetRowLinkItem(BlockId);
            if (filteredLinkItem == null)
            {
                ThrowFilterDataError();
            }
            // The collection must report a block id, and that block must be one of the row link's
            // source blocks.
            var sourceBlockId = InstanceBase<SourceLinkItemHelper>.Instance.GetCollectionDataBlockId(dataCollection);
            if (sourceBlockId == null)
            {
                ThrowFilterDataError();
            }
            if (!filteredLinkItem.SourceBlocks.Exists(p => p.BlockId == sourceBlockId))
            {
                ThrowFilterDataError();
            }
            // A null result skips filtering and leaves dataCollection as it is.
            var dataSoourceSets = InstanceBase<RowLinkItemHelper>.Instance.
                GetOrientateSourcedData(template, filteredLinkItem, sourceBlockId.Value);
            if (dataSoourceSets != null)
            {
                FilterData(dataCollection, dataSoourceSets);
            }
        }

        /// <summary>
        /// 解析行业务源链接属性
        /// </summary>
        /// <param name="sourceLinkItem"></param>
        /// <returns></returns>
        public override void ParseData(SourceLinkItem sourceLinkItem)
        {
            if (ParseDataRight)
            {
                return;
            }
            if (sourceLinkItem == null)
            {
                ThrowParseDataError();
            }
            LinkItem = sourceLinkItem;
            var sourceLinkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(sourceLinkItem);
            if (sourceLinkType == null)
            {
                ThrowParseDataError();
            }
            if (SourceLinkType.ParamLink == sourceLinkType)
            {
                ParseParamSourceLinkData(sourceLinkItem);
            }
            else 
            {
                ParseRowSourceLinkData(sourceLinkItem);
            }

            // Reached only when the chosen branch did not throw; a failed parse leaves the flag
            // false.
            ParseDataRight = true;
        }
        #region 参数源链接

        /// <summary>
        /// Param-type link: the row link for BlockId must exist, and the source block of the parsed
        /// link holding this filter must share its BlockId with a row-link source block that
        /// carries any filter of this class. Orientation is read from the parsed link.
        /// </summary>
        private void ParseParamSourceLinkData(SourceLinkItem sourceLinkItem)
        {
            //设置属性_1,属性_2, 寻找触发器
            var rowSourceLinkItem = InstanceBase<SourceLinkConfigHelper>.Instance.GetRowLinkItem(BlockId);
            if (rowSourceLinkItem == null)
            {
                ThrowParseDataError();
            }

            var sourceItem = sourceLinkItem.SourceBlocks.FirstOrDefault(
                p => p.FilterItems != null && p.FilterItems.Exists(q => q is RowSourceLinkMutexFilter
                && (q as RowSourceLinkMutexFilter) == this));
            var sourceItems = rowSourceLinkItem.SourceBlocks.
                Where(p => p.FilterItems != null && p.FilterItems.Exists(q => q is RowSourceLinkMutexFilter)).ToList();

            if (sourceItem == null || sourceItems == null || !sourceItems.Exists(p => p.BlockId == sourceItem.BlockId))
            {
                ThrowParseDataError();
            }
            var orientateType = InstanceBase<SourceLinkItemHelper>.Instance.
                GetSourceBlockOrientateType(sourceLinkItem, sourceItem.BlockId);

            if (orientateType == null)
            {
                ThrowParseDataError();
            }
            if (SourceOrientateDataType.Table == orientateType)
            {
                //根据源表格检查过滤
                FilterDataType = CollectionDataType.Table;
            }
            else
            {
                //根据源行检查过滤
                FilterDataType = CollectionDataType.Row;
            }

            // A one-dimensional block adds one row-count trigger on BlockId, a two-dimensional
            // block adds two, and any other block type adds none.
            var filterTablType = InstanceBase<TemplateHelper>.Instance.GetBlockType(BlockId);
            //过滤节点若存在关联链接,则寻找数据集所在区块, 若无关联链接, 则无需追踪数据集
            if (BlockType.OneDimen == filterTablType)
            {
                Triggers.Add(new TableTrigger(TriggerType.TableRowNumberChange, BlockId));
                return;
            }
            if (BlockType.TwoDimen == filterTablType)
            {
                Triggers.Add(new TableTrigger(TriggerType.TableRowNumberChange, BlockId));
                Triggers.Add(new TableTrigger(TriggerType.TableRowNumberChange, BlockId));
            }
        }
        #endregion

        #region 行业务源链接

        /// <summary>
        /// Row-type link: the row link for BlockId must exist and the parsed link must have a
        /// source block holding this filter, but unlike the param branch that block's id is not
        /// matched against the row link. Orientation is looked up in the row link for that block
        /// id.
        /// </summary>
        public void ParseRowSourceLinkData(SourceLinkItem linkItem)
        {
            var filteredLinkItem = InstanceBase<SourceLinkConfigHelper>.Instance.GetRowLinkItem(BlockId);
            if (filteredLinkItem == null)
            {
                ThrowParseDataError();
            }

            var sourceItem = linkItem.SourceBlocks.FirstOrDefault(
               p => p.FilterItems != null && p.FilterItems.Exists(q => q is RowSourceLinkMutexFilter
               && (q as RowSourceLinkMutexFilter) == this));
            if (sourceItem == null)
            {
                ThrowParseDataError();
            }
            var orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(filteredLinkItem, sourceItem.BlockId);

            if (orientateType == null)
            {
                ThrowParseDataError();
            }
            if (SourceOrientateDataType.Table == orientateType)
            {
                //根据源表格检查过滤
                FilterDataType = CollectionDataType.Table;
            }
            else
            {
                //根据源行检查过滤
                FilterDataType = CollectionDataType.Row;
            }

            var filterTablType = InstanceBase<TemplateHelper>.Instance.GetBlockType(BlockId);
            //过滤节点若存在关联链接,则寻找数据集所在区块, 若无关联链接, 则无需追踪数据集
            if (BlockType.OneDimen == filterTablType)
            {
                // No trigger is added when the parsed link is defined on BlockId itself; only a
                // link on another block watches BlockId's row count.
                if (BlockId != linkItem.BlockId)
                {
                    Triggers.Add(new TableTrigger(TriggerType.TableRowNumberChange, BlockId));
                }
            }
            else if (BlockType.TwoDimen == filterTablType)
            {
                if (BlockId != linkItem.BlockId)
                {
                    //监听所过滤节点所指向的表格 的插入和删除行
                    Triggers.Add(new TableTrigger(TriggerType.TableRowNumberChange, BlockId));
                    Triggers.Add(new TableTrigger(TriggerType.TableRowNumberChange, BlockId));
                }
            }
        }
        #endregion

        /// <summary>
        /// 过滤数据
        /// </summary>
        /// <param name="sourceDataCollection"></param>
        /// <param name="filteredDatas"></param>
        /// <returns></returns>
        public void FilterData(CollectionDataBase sourceDataCollection, List<CollectionDataBase> filteredDatas)
        {
            // Unlike the attach-param filters, an entry is dropped if it occurs in any set, so the
            // result is the collection minus the union of the sets. Example: rows [A,B,C] with
            // sets [B] and [C] become [A,C] and then [A].
            foreach (var item in filteredDatas)
            {
                // A null set or a different data type ends the pass early; entries removed for
                // earlier sets stay removed.
                if (item == null || sourceDataCollection.DataType != item.DataType)
                {
                    return;
                }
                if (CollectionDataType.Table == sourceDataCollection.DataType)
                {
                    var result = sourceDataCollection as TableCollection;
                    var sourceSet = item as TableCollection;
                    // i moves on only when an entry is kept, since RemoveAt shifts the following
                    // entry into slot i.
                    for (var i = 0; i < result.Tables.Count; )
                    {
                        var tableParam = result.Tables[i];
                        if (sourceSet.Tables.Contains(tableParam))
                        {
                            result.Tables.RemoveAt(i);
                        }
                        else
                        {
                            i++;
                        }
                    }
                }
                else if (CollectionDataType.Row == sourceDataCollection.DataType)
                {
                    var result = sourceDataCollection as RowCollection;
                    var sourceSet = item as RowCollection;
                    for (var i = 0; i < result.Rows.Count; )
                    {
                        var tableParam = result.Rows[i];
                        if (sourceSet.Rows.Contains(tableParam))
                        {
                            result.Rows.RemoveAt(i);
                        }
                        else
                        {
                            i++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always throws, so the caller's next line runs only if its check passed.
        /// </summary>
        private void ThrowParseDataError()
        {
            throw new ErrorCodeException(1179649, "ParamSpecialValueFilter ParseData error!");
        }

        private void ThrowFilterDataError()
        {
            throw new ErrorCodeException(1179651, "ParamSpecialValueFilter FilterData error!");
        }
    }
}
