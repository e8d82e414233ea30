/**************************************************
 * 业务描述：功能描述 当指令强制停留电话呼叫等待列车应答时间>4的情况下，限制指令强制停留定时器范围在（车站强解定时器-5）～（车站强解定时器）之间
**************************************************/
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
    /// <summary>
    /// Link rule with type 4032 that checks two timers after a value edit. When the second timer
    /// (relation index 1) is above 4 and exceeds the first timer (index 0) by more than 5, the
    /// edited timer is set to the value carried in the change args and a warning is raised.
    /// </summary>
    public class CalloutExitTimeRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4032;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.ProductCommon;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Null or empty inputs, null args, and args other than ValueChangedArgs all return
            // null without touching any parameter.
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
            ParamBase my = (from u in initiativeParamBases
                              where u.Id == (from x in relation.InitiativeParamCollection
                              where x.Index == 0 select x).FirstOrDefault().ParamId
                              select u).FirstOrDefault();
            ParamBase other = (from u in initiativeParamBases
                                 where u.Id == (from x in relation.InitiativeParamCollection
                                 where x.Index == 1 select x).FirstOrDefault().ParamId
                                 select u).FirstOrDefault();
            // Both timers must be found; their values are then parsed with Int32.Parse, which
            // throws on non-numeric text.
            if(my == null || other == null) return null;
            string otherName = (LanguagePackage.CurrentLanguageType == "zh-CN") ? other.AliasCn : other.AliasEn;
            string name = (LanguagePackage.CurrentLanguageType == "zh-CN") ? my.AliasCn : my.AliasEn;
            int tX1TstartupValue = Int32.Parse(my.Value);
            int tX3TstartupValue = Int32.Parse(other.Value);
            // A second timer of 4 or less turns the rule off for this edit, and the call returns
            // null.
            if (tX3TstartupValue <= 4) return null;
            // The gap test is the same in both branches. For example, first 10 and second 16 gives
            // 15 < 16 and triggers, while second 15 does not. Only the parameter whose id matches
            // the edited one is overwritten with ChangedValue.
            if (valueArgs.CurrentParamBase.Id.Equals(other.Id) && (tX1TstartupValue + 5) < tX3TstartupValue)
            {
                string message = String.Format(LanguagePackage.FindKey("BSctrlCallTimerMinErrorMessage"), otherName, name);
                MessageEventArgs msgArgs = new MessageEventArgs(message, MessageTypeEnum.ValueWarnEvent);
                this.OnMessageHandler(msgArgs);

                other.Value = valueArgs.ChangedValue;
            }
            else if (valueArgs.CurrentParamBase.Id.Equals(my.Id) && (tX1TstartupValue + 5) < tX3TstartupValue)
            {
                string message = String.Format(LanguagePackage.FindKey("BSctrlCallTimerMaxErrorMessage"), name, otherName);
                MessageEventArgs msgArgs = new MessageEventArgs(message, MessageTypeEnum.ValueWarnEvent);
                this.OnMessageHandler(msgArgs);

                my.Value = valueArgs.ChangedValue;
            }

            // Returned whether or not a timer was reset, once the rule has passed the checks
            // above.
            return passivityParamBases;
        }
    }
}
