/*
 * Applies a row-add link for DRANONO templates. For a single added row, or each row of a batch, it
 * finds the initiative block row whose index-1 parameter holds "16777215" and reads that row's
 * index-2 group name. When the added row's parameter -16 has the same value, it disables that
 * row's index-0 passive parameter and sets it to "1". Edits go straight into row parameters, and
 * any other argument type yields null.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Utility;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    /// <summary>
    /// Link rule for DRANONO products: when rows are added, any row whose group name matches the group
    /// with GSSI 16777215 has its passive flag locked and set to "1".
    /// </summary>
    public class DRANONOSingleGroupAttachRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DRANONO;
        }

        public override int GetLinkType()
        {
            return 4270;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Null or empty inputs give null, and this rule changes nothing.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            if (args is AddRowArgs)
            {
                var arg = args as AddRowArgs;
                // Matching is done per added row. The passive collection is returned as it was
                // passed in, because all edits go to the row itself.
                RelationDeal(arg.CurrentRow, initiativeParamBases, passivityParamBases, relation, template);
                return passivityParamBases;
            }

            if (args is BatchAddRowArgs)
            {
                var arg = args as BatchAddRowArgs;
                // A batch with no row list returns null. Otherwise every row goes through the same
                // lookup, which is repeated for each row.
                if (arg.AddRows == null) return null;
                foreach (var row in arg.AddRows)
                {
                    RelationDeal(row, initiativeParamBases, passivityParamBases, relation, template);
                }
                return passivityParamBases;
            }
            return null;
        }
        /// <summary>
        /// Parameter id of the group-name column read from each added row. It is compared with the
        /// group name found in the initiative block.
        /// </summary>
        private int groupnameid = -16;//组名

        /// <summary>
        /// 联动，直接设置被动值
        /// </summary>
        private void RelationDeal(RowItemParam row, ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            var initiativeGSSIparam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var initiativeGroupNameparam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);//组名

            var blockData = BlockDataFactory.Instance.FindBlockData(initiativeGSSIparam.BlockId, template, false);

            var passivityParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            // Only the first row whose index-1 value is exactly the string "16777215" counts. If
            // no row has it, added rows are left untouched.
            var row1 = blockData.Table.RowParams.FirstOrDefault(r => r.GetParamByParamId(initiativeGSSIparam.ParamId).Value == "16777215");
            if (row1 == null)
            {
                return;
            }
            var value = row1.GetParamByParamId(initiativeGroupNameparam.ParamId).Value;
            var paramBase = row.GetParamByParamId(groupnameid);
            if (paramBase != null && paramBase.Value == value)
            {
                var param = row.GetParamByParamId(passivityParam.ParamId);
                if (param != null)
                {
                    // Disabling the parameter as well as setting it keeps the forced value "1"
                    // from being edited on that row.
                    param.Enable = false;
                    param.Value = "1";
                }
            }
        }
    }

}
