/*
 * Keeps the upper bound of a passive numeric parameter in step with an initiative parameter. When
 * the initiative value is "1" the bound is 16777214; otherwise it is 16777215. On a load pass
 * (null args) every initiative entry of the relation is paired with the passive parameter at the
 * same relation index. On a UI edit only the edited parameter's pair is handled. ChangeRange
 * performs the check and then applies the range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using CommonBase.BaseDefine;
using WELRITO.DataManager;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    public class DRANONOEmgEmgStatusMsg : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4259;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.P03;
        }
        /// <summary>
        /// If the passive value already exceeds the new bound, ChangeRange raises an error and
        /// resets the value to DefaultValue, and only then applies the range. Example: initiative
        /// "1" and passive "16777215" give 16777215 &gt; 16777214, so the error fires, the default
        /// is restored, and the range becomes 0..16777214. Convert.ToInt32 turns a null string into
        /// 0, but it throws on non-numeric text.
        /// </summary>
        private void ChangeRange(ParamBase currentPb, ParamBase passivityparam)
        {
            // The alias used in the message follows the UI language: the Chinese alias for
            // "zh-CN", the English alias otherwise.
            string name = LanguagePackage.CurrentLanguageType == "zh-CN" ? passivityparam.AliasCn : passivityparam.AliasEn;
            if (currentPb.Value == "1")
            {
                if (Convert.ToInt32(passivityparam.Value) > 16777214)
                {
                    MessageEventArgs e = new MessageEventArgs(name + " " + string.Format(LanguagePackage.FindKey("OutRange")), MessageTypeEnum.Error);
                    this.OnMessageHandler(e);
                    passivityparam.Value = passivityparam.DefaultValue;
                }
                SetParamBaseRangeService(passivityparam, this.GetRangeString(0, 16777214, null, null));
            }
            else
            {
                if (Convert.ToInt32(passivityparam.Value) > 16777215)
                {
                    MessageEventArgs e = new MessageEventArgs(name + " " + string.Format(LanguagePackage.FindKey("OutRange")), MessageTypeEnum.Error);
                    this.OnMessageHandler(e);
                    passivityparam.Value = passivityparam.DefaultValue;
                }
                SetParamBaseRangeService(passivityparam, this.GetRangeString(0, 16777215, null, null));

            }
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            if (args == null)
            {
                // On a load pass, every initiative/passive pair is checked, so all ranges are set
                // at once.
                foreach (InitiativeParam InitiativeParam in relation.InitiativeParamCollection)
                {
                    ParamBase currentPb = initiativeParamBases.FirstOrDefault(x => x.Id == InitiativeParam.ParamId);
                    ParamBase passivityparam = GetPassivityPbByRelationIndex(relation, passivityParamBases, InitiativeParam.Index);
                    ChangeRange(currentPb, passivityparam);
                }
            }
            else if (args.Source == UpdateSource.UiSource)
            {
                ValueChangedArgs vargs = args as ValueChangedArgs;
                ParamBase currentPb = vargs.CurrentParamBase;
                // If the edited parameter is not an initiative entry of this relation, relation1
                // is null and nothing changes.
                InitiativeParam relation1 = relation.InitiativeParamCollection.FirstOrDefault(x => x.ParamId == currentPb.Id);
                if (relation1 != null)
                {
                    // The pairing is positional: the initiative entry's Index is used directly as
                    // the passive relation index.
                    int passivityindex = relation1.Index;
                    ParamBase passivityparam = GetPassivityPbByRelationIndex(relation, passivityParamBases, passivityindex);
                    ChangeRange(currentPb, passivityparam);

                }

            }
            return passivityParamBases;
        }


    }
}
