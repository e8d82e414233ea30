/*
 * For link 2082 on IXSANIX, fills the province number-prefix passivity param from the radio ID
 * initiative param. This happens only when the dial-rules value is "1" or "2". One specific radio
 * ID gets the fixed value "65535", and any other ID is looked up through QEUProvinceNPHelper. The
 * rule returns null whenever nothing applies, the lookup fails or the value is already current,
 * and returns the passivity collection only after writing a value.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;

using WELRITO.Data;
using WELRITO.Config;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.Special;
using WELRITO.ComplexRule.Helpers;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// ENS专属：当拨号方式是RadioID拨号时，限制省网拨号字头
    /// </summary>
    [Export(typeof(IRule))]
    class QEUProvinceNPRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2082;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || !initiativeParamBases.Any()
                || passivityParamBases == null || !passivityParamBases.Any()
                || relation == null)
            {
                return null;
            }

            // Slot 0 of the initiative side is the dial-rules param, slot 1 is the radio ID, and
            // passivity slot 0 is the prefix target.
            InitiativeParam dialRulesParamCofig = relation.InitiativeParamCollection.Where(x => x.Index == 0).FirstOrDefault();
            InitiativeParam radioIDParamCofig = relation.InitiativeParamCollection.Where(x => x.Index == 1).FirstOrDefault();
            PassivityParam provinceNPParamCofig = relation.PassivityParamCollection.Where(x => x.Index == 0).FirstOrDefault();

            if (dialRulesParamCofig == null || radioIDParamCofig == null || provinceNPParamCofig == null) { return null; }

            ParamBase dialRulesParamBase = initiativeParamBases.FirstOrDefault(p => p.Id == dialRulesParamCofig.ParamId);
            ParamBase radioIDParamBase = initiativeParamBases.FirstOrDefault(p => p.Id == radioIDParamCofig.ParamId);
            ParamBase QEUForProvinceNPParamBase = passivityParamBases.FirstOrDefault(p => p.Id == provinceNPParamCofig.ParamId);

            if (dialRulesParamBase == null || radioIDParamBase == null || QEUForProvinceNPParamBase == null) { return null; }
            // Only dial-rules values "1" and "2" continue. Any other value leaves the prefix
            // untouched.
            if (!dialRulesParamBase.Value.Equals("1") && !dialRulesParamBase.Value.Equals("2")) { return null; }

            //本方案中，其他变化不在关联范围内
            if (args == null) { return null; }

            //当前拨号方式radioId与省网拨号字头有特殊对应关系的，特殊取值：
            if (radioIDParamBase.UiValue.Equals("33389549")) { QEUForProvinceNPParamBase.Value = "65535"; return passivityParamBases; }

            //默认拨号字头
            int provinceNP = QEUProvinceNPHelper.Instance.GetProvinceNP(radioIDParamBase.UiValue);

            // A negative result from the helper is treated as "no prefix for this radio ID", and
            // nothing is written.
            if (provinceNP < 0) { return null; }

            string np = provinceNP.ToString();
            // Comparing as strings avoids a redundant write. Example: a lookup of 12 against an
            // existing UiValue "12" returns null.
            if (QEUForProvinceNPParamBase.UiValue.Equals(np)) { return null; }
            // This goes through SetUIValue rather than assigning Value directly, unlike the
            // fixed-value branch above.
            QEUForProvinceNPParamBase.SetUIValue(np, false);
            return passivityParamBases;
        }

    }
}
