/*
 * During calls made without source args, clears the HadDefaultValue flag on a model-number
 * parameter and on a pair of R and T parameters in the digital and analog channel tables.
 * AppliedPassivityParamRule handles the model-number parameter among the initiative parameters.
 * SetDigitalChannelShowDefaultValue and SetAnalogChannelShowDefaultValue each find their R and T
 * relation entries by Index and look up the block from the R entry. Each then passes both entries
 * to SetHadShowDefaultValue, which clears the flag on the row template and on every row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule
{
    /// <summary>
    /// 关联规则   PDC机箱型号改变时隐藏默认值规则
    /// </summary>
    public class HideDefaultValueRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return (int)ComplexLinkRule.PDC机箱型号改变时隐藏默认值规则;
        }

        /// <summary>
        /// 是否适用PDC
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PDC;
        }

        protected override System.Collections.Generic.ICollection<ParamBase> AppliedPassivityParamRule(System.Collections.Generic.ICollection<ParamBase> initiativeParamBases, System.Collections.Generic.ICollection<ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            if(initiativeParamBases == null || !initiativeParamBases.Any() || relation == null || template == null)
            {
                return null;
            }

            // Any call carrying args is ignored; only argument-less calls clear the flags.
            if(args != null)
            {
                return null;
            }

            var modelNameConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (Int32)SRelationType.PDCFramModelNumberPointFieldRule);
            // A relation without the model-number entry skips this step but still processes both
            // channel tables.
            if(modelNameConfig != null)
            {
                var tynp = initiativeParamBases.FirstOrDefault(p => p.Id == modelNameConfig.ParamId);
                tynp.HadDefaultValue = false;
            }

            // The two channel tables are handled one after the other, and each returns on its own
            // if its block or table is absent.
            SetDigitalChannelShowDefaultValue(relation, template);
            SetAnalogChannelShowDefaultValue(relation, template);

            // Null is returned on success as well as on every early exit, so the result never
            // carries parameters.
            return null;
        }

        private void SetDigitalChannelShowDefaultValue(ComplexLink relation, TemplateBase template)
        {
            var shieldingR = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (Int32)SRelationType.ShieldingRLineSourceRMyTarget);
            var shieldingT = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (Int32)SRelationType.ShieldingRLineSourceTMyTarget);
            // The block comes from the R entry, and the T entry's parameter is looked up in that
            // same block.
            var block = BlockDataFactory.Instance.FindBlockData(shieldingR.BlockId, template);
            if (block == null || block.Table == null || block.Table.RowParams == null) return;

            SetHadShowDefaultValue(shieldingR, shieldingT, block);
        }

        private void SetAnalogChannelShowDefaultValue(ComplexLink relation, TemplateBase template)
        {
            var shieldingR = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (Int32)SRelationType.ShieldingRLineSourceRMyTarget_模拟);
            var shieldingT = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (Int32)SRelationType.ShieldingRLineSourceTMyTarget_模拟);
            var block = BlockDataFactory.Instance.FindBlockData(shieldingR.BlockId, template);
            if (block == null || block.Table == null || block.Table.RowParams == null) return;
            
            SetHadShowDefaultValue(shieldingR, shieldingT, block);
        }

        private void SetHadShowDefaultValue(PassivityParam rx, PassivityParam tx, BlockData block)
        {
            // A missing R or T entry leaves the whole block untouched, including the row template.
            if (rx == null || tx == null) return;
            //模板
            var Rp = block.Table.DataTemplate.GetParamList().FirstOrDefault(x => x.Id == rx.ParamId);
            Rp.HadDefaultValue = false;
            var Tp = block.Table.DataTemplate.GetParamList().FirstOrDefault(x => x.Id == tx.ParamId);
            Tp.HadDefaultValue = false;
            //行
            foreach (var row in block.Table.RowParams)
            {
                var r = row.GetParamByParamId(rx.ParamId);
                r.HadDefaultValue = false;
                var t = row.GetParamByParamId(tx.ParamId);
                t.HadDefaultValue = false;
            }
        }
    }
}
