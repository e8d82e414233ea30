/*
 * Rule type 3011 for Frame products stores the latest value-change arguments and changes no
 * parameters.
 */
using System.Collections.Generic;
using WELRITO.Config;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using DotNet.Language;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    public class TrunkRadioIDRule : ComlpexRuleBase
    {
        /// <summary>
        /// Set by CalculateRulePattern to the most recent ValueChangedArgs it received.
        /// </summary>
        private ValueChangedArgs _args;
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Frame;
        }
        public override int GetLinkType()
        {
            return 3011;
        }
        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            _args = e;
        }
        /// <summary>
        /// Returns null on every call, so this rule updates no passive parameter.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            return null;
        }
    }

    
}
