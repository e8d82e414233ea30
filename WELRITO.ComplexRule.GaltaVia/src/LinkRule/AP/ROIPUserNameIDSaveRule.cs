/*
 * Copies the display value of a linked initiative parameter into a passive parameter when values
 * are saved through an import. Any other update source leaves the parameters untouched. The lookup
 * matches ROIPUserNameIDRule, but the trigger is different, nothing is disabled when args is
 * missing, and the rule does not check which parameter changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.DataBaseService;

namespace WELRITO.ComplexRule.LinkRule.AP
{
    /// <summary>
    /// ROIP User Name变化但ID不变的互动
    /// </summary>
    public class ROIPUserNameIDSaveRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IP322;
        }

        public override int GetLinkType()
        {
            return (int)ComplexRuleType.ROIPUserNameIDSaveRule;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //如果互动参数Collection为空或者没有互动参数
            if (initiativeParamBases == null ||
                passivityParamBases == null ||
                relation == null ||
                template == null
               )
            {
                return null;
            }

            // Null args, or any source other than Import_ValueSave, returns null before any
            // lookup.
            if (args == null || args.Source != UpdateSource.Import_ValueSave)
            {
                return null;
            }

            //互动参数
            var initial = initiativeParamBases.FirstOrDefault(x => x.Id
                == relation.InitiativeParamCollection.FirstOrDefault(p => p.Index == 0).ParamId);

            //被动参数
            var passity = passivityParamBases.FirstOrDefault(x => x.Id
                == relation.PassivityParamCollection.FirstOrDefault(p => p.Index == 0).ParamId);

            // The initiative and passive parameters are those with the ids at index 0 of the link;
            // if either is missing, the rule stops.
            if (initial == null || passity == null)
            {
                return null;
            }
            if (args.Source == UpdateSource.Import_ValueSave)
            {
                // Each matching import save overwrites the passive value with the initiative
                // UiValue.
                string strThroughtValue = initial.UiValue;
                passity.SetRamValue(strThroughtValue,false);
            }
            return passivityParamBases;
        }
    }
}
