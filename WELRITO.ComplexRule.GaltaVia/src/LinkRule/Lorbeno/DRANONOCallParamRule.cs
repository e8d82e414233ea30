/*
 * Keeps a group of linked call parameters consistent and rebuilds one target parameter's list of
 * choices. When the source parameter at Index 0 holds the disable value, the parameters at Index 1
 * and 2 are forced to that value and disabled; otherwise they are re-enabled. The target at Index
 * 1 is enabled only while the Index 2 parameter differs from the disable value. Its choice list is
 * built from rows of one table that point at static rows of another table, plus a "None" entry.
 * AppliedPassivityParamRule picks the update from the kind of change and returns the parameters it
 * reports as affected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using CommonBase.BaseDefine;
using WELRITO.DataManager;
using DBService;
using DotNet.Language;
using DotNet.Utility;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno
{
    /// <summary>
    /// Finds every parameter, table and column through the Index of an entry in the relation's
    /// initiative or passivity collections, so the numeric indexes used below must match how the
    /// link is configured.
    /// </summary>
    public class DRANONOCallParamRule : ComlpexRuleBase
    {
        /// <summary>
        /// Address that is left out of the choice list while the Index 1 source parameter holds the
        /// disable value.
        /// </summary>
        private readonly int allCallValue = 16777215;
        /// <summary>
        /// Key of the "None" choice, and the value the target falls back to when its current value
        /// is no longer offered.
        /// </summary>
        private readonly int broadcastSSINoneValue = -1;
        /// <summary>
        /// Compared by its string form against parameter values to decide whether calling is
        /// switched off.
        /// </summary>
        private readonly int disableCall;
        /// <summary>
        /// Compared by its string form against a row's type column; only rows that match can add a
        /// choice.
        /// </summary>
        private readonly int staticValue;

        #region 重载基类方法
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }
        public override int GetLinkType()
        {
            return 4021;
        }

        /// <summary>
        /// Returns null when any input collection is null or empty, or when relation or template is
        /// null. Returns null after a full refresh when args is null. Otherwise it returns a list
        /// that is empty if the args type or the changed parameter or block matches no case.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || !initiativeParamBases.Any() || passivityParamBases == null || !passivityParamBases.Any() || relation == null || template == null)
                return null;
            // With no change event, everything is recomputed once and nothing is reported as
            // changed.
            if (args == null)
            {
                this.UpdateDRANONOCallParamConfig(initiativeParamBases, passivityParamBases, relation, template);
                return null;
            }
            var listAppliedParam = new List<ParamBase>();
            if (args is ValueChangedArgs)
            {
                var valueChangedArgs = args as ValueChangedArgs;
                // A change to the Index 0 switch can reset and disable the Index 1 and 2
                // parameters, so those two are reported.
                if (valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId))
                {
                    this.UpdateDRANONOCallParamConfig(initiativeParamBases, passivityParamBases, relation, template);
                    listAppliedParam.Add(initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId));
                    listAppliedParam.Add(initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId));
                } else if (valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId))
                {
                    // The Index 1 value decides whether the excluded address appears in the choice
                    // list, so the target whose list is rebuilt is reported.
                    this.UpdateDRANONOCallParamConfig(initiativeParamBases, passivityParamBases, relation, template);
                    listAppliedParam.Add(passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId));
                }else if (valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId))
                {
                    // The Index 2 value decides whether the target at Index 1 is enabled, so the
                    // targets at Index 0 and 1 are reported.
                    this.UpdateDRANONOCallParamConfig(initiativeParamBases, passivityParamBases, relation, template);
                    listAppliedParam.Add(passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId));
                    listAppliedParam.Add(passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId));
                }
            }else if(args is RowChangedArgs)
            {
                var rowChangedArgs = args as RowChangedArgs;
                // Only edits to rows of the referenced table, the block of Index 3, rebuild the
                // list here. Row edits in the entry table, the block of Index 6, take no branch.
                if(rowChangedArgs.CurrentRow.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).BlockId))
                {
                    this.UpdateDRANONOBroadcastSSIParam(initiativeParamBases, passivityParamBases, relation, template);
                    listAppliedParam.Add(passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId));
                }
            }else if(args is AddRowArgs)
            {
                var addRowArgs = args as AddRowArgs;
                // New rows in the entry table can add choices, so the list is rebuilt. The batch
                // case below does the same.
                if (addRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 6 == x.Index).BlockId))
                {
                    this.UpdateDRANONOBroadcastSSIParam(initiativeParamBases, passivityParamBases, relation, template);
                    listAppliedParam.Add(passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId));
                }
            }else if(args is BatchAddRowArgs)
            {
                var batchAddRowArgs = args as BatchAddRowArgs;
                if (batchAddRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 6 == x.Index).BlockId))
                {
                    this.UpdateDRANONOBroadcastSSIParam(initiativeParamBases, passivityParamBases, relation, template);
                    listAppliedParam.Add(passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId));
                }
            }else if(args is DeleteRowArgs)
            {
                var deleteRowArgs = args as DeleteRowArgs;
                // A deletion in either table can remove a choice, so the list is rebuilt and the
                // target's value may fall back to "None".
                if (deleteRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).BlockId) || deleteRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 6 == x.Index).BlockId))
                {
                    this.UpdateDRANONOBroadcastSSIParam(initiativeParamBases, passivityParamBases, relation, template);
                    listAppliedParam.Add(passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId));
                }
            }else if(args is BatchDeleteRowArgs)
            {
                var batchDeleteRowArgs = args as BatchDeleteRowArgs;
                if (batchDeleteRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).BlockId) || batchDeleteRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 6 == x.Index).BlockId))
                {
                    this.UpdateDRANONOBroadcastSSIParam(initiativeParamBases, passivityParamBases, relation, template);
                    listAppliedParam.Add(passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId));
                }
            }
            return listAppliedParam;
        }
        #endregion

        #region  应用规则
        /// <summary>
        /// initParam1 here is the Index 0 switch. In UpdateDRANONOBroadcastSSIParam the same name
        /// refers to the Index 1 parameter.
        /// </summary>
        private void UpdateDRANONOCallParamConfig(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            var initParam1 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            var initParam2 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            var initParam3 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId);
            var passParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            var passParam1 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            // The match is an exact string comparison, so a value written with extra spaces or
            // leading zeros does not count as the disable value.
            if (initParam1.Value.Equals(this.disableCall.ToString()))
            {
                if (!initParam2.Value.Equals(this.disableCall.ToString()))
                    initParam2.SetRamValue(this.disableCall.ToString());
                if (initParam2.Enable)
                    initParam2.Enable = false;
                if (!initParam3.Value.Equals(this.disableCall.ToString()))
                    initParam3.SetRamValue(this.disableCall.ToString());
                if (initParam3.Enable)
                    initParam3.Enable = false;
            }
            else
            {
                // Re-enabling leaves the current values as they are. It only undoes the disabling
                // done in the branch above.
                if (!initParam2.Enable)
                    initParam2.Enable = true;
                if (!initParam3.Enable)
                    initParam3.Enable = true;
            }
            // The list is rebuilt after the Index 1 parameter may have been reset and before the
            // target's enabled state is set, because the list filter reads the Index 1 value as it
            // stands now.
            this.UpdateDRANONOBroadcastSSIParam(initiativeParamBases, passivityParamBases, relation, template);
            // Reads the Index 2 value after it may have been reset above, so turning the switch
            // off also disables this target.
            if (initParam3.Value.Equals(this.disableCall.ToString()))
            {
                if (passParam1.Enable)
                    passParam1.Enable = false;
            }
            else
            {
                if (!passParam1.Enable)
                    passParam1.Enable = true;
            }
        }

        /// <summary>
        /// Columns, by Index: 6 is the entry column of the entry table, 7 is the key column in the
        /// referenced table, 5 is its type column, 4 is its address column and 3 is its name
        /// column. Index 3 and 6 also give the block ids of the two tables.
        /// </summary>
        private void UpdateDRANONOBroadcastSSIParam(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            var initParam1 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            // Both tables are resolved through the template using the block ids of the Index 3 and
            // Index 6 entries.
            TableParam table7 = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 3 == e.Index).BlockId, template).Table;
            TableParam table14 = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 6 == e.Index).BlockId, template).Table;
            var passParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            var okDicNameGroupAddress = new Dictionary<string, string>();
            // The "None" choice is added first, so the list is never empty and the fallback value
            // is always a valid key.
            okDicNameGroupAddress.Add(this.broadcastSSINoneValue.ToString(), LanguagePackage.FindKey("None"));
            foreach (RowItemParam rowItemParam in table14.RowParams)
            {
                var entryParam = rowItemParam.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 6 == x.Index).ParamId);
                if (entryParam != null)
                {
                    int result = 0;
                    // Entries that do not parse as an integer are skipped. Matching then compares
                    // the raw strings, so an entry of "05" does not find a row keyed "5".
                    if (int.TryParse(entryParam.Value, out result))
                    {
                        // Takes the first referenced row whose key equals the entry. Later rows
                        // with the same key are never considered.
                        RowItemParam matchedRow = table7.RowParams.FirstOrDefault(r =>
                        {
                            var matchParam = r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 7 == x.Index).ParamId);
                            return matchParam != null && matchParam.Value.Equals(entryParam.Value);
                        });
                        if (matchedRow != null)
                        {
                            var typeParam = matchedRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 5 == x.Index).ParamId);
                            if (typeParam != null && typeParam.Value.Equals(this.staticValue.ToString()))
                            {
                                var addressParam = matchedRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 4 == x.Index).ParamId);
                                // The excluded address is kept out only while the Index 1
                                // parameter holds the disable value. Every other address passes
                                // this check.
                                if (addressParam != null && (!initParam1.Value.Equals(this.disableCall.ToString()) || !addressParam.Value.Equals(this.allCallValue.ToString())))
                                {
                                    var nameParam = matchedRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);
                                    if (nameParam != null && addressParam.Value != null)
                                    {
                                        // A repeated address keeps the name from the first static
                                        // row that offered it.
                                        if (!okDicNameGroupAddress.ContainsKey(addressParam.Value))
                                            okDicNameGroupAddress.Add(addressParam.Value, nameParam.UiValue);
                                    }
                                }
                            }
                        }
                    }
                }

            }
            // Keeps the current value when it is still a key. For example, if the target held
            // "300" and the last row offering address 300 was deleted, the value becomes the
            // string form of -1.
            var value = passParam.Value;
            if (value == null)
            {
                value = this.broadcastSSINoneValue.ToString();
            }
            if (!okDicNameGroupAddress.ContainsKey(value))
            {
                value = this.broadcastSSINoneValue.ToString();
            }
            // The range is replaced first and the value written after it, so the value written is
            // always one of the new keys.
            passParam.SetRange(okDicNameGroupAddress);
            passParam.SetRamValue(value.ToString());
        }

        #endregion
    }
}
