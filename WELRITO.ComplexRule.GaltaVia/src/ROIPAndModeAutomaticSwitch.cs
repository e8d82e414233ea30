/*
 * Shows a localized "CantOpen" message when the user edits one of two linked parameters while both
 * of them hold "1". The rule only acts on immediate value edits. Other update sources, and missing
 * or empty inputs, yield null. After the check it hands back the edited parameter as the single
 * linked result.
 */
namespace WELRITO.ComplexRule
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WELRITO.Data.BusinessData;
    using WELRITO.Config;
    using WELRITO.DataManager;
    using DotNet.Language;
    using CommonBase.BaseDefine;

    public class ROIPAndModeAutomaticSwitch : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2084;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.ROSET;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null)
            {
                return null;
            }

            if (!initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            if (args == null)
            {
                return null;
            }

            if (args.Source != UpdateSource.ImmediatelyValue)
            {
                return null;
            }

            ValueChangedArgs e = args as ValueChangedArgs;
            // The relation's initiative entries are matched by Index. Index 1 names the parameter
            // looked up here and Index 0 the one below. Both are searched in initiativeParamBases,
            // so both must be present there.
            var initiativeParamBase = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 1).ParamId);
            // The Chinese alias is used only when the current language is exactly "zh-CN". Any
            // other language falls back to the English alias.
            string initiativeParamName = DotNet.Language.LanguagePackage.CurrentLanguageType == "zh-CN" ? initiativeParamBase.AliasCn : initiativeParamBase.AliasEn;
            var passivityParamBase = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 0).ParamId);
            string passivityParamName = DotNet.Language.LanguagePackage.CurrentLanguageType == "zh-CN" ? passivityParamBase.AliasCn : passivityParamBase.AliasEn;
            // The two branches differ only in which parameter was edited, and that decides the
            // order of names in the message: the edited one fills the first placeholder. Values
            // are compared with the exact string "1", so "01" or " 1" does not match.
            if (e.CurrentParamBase.Id.Equals(initiativeParamBase.Id) && initiativeParamBase.Value.Equals("1") && passivityParamBase.Value.Equals("1"))
            {
                var msg = string.Format(LanguagePackage.FindKey("CantOpen"), initiativeParamName, passivityParamName);
                MessageEventArgs messageEventArgs = new MessageEventArgs(msg, MessageTypeEnum.NoType);
                this.OnMessageHandler(messageEventArgs);
                // This write happens only when the message fires; otherwise the parameter is
                // returned as it stands.
                e.CurrentParamBase.SetRamValue(e.ChangedValue);
            }
            else if (e.CurrentParamBase.Id.Equals(passivityParamBase.Id) && initiativeParamBase.Value.Equals("1") && passivityParamBase.Value.Equals("1"))
            {
                var msg = string.Format(LanguagePackage.FindKey("CantOpen"), passivityParamName, initiativeParamName);
                MessageEventArgs messageEventArgs = new MessageEventArgs(msg, MessageTypeEnum.NoType);
                this.OnMessageHandler(messageEventArgs);
                e.CurrentParamBase.SetRamValue(e.ChangedValue);
            }

            // Every immediate edit that passes the guards reaches this line, whether or not the
            // message was shown, so the caller gets a one-element list.
            return new List<ParamBase> { e.CurrentParamBase };
        }
    }
}
