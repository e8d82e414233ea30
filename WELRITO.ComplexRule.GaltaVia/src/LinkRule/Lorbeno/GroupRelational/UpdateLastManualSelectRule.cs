/*
 * Copies into the passive parameters a name looked up from the selected group, together with the
 * latest manual selector value. The selected group value decides which initiative block is
 * searched. Values at or above dgnaId use initiative indices 4 and 5; other values use indices 2
 * and 3, which give the name column, the group-id column and the block. The row whose group-id
 * column equals the selected value supplies the name for passive index 0. The manual selector is
 * copied into passive index 1 only when the two values differ.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using WELRITO.DataManager;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    public class UpdateLastManualSelectRule : ComlpexRuleBase
    {
        /// <summary>
        /// Threshold of 48 shifted left by 24 bits, which is 805306368; it is compared with the
        /// selected group value read as an integer.
        /// </summary>
        private int dgnaId = 48<<24;
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Adp;
        }

        public override int GetLinkType()
        {
            return 4265;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || !initiativeParamBases.Any() ||
                passivityParamBases == null || !passivityParamBases.Any() || relation == null || template == null)
            {
                return null;
            }
            ParamBase selectedGroupPb = initiativeParamBases.FirstOrDefault(u =>
                        u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            ParamBase lastManualSelectorPb = initiativeParamBases.FirstOrDefault(u =>
                    u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            ParamBase selectedGroupId = passivityParamBases.FirstOrDefault(u =>
                    u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            ParamBase lastManualSelectorPb2 = passivityParamBases.FirstOrDefault(u =>
                    u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            BlockData miscData = null;
            int dranonoNameId = 0;
            int groupId = 0;
            // Convert.ToInt32 throws on non-numeric text. For example, a value of 805306400 takes
            // the index 4/5 branch, and 100 takes the index 2/3 branch.
            if (Convert.ToInt32(selectedGroupPb.Value) >= dgnaId)
            {
                dranonoNameId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
                groupId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId;
                miscData = BlockDataFactory.Instance.FindBlockData(
                        relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 4).BlockId, template);
            }
            else
            {
                dranonoNameId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
                groupId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;
                miscData = BlockDataFactory.Instance.FindBlockData(
                        relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2).BlockId, template);
            }
            // The match compares text, so the group-id column must be formatted the same way as
            // the selected value; rows that lack that column are skipped.
            RowItemParam selectedRow = miscData.Table.RowParams.FirstOrDefault(row =>
                {
                    ParamBase idPb = row.GetParamByParamId(groupId);
                    return idPb != null && idPb.Value == selectedGroupPb.Value;
                });
            // If no row matches, the passive name parameter keeps its current value.
            if (selectedRow != null)
            {
                ParamBase lastselectPb = selectedRow.GetParamByParamId(dranonoNameId);
                selectedGroupId.SetRamValue(lastselectPb.Value, false);
            }
            if (lastManualSelectorPb.Value != lastManualSelectorPb2.Value)//防止被修改回来导致死循环
            {
                lastManualSelectorPb2.SetRamValue(lastManualSelectorPb.Value, false);
            }
            return passivityParamBases;
        }
    }
}
