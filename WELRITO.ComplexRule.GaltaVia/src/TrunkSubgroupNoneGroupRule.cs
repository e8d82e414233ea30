/*
 * This rule (type 3028) keeps at least one row whose contact type is not "254" and ties each row's
 * hang group range to that type. With no args, Init restricts the ranges row by row. On a single
 * or batch row deletion that would leave only "254" rows, it warns and puts the rows back. On a
 * user change of the Index 0 initiative parameter to a non-zero value, it removes every row whose
 * type is "9". All changes are made in place, and the hook returns null on every path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using CommonBase.BaseDefine;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using DotNet.Language;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    class TrunkSubgroupNoneGroupRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Frame;
        }
        public override int GetLinkType()
        {
            return 3028;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any()
                || !passivityParamBases.Any())
            {
                return null;
            }

            // A null args is treated as the initial load, and only Init runs.
            if (null == args)
            {
                Init(relation, template);

            }
            else if (UpdateSource.DELETE_ROW == args.Source || UpdateSource.BATCH_DELETE_ROW == args.Source)
            {
                TableParam currentTable = null;
                if (UpdateSource.DELETE_ROW == args.Source)
                {
                    // The args type is picked from Source: DeleteRowArgs for one row and
                    // BatchDeleteRowArgs for several. Both expose the table the rows were removed
                    // from.
                    currentTable = (args as DeleteRowArgs).CurrentTable;
                }
                else if (UpdateSource.BATCH_DELETE_ROW == args.Source)
                {
                    currentTable = (args as BatchDeleteRowArgs).CurrentTable;
                }
                int contactTypeParamId = relation.InitiativeParamCollection.Find(e => e.Index == 1).ParamId;
                // This checks the table after removal. If any remaining row has a contact type
                // (the Index 1 initiative parameter) other than "254", the deletion stands. If
                // every remaining row is "254", or none remain, Exists is false and the rows are
                // restored.
                if (currentTable.RowParams.ToList().Exists(p => p.GetParamByParamId(contactTypeParamId).Value != 254.ToString()))
                {
                    return null;
                }

                MessageEventArgs eArgs = new MessageEventArgs(LanguagePackage.FindKey("KeepAtLeastOneNoNoneGroup"), MessageTypeEnum.Warnning);
                OnMessageHandler(eArgs);
                // The warning is raised first, then the deleted rows are reinserted, which undoes
                // the deletion.
                RestoreDeletedRows(args);
            }
            else if (UpdateSource.USER_UPDATED == args.Source)
            {
                var eCurrentParam = relation.InitiativeParamCollection.Find(e => e.Index == 1);
                BlockData eCurrentBlock = BlockDataFactory.Instance.FindBlockData(eCurrentParam.BlockId, template);
                if (eCurrentBlock == null || eCurrentBlock.Table2D == null || eCurrentBlock.Table2D.TableParams == null)
                {
                    return null;
                }
                string desiredValue = 9.ToString();

                ValueChangedArgs eArgs = args as ValueChangedArgs;
                var hbParam = relation.InitiativeParamCollection.Find(e => e.Index == 0);

                // Only the Index 0 initiative parameter matters here, and setting it to "0"
                // removes nothing.
                if (eArgs.CurrentParamBase.Id != hbParam.ParamId || eArgs.CurrentParamBase.Value == 0.ToString())
                {
                    return null;
                }

                foreach (TableParam currentTable in eCurrentBlock.Table2D.TableParams)
                {
                    int i = 0;
                    // i advances only when a row is kept, so after RemoveAt the row that moved
                    // into slot i is still checked. For rows of types 9, 9, 1, both 9 rows are
                    // removed and the 1 remains.
                    while (i < currentTable.RowParams.Count)
                    {
                        if (currentTable.RowParams[i].GetParamByParamId(eCurrentParam.ParamId).Value == desiredValue)
                        {
                            currentTable.RowParams.RemoveAt(i);
                        }
                        else
                        {
                            i++;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Restricts each row's hang group parameter (Index 0 passive) by the row's type. A type
        /// "9" row gets one choice, key "0", labelled with the text that the type parameter's range
        /// shows for "9". A type "254" row keeps only its current value, labelled with the
        /// localized "None" text. Rows of other types are untouched, and a row's first virtual
        /// parameter, if present, is given the same label.
        /// </summary>
        private void Init(ComplexLink relation, TemplateBase template)
        {
            var eOtherParam = relation.InitiativeParamCollection.Find(e => e.Index == 1);
            var hangGroupParam = relation.PassivityParamCollection.Find(e => e.Index == 0);

            BlockData selectedBlockData = BlockDataFactory.Instance.FindBlockData(hangGroupParam.BlockId, template);
            if (selectedBlockData == null || selectedBlockData.Table2D == null || selectedBlockData.Table2D.TableParams == null)
            {
                return;
            }
            string desiredValue = (254).ToString();
            string otherDefaultValue = (9).ToString();

            var newValue = new Dictionary<string, string>();
            ParamBase otherBaseParam = selectedBlockData.Table2D.DataTemplate.GetParamByParamId(eOtherParam.ParamId);
            // The label is read from the table's data template rather than from a row, and every
            // type "9" row receives this same dictionary.
            newValue.Add("0", otherBaseParam.CollectionRange.GetUiValue(otherDefaultValue));

            string Noned = LanguagePackage.FindKey("None");
            foreach (var table in selectedBlockData.Table2D.TableParams)
            {
                foreach (var row in table.RowParams)
                {
                    var otherParam = row.GetParamByParamId(eOtherParam.ParamId);
                    var hGroupParam = row.GetParamByParamId(hangGroupParam.ParamId);
                    if (otherParam.Value == otherDefaultValue)
                    {
                        hGroupParam.SetRange(newValue, true);
                        if (row.VirtualParams.Any())
                        {
                            ((ParamBase)row.VirtualParams.FirstOrDefault()).SetRamValue(newValue["0"], false);
                        }
                    }
                    else if (otherParam.Value == desiredValue)
                    {
                        var newValueTmp = new Dictionary<string, string>();
                        newValueTmp.Add(hGroupParam.Value, Noned);
                        hGroupParam.SetRange(newValueTmp, true);
                        if (row.VirtualParams.Any())
                        {
                            ((ParamBase)row.VirtualParams.FirstOrDefault()).SetRamValue(Noned, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false and restores nothing when a batch reports different counts of indexes and
        /// rows. Rows are keyed by their former index and inserted in ascending order, so each
        /// lands where it was. For example, deleting 1 and 3 from A,B,C,D,E leaves A,C,E; B at 1
        /// gives A,B,C,E, then D at 3 gives A,B,C,D,E. A repeated index makes Add throw
        /// ArgumentException.
        /// </summary>
        private bool RestoreDeletedRows(BaseSourceArgs args)
        {
            TableParam currentTable = null;
            SortedDictionary<int, RowItemParam> deletedRowTuples = new SortedDictionary<int, RowItemParam>();

            if (UpdateSource.DELETE_ROW == args.Source)
            {
                var eArgs = args as DeleteRowArgs;
                currentTable = eArgs.CurrentTable;
                deletedRowTuples.Add(eArgs.DeletedIndex, eArgs.DeletedRow);
            }
            else if (UpdateSource.BATCH_DELETE_ROW == args.Source)
            {
                var eArgs = args as BatchDeleteRowArgs;
                if (eArgs.DeletedIndexs.Count != eArgs.DeletedRows.Count)
                {
                    return false;
                }
                currentTable = eArgs.CurrentTable;
                var indexes = eArgs.DeletedIndexs.ToList();
                var rows = eArgs.DeletedRows.ToList();
                for (int i = 0; i < eArgs.DeletedIndexs.Count; i++)
                {
                    deletedRowTuples.Add(indexes[i], rows[i]);
                }
            }

            foreach (var Tuple in deletedRowTuples)
            {
                currentTable.RowParams.Insert(Tuple.Key, Tuple.Value);
            }

            return true;
        }
    }
}
