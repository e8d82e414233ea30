/*
 * Decides which cells of a scan-list table can be edited, from a per-row state cell, a
 * frequency-step cell and one global initiative parameter. Initiative entries at Index 0 and 1
 * give the row-state id and the global parameter. Passive entries at Index 0 to 3 give the
 * frequency-step, channel, channel-index and scan-row-count cell ids. With no event args, or when
 * the global parameter changes, every row of the block named by passive entry 0 is re-evaluated; a
 * row edit re-evaluates only that row. Results are written onto the row parameters' Enable flags,
 * and in one case onto a Value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;


namespace WELRITO.ComplexRule.LinkRule.IXSANIX.IXSANIXScanListRule
{
    public class PriorDigitalCHScanRule : ComlpexRuleBase
    {

        public override LinkProductType GetProdcutType()
        {
            return (LinkProductType)27;
        }

        public override int GetLinkType()
        {
            return 2092;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Null or empty inputs, or a link with no passive entries, yield null instead of the
            // passive collection.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || 
                (initiativeParamBases.Any() == false || passivityParamBases.Any() == false)
                || relation.PassivityParamCollection == null || relation.PassivityParamCollection.Any() == false)
            { return null; }

            // The global parameter comes from initiativeParamBases, matched on the id of
            // initiative entry Index 1. Initiative entry Index 0 supplies only an id, which is
            // then read from each table row as that row's state.
            var dmoOrdmo = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
            var dmordmoId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId; ;
            // Passive entry indices fix the cell roles: 0 is frequency step, 1 channel, 2 channel
            // index and 3 scan row count, so reordering the link entries changes which cell each
            // branch touches.
            var frequencyStepId = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId;
            var pChId = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 1).ParamId;
            var pChIndId = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 2).ParamId;
            var scanrowcount = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 3).ParamId;
            if (args == null)//用于本地规则
            {
                // All four passive cell ids are read from the rows of this one block, the block of
                // passive entry 0.
                var block = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
                var data = BlockDataFactory.Instance.FindBlockData(block.BlockId, template);
                foreach (var m in data.Table.RowParams)
                {
                    var state = m.GetParamByParamId(dmordmoId);
                    var frequencyStep = m.GetParamByParamId(frequencyStepId);
                    var scanRowCount = m.GetParamByParamId(scanrowcount);
                    var pCh = m.GetParamByParamId(pChId);
                    var pCHInd = m.GetParamByParamId(pChIndId);
                    // Example: with state "0", frequency step "1" and global "0", channel and
                    // channel index are disabled; with frequency step "0" they are re-enabled and
                    // scan row count is disabled. With global "1", channel and channel index are
                    // enabled whatever the state, and frequency step as well when the state is
                    // "0". A row with global "0" and a state other than "0" matches no branch and
                    // keeps its current flags.
                    if (state.Value == _dmoState && frequencyStep.Value == "1" && dmoOrdmo.Value == "0")
                    {
                        pCh.Enable = false;
                        pCHInd.Enable = false;
                    }
                    else if (state.Value == _dmoState && frequencyStep.Value == "0" && dmoOrdmo.Value == "0")
                    {
                        pCh.Enable = true;
                        pCHInd.Enable = true;
                        scanRowCount.Enable = false;
                    }
                    else if (dmoOrdmo.Value == "1" && state.Value == _dmoState)
                    {
                        frequencyStep.Enable = true;
                        pCh.Enable = true;
                        pCHInd.Enable = true;
                    }
                    else if (dmoOrdmo.Value == "1" && state.Value != _dmoState)
                    {
                        pCh.Enable = true;
                        pCHInd.Enable = true;
                    }
                }
            }
            else if (args is ValueChangedArgs)
            {
                // Only a change to the global parameter triggers the table-wide pass; any other
                // value change skips it and returns the collection unchanged.
                if ((args as ValueChangedArgs).CurrentParamBase.Id == dmoOrdmo.Id)
                {
                    var blockFrom = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
                    var data1 = BlockDataFactory.Instance.FindBlockData(blockFrom.BlockId, template);
                    // This is the same four-way decision as the local pass, so the two loops must
                    // be kept in step whenever one is changed.
                    foreach (var m in data1.Table.RowParams)
                    {
                        var state = m.GetParamByParamId(dmordmoId);
                        var frequencyStep = m.GetParamByParamId(frequencyStepId);
                        var scanRowCount = m.GetParamByParamId(scanrowcount);
                        var pCh = m.GetParamByParamId(pChId);
                        var pCHInd = m.GetParamByParamId(pChIndId);
                        if (state.Value == _dmoState && frequencyStep.Value == "1" && dmoOrdmo.Value == "0")
                        {
                            pCh.Enable = false;
                            pCHInd.Enable = false;
                        }
                        else if (state.Value == _dmoState && frequencyStep.Value == "0" && dmoOrdmo.Value == "0")
                        {
                            pCh.Enable = true;
                            pCHInd.Enable = true;
                            scanRowCount.Enable = false;
                        }
                        else if (dmoOrdmo.Value == "1" && state.Value == _dmoState)
                        {
                            frequencyStep.Enable = true;
                            pCh.Enable = true;
                            pCHInd.Enable = true;
                        }
                        else if (dmoOrdmo.Value == "1" && state.Value != _dmoState)
                        {
                            pCh.Enable = true;
                            pCHInd.Enable = true;
                        }
                    }
                }
            }
            else if (args is RowValueChangedArgs)
            {
                var rowValueChangedArgs = args as RowValueChangedArgs;
                var paramId = rowValueChangedArgs.ParamId;
                var row = rowValueChangedArgs.CurrentRow;
                var frequencyStep = row.GetParamByParamId(frequencyStepId);
                var pCHInd = row.GetParamByParamId(pChIndId);
                var pCh = row.GetParamByParamId(pChId);
                var scanRowCount = row.GetParamByParamId(scanrowcount);
                var state = row.GetParamByParamId(dmordmoId);
                // A row whose state is not "0" is reset: frequency step is forced to "0" and
                // locked, scan row count is locked and both channel cells are enabled. The method
                // then returns early, so the checks below never see that row.
                if (state.Value != _dmoState)
                {
                    pCHInd.Enable = true;
                    pCh.Enable = true;
                    frequencyStep.Enable = false;
                    frequencyStep.Value = "0";
                    scanRowCount.Enable = false;
                    return passivityParamBases;
                }
                else
                {
                    frequencyStep.Enable = true;
                }
                // With global "0", the channel lock and scan-row unlock react only when the edited
                // cell is the frequency step itself; other edits change nothing beyond re-enabling
                // frequency step above. Example: with global "0", setting frequency step to "1"
                // disables channel and channel index and enables scan row count.
                if (dmoOrdmo.Value == "0" && paramId == frequencyStepId && frequencyStep.Value == "1")
                {
                    pCHInd.Enable = false;
                    pCh.Enable = false;
                    scanRowCount.Enable = true;
                }
                else if (dmoOrdmo.Value == "0" && paramId == frequencyStepId && frequencyStep.Value == "0")
                {
                    pCHInd.Enable = true;
                    pCh.Enable = true;
                    scanRowCount.Enable = false;
                }
                else if (dmoOrdmo.Value == "1")
                {
                    frequencyStep.Enable = true;
                    pCHInd.Enable = true;
                    pCh.Enable = true;
                }
            }
            // The passed-in collection is returned as is; the rule's effect is the flag changes
            // made on the row parameters.
            return passivityParamBases;
        }
        /// <summary>
        /// Each row's state cell is compared with "0"; any other value takes the paths for a state
        /// other than "0".
        /// </summary>
        private readonly string _dmoState = "0";
        private readonly string _rmoState = "1";
    }
}
