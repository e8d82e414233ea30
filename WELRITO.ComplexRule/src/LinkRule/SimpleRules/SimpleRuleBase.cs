/*
 * Runs the configured Simple rules as a link rule. A full refresh initializes them for the
 * template. A parameter value change applies them for that parameter. A row value change applies
 * them for that row, either normally or as the destroy pass. CalculateTableRulePattern has to run
 * before AppliedPassivityParamRule, because the flag it sets decides whether a refresh without
 * args runs the init pass.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.ComplexRule.Helpers.SimpleRule;
using WELRITO.Config;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule.SimpleRules
{
    public class SimpleRuleBase : ComlpexRuleBase
    {
        /// <summary>
        /// True after a row value-change event; it is read only when args are null.
        /// </summary>
        private bool _isTableUpdate;

        public override int GetLinkType()
        {
            return 9000;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.None;
        }

        /// <summary>
        /// Sets the flag read by the next AppliedPassivityParamRule; a row value change
        /// suppresses the init pass there.
        /// </summary>
        public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs e)
        {
            if (e != null && e.Source == UpdateSource.RowValueChanged)
            {
                _isTableUpdate = true;
            }
            else
            {
                _isTableUpdate = false;
            }
        }


        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, 
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // The passivity parameters are not used; the result comes only from SimpleRuleHelper.
            if (initiativeParamBases == null || relation == null || template == null)
            {
                return null;
            }
            // The list stays empty and is returned empty when no branch below runs, such as a
            // refresh after a row change or an event from another source.
            List<ParamBase> paramBases = new List<ParamBase>();
            if (args == null)
            {
                if (!_isTableUpdate)
                {
                    //Init Template
                    paramBases = SimpleRuleHelper.InitSimpleRules(template, true);
                }
            }
            else if (args.Source == UpdateSource.ValueChanged)
            {
                // Value-change args are expected to be ValueChangedArgs; any other type gives
                // null here and the next line throws.
                ValueChangedArgs changedArgs = args as ValueChangedArgs;
                ParamBase parambase = changedArgs.CurrentParamBase;
                InitiativeParam inParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.ParamId == parambase.Id) ;
                paramBases = SimpleRuleHelper.ApplySimpleRule(template, parambase);
            }
            else if (args.Source == UpdateSource.RowValueChanged)
            {


                // Row value-change args are expected to be RowValueChangedArgs, and the column must
                // exist in CurrentRow.
                RowValueChangedArgs changedArgs = args as RowValueChangedArgs;
                ParamBase parambase = changedArgs.CurrentRow.GetParamByParamId(changedArgs.ParamId);
                // If the row's current value differs from ChangedValue, the normal rules run; if
                // it equals it, the destroy rules run, selected by the last argument.
                if (!parambase.Value.Equals(changedArgs.ChangedValue))
                {
                    //执行普通Simple规则
                    paramBases = SimpleRuleHelper.ApplySimpleRule(template, changedArgs.CurrentRow, parambase);
                    
                }
                else
                {
                    //执行destory规则
                    paramBases = SimpleRuleHelper.ApplySimpleRule(template, changedArgs.CurrentRow, parambase, true);
                }
            }

            return paramBases;
        }


    }
}
