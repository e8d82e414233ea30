/*
 * Filter that drops individual tables or rows whose two parameters fail a comparison with each
 * other. ParseData must run first. It rejects collection-style filter types and requires both
 * parameters to sit in the same known block, with the first not a normal parameter. It also checks
 * that this instance is attached to a source block other than that block, records whether tables
 * or rows are filtered, and registers Value triggers on both parameters. FilterData then
 * dispatches on the first parameter's type to FilterTables or FilterRows, which remove
 * non-matching items in place.
 */
using System;
using System.Linq;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;

namespace CommonBase.SourceLinkServer
{
    public class ParamInSourceValueCompareFilter : DataFilterBase
    {
        public int ParamId1 { get; set; }
        public int ParamId2 { get; set; }
        public ValueFilterType FilterType { get; set; }

        public override void FilterData(TemplateBase template, CollectionDataBase dataCollection,
            TableParam targetTable = null, RowItemParam targetRow = null)
        {
            if (template == null || dataCollection == null)
            {
                throw new ArgumentNullException("FilterData Argument null!");
            }

            if (!ParseDataRight)
            {
                throw new ErrorCodeException((int)ErrorCode.Not_Parse_Data, "FilterData NotParseData!");
            }

            var paramType1 = InstanceBase<ParamHelper>.Instance.GetParamType(ParamId1);



            // Normal parameters are rejected here as well as in ParseData, so this branch always
            // throws.
            if (paramType1 == ParamType.NormalParam)
            {
                ThrowFilterDataError();
            }
            else if (paramType1 == ParamType.TableAttachParam)
            {
                // The collection's DataType must match the first parameter's type: Table for a
                // table-attached parameter, Row for any other non-normal type.
                if (dataCollection.DataType != CollectionDataType.Table)
                {
                    ThrowFilterDataError();
                }

                FilterTables(dataCollection as TableCollection, ParamId1, ParamId2);
            }
            else
            {
                if (dataCollection.DataType != CollectionDataType.Row)
                {
                    ThrowFilterDataError();
                }

                FilterRows(dataCollection as RowCollection, ParamId1, ParamId2);
            }
        }
     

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

            // IsMatchCondition is called without a value list in this class, so InCollection and
            // OutCollection are refused.
            if (FilterType == ValueFilterType.InCollection || FilterType == ValueFilterType.OutCollection)
            {
                ThrowParseDataError();
            }

            var blockId1 = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(ParamId1);
            var blockId2 = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(ParamId2);
            // A parameter with no known block fails here, and so do two parameters in different
            // blocks.
            if (!blockId1.HasValue || !blockId2.HasValue || blockId1 != blockId2)
            {
                ThrowParseDataError();
            }

            var paramType1 = InstanceBase<ParamHelper>.Instance.GetParamType(ParamId1);          
            if (paramType1 == ParamType.NormalParam)
            {
                ThrowParseDataError();
            }

            // Source blocks with a null FilterItems list are skipped, and the match compares
            // references to this instance.
            var sourceBlock = sourceLinkItem.SourceBlocks.FirstOrDefault(p =>
            {
                if (p.FilterItems == null)
                {
                    return false;
                }
                return p.FilterItems.Exists(q =>
                {
                    if (!(q is ParamInSourceValueCompareFilter))
                    {
                        return false;
                    }

                    var param = q as ParamInSourceValueCompareFilter;
                    if (param != this)
                    {
                        return false;
                    }
                    return true;
                });
            });
            if (sourceBlock == null)
            {
                ThrowParseDataError();
            }

            // The compared parameters must lie in a different block from the source block this
            // filter is attached to.
            if (sourceBlock.BlockId == blockId1.Value)
            {
                ThrowParseDataError();
            }

            if (paramType1 == ParamType.TableAttachParam)
            {
                FilterDataType = CollectionDataType.Table;
            }
            else
            {
                FilterDataType = CollectionDataType.Row;
            }

            // Both triggers use blockId1, which the check above has proved equal to blockId2.
            Triggers.Add(new TableParamPropertyTrigger(blockId1.Value, ParamId1, "Value", false));
            Triggers.Add(new TableParamPropertyTrigger(blockId1.Value, ParamId2, "Value", false));

            ParseDataRight = true;
        }

        public void FilterTables(TableCollection tableCollection, int attachParamId1, int attachParamId2)
        {
            // The index advances only when an item is kept, because RemoveAt shifts later items
            // down. Example: with tables A, B and C where B fails, i=0 keeps A, i=1 removes B, C
            // moves to index 1 and is checked next, leaving A and C.
            for (int i = 0; i < tableCollection.Tables.Count; )
            {
                var table = tableCollection.Tables[i];
                var param1 = table.AttachedData.FirstOrDefault(p => p.Id == attachParamId1);
                var param2 = table.AttachedData.FirstOrDefault(p => p.Id == attachParamId2);
                if (param1 == null || param2 == null)
                {
                    // A missing parameter throws in the middle of the loop, and any removals
                    // already made stay in the collection.
                    ThrowFilterDataError();
                }

                if (!InstanceBase<ParamValueHelper>.Instance.IsMatchCondition(param1, param2, FilterType))
                {
                    tableCollection.Tables.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }
        }

        public void FilterRows(RowCollection rowCollection, int rowParamId1, int rowParamId2)
        {
            // Uses the same in-place removal as FilterTables, but reads both values from each row
            // instead of from a table's attached data.
            for (int i = 0; i < rowCollection.Rows.Count; )
            {
                var row = rowCollection.Rows[i];
                var param1 = row.GetParamByParamId(rowParamId1);
                var param2 = row.GetParamByParamId(rowParamId2);
                if (param1 == null || param2 == null)
                {
                    ThrowFilterDataError();
                }

                if (!InstanceBase<ParamValueHelper>.Instance.IsMatchCondition(param1, param2, FilterType))
                {
                    rowCollection.Rows.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }
        }

       

        /// <summary>
        /// ParseData errors use Filter_Code_Not_Match and FilterData errors use
        /// Call_Code_MethodError, so callers can tell the phase apart by the error code.
        /// </summary>
        private void ThrowParseDataError()
        {
            throw new ErrorCodeException((int)ErrorCode.Filter_Code_Not_Match, "SourceParamValueCompareFilter ParseData error!");
        }

        private void ThrowFilterDataError()
        {
            throw new ErrorCodeException((int)ErrorCode.Call_Code_MethodError, "SourceParamValueCompareFilter FilterData error!");
        }
    }
}
