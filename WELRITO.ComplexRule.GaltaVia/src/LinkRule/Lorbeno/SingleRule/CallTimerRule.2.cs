/*
 * Keeps two timer parameters in order while two flag parameters are both "0": the first timer
 * (relation index 0) must not be below the second (index 1). AppliedPassivityParamRule acts only
 * on value changes and finds the two timers and two flags by their relation index. It warns and
 * clamps whichever timer was edited, and clamps silently when a flag is switched to "0" while the
 * other flag is already "0". Only initiative parameters are changed; passivityParamBases is
 * returned as given.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    public class CallTimerRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4031;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.ProductCommon;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any missing or empty input, null args, or args that are not ValueChangedArgs end the
            // call with null, so only single value edits are handled.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any() || (relation.PassivityParamCollection == null) ||
                (!relation.PassivityParamCollection.Any()))
            {
                return null;
            }
            if (args == null)
            {
                return null;
            }
            ValueChangedArgs valueArgs = args as ValueChangedArgs;
            if (valueArgs == null)
            {
                return null;
            }
            // Each of the four parameters is found by taking the relation entry with the given
            // index and then the initiative parameter with that entry's ParamId; indexes 2 and 3
            // are the flags compared with "0".
            ParamBase my = (from u in initiativeParamBases
                            where u.Id == (from x in relation.InitiativeParamCollection
                                           where x.Index == 0
                                           select x).FirstOrDefault().ParamId
                            select u).FirstOrDefault();
            ParamBase other = (from u in initiativeParamBases
                               where u.Id == (from x in relation.InitiativeParamCollection
                                              where x.Index == 1
                                              select x).FirstOrDefault().ParamId
                               select u).FirstOrDefault();
            ParamBase my5006 = (from u in initiativeParamBases
                               where u.Id == (from x in relation.InitiativeParamCollection
                                              where x.Index == 2
                                              select x).FirstOrDefault().ParamId
                               select u).FirstOrDefault();
            ParamBase other5014 = (from u in initiativeParamBases
                               where u.Id == (from x in relation.InitiativeParamCollection
                                              where x.Index == 3
                                              select x).FirstOrDefault().ParamId
                               select u).FirstOrDefault();
            // Display names for the warning text follow the current language: Chinese aliases for
            // zh-CN, English aliases otherwise.
            string otherName = (LanguagePackage.CurrentLanguageType == "zh-CN") ? other.AliasCn : other.AliasEn;
            string name = (LanguagePackage.CurrentLanguageType == "zh-CN") ? my.AliasCn : my.AliasEn;

            if (my5006.Value.Equals("0") && other5014.Value.Equals("0"))
            {
                
                // The timer the user edited is the one pulled back. Example: my 30 and other 40
                // after editing other gives a warning and sets other to 30; editing my down to 20
                // with other at 25 sets my to 25.
                if (valueArgs.CurrentParamBase.Id.Equals(other.Id))
                {
                    if (int.Parse(my.Value) < int.Parse(other.Value))
                    {
                       
                        string message =  String.Format(LanguagePackage.FindKey("BSctrlCallTimerMinErrorMessage"), otherName, name);
                        MessageEventArgs msgArgs = new MessageEventArgs(message, MessageTypeEnum.ValueWarnEvent);
                        this.OnMessageHandler(msgArgs);

                        other.Value = my.Value;
                    }
                }
                else if(valueArgs.CurrentParamBase.Id.Equals(my.Id))
                {
                    if (int.Parse(my.Value) < int.Parse(other.Value))
                    {
                        
                        string message = String.Format(LanguagePackage.FindKey("BSctrlCallTimerMaxErrorMessage"),name, otherName);
                        MessageEventArgs msgArgs = new MessageEventArgs(message, MessageTypeEnum.ValueWarnEvent);
                        this.OnMessageHandler(msgArgs);

                        my.Value = other.Value;
                    }
                }
            }
            // When a flag itself is set to "0" and the other flag is already "0", a timer order
            // that was allowed before is fixed without a message by lowering other to my.
            if (valueArgs.CurrentParamBase.Id.Equals(other5014.Id) && my5006.Value.Equals("0") && valueArgs.CurrentParamBase.Value.Equals("0") && int.Parse(my.Value) < int.Parse(other.Value))
            {
                other.Value = my.Value;
            }
            // Same silent fix for the first flag, except that here my is raised to other.
            if (valueArgs.CurrentParamBase.Id.Equals(my5006.Id) && other5014.Value.Equals("0") && valueArgs.CurrentParamBase.Value.Equals("0") && int.Parse(my.Value) < int.Parse(other.Value))
            {
                my.Value = other.Value;
            }

            return passivityParamBases;
        }
    }
}
