/*
 * Shows a caution message when a row value change leaves that row's configured param (initiative
 * Index 0) nonzero, and returns that param; every other case returns null with no message.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.XPTLinkRule
{
    public class EncryptCaution : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2083;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || !initiativeParamBases.Any() || passivityParamBases == null || !passivityParamBases.Any() || relation == null)
            {
                return null;
            }
            if (args == null)
            {
                return null;
            }
            if (args.Source != UpdateSource.RowValueChanged)
            {
                return null;
            }
            var rowCC = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var rowValueChangedArgs = args as RowValueChangedArgs;
            var rowCCPb = rowValueChangedArgs.CurrentRow.GetParamByParamId(rowCC.ParamId);
            // The message uses the param's Chinese alias when the current language is zh-CN and
            // its English alias otherwise; the alias and the value fill the first two placeholders
            // of the EncryptKey text.
            string localaleIndex = LanguagePackage.CurrentLanguageType == "zh-CN" ? rowCCPb.AliasCn : rowCCPb.AliasEn;
            if (rowCCPb.Value.Equals("0"))
            {
                return null;
            }
            var eventArgs = new MessageEventArgs(string.Format(LanguagePackage.FindKey("EncryptKey"), localaleIndex, rowCCPb.Value), MessageTypeEnum.Caution);
            OnMessageHandler(eventArgs);
            // Only the changed row's param is returned, not the passive params passed in.
            return new List<ParamBase> { rowCCPb };
        }
    }
}
