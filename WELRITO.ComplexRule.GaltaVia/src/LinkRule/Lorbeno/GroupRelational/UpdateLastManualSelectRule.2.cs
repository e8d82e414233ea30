/*
 * Copies into the passive side the value linked to the currently selected group, and mirrors the
 * last manually selected group. The selected group value decides which lookup table is used:
 * values at or above dgnaId use the table at active index 4, with its group column at index 5, and
 * smaller values use index 2, with group column 3. The row whose group column equals the selected
 * value supplies the value written to passive parameter 0. Passive parameter 1 takes the value of
 * active parameter 1 when the two differ. Writes go through SetRamValue, and the passive
 * collection is returned.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    public class UpdateLastManualSelectRule : ComlpexRuleBase
    {
        /// <summary>
        /// Threshold on the selected group value that switches the lookup from the index 2/3 pair
        /// to the index 4/5 pair.
        /// </summary>
        private int dgnaId = 805306368;


        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2;
        }

        public override int GetLinkType()
        {
            return 4265;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,
            TemplateBase template = null)
        {
            // args is neither checked nor used, so the rule behaves the same for every update
            // source.
            if (initiativeParamBases == null || !initiativeParamBases.Any() || passivityParamBases == null || !passivityParamBases.Any() || relation == null || template == null)
            {
                return null;
            }
            var selectedGroupPb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
            var lastManualSelectedGroupPb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);

            var valueToUpdatePb = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
            var lastManualSelectedGroupPb1 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            BlockData illusData = null;
            int appSmacAddrId = 0;
            int groupId = 0;
            // Example: a selected value of 805306368 or more uses indexes 4 and 5, and a smaller
            // one uses 2 and 3; Convert.ToInt32 parses the string value first.
            if (Convert.ToInt32(selectedGroupPb.Value) >= dgnaId)
            {
                appSmacAddrId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
                groupId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId;
                // The block comes from the same configuration entry that gives the value column,
                // so the value and the group column are read from one table.
                illusData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 4).BlockId, template);
            }
            else
            {
                appSmacAddrId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
                groupId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;
                illusData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2).BlockId, template);
            }
            // Rows are matched by string equality between the group column and the selected value,
            // and the first match wins.
            var illusRow = illusData.Table.RowParams.FirstOrDefault(row =>
            {
                var tmpPb = row.GetParamByParamId(groupId);
                return tmpPb != null && tmpPb.Value == selectedGroupPb.Value;
            });
            // If no row matches, passive parameter 0 keeps its current value.
            if (illusRow != null)
            {
                var authPb = illusRow.GetParamByParamId(appSmacAddrId);
                valueToUpdatePb.SetRamValue(authPb.Value);
            }
            // SetRamValue is called only when the two values differ.
            if (lastManualSelectedGroupPb.Value != lastManualSelectedGroupPb1.Value)
            {
                lastManualSelectedGroupPb1.SetRamValue(lastManualSelectedGroupPb.Value);
            }
            return passivityParamBases;
        }
    }
}
