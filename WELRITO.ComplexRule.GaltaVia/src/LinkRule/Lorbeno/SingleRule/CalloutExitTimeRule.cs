/*
 * Enforces that a timer value may exceed a type value by at most 5 when either one is edited. The
 * two values come from initiative configs 0 and 1. When the limit is broken, a pop-up message is
 * raised through OnMessageHandler and the edited parameter is set to the event's ChangedValue.
 * Only value-change events are handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    /// <summary>
    /// 单呼超时挂机时间关联
    /// </summary>
    public class CalloutExitTimeRule : ComlpexRuleBase
    {
    
        public override int GetLinkType()
        {
            return (int)ComplexLinkEnum.B_SCTRL_CALL_EXIT_TIME;
        }
        
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.T;
        }

        #region override of ComlpexRuleBase
        /// <summary>
        /// 被动关联处理逻辑
        /// </summary>
        /// <param name="initiativeParamBases">主动参数设置项</param>
        /// <param name="passivityParamBases">被动参数设置项</param>
        /// <param name="relation">关系描述</param>
        /// <param name="args"></param>
        /// <param name="template">当前数据所属版本</param>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Missing or empty inputs, or a relation without passive configs, return null.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any()
                 || !passivityParamBases.Any() || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }
            // The first call (null args) and non-value-change events do nothing.
            if (args == null)
            {
                return null;
            }
            var arg = args as ValueChangedArgs;
            if (arg == null)
            {
                return null;
            }


            var typeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var timerConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var typeParam = initiativeParamBases.FirstOrDefault(u => u.Id == typeConfig.ParamId);
            var timerParam = initiativeParamBases.FirstOrDefault(u => u.Id == timerConfig.ParamId);
            // Either parameter being absent from the initiative collection ends the rule with
            // null.
            if (typeParam == null || timerParam == null)
            {
                return null;
            }
            var timerAliasName = LanguagePackage.CurrentLanguageType == "zh-CN" ? timerParam.AliasCn : timerParam.AliasEn;
            var typeAliasName = LanguagePackage.CurrentLanguageType == "zh-CN" ? typeParam.AliasCn : typeParam.AliasEn;
            // Both stored values are read as integers before any comparison.
            var typeData = int.Parse(typeParam.Value) ;
            var timerData = int.Parse(timerParam.Value) ;
            // Timer values of 4 or less are never checked.
            if (timerData <= 4) return null;
            if (arg.CurrentParamBase.Id.Equals(timerParam.Id))
            {
                // The timer may be at most type + 5. For example, type 10 with timer 15 passes (15
                // < 15 is false), while timer 16 triggers the message.
                if (typeData + 5 < timerData)
                {
                    var msgEvent = new MessageEventArgs(string.Format(LanguagePackage.FindKey("BSctrlCallTimerMinErrorMessage"), timerAliasName, typeAliasName), MessageTypeEnum.PopWindow);
                    OnMessageHandler(msgEvent);
                    timerParam.Value = arg.ChangedValue;
                }
            }
            else if (arg.CurrentParamBase.Id.Equals(typeParam.Id))
            {
                // This is the same limit checked on a type edit; the message key and name order
                // differ from the timer case.
                if (typeData +5 < timerData)
                {
                    var msgEvent = new MessageEventArgs(string.Format(LanguagePackage.FindKey("BSctrlCallTimerMaxErrorMessage"), typeAliasName, timerAliasName), MessageTypeEnum.PopWindow);
                    OnMessageHandler(msgEvent);
                    typeParam.Value = arg.ChangedValue;
                }
            }
            // The passive collection is returned as is; only the initiative parameters may have
            // been changed.
            return passivityParamBases;
        }

        #endregion
    }
}
