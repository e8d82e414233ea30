/*
 * Keeps each dependent TETRA number within a limit chosen by its driving parameter: 0..16777214
 * when the driver is "1", and 0..16777215 otherwise. Driver and dependent are paired through the
 * driver's relation Index, which selects the passive parameter at the same index. A full refresh
 * checks every pair, while a cell change checks only the edited driver's pair. An out-of-limit
 * value is reported and replaced before the new range is installed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.Config;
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
            return LinkProductType.TETRA;
        }

        /// <summary>
        /// Example: with driver "1" and dependent "16777215", the value exceeds 16777214. An error
        /// naming the dependent's Chinese or English alias (by current language) is raised, the
        /// dependent falls back to its DefaultValue, and its range becomes 0..16777214. With driver
        /// "0" the same value passes and the range is 0..16777215.
        /// </summary>
        private void ChangeRange(ParamBase currentPb,ParamBase passivityparam)
        {
            string aliasName = LanguagePackage.CurrentLanguageType == "zh-CN" ? passivityparam.AliasCn : passivityparam.AliasEn;
            if (currentPb.Value == "1")
            {
                // Convert.ToInt32 parses the stored value as a whole number. Only the upper limit
                // is compared here; the lower bound comes from the range set afterwards.
                if (Convert.ToInt32(passivityparam.Value) > 16777214)
                {
                    string message = aliasName + " " + string.Format(LanguagePackage.FindKey("OutRange"));
                    var evenetargs = new MessageEventArgs(message, MessageTypeEnum.Error);
                    this.OnMessageHandler(evenetargs);
                    passivityparam.Value = passivityparam.DefaultValue;
                }
                this.SetParamBaseRangeService(passivityparam, this.GetRangeString(0, 16777214, null, null));
            }
            else
            {
                if (Convert.ToInt32(passivityparam.Value) > 16777215)
                {
                    string message = aliasName + " " + string.Format(LanguagePackage.FindKey("OutRange"));
                    var evenetargs = new MessageEventArgs(message, MessageTypeEnum.Error);
                    this.OnMessageHandler(evenetargs);
                    passivityparam.Value = passivityparam.DefaultValue;
                }
                this.SetParamBaseRangeService(passivityparam, this.GetRangeString(0, 16777215, null, null));
            }
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if ((initiativeParamBases == null) || (passivityParamBases == null) || (relation == null) || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            if (args == null)
            {
                // Full refresh: each driver is looked up by ParamId, and its partner by the
                // driver's Index.
                foreach (var InitiativeParam in relation.InitiativeParamCollection)
                {
                    var currentPb = initiativeParamBases.FirstOrDefault(x => x.Id == InitiativeParam.ParamId);
                    var passivityparam = this.GetPassivityPbByRelationIndex(relation, passivityParamBases, InitiativeParam.Index);
                    ChangeRange(currentPb, passivityparam);
                }
            }
            else if (args.Source == UpdateSource.RowCellValueChanged)
            {
                var valueChangedArgs = args as ValueChangedArgs;
                var currentPb = valueChangedArgs.CurrentParamBase;
                // A cell change on a parameter that is not one of this relation's drivers finds no
                // entry and changes nothing.
                var InitiativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.ParamId == currentPb.Id);
                if (InitiativeParam != null)
                {
                    int index = InitiativeParam.Index;
                    var passivityparam = this.GetPassivityPbByRelationIndex(relation, passivityParamBases, index);
                    ChangeRange(currentPb, passivityparam);
                }
            }
            // Other args sources fall through and return the passive collection unchanged.
            return passivityParamBases;
        }
    }
}
