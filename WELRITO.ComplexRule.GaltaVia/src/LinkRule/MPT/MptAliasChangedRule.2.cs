/*
 * Checks whether the alias value on a link is already used in another row of the same block table.
 * It sets or clears an attach-information error on that parameter to match.
 * AppliedPassivityParamRule finds the alias through the passivity configuration at index 0 and
 * hands the table search to IsInTable. It changes only the parameter's validation state and always
 * returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    public class MptAliasChangedRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 8007;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT1343;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            List<ParamBase> ret=new List<ParamBase>();
            //当附加信息为alias时，验证alias是否发生重复。
            if (initiativeParamBases == null || passivityParamBases == null||template==null || relation == null||args==null)
            {
                return ret;
            }
            // The passivity entry at index 0 supplies two things: the parameter id looked up among
            // the initiative parameters, and the block that IsInTable searches.
            var aliasConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            if (aliasConfig == null || !initiativeParamBases.Any(x => x.Id == aliasConfig.ParamId))
            {
                return ret;
            }
            var aliasBase = initiativeParamBases.FirstOrDefault(x => x.Id == aliasConfig.ParamId);
            // Only parameters flagged for duplication checking are examined; all others keep their
            // current validation state.
            if (aliasBase.IsDuplication)
            {
               bool isDup= IsInTable(template,aliasConfig,aliasBase);
               if (isDup)
               {
                   aliasBase.SetValidateResult(ErrorTypeEnum.AttachInfoError);
               }
               else
               {
                   // The error is cleared only when it is the type this rule sets, so errors
                   // raised by other validations are kept.
                   if (aliasBase.ValidationResult.ErrorType == ErrorTypeEnum.AttachInfoError)
                   {
                       aliasBase.SetValidateResult(ErrorTypeEnum.NoError);
                   }
               }
            }
            return ret;
        }

        private bool IsInTable(TemplateBase template,PassivityParam passivityParam,ParamBase currentPb)
        {
            var block = BlockDataFactory.Instance.FindBlockData(passivityParam.BlockId, template);
            // A missing block or table counts as no duplicate, which lets an existing
            // attach-information error be cleared.
            if (block == null || block.Table == null)
            {
                return false;
            }

            // Takes the configured parameter from every row and drops entries equal to the current
            // one so it does not match itself. The remaining values are then compared as strings:
            // rows "A", "B" and the current "A" give false, while a second row holding "A" gives
            // true.
            var pbs = block.Table.RowParams.Select(x => x.GetParamByParamId(passivityParam.ParamId));
            var pbs2 = pbs.Except(new List<ParamBase> { currentPb });
            IEnumerable < string > pbsStr= pbs2.Select(x => x.Value);
            if (pbsStr .Contains(currentPb.Value))
            {
                return true;
            }
            return false;
        }
    }
}
