/*
 * Narrows a table or row collection to the entries found in the sourced data of one target table,
 * using the link configured for ParamId. ParseData ties two table attach parameters in different
 * blocks together, requiring the source block that holds this filter to match a source block of
 * ParamId's configured link, then sets FilterDataType and a trigger. FilterData checks that
 * targetTable lies in the configured link's block, fetches sourced data for that table alone and
 * intersects the collection with it through the list overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;
using System.ComponentModel.Composition;

namespace CommonBase.SourceLinkServer
{
    public class AttachParamSourceLinkInSameTableMutexFilter : DataFilterBase
    {
        #region IPlugDataFilter 成员

        /// <summary>
        /// Id of the parameter whose configured link FilterData follows and whose Value the trigger
        /// watches.
        /// </summary>
        public int ParamId { get; set; }

        public AttachParamSourceLinkInSameTableMutexFilter() { }

        /// <summary>
        /// Unlike the all-table variant, only targetTable's sourced data is used, and the
        /// configured link for ParamId is followed instead of LinkItem.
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

            var sourceLinkItem = InstanceBase<SourceLinkConfigHelper>.Instance.GetParamLinkItem(ParamId);

            var res = new List<CollectionDataBase>();
            // .Value requires the configured link to have a block id; ParseData checked this when
            // it succeeded.
            var bolckId = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkBlockId(sourceLinkItem);
            var systemParamTable = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, bolckId.Value);
            // targetTable must be one of the tables of that block, otherwise the call throws.
            if (!systemParamTable.TableParams.Any(p => p == targetTable))
            {
                ThrowFilterDataError();
            }
            var dataSoourceSets = InstanceBase<ParamLinkItemHelper>.Instance.
                GetOrientateSourcedData(template, sourceLinkItem, targetTable);
            if (dataSoourceSets != null)
            {
                res.AddRange(dataSoourceSets);
            }

            // Keeps only entries contained in every returned set; when no data was returned
            // nothing changes.
            FilterData(dataCollection, res);
        }

        /// <summary>
        /// 解析行业务源链接属性
        /// </summary>
        /// <param name="sourceLinkItem"></param>
        /// <returns></returns>
        public override void ParseData(SourceLinkItem sourceLinkItem)
        {
            // Once parsed, further calls return without looking at the new link.
            if (ParseDataRight)
            {
                return;
            }
            if (sourceLinkItem == null)
            {
                ThrowParseDataError();
            }
            LinkItem = sourceLinkItem;

            // The parsed link must come from a parameter other than ParamId and must be
            // param-type.
            if (sourceLinkItem.ParamId == ParamId || SourceLinkType.ParamLink !=
                InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(sourceLinkItem))
            {
                ThrowParseDataError();
            }

            // Both the parsed link's parameter and ParamId must be table attach parameters.
            if (ParamType.TableAttachParam !=
                InstanceBase<ParamHelper>.Instance.GetParamType(sourceLinkItem.ParamId.Value)
                || ParamType.TableAttachParam != InstanceBase<ParamHelper>.Instance.GetParamType(ParamId))
            {
                ThrowParseDataError();
            }
            var rowSourceLinkItem = InstanceBase<SourceLinkConfigHelper>.Instance.GetParamLinkItem(ParamId);
            if (rowSourceLinkItem == null)
            {
                ThrowParseDataError();
            }
            var sourceBolckId = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkBlockId(sourceLinkItem);
            var bolckId = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkBlockId(rowSourceLinkItem);
            // The two links must sit in distinct blocks; with int? operands == compares the
            // values, so equal ids fail.
            if (sourceBolckId == null || bolckId == null || sourceBolckId == bolckId)
            {
                ThrowParseDataError();
            }
            //设置属性_1,属性_2, 寻找触发器
            var sourceItem = sourceLinkItem.SourceBlocks.FirstOrDefault(
                p=>p.FilterItems!=null && p.FilterItems.Exists(q=>q is AttachParamSourceLinkInSameTableMutexFilter
                && (q as AttachParamSourceLinkInSameTableMutexFilter)==this));

            // The source block holding this filter in the parsed link must share its BlockId with
            // a source block of the configured link that carries any filter of this class.
            var sourceItems = rowSourceLinkItem.SourceBlocks.
                Where(p => p.FilterItems != null && p.FilterItems.Exists(q => q is AttachParamSourceLinkInSameTableMutexFilter))
                .ToList();
            if (sourceItem == null || sourceItems == null || !sourceItems.Exists(p => p.BlockId == sourceItem.BlockId))
            {
                ThrowParseDataError();
            }
            // Orientation comes from the parsed link's block: Table filters table collections,
            // anything else filters rows.
            var orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(sourceLinkItem, sourceItem.BlockId);
            if (orientateType==null)
            {
                ThrowParseDataError();
            }
            if (SourceOrientateDataType.Table==orientateType)
            {
                //根据源表检查过滤
                FilterDataType = CollectionDataType.Table;
            }
            else
            {
                //根据源行检查过滤
                FilterDataType = CollectionDataType.Row;
            }
            // The trigger is placed on the configured link's block, not on the parsed link's
            // block.
            Triggers.Add(new TableParamPropertyTrigger(bolckId.Value, ParamId, "Value"));
 
            // Set only after every check passes, so a parse that throws can be retried.
            ParseDataRight=true;
        }

        /// <summary>
        /// 过滤数据
        /// </summary>
        /// <param name="sourceDataCollection"></param>
        /// <param name="filterDatas"></param>
        /// <returns></returns>
        public void FilterData(CollectionDataBase sourceDataCollection, List<CollectionDataBase> filterDatas)
        {
            // Each set narrows the result; tables [A,B,C] with one set [A,C] become [A,C]. A null
            // set or a type mismatch ends the pass, keeping earlier removals.
            foreach (var item in filterDatas)
            {
                if (item == null || sourceDataCollection.DataType != item.DataType)
                {
                    return;
                }
                if (CollectionDataType.Table == sourceDataCollection.DataType)
                {
                    var result = sourceDataCollection as TableCollection;
                    var sourceSet = item as TableCollection;
                    // i advances only for a kept entry, since RemoveAt moves the next entry into
                    // slot i.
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
        /// Always throws, so the caller continues only when its check passed.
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
