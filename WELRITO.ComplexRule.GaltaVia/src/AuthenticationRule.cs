/*
 * Applies a linkage rule that locks or unlocks one passive parameter according to three active
 * parameters. The rule picks these parameters by the fixed Index positions configured in a
 * ComplexLink. It overrides the AppliedPassivityParamRule hook of ComlpexRuleBase. The active
 * Index 2 value acts as a gate, the visibility of Index 0 forces the passive value, and otherwise
 * Index 1 decides enablement. The passive ParamBase is changed in place and the same collection is
 * returned, or null when the rule stops early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 警用鉴权别号网络域控制
    /// </summary>
    public class AuthenticationRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return (int)LinkType.PoliceAuthenticationRule;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.SiteSystem;
        }

        /// <summary>
        /// Applieds the passivity param rule.
        /// </summary>
        /// <param name="initiativeParamBases">当前字段主动查找到的参数值.Item1:参数表索引；Item2：参数域；Item3：参数值；</param>
        /// <param name="passivityParamBases">联动字段查找到的对应参数.Item1:参数表索引；Item2：参数域；Item3：参数值；</param>
        /// <param name="relation">复合规则</param>
        /// <param name="args">输入参数.基类中含数据来源信息</param>
        /// <param name="template"></param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any null or empty input ends the rule with null, so no passive parameter is touched.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
                return null;

            // 1.域检测模式
            var firstConfig = relation.InitiativeParamCollection.Find(e => e.Index == 0);
            // Each active parameter is the one whose Id equals the ParamId configured at a fixed
            // Index in InitiativeParamCollection: Index 0, 1 and 2 give the first, second and
            // third parameter.
            var firstParam = initiativeParamBases.ToList().Find(x => x.Id == firstConfig.ParamId);
            // 2.警用号码检测模式
            var secondConfig = relation.InitiativeParamCollection.Find(e => e.Index == 1);
            var secondParam = initiativeParamBases.ToList().Find(x => x.Id == secondConfig.ParamId);
            // 3.查找域呼叫开关
            var threeConfig = relation.InitiativeParamCollection.Find(e => e.Index == 2);
            var threeParam = initiativeParamBases.ToList().Find(x => x.Id == threeConfig.ParamId);

            var passiveConfig = relation.PassivityParamCollection.Find(e => e.Index == 0);
            var passiveParam = passivityParamBases.ToList().Find(x => x.Id == passiveConfig.ParamId);

            // A third parameter value of "0" returns null before any change, so the passive
            // parameter keeps its current state.
            if (threeParam.Value == "0")
                return null;
            // Visibility of the first parameter takes priority over the second; when it is visible
            // the passive value is forced to "1" and locked.
            if (firstParam.Visiable)
            {
                passiveParam.Value = "1";
                passiveParam.Enable = false;
            }
            else if (secondParam.Visiable)
            {
                // Only on this path does the second parameter's value matter: "2" enables the
                // passive parameter, and any other value disables it without changing its value.
                // If neither parameter is visible, nothing changes but the collection is still
                // returned.
                passiveParam.Enable = secondParam.Value == "2";
            }

            return passivityParamBases;
        }
    }
}
