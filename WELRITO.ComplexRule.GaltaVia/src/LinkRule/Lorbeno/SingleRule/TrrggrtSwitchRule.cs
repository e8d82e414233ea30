/*
 * Enables or disables a passive switch parameter from the value of an initiative switch, for link
 * type 4258 of the LORBENO product. Both parameters are found by the ParamId set at index 0 of the
 * relation's initiative and passive collections. A value of "0" disables the passive parameter
 * and, when args are given, also sets its RAM value to "0". A value of "1" enables it, and any
 * other value leaves it as it is. SerialNumber 1 sets where the rule falls in the rule order.
 */
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    /// <summary>
    /// 台阶烽第二版式-向上轮次重传开关扩展规则
    /// </summary>
    public class TrrggrtSwitchRule : ComlpexRuleBase
    {
        /// <summary>
        /// 获取联动类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 4258;
        }

        /// <summary>
        /// 获取应用产品
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.LORBENO;
        }

        /// <summary>
        /// 设置规则顺序号
        /// </summary>
        public override void SetSerialNumber()
        {
            SerialNumber = 1;
        }

        /// <summary>
        /// 应用被动联动规则
        /// </summary>
        /// <param name="initiativeParamBases">主动联动参数集合</param>
        /// <param name="passivityParamBases">被动联动参数集合</param>
        /// <param name="relation">联动关系</param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            // A null args also passes this check, so the rule runs when there is no source and
            // when the source is SelfManagerAgent.
            if (args != null && args.Source != CommonBase.BaseDefine.UpdateSource.SelfManagerAgent)
            {
                return null;
            }

            ParamBase param_trrggrtSwitch = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 0).ParamId);
            ParamBase param_upswt = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 0).ParamId);

            // If either configured parameter is missing from the collections passed in, nothing is
            // changed.
            if (param_trrggrtSwitch == null || param_upswt == null)
            {
                return null;
            }

            if (param_trrggrtSwitch.Value.Equals("0"))
            {
                param_upswt.Enable = false;

                // The RAM value is reset only when args are present; a call with null args changes
                // only the Enable flag.
                if (args != null)
                {
                    param_upswt.SetRamValue("0");
                }
            }
            else if (param_trrggrtSwitch.Value.Equals("1"))
            {
                param_upswt.Enable = true;
            }

            // The passive collection is returned even when the initiative value is neither "0" nor
            // "1" and nothing changed.
            return passivityParamBases;
        }
    }
}
