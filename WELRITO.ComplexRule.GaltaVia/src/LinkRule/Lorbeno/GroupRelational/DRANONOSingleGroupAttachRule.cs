/*
 * When rows are added, this rule locks a row's attach parameter at "1" if the row's group-name
 * value matches a name read from a reference block. AppliedPassivityParamRule only dispatches on
 * the argument type: it passes the single added row, or each row of a batch, to RelationDeal.
 * RelationDeal looks the reference row up again on every call.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using WELRITO.DataManager;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    public class DRANONOSingleGroupAttachRule: ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Adp;
        }

        public override int GetLinkType()
        {
            return 4270;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            // Any null or empty input returns null rather than the passive collection.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // Only the two row-adding argument types are handled; any other type, including null,
            // falls through to the final null return.
            if (args is AddRowArgs)
            {
                AddRowArgs addRowArgs = args as AddRowArgs;
                this.RelationDeal(addRowArgs.CurrentRow, initiativeParamBases, passivityParamBases, relation, template);
                // The passive collection is returned as it was passed in; RelationDeal changes
                // parameters on the added row itself.
                return passivityParamBases;
            }
            else if (args is BatchAddRowArgs)
            {
                BatchAddRowArgs batchAddRowArgs = args as BatchAddRowArgs;
                if (batchAddRowArgs.AddRows == null)
                {
                    return null;
                }
                foreach (var row in batchAddRowArgs.AddRows)
                {
                    this.RelationDeal(row, initiativeParamBases, passivityParamBases, relation, template);
                }

                return passivityParamBases;
            }
            return null;
        }

        /// <summary>
        /// Fixed parameter id that is read from each added row and compared with the reference
        /// name.
        /// </summary>
        private int groupnameid = -16;
        private void RelationDeal(RowItemParam row, ICollection<ParamBase> initiativeParamBases,
                ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            InitiativeParam rpiprop = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam tmoprop =relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            BlockData rpiblock = BlockDataFactory.Instance.FindBlockData(rpiprop.BlockId, template);
            PassivityParam attachprop = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            // The reference row is the first row of the initiative index 1 block whose index 1
            // parameter holds exactly the text "16777215"; if no row matches, nothing changes.
            RowItemParam rpirow = rpiblock.Table.RowParams.FirstOrDefault(r => r.GetParamByParamId(rpiprop.ParamId).Value == "16777215");
            if (rpirow == null)
            {
                return;
            }
            string tmoname = rpirow.GetParamByParamId(tmoprop.ParamId).Value;
            ParamBase gnamevalue = row.GetParamByParamId(groupnameid);
            // This is an exact string comparison, so a name that differs only in case or spacing
            // leaves the row editable.
            if (gnamevalue != null && gnamevalue.Value == tmoname)
            {
                ParamBase cattach = row.GetParamByParamId(attachprop.ParamId);
                if (cattach != null)
                {
                    cattach.Enable = false; //互斥后置为不允许修改
                    cattach.Value = "1";//如果是被选择的目标，则必须是委托选择
                }
            }
        }
    }
}
