/*
 * Checks one edited value against the rule of one of three initiative params: the index 0 param
 * must have 5 to 20 characters, the index 1 param 6 to 54 characters, and the index 2 param must
 * be an integer from 1 to 16,777,214. When a rule fails, it raises an error message naming the
 * param's alias in the current language, writes the args' ChangedValue back into the edited param,
 * and returns that param as the only entry of the list. A passing value, an empty edit, or an edit
 * of any other param returns null.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    public class RoIPUserInfoRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4234;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        protected override System.Collections.Generic.ICollection<ParamBase> AppliedPassivityParamRule(System.Collections.Generic.ICollection<ParamBase> initiativeParamBases, System.Collections.Generic.ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || !initiativeParamBases.Any() || passivityParamBases == null || !passivityParamBases.Any() || relation == null || template == null)
            {
                return null;
            }
            if (args == null)
            {
                return null;
            }
            //所有主参
            var par1 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            var par2 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            var par3 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
            string alisp1 = LanguagePackage.CurrentLanguageType == "zh-CN" ? par1.AliasCn : par1.AliasEn;
            string alisp2 = LanguagePackage.CurrentLanguageType == "zh-CN" ? par2.AliasCn : par2.AliasEn;
            string alisp3 = LanguagePackage.CurrentLanguageType == "zh-CN" ? par3.AliasCn : par3.AliasEn;
            // Only ValueChangedArgs are checked; any other args type changes nothing.
            ValueChangedArgs agr = args as ValueChangedArgs;
            if (agr == null)
            {
                return null;
            }
            // Only this empty check reads the edited param's Value; the rules below read the
            // matched param's UiValue.
            if (agr.CurrentParamBase.Value == "")
            {
                return null;
            }
            // The edited param is matched by Id, so at most one branch runs, tried in index order.
            if (par1.Id == agr.CurrentParamBase.Id)
            {
                string value = par1.UiValue;
                // Length counts UTF-16 characters, so "abcd" (4) fails and "abcde" passes.
                if (value.Length < 5 || value.Length > 20)
                {
                    string message = string.Format(LanguagePackage.FindKey("UsernameInput"), alisp1);
                    base.OnMessageHandler(new MessageEventArgs(message, MessageTypeEnum.Error));
                    // The failing edit is answered by setting the param's RAM value to
                    // ChangedValue before the param is returned.
                    agr.CurrentParamBase.SetRamValue(agr.ChangedValue, false);
                    return new List<ParamBase>
                    {
                        agr.CurrentParamBase
                    };
                }
            }
            else if (par2.Id == agr.CurrentParamBase.Id)
            {
                string value = par2.UiValue;
                if (value.Length < 6 || value.Length > 54)
                {
                    string message = string.Format(LanguagePackage.FindKey("passwordInput"), alisp2);
                    base.OnMessageHandler(new MessageEventArgs(message, MessageTypeEnum.Error));
                    agr.CurrentParamBase.SetRamValue(agr.ChangedValue, false);
                    return new List<ParamBase>
                    {
                        agr.CurrentParamBase
                    };
                }
            }
            else if (par3.Id == agr.CurrentParamBase.Id)
            {
                string value = par3.UiValue;
                // IsInteger runs first, so Int64.Parse only sees text that Convert.ToInt64 already
                // accepted. The bounds are 1 and 16,777,214, so 0 and 16777215 both fail.
                if ((!IsInteger(value)) || Int64.Parse(value) < 0x00000001 || Int64.Parse(value) > 0x00FFFFFE)
                {
                    // The alias and both bounds are passed to the message as format arguments.
                    string message = string.Format(LanguagePackage.FindKey("RoIPIDInput"), alisp3, 0x00000001, 0x00FFFFFE);
                    base.OnMessageHandler(new MessageEventArgs(message, MessageTypeEnum.Error));
                    agr.CurrentParamBase.SetRamValue(agr.ChangedValue, false);
                    return new List<ParamBase>
                    {
                        agr.CurrentParamBase
                    };
                }
            }
            return null;
        }
        /// <summary>
        /// True only when the text is non-empty, contains a digit and Convert.ToInt64 accepts it.
        /// The pattern has no anchors, so any text with a digit matches and the conversion decides:
        /// "12a" matches but throws, giving false, and a number beyond the Int64 range also gives
        /// false.
        /// </summary>
        private bool IsInteger(string strSrc)
        {
            bool blIsInteger = false;
            if (!string.IsNullOrEmpty(strSrc))
            {
                if (Regex.IsMatch(strSrc, @"[+-]?\d+"))
                {
                    try
                    {
                        Convert.ToInt64(strSrc);
                        blIsInteger = true;
                    }
                    catch
                    {
                    }
                }
            }
            return blIsInteger;
        }
    }
}
