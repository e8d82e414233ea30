/*
 * Warns the user when the first initiating parameter is "0" while the first passive parameter is
 * "1". It then always hands off to the base rule, which decides the returned collection. Only the
 * first element of each collection is examined, and the warning never stops the base call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using System.Windows;
using DotNet.Language;
using DotNet.Utility;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Special;

namespace WELRITO.ComplexRule
{
    public class EncryptType_QEUMsgRule : ComlpexRuleBase
    {
        #region 重载的方法

        /// <summary>
        /// The constructor is empty, and the rule holds no state of its own.
        /// </summary>
        public EncryptType_QEUMsgRule()
        { 
        }
        /// <summary>
        /// 获取增强型链路类型表ID
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 3019;
        }

        /// <summary>
        /// 获取该实现方所处范围
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2FAL1000Product;
        }

        /// <summary>
        /// 对方参数反向影响我（只保存参数值）
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if(initiativeParamBases !=null && initiativeParamBases.Any() && passivityParamBases != null && passivityParamBases.Any())
            {
                ParamBase init = initiativeParamBases.FirstOrDefault();
                ParamBase pass = passivityParamBases.FirstOrDefault();
                // Equals is an ordinal string comparison, so values such as "00" or " 1" do not
                // trigger the message.
                if (init.Value.Equals("0") && pass.Value.Equals("1"))
                {
                    string message = LanguagePackage.FindKey("ChangeEncryptType_QEUMsg");
                    // The message is raised as an error but is only a notification, since
                    // processing continues below.
                    this.OnMessageHandler(new MessageEventArgs(message, MessageTypeEnum.Error));
                } 
            }
            // This runs whether or not the message fired, and also when either collection is null
            // or empty.
            return base.AppliedPassivityParamRule(initiativeParamBases, passivityParamBases, relation, args, template);
        }
        #endregion
    }
}
