/*
 * Refreshes the left and right signaling-system choices of a channel row when that row's
 * signaling-system field changes. AppliedPassivityParamRule acts only on a RowValueChangedArgs for
 * the field at initiative slot 0, and it loads two signaling-system tables through
 * BlockDataFactory. The new value picks the source: "0" clears both sides, "1" fills the left side
 * from the slot 4 table, and "4" fills both sides from the slot 2 table. SetSignalingSystem turns
 * a table into an id-to-alias choice list headed by "0", then resets the field to "0".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    public class AnalogChannelSignalingRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return (int)WELRITO.Data.ProductComplexLink.AnalogChannelSignalingRule;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.SRP3276;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
              !initiativeParamBases.Any() ||
              !passivityParamBases.Any() || args == null)
            {
                return null;
            }
            var rowArgs = args as CommonBase.BaseDefine.RowValueChangedArgs;
            if (rowArgs == null)
            {
                return null;
            }

            // Edits from any other field of the row end the rule with no result.
            var signalingSystemId =
                relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            if (signalingSystemId != rowArgs.ParamId)
            {
                return null;
            }
            var signalingSystemLeftId =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

            var signalingSystemRightId =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;

            var signalingSystemAliasTableId =
                relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            var table =
                BlockDataFactory.Instance.FindBlockData(
                    signalingSystemAliasTableId, template);

            var sysNameId =
              relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            var sysModelId =
                 relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;

            // Both tables are loaded for every handled change, and each lookup assumes the block
            // exists and has a Table. Slots 2 and 3 give the name and id fields of the first
            // table, and slots 4 and 5 give those of the second.
            var signalingSystemModelTableId =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).BlockId;

            var signalingSystemModelTable =
                new List<RowItemParam>(BlockDataFactory.Instance.FindBlockData(
                    signalingSystemModelTableId, template).Table.RowParams);



            var sysNameIdJt =
               relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
            var sysModelIdJt =
                 relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId;
            var signalingSystemModelTableIdJt =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).BlockId;
            var signalingSystemModelTableJt =
                new List<RowItemParam>(BlockDataFactory.Instance.FindBlockData(
                    signalingSystemModelTableIdJt, template).Table.RowParams);



            // Values other than "0", "1" and "4" change nothing but still return the passivity
            // parameters. With "1" the right side is left untouched.
            if (rowArgs.CurrentParamBase.Value=="0")
            {
                SetSignalingSystem(rowArgs, signalingSystemLeftId, 0, 0, new List<RowItemParam>());
                SetSignalingSystem(rowArgs, signalingSystemRightId, 0, 0, new List<RowItemParam>());
            }
            else if (rowArgs.CurrentParamBase.Value == "1")
            {
                SetSignalingSystem(rowArgs, signalingSystemLeftId, sysNameIdJt, sysModelIdJt, signalingSystemModelTableJt);

            }
            else if (rowArgs.CurrentParamBase.Value == "4")
            {
                SetSignalingSystem(rowArgs, signalingSystemLeftId, sysNameId, sysModelId, signalingSystemModelTable);
                SetSignalingSystem(rowArgs, signalingSystemRightId, sysNameId, sysModelId, signalingSystemModelTable);
            }
            
            return passivityParamBases;
        }




        /// <summary>
        /// Each table row adds its id field's Value as a key, with its alias field's Value as the
        /// text. An empty list leaves only the None entry, and a duplicate id or an id of "0" makes
        /// Dictionary.Add throw.
        /// </summary>
        private void SetSignalingSystem(CommonBase.BaseDefine.RowValueChangedArgs rowArgs,int passivityParamId, int systemAliasId,int systemIdId, List<RowItemParam> rows)
        {
            var dic = new Dictionary<string, string>();
            var noneKey = LanguagePackage.FindKey("None");
            dic.Add("0", noneKey);
            foreach (var row in rows)
            {
                var sysAlias = row.GetParamByParamId(systemAliasId);
                var sysId = row.GetParamByParamId(systemIdId);
                dic.Add(sysId.Value, sysAlias.Value);
            }
          
            // Only the changed row, taken from rowArgs, is updated.
            var sysTypePb = rowArgs.CurrentRow.GetParamByParamId(passivityParamId);
            sysTypePb.SetRange(dic, true);
            // After the range is replaced, the selection goes back to "0", the None entry, so an
            // earlier choice is never carried over.
            sysTypePb.Value = "0";
        }
    }
}
