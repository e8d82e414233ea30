/*
 * Links an encrypted-card DMO ISSI (the passive parameter) to the card's DRANONO and DMO ISSI
 * parameters (the initiative parameters at indexes 0 and 1). When the index-0 value is "1", the
 * passive parameter is locked. On a user change, a yes/no prompt is raised through
 * OnMessageHandler. Confirming locks the passive parameter and copies the DMO ISSI into it.
 * Cancelling writes ChangedValue back into the changed parameter. Any other index-0 value unlocks
 * the passive parameter for editing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Utility;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{   
    /// <summary>
    /// 使用算法加密，DRANONO ISSI 和 DMO ISSI 互相关联
    /// </summary>
    [Export(typeof(ComlpexRuleBase))]
    class EncCardTMODMORule : ComlpexRuleBase
    {
        /// <summary>
        /// Ties the encrypted-card DMO ISSI to the card DMO ISSI when DRANONO encryption is on.
        /// </summary>
        public override int GetLinkType()
        {
            return 4241;
        }


        /// <summary>
        /// 获取产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }


        /// <summary>    
        /// 应用规则 至 被动参数项。
        /// </summary>    
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {            
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || initiativeParamBases.Any() == false || passivityParamBases.Any() == false)
            {
                return null;
            }
            // Initiative index 0 is the DRANONO parameter and index 1 the DMO ISSI. Passive index
            // 0 is the parameter being locked or copied.
            ParamBase cardDranonoIssiParam = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 0).ParamId);                 
            ParamBase cardDmoIssiParam = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 1).ParamId);               
            ParamBase encCardDmoIssimrParam = passivityParamBases.ToList().Find(x => x.Id == relation.PassivityParamCollection.Find(e => e.Index == 0).ParamId);           
            ValueChangedArgs valueArgs = args as ValueChangedArgs;
            if (cardDranonoIssiParam.Value == "1")  // TMO使用算法加密
            {

                // Without event args, only the lock is applied. The method then returns null just
                // below, with no prompt.
                if (args == null)
                {
                    encCardDmoIssimrParam.Enable = false;
                }
                ValueChangedArgs eventArgs = args as ValueChangedArgs;  // UI界面变化，引起
                // Args of any other type also return null here, after the lock check above.
                if (eventArgs == null)
                {
                    return null;
                }
                string message = string.Empty;
                // The prompt text depends on which initiative parameter the user changed.
                if (eventArgs.CurrentParamBase.Id == cardDranonoIssiParam.Id)
                {
                    message = LanguagePackage.FindKey("DMOISSISetEqualToTMOISSITip");

                }
                else if (eventArgs.CurrentParamBase.Id == cardDmoIssiParam.Id)
                {
                    message = LanguagePackage.FindKey("DMOISSIResetTip");
                }
                MessageEventArgs msgArgs = new MessageEventArgs(message, MessageTypeEnum.YesNo);
                // The handler is expected to set IsCancel on msgArgs before returning, because the
                // next line reads it.
                OnMessageHandler(msgArgs);
                if (msgArgs.IsCancel == false)
                {
                    encCardDmoIssimrParam.Enable = false;
                    encCardDmoIssimrParam.Value = cardDmoIssiParam.Value;
                }
                else
                {
                    // valueArgs is the same cast as eventArgs, so it is non-null here.
                    valueArgs.CurrentParamBase.Value = valueArgs.ChangedValue;
                }
            }
            else  //允许用户编辑
            {
                // This branch runs for any DRANONO value other than "1", whatever the args are.
                encCardDmoIssimrParam.Enable = true;
            }
            return passivityParamBases;
            
        }  
  
    }
}
