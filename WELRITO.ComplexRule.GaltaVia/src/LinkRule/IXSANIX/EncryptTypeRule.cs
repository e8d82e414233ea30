/*
 * Keeps two dependent parameters (WithoutE2EEIndicator and Roip) in step with the encryption
 * settings of the IXSANIX product. If the group-level encryption type or the encryption type in
 * any block row is not "0", both dependents are disabled and, together with RoipNb, reset to "0".
 * Otherwise both are enabled. A value change that sets RoipNb to "1" does the reverse: it clears
 * the encryption values and skips the enable check.
 */
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// IXSANIX /// Ringdown Encryption 
    /// 关联规则
    /// </summary>
    public class EncryptTypeRule : ComlpexRuleBase
    {
        /// <summary>
        /// 产品类型
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        /// <summary>
        /// 关联类型
        /// </summary>
        public override int GetLinkType()
        {
            return 2059;
        }
        /// <summary>
        /// 被动方规则
        /// </summary>
        protected override System.Collections.Generic.ICollection<ParamBase> AppliedPassivityParamRule(System.Collections.Generic.ICollection<ParamBase> initiativeParamBases, System.Collections.Generic.ICollection<ParamBase> passivityParamBases, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            // Any null or empty input, or a missing template, returns null instead of the passive
            // list; the template is needed to find the block table that holds the per-row
            // encryption types.
            if (initiativeParamBases == null || initiativeParamBases.Any() == false || passivityParamBases == null || passivityParamBases.Any() == false || relation == null || template == null)
            {
                return null;
            }
            // Relation slots are matched by Index: initiative 0 is encryptType, 1 is
            // DynamicGroupEncryptType and 2 is RoipNb; passive 0 is WithoutE2EEIndicator and 1 is
            // Roip.
            var encryptType = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0);
            var encryptTypePB = initiativeParamBases.FirstOrDefault(x => x.Id == encryptType.ParamId);

            var block = BlockDataFactory.Instance.FindBlockData(encryptType.BlockId, template);

            var DynamicGroupEncryptType = relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index);
            var DynamicGroupEncryptTypePB = initiativeParamBases.FirstOrDefault(x => x.Id == DynamicGroupEncryptType.ParamId);

            var WithoutE2EEIndicator = relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 0);
            var WithoutE2EEIndicatorPB = passivityParamBases.FirstOrDefault(x => x.Id == WithoutE2EEIndicator.ParamId);

            var Roip = relation.PassivityParamCollection.FirstOrDefault(e => 1 == e.Index);
            var RoipPB = passivityParamBases.FirstOrDefault(x => x.Id == Roip.ParamId);

            var RoipNb = relation.InitiativeParamCollection.FirstOrDefault(e => 2 == e.Index);
            var RoipNbPB = initiativeParamBases.FirstOrDefault(x => x.Id == RoipNb.ParamId);

            if (args is CommonBase.BaseDefine.ValueChangedArgs)
            {
                var cap = args as CommonBase.BaseDefine.ValueChangedArgs;
                // Setting RoipNb to "1" wins: the group value and every row's encryption type are
                // written as "0" through SetRamValue, and the method returns at once without
                // running the enable logic below.
                if (cap.CurrentParamBase.Id == RoipNb.ParamId && cap.CurrentParamBase.Value == "1")
                {
                    DynamicGroupEncryptTypePB.SetRamValue("0");
                    // 3.1.3 Ringdown Trunk 清除           
                    foreach (var blockRow in block.Table.RowParams)
                    {
                        blockRow.GetParamByParamId(encryptTypePB.Id).SetRamValue("0");
                    }
                    return passivityParamBases;
                }
            }

            //(3.1.34 Without E2EE Indicator 和 3.1.36 roip 根据联动调整 范围 value)
            var Enable = true;

            // Enable stays true only when the group value and every row's encryption type are "0";
            // for example, a single row holding "2" is enough to disable both dependents.
            if (DynamicGroupEncryptTypePB.Value != "0")
            {
                Enable = false;
            }
            else if (block.Table.RowParams.Count > 0 && block.Table.RowParams.Any(r => r.GetParamByParamId(encryptTypePB.Id).Value != "0"))
            {
                Enable = false;
            }
            if (Enable == true)
            {
                WithoutE2EEIndicatorPB.Enable = true;
                RoipPB.Enable = true;
            }
            else
            {
                // Disabling also zeroes RoipNb, so after this rule runs, RoipNb "1" and a non-zero
                // encryption type do not stand together.
                WithoutE2EEIndicatorPB.Enable = false;
                WithoutE2EEIndicatorPB.Value = "0";
                RoipPB.Enable = false;
                RoipPB.Value = "0";
                RoipNbPB.Value = "0";
            }
            return passivityParamBases;

        }
    }
}
