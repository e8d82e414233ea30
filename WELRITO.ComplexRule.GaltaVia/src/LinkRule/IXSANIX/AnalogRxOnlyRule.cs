/*
 * Keeps three transmit tone parameters in each table row in step with a pilot parameter. A pilot
 * of "1" disables all three, and a pilot of "0" enables the first two and enables the value
 * parameter only when the type parameter is not "0"; any other pilot value changes nothing.
 * AppliedPassivityBlockRule applies this during initialization (no args) to every existing row and
 * the row template. AppliedPassivityParamRule applies it only to the rows named by add-row,
 * batch-add or value-change args. Both read the pilot from the first initiative entry and the
 * three targets from the passive entries with Index 1, 2 and 3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    public class AnalogRxOnlyRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 20150;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.GV500;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            var resultBlockData = new List<BlockData>();
            var affects = new List<ParamBase>();
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            // Any args means an update rather than initialization, so this block pass returns
            // null.
            if (args != null)
            {
                return null;
            }
            var params1 = new List<RowItemParam>();
            // The block is found from the BlockId of the first initiative entry, and a missing
            // block or table ends the pass with null.
            var bpid =
                relation.InitiativeParamCollection.FirstOrDefault().BlockId;
            var blockdata = BlockDataFactory.Instance.FindBlockData(bpid, template);
            if (blockdata == null || blockdata.Table == null)
            {
                return null;
            }
            // Existing rows are collected first and the row template last; either may be null, and
            // if neither yields a row the result is null.
            if (blockdata.Table.RowParams != null)
            {
                params1.AddRange(
                    blockdata.Table.RowParams);
            }
            if (blockdata.Table.DataTemplate != null)
            {
                params1.Add(
                    blockdata.Table.DataTemplate);
            }
            if (params1.Count == 0)
                return null;

            foreach (var row in params1)
            {
                // Parameter ids are read from the relation again for each row, and each
                // FirstOrDefault on Index 1, 2 or 3 expects that passive entry to exist.
                var CTCSSCDCSSTypePilot = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault().ParamId);
                var txctcss =
                row.GetParamByParamId(
                    relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
                var TXCTCSSCDCSSTypePb = row.GetParamByParamId(
                    relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 2).ParamId);
                var TXCTCSSCDCSSValuePb = row.GetParamByParamId(
                    relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 3).ParamId);
                var list = new List<ParamBase> { txctcss, TXCTCSSCDCSSTypePb, TXCTCSSCDCSSValuePb };
                // A row lacking any of the four parameters is skipped unchanged and adds nothing
                // to affects.
                if (CTCSSCDCSSTypePilot != null && txctcss != null && TXCTCSSCDCSSTypePb != null && TXCTCSSCDCSSValuePb != null)
                {
                    if (CTCSSCDCSSTypePilot.Value == "1")
                    {
                        list.ForEach(pb =>
                        {
                            pb.Enable = false;
                            affects.Add(pb);
                        });
                    }
                    else if (CTCSSCDCSSTypePilot.Value == "0")
                    {
                        // Example: pilot "0" with type "0" enables the tone and type parameters
                        // but disables the value; with type "2" all three end up enabled.
                        list.ForEach(pb =>
                        {
                            if (pb.Id == TXCTCSSCDCSSValuePb.Id)
                            {
                                pb.Enable = TXCTCSSCDCSSTypePb.Value!="0";
                            }
                            else
                            {
                                pb.Enable = true;
                            }
                            affects.Add(pb);
                        });
                    }
                }
            }

            // The block is returned only when some parameter was touched; otherwise the result is
            // an empty list rather than null.
            if (affects.Count != 0)
            {
                resultBlockData.Add(blockdata);
            }
            return resultBlockData;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
                ICollection<ParamBase> passivityParamBases, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            var affects = new List<ParamBase>();
            // Unlike the block pass, this pass needs args and returns null without them.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                return null;
            }
            var affectedRows = new List<RowItemParam>();
            // The args types are tested in this order and the first match decides the rows; any
            // other args type collects no rows and returns null.
            if (args is CommonBase.BaseDefine.BatchAddRowArgs)
            {
                var arg = args as CommonBase.BaseDefine.BatchAddRowArgs;
                affectedRows.AddRange(arg.AddRows);
            }
            else if (args is CommonBase.BaseDefine.AddRowArgs)
            {
                var arg = args as CommonBase.BaseDefine.AddRowArgs;
                affectedRows.Add(arg.CurrentRow);
            }
            else if (args is CommonBase.BaseDefine.RowValueChangedArgs)
            {
                var arg = args as CommonBase.BaseDefine.RowValueChangedArgs;
                affectedRows.Add(arg.CurrentRow);
            }
            if (affectedRows.Count == 0)
            {
                return null;
            }
            // The ids are resolved once before the loop, since every row uses the same relation.
            var CTCSSCDCSSTypePilotPid = relation.InitiativeParamCollection.FirstOrDefault().ParamId;
            var txctcssPid = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 1).ParamId;
            var TXCTCSSCDCSSTypePbPid = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 2).ParamId;
            var TXCTCSSCDCSSValuePbPid = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 3).ParamId;
            foreach (var row in affectedRows)
            {
                var CTCSSCDCSSTypePilot = row.GetParamByParamId(CTCSSCDCSSTypePilotPid);
                var txctcss = row.GetParamByParamId(txctcssPid);
                var TXCTCSSCDCSSTypePb = row.GetParamByParamId(TXCTCSSCDCSSTypePbPid);
                var TXCTCSSCDCSSValuePb = row.GetParamByParamId(TXCTCSSCDCSSValuePbPid);
                var list = new List<ParamBase> { txctcss, TXCTCSSCDCSSTypePb, TXCTCSSCDCSSValuePb };
                if (CTCSSCDCSSTypePilot != null && txctcss != null && TXCTCSSCDCSSTypePb != null && TXCTCSSCDCSSValuePb != null)
                {
                    if (CTCSSCDCSSTypePilot.Value == "1")
                    {
                        list.ForEach(pb =>
                        {
                            pb.Enable = false;
                            affects.Add(pb);
                        });
                    }
                    else if (CTCSSCDCSSTypePilot.Value == "0")
                    {
                        list.ForEach(pb =>
                        {
                            if (pb.Id == TXCTCSSCDCSSValuePb.Id)
                            {
                                pb.Enable = TXCTCSSCDCSSTypePb.Value!="0";
                            }
                            else
                            {
                                pb.Enable = true;
                            }
                            affects.Add(pb);
                        });
                    }
                }
            }
            // Returns every touched parameter across all rows; the list is empty when no row had a
            // pilot of "0" or "1".
            return affects;
        }
    }
}
