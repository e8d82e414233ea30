/*
 * Sets the input form of passivity params for G2 link type 4012. Params whose ids are among the
 * relation's initiative param ids become value text boxes limited to digits, '*', '#' and '+', and
 * their input method cannot be changed. CalculateRulePattern sets RulePattern, and when it becomes
 * REQ_INIT_DB the param rule makes no change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.Config;

namespace WELRITO.ComplexRule
{
    public class NumberLimitRule : ComlpexRuleBase
    {
        private const string _regexString = @"^[0-9*#+]+$";
        private const bool _canChangeInputMethod = false;

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2;
        }

        public override int GetLinkType()
        {
            return 4012;
        }

        /// <summary>
        /// RulePattern starts as REQ_DONE. It becomes REQ_INIT_DB only when the changed param is
        /// one of the relation's initiative params and its new value differs from the param's
        /// current Value.
        /// </summary>
        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            this.RulePattern = (int)eREQUST_TYPE.REQ_DONE;
            if (relation == null || e == null)
                return;
            InitiativeParam preParam = relation.InitiativeParamCollection.Where(x => x.ParamId == e.CurrentParamBase.Id).FirstOrDefault();
            if (preParam == null)
                return;
            ParamBase dbParam = e.CurrentParamBase;
            if (!e.ChangedValue.Equals(dbParam.Value))
                this.RulePattern = (int)eREQUST_TYPE.REQ_INIT_DB;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
                return null;

            // Under REQ_INIT_DB nothing is reformatted and null is returned.
            if (this.RulePattern == (int)eREQUST_TYPE.REQ_INIT_DB)
                return null;

            var initiativeParam = relation.InitiativeParamCollection.Select(x => x.ParamId).ToList();
            if (initiativeParam == null)
                return null;

            // Only passive params that share an id with an initiative param are changed, but the
            // whole passivity collection is returned.
            var passivityParams = passivityParamBases.Where(x => initiativeParam.Contains(x.Id)).Distinct().ToList();
            if (passivityParams == null)
                return null;
            passivityParams.ForEach(x => 
            {
                x.SetUiType(ParamUiType.ValueTextBox);
                x.RegexString = _regexString;
                x.CanChangeInputMethod = _canChangeInputMethod;
            });           
            return passivityParamBases;
        }
    }
}
