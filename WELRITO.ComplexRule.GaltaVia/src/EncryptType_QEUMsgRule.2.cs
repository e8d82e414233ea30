/*
 * Raises a localized warning when the first initiative parameter is "0" and the first passivity
 * parameter is "1", without changing either value. In every case it then defers to the base rule
 * and returns that result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 默认加密方式是“不启用”，此时当修改加密类型为“静态加密”，报警告提示：
                    //目前没有静态加密密钥，无法使用静态加密功能。如果您需要使用静态加密功能，则需要先添加静态加密密钥。
    /// </summary>
    public class EncryptType_QEUMsgRule:ComlpexRuleBase
    {
        public EncryptType_QEUMsgRule()
            :base()
        {}
        public override int GetLinkType()
        {
            return 3019;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TdRadio;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases!=null && initiativeParamBases.Any() && passivityParamBases!=null && passivityParamBases.Any())
            {
                // Only the first element of each collection is read; the relation is not used to
                // choose them.
                ParamBase initParam = initiativeParamBases.FirstOrDefault();
                ParamBase passiveParam = passivityParamBases.FirstOrDefault();
                //加密方式是“不启用”，此时当修改加密类型为“静态加密”
                if (initParam.Value.Equals("0") && passiveParam.Value.Equals("1"))
                {
                    string msg= LanguagePackage.FindKey("ChangeEncryptType_QEUMsg");
                    this.OnMessageHandler(new MessageEventArgs(msg,MessageTypeEnum.Warning));
                }
            }
            // The base rule also runs when either collection is null or empty.
            return base.AppliedPassivityParamRule(initiativeParamBases, passivityParamBases, relation, args, template);
        }


    }
}
