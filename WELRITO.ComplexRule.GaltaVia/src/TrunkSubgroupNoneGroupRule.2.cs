/*
 * Guards the trunk subgroup table (link type 3028) around the contact type values "9" and "254".
 * With no event arguments, it initialises the passive column of each row. On a row or batch
 * delete, it puts the rows back and shows a warning when no row with a contact type other than
 * "254" would remain. On a table value change that sets the index-0 switch to anything but "0", it
 * removes every row whose contact type is "9". The parameter rule returns null on every path, so
 * all its effects are made directly on the table rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Special;

namespace WELRITO.ComplexRule
{
    internal class TrunkSubgroupNoneGroupRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TrunkLink;
        }

        public override int GetLinkType()
        {
            return 3028;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // A null args is treated as the initial load, so Init prepares the ranges instead of
            // reacting to an edit.
            if (args == null)
            {
                Init(relation, template);
                return null;
            }

            if (args.Source == UpdateSource.DeleteRow || args.Source == UpdateSource.BatchDeleteRow)
            {
                TableParam currentTable = null;
                if (UpdateSource.DeleteRow == args.Source)
                {
                    currentTable = (args as DeleteRowArgs).CurrentTable;
                }
                else if (UpdateSource.BatchDeleteRow == args.Source)
                {
                    currentTable = (args as BatchDeleteRowArgs).CurrentTable;
                }
                // Index 1 of the relation's initiative map is the contact type column that is
                // checked in every row.
                int contactTypeParamId = relation.InitiativeParamCollection.Find(e => e.Index == 1).ParamId;
                // The check runs on the table after the delete. If any remaining row has a contact
                // type other than "254", the delete stands and the rule returns.
                var deleted = currentTable.RowParams.ToList().Exists(p => p.GetParamByParamId(contactTypeParamId).Value != "254");
                if (deleted)
                {
                    return null;
                }
                // Otherwise every remaining row is "254", so the user is warned through the
                // message handler and the removed rows are put back.
                MessageEventArgs me = new MessageEventArgs(DotNet.Language.LanguagePackage.FindKey("KeepAtLeastOneNoNoneGroup"), MessageTypeEnum.Waine);
                this.OnMessageHandler(me);
                this.RestoreDeletedRows(args);
            }
            else if (args.Source == UpdateSource.TableValue)
            {
                var initParam = relation.InitiativeParamCollection.Find(e => e.Index == 1);
                var blockData = BlockDataFactory.Instance.FindBlockData(initParam.BlockId, template, false);
                if (blockData == null || blockData.Table2D == null || blockData.Table2D.TableParams == null)
                {
                    return null;
                }
                string keyGroup = "9";
                var currentParam = args as ValueChangedArgs;
                var switchParam = relation.InitiativeParamCollection.Find(e => e.Index == 0);
                // Rows are removed only when the switch parameter is edited to a value other than
                // "0". Edits to any other parameter, or setting the switch to "0", leave the table
                // alone.
                if (currentParam.CurrentParamBase.Id != switchParam.ParamId || currentParam.CurrentParamBase.Value == "0")
                {
                    return null;
                }
                foreach (TableParam table in blockData.Table2D.TableParams)
                {
                    // The index advances only when a row is kept, because RemoveAt shifts the next
                    // row into slot i. For contact types ["9","9","1"], both "9" rows are removed
                    // at i = 0, and then "1" is kept at i = 0.
                    for (int i = 0; i < table.RowParams.Count; )
                    {
                        RowItemParam row = table.RowParams[i];
                        ParamBase initParamBase = row.GetParamByParamId(initParam.ParamId);
                        if (initParamBase.Value == keyGroup)
                        {
                            table.RowParams.RemoveAt(i);
                        }
                        else
                        {
                            ++i;
                        }
                    }
                }
            }
            return null;
        }

        private void Init(ComplexLink relation, TemplateBase template)
        {
            var initParam = relation.InitiativeParamCollection.Find(e => e.Index == 1);
            var passivityParam = relation.PassivityParamCollection.Find(e => e.Index == 0);
            var blockData = BlockDataFactory.Instance.FindBlockData(passivityParam.BlockId, template, false);
            if (blockData == null || blockData.Table2D == null || blockData.Table2D.TableParams == null)
            {
                return;
            }
            string none = "254";
            string key0 = "9";
            Dictionary<string, string> uiValues = new Dictionary<string, string>();
            var contactType = blockData.Table2D.DataTemplate.GetParamByParamId(initParam.ParamId);
            // Rows of contact type "9" get a one-entry range whose single key "0" shows the
            // display text that the contact type column gives to "9".
            uiValues.Add("0", contactType.CollectionRange.GetUiValue(key0));
            string noneUiValue = LanguagePackage.FindKey("None");
            foreach (TableParam table in blockData.Table2D.TableParams)
            {
                foreach (RowItemParam row in table.RowParams)
                {
                    ParamBase initParamBase = row.GetParamByParamId(initParam.ParamId);
                    ParamBase passivityParamBase = row.GetParamByParamId(passivityParam.ParamId);
                    if (initParamBase.Value == key0)
                    {
                        passivityParamBase.SetRange(uiValues, true);
                        if (row.VirtualParams.Any())
                        {
                            // The row's first virtual parameter, when there is one, is set to the
                            // same display text so it matches the restricted range.
                            row.VirtualParams.FirstOrDefault().SetRamValue(uiValues["0"], false);
                        }
                    }
                    else if (initParamBase.Value == none)
                    {
                        // Rows of contact type "254" keep their current passive value as the only
                        // choice, shown as the localized "None" text. Rows of other contact types
                        // are not touched.
                        Dictionary<string, string> uiValues1 = new Dictionary<string, string>();
                        uiValues1.Add(passivityParamBase.Value, noneUiValue);
                        passivityParamBase.SetRange(uiValues1, true);
                        if (row.VirtualParams.Any())
                        {
                            row.VirtualParams.FirstOrDefault().SetRamValue(noneUiValue, false);
                        }
                    }
                }
            }
        }

        private bool RestoreDeletedRows(BaseSourceArgs args)
        {
            TableParam table = null;
            // The SortedDictionary orders rows by their old index, so inserting in ascending order
            // puts each row back at its original position. Deleting indexes 1 and 3 from [A,B,C,D]
            // leaves [A,C]. Inserting B at 1 gives [A,B,C], and then D at 3 gives [A,B,C,D].
            SortedDictionary<int, RowItemParam> restoreRows = new SortedDictionary<int, RowItemParam>();
            if (UpdateSource.DeleteRow == args.Source)
            {
                var dda = args as DeleteRowArgs;
                table = dda.CurrentTable;
                restoreRows.Add(dda.DeletedIndex, dda.DeletedRow);
            }
            else if (UpdateSource.BatchDeleteRow == args.Source)
            {
                BatchDeleteRowArgs dda = args as BatchDeleteRowArgs;
                // Indexes and rows are paired by position. If the counts differ they cannot be
                // paired, so nothing is restored and false is returned.
                if (dda.DeletedIndexs.Count != dda.DeletedRows.Count)
                {
                    return false;
                }
                table = dda.CurrentTable;
                List<int> indexs = dda.DeletedIndexs.ToList();
                List<RowItemParam> rows = dda.DeletedRows.ToList();
                for (int i = 0; i < dda.DeletedIndexs.Count; i++)
                {
                    restoreRows.Add(indexs[i], rows[i]);
                }
            }
            foreach (var kv in restoreRows)
            {
                table.RowParams.Insert(kv.Key, kv.Value);

            }
            return true;
        }
    }
}
