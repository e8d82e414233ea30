/*
 * Applies a complex rule for the LORBENO product, link type 4027, deciding which passive
 * parameters a relation affects. Null or empty input returns null. Init modes run the one-call row
 * init rule through OneCallHelper, and return the passive parameters only when the source is
 * Special. User-sourced value changes run the value-changed rule and return a copy of all passive
 * parameters.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;

namespace WELRITO.ComplexRule
{
    public class LorbenoOneCallFolderIndexRule : ComlpexRuleBase
    {
        /// <summary>
        /// Values are compared with relation.Mode as ints, so declaration order sets them: 0 and 1
        /// are init modes, 2 and 3 value-changed modes.
        /// </summary>
        private enum RelationMode
        {
            DRANONOInit,
            DMOInit,
            DRANONOValueChanged,
            DMOValueChanged
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.LORBENO;
        }

        public override int GetLinkType()
        {
            return 4027;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
                                                                                ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            if (relation.Mode == (int)RelationMode.DRANONOInit || relation.Mode == (int)RelationMode.DMOInit)// 模板或网元初始化
            {
                var relationsMode = relation.Mode == (int)RelationMode.DMOInit ? Mode.Element : Mode.Template;
                // With no args the init rule still runs, but the method falls through and returns
                // null.
                if (args == null)
                {
                    OneCallHelper.AppliedOnCallRowInitRule(template, relationsMode);
                }
                else if (args.Source == UpdateSource.Special)
                {
                    OneCallHelper.AppliedOnCallRowInitRule(template, relationsMode);
                    return passivityParamBases;
                }
            }
            else if (args.Source == UpdateSource.User)
            {
                // DMO modes act on the element and DRANONO modes on the template.
                var relationsMode = relation.Mode == (int)RelationMode.DMOValueChanged ? Mode.Element : Mode.Template;
                OneCallHelper.AppliedOnCallRowValueChangedRule(args, template, relationsMode);

                var bsArgs = args as RowValueChangedArgs;
                var paramId = bsArgs.ParamId;

                // Builds a new list, so three passive parameters yield a separate three-item
                // collection rather than the input itself.
                List<ParamBase> resultDbParams = new List<ParamBase>();
                passivityParamBases.ToList().ForEach(x =>
                {
                    resultDbParams.Add(x);
                });

                return resultDbParams;
            }

            return null;
        }
    }
}
