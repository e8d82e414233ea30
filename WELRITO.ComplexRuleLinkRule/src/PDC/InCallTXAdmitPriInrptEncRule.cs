/*
 * Checks two settings of the changed row against each other on every row value change; all other
 * calls return null. The control parameter is at initiative index 0 and the time-variable
 * parameter at index 1. Control changed to "2" while the time variable is "0" raises a warning and
 * writes rowArgs.ChangedValue back into control. A change to the time variable while the pair
 * reads "2"/"0" resets control to its DefaultValue. The passive parameters are returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using DotNet.Language;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule.PDC
{
    class InCallTXAdmitPriInrptEncRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 9019;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PDC;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null
                || passivityParamBases == null
                || relation == null
                || !initiativeParamBases.Any()
                || !passivityParamBases.Any()
                || args == null
                || !(args is RowValueChangedArgs))
            {
                return null;
            }

            // Both configs must exist and both parameters must be found in the changed row, or the
            // rule returns null.
            var controlConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var timeVarConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);

            if (controlConfig == null || timeVarConfig == null)
            {
                return null;
            }

            RowValueChangedArgs rowArgs = args as RowValueChangedArgs;
            var control = rowArgs.CurrentRow.GetParamByParamId(controlConfig.ParamId);
            var timeVar = rowArgs.CurrentRow.GetParamByParamId(timeVarConfig.ParamId);

            if (control == null || timeVar == null)
            {
                return null;
            }

            //如果当前设置的是打开一次性步替加密，且可变一次性步替密钥未打开的话，提示错误信息
            if (rowArgs.CurrentParamBase == control
                && (control.Value == "2")
                && timeVar.Value == "0")
            {
                var message = LanguagePackage.FindKey("OpenPriIntcodeTip");
                var msg = new MessageEventArgs(message, MessageTypeEnum.WARNING);
                // The warning is sent through OnMessageHandler before the changed parameter is
                // given rowArgs.ChangedValue.
                OnMessageHandler(msg);
                rowArgs.CurrentParamBase.Value = rowArgs.ChangedValue;
            }

            //如果当前设置的是打开可变一次性步替密钥
            if (rowArgs.CurrentParamBase == timeVar
                && (control.Value == "2")
                && timeVar.Value == "0")
            {
                control.Value = control.DefaultValue;
            }
            // Only row parameters are touched, and the passive collection goes back as received.
            return passivityParamBases;
        }
    }
}
