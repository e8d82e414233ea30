/*
 * Warns when a status value edited on the form duplicates the value of another initiative
 * parameter in the same link, and then overwrites the edited parameter's Value with
 * args.ChangedValue. Only FormSetEvetChanged events are handled. The passivity collection is
 * returned as received whether or not a clash was found.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    /// <summary>
    /// MPT34参数-状态短信规则
    /// </summary>
    public class MPTStatusCodeRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }
        public override int GetLinkType()
        {
            return (int)LinkType.MPT34.LinkType.MPT_StatusValue;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || args == null || template == null)
                return null;

            // Any other update source, including table edits, returns null and performs no
            // duplicate check.
            if (args.Source != UpdateSource.FormSetEvetChanged)
                return null;

            ValueChangedArgs valueChangeArg = args as ValueChangedArgs;

            ParamBase init1 = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(p => p.Index == 0).ParamId);
            ParamBase init2 = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(p => p.Index == 1).ParamId);
            ParamBase init3 = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(p => p.Index == 2).ParamId);

            ParamBase init5 = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(p => p.Index == 4).ParamId);
            ParamBase init4 = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(p => p.Index == 3).ParamId);

            List<ParamBase> list = new List<ParamBase>() { valueChangeArg.CurrentParamBase };

            // The edited parameter is excluded so it is not compared with itself. The first other
            // parameter whose Value is string-equal is the clash; with values "3", "3", "7" and
            // the first one edited, the second is the clash.
            var fallValue = initiativeParamBases.Except(list).FirstOrDefault(x => x.Value.Equals(valueChangeArg.CurrentParamBase.Value));

            if (fallValue != null)
            {
                // The two aliases fill the placeholders of the CantEqual text. They come from
                // AliasCn only when the current language is "zh-CN", otherwise from AliasEn.
                string currAlias = LanguagePackage.CurrentLanguageType == "zh-CN" ? valueChangeArg.CurrentParamBase.AliasCn : valueChangeArg.CurrentParamBase.AliasEn;
                string fgalsaRexs = LanguagePackage.CurrentLanguageType == "zh-CN" ? fallValue.AliasCn : fallValue.AliasEn;

                MessageEventArgs msg = new MessageEventArgs(string.Format(LanguagePackage.FindKey("CantEqual"), currAlias, fgalsaRexs), MessageTypeEnum.Warn);
                OnMessageHandler(msg);

                // The overwrite follows the warning, so the message names the clashing aliases
                // before the value changes.
                valueChangeArg.CurrentParamBase.Value = valueChangeArg.ChangedValue;
            }
            return passivityParamBases;
        }
    }
}
