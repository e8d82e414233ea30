/*
 * Keeps a timer value from exceeding a type value across four initiative parameters: a B pair
 * (type at index 0, timer at index 1) and an SCC pair (type at index 2, timer at index 3). While
 * both SCC values are "0", an edit to either B value that leaves the timer above the type raises a
 * pop-up message and pulls the edited value back to the other. Setting either SCC value to "0"
 * also brings the B pair back into line, without a message. Only value-change events are handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    public class CallTimerRule : ComlpexRuleBase
    {
    
        public override int GetLinkType()
        {
            return (int)ComplexLinkEnum.B_SCTRL_CALL_TIMER;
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


            var typeBConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var timerBConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var typeSCCConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            var timerSCCConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            var typeBParam = initiativeParamBases.FirstOrDefault(u => u.Id == typeBConfig.ParamId);
            var timerBParam = initiativeParamBases.FirstOrDefault(u => u.Id == timerBConfig.ParamId);
            var typeSCCParam = initiativeParamBases.FirstOrDefault(u => u.Id == typeSCCConfig.ParamId);
            var timerSCCParam = initiativeParamBases.FirstOrDefault(u => u.Id == timerSCCConfig.ParamId);
            // The display names follow the current language and fill the placeholders of the
            // pop-up message.
            var timerAliasName = LanguagePackage.CurrentLanguageType == "zh-CN" ? timerBParam.AliasCn : timerBParam.AliasEn;
            var typeAliasName = LanguagePackage.CurrentLanguageType == "zh-CN" ? typeBParam.AliasCn : typeBParam.AliasEn;

            // The B pair is checked on its own edits only while both SCC values are "0".
            if (typeSCCParam.Value.Equals("0") && timerSCCParam.Value.Equals("0"))
            {
                if (arg.CurrentParamBase.Id.Equals(timerBParam.Id))
                {
                    // Editing the timer above the type reverts the timer to the type. For example,
                    // type 30 and a new timer of 40 give a message and timer 30.
                    if (int.Parse(typeBParam.Value) < int.Parse(timerBParam.Value))
                    {
                        var msgEvent = new MessageEventArgs(string.Format(LanguagePackage.FindKey("BSctrlCallTimerMinErrorMessage"), timerAliasName, typeAliasName), MessageTypeEnum.PopWindow);
                        OnMessageHandler(msgEvent);
                        timerBParam.Value = typeBParam.Value;
                    }
                }
                else if (arg.CurrentParamBase.Id.Equals(typeBParam.Id))
                {
                    // Editing the type below the timer raises the type to the timer. For example,
                    // timer 30 and a new type of 20 give a message and type 30. The message format
                    // takes the names in swapped order.
                    if (int.Parse(typeBParam.Value) < int.Parse(timerBParam.Value))
                    {
                        var msgEvent = new MessageEventArgs(string.Format(LanguagePackage.FindKey("BSctrlCallTimerMaxErrorMessage"), typeAliasName, timerAliasName), MessageTypeEnum.PopWindow);
                        OnMessageHandler(msgEvent);
                        typeBParam.Value = timerBParam.Value;
                    }
                }
            }
            // When the SCC timer is changed to "0" while the SCC type is already "0", a B timer
            // above the B type is lowered to it without a message.
            if (arg.CurrentParamBase.Id.Equals(timerSCCParam.Id) && typeSCCParam.Value.Equals("0") && arg.CurrentParamBase.Value.Equals("0")
                && int.Parse(typeBParam.Value) < int.Parse(timerBParam.Value))
            {
                timerBParam.Value = typeBParam.Value;
            }
            // When the SCC type is changed to "0" while the SCC timer is already "0", a B type
            // below the B timer is raised to it. For example, type 20 and timer 30 give type 30.
            if (arg.CurrentParamBase.Id.Equals(typeSCCParam.Id) && timerSCCParam.Value.Equals("0") && arg.CurrentParamBase.Value.Equals("0")
                && int.Parse(typeBParam.Value) < int.Parse(timerBParam.Value))
            {
                typeBParam.Value = timerBParam.Value;
            }
            // The passive collection is returned unchanged; all changes are made to the initiative
            // parameters.
            return passivityParamBases;
        }

        #endregion
    }
}
