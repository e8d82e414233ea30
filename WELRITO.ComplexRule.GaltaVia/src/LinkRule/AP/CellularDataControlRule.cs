/*
 * Couples two parameters so that when the first takes the value "2", the second is forced to "0"
 * and disabled. At parse time (null args) this is applied silently. On a value change the user is
 * first asked through a Yes/No message, and declining rolls the first parameter back. The
 * relation's initiative entry at index 0 and its passive entry at index 1 select the two
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule.AP
{
    [Export(typeof(IComplexRule))]
    public class CellularDataControlRule : ComlpexRuleBase
    {
        /// <see cref="IComplexRule.GetLinkType()" />
        public override int GetLinkType()
        {
            return 1015;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.小屏;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (null == initiativeParamBases || null == passivityParamBases || null == relation || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            if (null == template)
            {
                return null;
            }

            // The parse-time pass returns null even when it has rewritten the passive parameter
            // above.
            if (null == args) // 表格被解析的时候
            {
                var initiativeParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
                if ("2" == initiativeParam.Value)
                {
                    var passivityParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
                    passivityParam.Value = "0";
                    passivityParam.Enable = false;
                }

                return null;
            }

            if (args is ValueChangedArgs) // 值变化的时候
            {
                var valueChangeArgs = args as ValueChangedArgs;
                int changParamId = valueChangeArgs.CurrentParamBase.Id;
                var initiativeParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
                // Only a change of the initiative parameter itself to "2" triggers the prompt.
                // Changes to other parameters or to other values fall through and return the
                // passive collection untouched.
                if (changParamId == initiativeParam.Id && valueChangeArgs.CurrentParamBase.Value == "2")
                {
                    // 弹出提示对话框
                    var message = string.Format(LanguagePackage.FindKey("CellularDataControl"));
                    var messageEventArgs = new MessageEventArgs(message, MessageTypeEnum.YesNo);
                    OnMessageHandler(messageEventArgs);
                    // IsCancel is read right after OnMessageHandler returns, so the user's answer
                    // must already be stored on messageEventArgs by then.
                    if (!messageEventArgs.IsCancel)
                    {
                        // 应用到其他表中
                        var passivityParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
                        passivityParam.Value = "0";
                        passivityParam.Enable = false;
                    }
                    else
                    {
                        // 还原其值
                        initiativeParam.SetRamValue(valueChangeArgs.ChangedValue, false);
                    }
                }
            }

            return passivityParamBases;
        }
    }
}
