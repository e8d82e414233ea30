/*
 * Asks the user to confirm a change for AP link type 1013 and reverts the change if they cancel.
 * Only a ValueChangedArgs whose current parameter is the relation's index-0 initiative parameter
 * is inspected. For other args the passive collection is returned untouched. When ChangedValue is
 * "0" and the parameter's Value is "1", a question dialog with the localized "RadioBlock" text is
 * raised through OnMessageHandler.
 */
using DotNet.Language;

using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;

using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule.AP
{
    /// <summary>
    /// Radio Bock 联动规则 
    /// </summary>
    public class RadioBlockRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 1013;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.AP;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //校验入口参数合法性
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            if (template == null)
            {
                return null;
            }

            // The `is` test means a null args or any other args type skips straight to returning
            // the passive collection.
            if (args is ValueChangedArgs)
            {
                //对当前界面的页签值改变进行事件捕获
                ValueChangedArgs uiArgs = args as ValueChangedArgs;
                int currentId = uiArgs.CurrentParamBase.Id;
                var initiativeList = relation.InitiativeParamCollection;
                //校验主动方的ParamId是否满足
                if (currentId.Equals(initiativeList.FirstOrDefault(x => 0 == x.Index).ParamId))
                {
                    //参数值修改为 1时 弹窗提示
                    if (uiArgs.ChangedValue == "0" && uiArgs.CurrentParamBase.Value == "1")
                    {
                        MessageEventArgs messageEventArgs = new MessageEventArgs(LanguagePackage.FindKey("RadioBlock"),MessageTypeEnum.QuestDialog);
                        OnMessageHandler(messageEventArgs);

                        //取消
                        if (messageEventArgs.IsCancel)
                        {
                            var ram  = initiativeParamBases.FirstOrDefault(u => u.Id == initiativeList.FirstOrDefault(
                                x => 0 == x.Index).ParamId);
                            // On cancel the initiative parameter goes back to "0" and null is
                            // returned instead of the passive collection. Confirming falls through
                            // and returns the collection.
                            ram.Value = "0";
                            return null;
                        }
                    }
                }
            }
            return passivityParamBases;
        }
    }
}
