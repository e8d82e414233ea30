/*
 * Raises a warning when a row edit leaves a chosen channel-encryption cell at a value other than
 * "0". Only row-value changes are handled: the cell named by initiative entry 0 is read from the
 * edited row and its alias is picked for the current language. A formatted warning is then sent
 * through OnMessageHandler, and the cell is returned as the changed parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Utilities;
using G2CPS.BindingUtility;
using WELRITO.ComplexRule.Extensions;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.XPTLinkRule
{
    /// <summary>
    /// 信道加密告警
    /// </summary>
    public class EncryptCaution : ComlpexRuleBase
    {
        #region Properties

        public override int GetLinkType()
        {
            return 2083;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        #endregion

        #region Method

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || !initiativeParamBases.Any() || passivityParamBases == null || !passivityParamBases.Any() || relation == null)
            {
                return null;
            }

            if (args != null && args.Source == UpdateSource.RowDataChanged)
            {
                var encryptConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
                var rowArgs = args as RowValueChangedArgs;
                var item = rowArgs.CurrentRow.GetParamByParamId(encryptConfig.ParamId);
                // The Chinese alias is used only when the language type is exactly "zh-CN"; every
                // other language gets the English alias.
                var itemName = LanguagePackage.CurrentLanguageType == "zh-CN" ? item.AliasCn : item.AliasEn;
                // A "0" value produces no warning and no result; any other value, such as "1", is
                // formatted into the EncryptKey text together with the alias.
                if (item.Value.Equals("0"))
                {
                    return null;
                }

                var messageText = string.Format(LanguagePackage.FindKey("EncryptKey"), itemName, item.Value);
                var args2 = new MessageEventArgs(messageText, MessageTypeEnum.Warning);
                this.OnMessageHandler(args2);
                return new List<ParamBase>() { item };
            }

            return null;
        }

        #endregion
    }
}
