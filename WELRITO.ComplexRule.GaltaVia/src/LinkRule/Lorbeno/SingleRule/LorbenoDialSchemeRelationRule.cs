/*
 * Validates a quick-dial scheme of seven groups of five parameters, addressed by relation index.
 * Within each group, offset 0 is the parameter whose English alias names the group in messages, 1
 * and 2 are the minimum and maximum numbers, 3 is the prefix-enabled flag and 4 is the prefix
 * string. A load pass (null args) fixes the first three groups' offset-0 values and sets prefix
 * text boxes. A ValueChangedArgs pass works out which role was edited from Index % 5, checks
 * prefix uniqueness or the min/max order, and on conflict reports an error and writes ChangedValue
 * back into the edited parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using CommonBase.BaseDefine;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    /// <summary>
    /// 从设备快速拨号方案快速拨号参数及关系参数变化时，启用前缀的组其前缀字符串不能相同，相同则提示错误并恢复原值；
    /// 最小号码不能大于最大号码，否则提示错误并恢复原值。
    /// </summary>
    public class LorbenoDialSchemeRelationRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.P25;
        }

        public override int GetLinkType()
        {
            return 4254;
        }


        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            #region 如果为空
            if (initiativeParamBases == null || passivityParamBases == null || template == null || relation == null)
            {
                return null;
            }
            #endregion
            // 7 groups times 5 parameters covers relation indexes 0..34.
            int raecount = 7;
            int singegroupparamcount = 5;
            if (args == null)
            {
                // Offset 0 of groups 0, 1 and 2 (indexes 0, 5 and 10) is forced to "1" and made
                // read-only.
                ParamBase onepb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 0);
                onepb.Value = "1";
                onepb.Enable = false;

                ParamBase twopb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 0 + 5);
                twopb.Value = "1"; twopb.Enable = false;

                ParamBase threepb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 0 + 10);
                threepb.Value = "1"; threepb.Enable = false;

                for (int i = 0; i < raecount; i++)
                {
                    // For group i the flag is at 3 + 5i and the string at 4 + 5i. Example: i = 2
                    // gives 13 and 14.
                    var temppb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 3 + 5 * i);
                    if (temppb.Value == "1")
                    {
                        var prefixstringinitative = GetPassivityPbByRelationIndex(relation, passivityParamBases, 4 + 5 * i);
                        prefixstringinitative.SetUiType(ParamUiType.Textbox);
                        // The prefix must contain '*' or '#' followed by at least one digit.
                        prefixstringinitative.RegexString = "[\\*#][0-9]+";
                    }
                }
            }
            else
            {
                if (args is ValueChangedArgs)
                {
                    ValueChangedArgs valueChangedArgs = args as ValueChangedArgs;
                    // Initiative entries with Index % 5 == 3 are the prefix flags, and those with
                    // Index % 5 == 4 are the prefix strings.
                    var prefixpbrelaitveindex = relation.InitiativeParamCollection.Where(x => x.Index % singegroupparamcount == 3).ToList();
                    var prefixstringrelaitveindex = relation.InitiativeParamCollection.Where(x => x.Index % singegroupparamcount == 4).ToList();
                    var overpbpb = prefixpbrelaitveindex.FirstOrDefault(p => p.ParamId == valueChangedArgs.CurrentParamBase.Id);
                    var overstringpb = prefixstringrelaitveindex.FirstOrDefault(p => p.ParamId == valueChangedArgs.CurrentParamBase.Id);
                    if (overpbpb != null)
                    {
                        // A group's prefix string sits one index after its flag. Example: flag 8
                        // pairs with string 9.
                        var curprefixpbstring = GetInitiativePbByRelationIndex(relation, passivityParamBases, overpbpb.Index + 1);
                        // Only switching a flag on triggers the uniqueness check. Switching it off
                        // changes nothing.
                        if (valueChangedArgs.CurrentParamBase.Value == "1")
                        {
                            curprefixpbstring.SetUiType(ParamUiType.Textbox);
                            curprefixpbstring.RegexString = "[\\*#][0-9]+";

                            prefixpbrelaitveindex.ForEach(ip =>
                            {
                                var ippb = GetInitiativePbByRelationIndex(relation, passivityParamBases, ip.Index);
                                // A clash needs another group whose flag is also "1" and whose
                                // trimmed string equals this group's string. Each clashing group
                                // raises its own error.
                                if (ippb.Id != valueChangedArgs.CurrentParamBase.Id && ippb.Value == "1" && GetInitiativePbByRelationIndex(relation, passivityParamBases, ip.Index + 1).Value.Trim() == curprefixpbstring.Value)
                                {
                                    // Subtracting 3 from a flag index gives the group's offset-0
                                    // parameter. Example: flag 8 gives 5, so both group names can
                                    // appear in the message.
                                    var overnumber = GetInitiativePbByRelationIndex(relation, passivityParamBases, overpbpb.Index - 3);
                                    var tonumber = GetInitiativePbByRelationIndex(relation, passivityParamBases, ip.Index - 3);
                                    PrefixStringCannotSameErrorPrompt(overnumber, tonumber, valueChangedArgs);
                                }
                            });
                        }
                        // Returns here so that a flag edit is not also checked as a min/max edit.
                        return passivityParamBases;
                    }
                    else if (overstringpb != null)
                    {
                        // One index before a string is that group's flag. The check runs only
                        // while the flag is "1".
                        var curprefixpb = GetInitiativePbByRelationIndex(relation, passivityParamBases, overstringpb.Index - 1);
                        if (curprefixpb.Value == "1")
                        {
                            prefixstringrelaitveindex.ForEach(ip =>
                            {
                                var curippb = GetInitiativePbByRelationIndex(relation, passivityParamBases, ip.Index - 1);
                                // The new string is compared with every other enabled group's
                                // trimmed string.
                                if (curippb.Id != curprefixpb.Id && curippb.Value == "1" && GetInitiativePbByRelationIndex(relation, passivityParamBases, ip.Index).Value.Trim() == valueChangedArgs.CurrentParamBase.Value)
                                {
                                    // Subtracting 4 from a string index gives the group's offset-0
                                    // parameter. Example: string 14 gives 10.
                                    var overnumber = GetInitiativePbByRelationIndex(relation, passivityParamBases, overstringpb.Index - 4);
                                    var tonumber = GetInitiativePbByRelationIndex(relation, passivityParamBases, ip.Index - 4);
                                    PrefixStringCannotSameErrorPrompt(overnumber, tonumber, valueChangedArgs);
                                }
                            });
                        }
                        return passivityParamBases;
                    }
                    else
                    {
                        // Initiative entries with Index % 5 == 1 are the minimums, and those with
                        // Index % 5 == 2 are the maximums.
                        var minrelationindex = relation.InitiativeParamCollection.Where(x => x.Index % singegroupparamcount == 1).ToList();
                        var maxrelationindex = relation.InitiativeParamCollection.Where(x => x.Index % singegroupparamcount == 2).ToList();
                        var minpb = minrelationindex.FirstOrDefault(p => p.ParamId == valueChangedArgs.CurrentParamBase.Id);
                        var maxpb = maxrelationindex.FirstOrDefault(p => p.ParamId == valueChangedArgs.CurrentParamBase.Id);
                        if (minpb != null)
                        {
                            var minnumber = GetInitiativePbByRelationIndex(relation, passivityParamBases, minpb.Index);
                            var maxnumber = GetInitiativePbByRelationIndex(relation, passivityParamBases, minpb.Index + 1);
                            // Int32.Parse throws on empty or non-numeric values. Example: min
                            // "500" with max "300" fails this check and reports against index
                            // minpb.Index - 1.
                            if (Int32.Parse(minnumber.Value) > Int32.Parse(maxnumber.Value))
                            {
                                var overnumber = GetInitiativePbByRelationIndex(relation, passivityParamBases, minpb.Index - 1);
                                MaximumCannotLessThanMinimumErrorPrompt(overnumber, valueChangedArgs);
                            }
                        }
                        // This is a separate if rather than an else, so a parameter matched as
                        // both minimum and maximum would be checked twice.
                        if (maxpb != null)
                        {
                            var minnumber = GetInitiativePbByRelationIndex(relation, passivityParamBases, maxpb.Index - 1);
                            var maxnumber = GetInitiativePbByRelationIndex(relation, passivityParamBases, maxpb.Index);
                            if (Int32.Parse(minnumber.Value) > Int32.Parse(maxnumber.Value))
                            {
                                // Subtracting 2 from a maximum index gives the group's offset-0
                                // parameter.
                                var overnumber = GetInitiativePbByRelationIndex(relation, passivityParamBases, maxpb.Index - 2);
                                MaximumCannotLessThanMinimumErrorPrompt(overnumber, valueChangedArgs);
                            }
                        }
                    }
                }
            }
            return passivityParamBases;
        }

        /// <summary>
        /// The localized message is filled with the group's English alias. The edited parameter
        /// then receives ChangedValue through SetRamValue.
        /// </summary>
        void MaximumCannotLessThanMinimumErrorPrompt(ParamBase numbertype, ValueChangedArgs valueChangedArgs)
        {
            string msg = String.Format(LanguagePackage.FindKey("MaximumCannotLessThanMinimum"), numbertype.AliasEn);
            this.OnMessageHandler(new MessageEventArgs(msg,MessageTypeEnum.Error));
            valueChangedArgs.CurrentParamBase.SetRamValue(valueChangedArgs.ChangedValue, false);
        }
        /// <summary>
        /// Same as MaximumCannotLessThanMinimumErrorPrompt, except the message names both clashing
        /// groups.
        /// </summary>
        void PrefixStringCannotSameErrorPrompt(ParamBase numbertypeL,ParamBase numbertypeR, ValueChangedArgs valueChangedArgs)
        {
            string msg = String.Format(LanguagePackage.FindKey("PrefixStringCannotSame"), numbertypeL.AliasEn, numbertypeR.AliasEn); ;
            this.OnMessageHandler(new MessageEventArgs(msg,MessageTypeEnum.Error));
            valueChangedArgs.CurrentParamBase.SetRamValue(valueChangedArgs.ChangedValue, false);
        }


    }
}
