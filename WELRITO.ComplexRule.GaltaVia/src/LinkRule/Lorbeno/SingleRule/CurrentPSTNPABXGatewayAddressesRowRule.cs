/*
 * Rebuilds the selectable lists of two passive parameters, the current PSTN and the current PABX
 * gateway address code, from the rows of two source tables whenever the row count of one of those
 * tables changes. Initiative parameters index 0 and 1 each name a table block and a column.
 * Passive parameters index 0 and 1 are the PSTN and PABX targets. Each list maps row positions, as
 * string keys, to that row's column value, and starts with a None entry keyed "-1". Only the list
 * tied to the block that changed is applied.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    /// <summary>
    ///     当前PSTN号码的网关地址编码  当前PABX号码的网关地址编码
    /// </summary>
    internal class CurrentPSTNPABXGatewayAddressesRowRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.单询呼TFTSB无线补丁站;
        }

        public override int GetLinkType()
        {
            // This link type differs from the ones returned by the other rules in this namespace
            // (4030, 4241, 4264, 4266, 4268), although all of them share the same product type.
            return 4029;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // 检查入参是否正确
            if (initiativeParamBases == null || passivityParamBases == null || template == null || relation == null)
            {
                // 入参不正确，不进行处理.
                return null;
            }
            // 如果事件来源不是通过选择一行后，
            if (args == null || args.Source != UpdateSource.Interval_ChangedRowCount)
            {
                // Only a row-count change is handled. A null args, as on template load, or a value
                // change returns null and leaves both lists untouched.
                return null;
            }
            // Index 0 and index 1 of the initiative mapping hold the PSTN and PABX source block
            // and column respectively, and both are dereferenced below without a null check.
            InitiativeParam initiativeRowSelectindex = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam initiativeRowSelectindex2 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            PassivityParam passivityParam_PSTN = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            PassivityParam passivityParam_PABX = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            // Targets are found by the ParamId from the passive mapping among the supplied passive
            // parameters. A missing one means the mapping does not match the template.
            ParamBase PSTN = passivityParamBases.FirstOrDefault(x => x.Id == passivityParam_PSTN.ParamId);
            ParamBase PABX = passivityParamBases.FirstOrDefault(x => x.Id == passivityParam_PABX.ParamId);
            if (PSTN == null || PABX == null)
            {
                // passivityParam不能没有，没有则为映射关系有问题。
                return null;
            }
            // Both tables are read in full on every call, so each list reflects the rows as they
            // stand after the count change.
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(initiativeRowSelectindex.BlockId, template, false);
            BlockData blockData2 = BlockDataFactory.Instance.FindBlockData(initiativeRowSelectindex2.BlockId, template, false);
            List<RowItemParam> rowItems = blockData.Table.RowParams.ToList();
            List<RowItemParam> rowItems_PABX = blockData2.Table.RowParams.ToList();
            if (rowItems == null || rowItems_PABX == null)
            {
                // 数据表格数据应该有记录
                return null;
            }

            Dictionary<string, string> PSTNdic = new Dictionary<string, string>();
            Dictionary<string, string> PABXdic = new Dictionary<string, string>();
            string enumTmp_NoneStr = LanguagePackage.FindKey("None");
            // The None entry is added before any row entry, so key "-1" never collides with a row
            // key.
            PSTNdic.Add("-1", enumTmp_NoneStr);
            int i = 0, j = 0;
            // Keys are the zero-based row position as a string. Three rows whose column values are
            // "11", "12" and "13" give the PSTN map {-1: None, 0: 11, 1: 12, 2: 13}.
            foreach (var rowItem in rowItems)
            {
                ParamBase tmp_CurrentPSTN_gatewAddressCode = rowItem.GetParamByParamId(initiativeRowSelectindex.ParamId);
                PSTNdic.Add(i.ToString(), tmp_CurrentPSTN_gatewAddressCode.Value);
                i++;
            }

            PABXdic.Add("-1", enumTmp_NoneStr);
            foreach (var rowItem in rowItems_PABX)
            {
                ParamBase tmp_CurrentPABX_gatewAddressCode = rowItem.GetParamByParamId(initiativeRowSelectindex2.ParamId);
                PABXdic.Add(j.ToString(), tmp_CurrentPABX_gatewAddressCode.Value);
                j++;
            }

            if (args.Source == UpdateSource.Interval_ChangedRowCount)
            {
                RowChangedArgs rowChangedArgs = args as RowChangedArgs;
                // A row change in any table other than the two source blocks is ignored.
                if (args.GetBlockId() != initiativeRowSelectindex.BlockId && args.GetBlockId() != initiativeRowSelectindex2.BlockId)
                {
                    // 解决纯数据问题
                    return null;
                }
                // Only the list for the block whose rows changed is replaced. The other target
                // keeps its previous range.
                if (rowChangedArgs.GetBlockId() == initiativeRowSelectindex.BlockId)
                {
                    string NowValue = rowChangedArgs.CurrentRow.GetParamByParamId(initiativeRowSelectindex.ParamId).Value;
                    ParamBase GateParamBase = rowChangedArgs.CurrentRow.GetParamByParamId(initiativeRowSelectindex.ParamId);
                    string tmp_retRowIndex = PSTNdic.FirstOrDefault(x => x.Value == NowValue).Key;
                    PSTN.SetRange(PSTNdic, true);
                }
                else if (args.GetBlockId() == initiativeRowSelectindex2.BlockId)
                {
                    string NowValuePABX = rowChangedArgs.CurrentRow.GetParamByParamId(initiativeRowSelectindex2.ParamId).Value;
                    ParamBase GateParamBase = rowChangedArgs.CurrentRow.GetParamByParamId(initiativeRowSelectindex2.ParamId);
                    string tmp_retRowIndex = PABXdic.FirstOrDefault(x => x.Value == NowValuePABX).Key;
                    PABX.SetRange(PABXdic, true);
                }
                else
                {
                    return null;
                }



            }

            // The same passive collection is returned, now carrying the updated range on PSTN or
            // PABX.
            return passivityParamBases;
        }

    }
}
