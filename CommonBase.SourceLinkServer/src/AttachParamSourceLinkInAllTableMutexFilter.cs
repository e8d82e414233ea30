/*
 * Narrows a table or row collection to the entries that every sourced data set from the tables of
 * one block also contains, for a parameter of type TableAttachParam. ParseData must succeed first:
 * it checks the link, fixes FilterDataType from the orientation of the source block that carries
 * this filter, and registers a trigger on the parameter's Value; later calls return at once.
 * FilterData then chooses the link to follow, gathers sourced data for each table in that link's
 * block, and passes the list to the list overload, which removes in place every entry missing from
 * any set.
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
    public class AttachParamSourceLinkInAllTableMutexFilter : DataFilterBase
    {
        #region IPlugDataFilter 成员

        /// <summary>
        /// Id of the table attach parameter this filter works for; ParseData checks its type, and
        /// for row-type links FilterData reads the parameter's configured link through it.
        /// </summary>
        public int ParamId { get; set; }

        public AttachParamSourceLinkInAllTableMutexFilter() { }

        /// <summary>
        /// targetTable is required here despite its default; targetRow is not read. The result is
        /// written into dataCollection, which is trimmed in place and not returned.
        /// </summary>
        public override void FilterData(TemplateBase template, CollectionDataBase dataCollection,
            TableParam targetTable = null, RowItemParam targetRow = null)
        {
            if (template == null || dataCollection == null || targetTable == null)
            {
                throw new System.ArgumentNullException("FilterData Argument null!");
            }
            if (!ParseDataRight)
            {
                throw new ErrorCodeException(1179667, "FilterData NotParseData!");
            }
            var sourceLinkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(LinkItem);
            if (sourceLinkType == null)
            {
                ThrowFilterDataError();
            }

            // A param-type link is followed as stored; for a row-type link the parameter's own
            // configured link replaces it, so the block and the sourced data come from ParamId's
            // link.
            SourceLinkItem filteredLinkItem = LinkItem;
            if (SourceLinkType.RowLink == sourceLinkType)
            {
                filteredLinkItem = InstanceBase<SourceLinkConfigHelper>.Instance.GetParamLinkItem(ParamId);
            }
            var res = new List<CollectionDataBase>();
            // The chosen link must have a block id, since .Value on an empty nullable throws;
            // GetTable2d resolves that block in this template.
            var blockId = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkBlockId(filteredLinkItem);
            var systemParamTable = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, blockId.Value);
            foreach (var item in systemParamTable.TableParams)
            {
                // For a param-type link the target table itself is skipped. For a row-type link
                // every table in the block contributes.
                if (SourceLinkType.ParamLink != sourceLinkType || item != targetTable)
                {
                    // A null result adds nothing, so a table without sourced data does not narrow
                    // the collection.
                    var dataSoourceSets = InstanceBase<ParamLinkItemHelper>.Instance.
                        GetOrientateSourcedData(template, filteredLinkItem, item);
                    if (dataSoourceSets != null)
                    {
                        res.AddRange(dataSoourceSets);
                    }
                }
            }

            // The list overload intersects dataCollection with every gathered set; if no table
            // produced data, res is empty and nothing is removed.
            FilterData(dataCollection, res);
        }

        /// <summary>
        /// 解析行业务源链接属性
        /// </summary>
        /// <param name="sourceLinkItem"></param>
        /// <returns></returns>
        public override void ParseData(SourceLinkItem sourceLinkItem)
        {
            // Parsing is done once per instance; later calls keep the first result even when given
            // a different link.
            if (ParseDataRight)
            {
                return;
            }
            if (sourceLinkItem == null)
            {
                ThrowParseDataError();
            }

            LinkItem = sourceLinkItem;

            if (InstanceBase<ParamHelper>.Instance.GetParamType(ParamId) != ParamType.TableAttachParam)
            {
                ThrowParseDataError();
            }

            //SourceLinkItem带有区块关系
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

            // Set only after the branch returns, so a parse that throws leaves the flag false and
            // can be tried again.
            ParseDataRight = true;
        }
        #region 参数源链接

        /// <summary>
        /// Handles a param-type link: it must belong to ParamId itself, must have a block id, and
        /// one of its source blocks must list this filter among its FilterItems.
        /// </summary>
        private void ParseParamSourceLinkData(SourceLinkItem linkItem)
        {
            if (ParamId != linkItem.ParamId)
            {
                ThrowParseDataError();
            }
            //设置属性_1,属性_2, 寻找触发器
            var bId = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkBlockId(linkItem);
            if (bId == null)
            {
                ThrowParseDataError();
            }

            // The source block found here is the one whose FilterItems holds this filter; its
            // orientation decides which kind of collection is filtered.
            var sourceBlock = linkItem.SourceBlocks.FirstOrDefault(
                p => p.FilterItems != null && p.FilterItems.Exists(q => q is AttachParamSourceLinkInAllTableMutexFilter
                && (q as AttachParamSourceLinkInAllTableMutexFilter) == this));
            if (sourceBlock == null)
            {
                ThrowParseDataError();
            }

            var orientateType = InstanceBase<SourceLinkItemHelper>.Instance.
                GetSourceBlockOrientateType(linkItem, sourceBlock.BlockId);

            if (orientateType == null)
            {
                ThrowParseDataError();
            }
            // A Table orientation filters table collections; any other non-null orientation falls
            // back to rows.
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
            // Registers interest in the Value property of ParamId within the link's own block
            // (bId).
            Triggers.Add(new TableParamPropertyTrigger(bId.Value, ParamId, "Value"));
        }
        #endregion

        #region 行业务源链接

        /// <summary>
        /// Handles a row-type link: ParamId must have a configured link, the parsed link must have
        /// a block id, and the source block holding this filter must share its BlockId with a
        /// source block of the configured link that carries a filter of this class. Orientation is
        /// read from the parsed link, and the trigger uses the parsed link's block.
        /// </summary>
        public void ParseRowSourceLinkData(SourceLinkItem linkItem)
        {
            var rowSourceLinkItem = InstanceBase<SourceLinkConfigHelper>.Instance.GetParamLinkItem(ParamId);
            if (rowSourceLinkItem == null)
            {
                ThrowParseDataError();
            }
            var bId = InstanceBase<SourceLinkItemHelper>.Instance.
                GetSourceLinkBlockId(linkItem);
            if (bId == null)
            {
                ThrowParseDataError();
            }

            var sourceItem = linkItem.SourceBlocks.FirstOrDefault(
                p => p.FilterItems != null && p.FilterItems.Exists(q => q is AttachParamSourceLinkInAllTableMutexFilter
                && (q as AttachParamSourceLinkInAllTableMutexFilter) == this));
            var sourceItems = rowSourceLinkItem.SourceBlocks.
                Where(p => p.FilterItems != null && p.FilterItems.Exists(q => q is AttachParamSourceLinkInAllTableMutexFilter)).ToList();

            if (sourceItem == null || sourceItems == null || !sourceItems.Exists(p => p.BlockId == sourceItem.BlockId))
            {
                ThrowParseDataError();
            }
            var orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceItem.BlockId);
            if (orientateType == null)
            {
                ThrowParseDataError();
            }
            if (SourceOrientateDataType.Table == orientateType)
            {
                //根据源表检查过滤
                FilterDataType = CollectionDataType.Table;
            }
            else
            {
                //根据源行检查过滤
                FilterDataType = CollectionDataType.Row;
            }
            Triggers.Add(new TableParamPropertyTrigger(bId.Value, ParamId, "Value"));
        }
        #endregion
        /// <summary>
        /// 过滤数据
        /// </summary>
        /// <param name="sourceDataCollection"></param>
        /// <param name="filterDatas"></param>
        /// <returns></returns>
        public void FilterData(CollectionDataBase sourceDataCollection, List<CollectionDataBase> filterDatas)
        {
            // Each set narrows the result further, so after the loop only entries present in all
            // sets remain. Example: tables [A,B,C] with sets [A,B] then [B,C] become [A,B] and
            // then [B].
            foreach (var item in filterDatas)
            {
                // A null set or one of another data type stops the whole pass; removals made for
                // earlier sets stay in place and later sets are not applied.
                if (item == null || sourceDataCollection.DataType != item.DataType)
                {
                    return;
                }
                if (CollectionDataType.Table == sourceDataCollection.DataType)
                {
                    var result = sourceDataCollection as TableCollection;
                    var sourceSet = item as TableCollection;
                    // The index only advances when an entry is kept, because RemoveAt shifts the
                    // next entry into position i.
                    for (var i = 0; i < result.Tables.Count; )
                    {
                        var tableParam = result.Tables[i];
                        if (!sourceSet.Tables.Contains(tableParam))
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
                        if (!sourceSet.Rows.Contains(tableParam))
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
        /// Always throws, so the caller's next line runs only when the check before the call
        /// passed.
        /// </summary>
        private void ThrowParseDataError()
        {
            throw new ErrorCodeException(1179649, "ParamSpecialValueFilter ParseData error!");
        }

        private void ThrowFilterDataError()
        {
            throw new ErrorCodeException(1179651, "ParamSpecialValueFilter FilterData error!");
        }
        #endregion

    }
}
