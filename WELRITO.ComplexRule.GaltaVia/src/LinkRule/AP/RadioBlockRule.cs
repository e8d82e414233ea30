/*
 * Prompts the user when a linked parameter goes from "1" to "0"; if the prompt is cancelled, the
 * rule sets that parameter to "0" and returns null. Passive parameters are never modified. Apart
 * from the guard failures and the cancel case, every path returns the passive collection
 * unchanged, including calls with null or non-value-change args.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.DataBaseService;

namespace WELRITO.ComplexRule.LinkRule.AP
{
    /// <summary>
    /// 禁止设备被动更改Radio Block
    /// </summary>
    public class RadioBlockRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return (int)ComplexRuleType.RadioBlockRule;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IP322;
        }


        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
          ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //如果互动参数Collection为空或者没有互动参数
            if (initiativeParamBases == null ||
                passivityParamBases == null ||
                relation == null ||
                !initiativeParamBases.Any() ||
                !passivityParamBases.Any()
               )
            {
                return null;
            }

            // A template is required in addition to a link and non-empty collections.
            if (template == null)
            {
                return null;
            }

            if (args is ValueChangedArgs)
            {
                ValueChangedArgs valueChangedArgs = args as ValueChangedArgs;
                var region = valueChangedArgs.CurrentParamBase.Id;
                // Matches against the first initiative parameter of the link; changes to any other
                // parameter pass straight through.
                if (region.Equals(relation.InitiativeParamCollection
                    .FirstOrDefault(x => x.Index == 0).ParamId))
                {
                    //如果从1变成0，提示
                    if (valueChangedArgs.ChangedValue == "0" && valueChangedArgs.CurrentParamBase.Value == "1")
                    {
                        MessageEventArgs eventArgs = new MessageEventArgs(LanguagePackage.FindKey("RadioBlock"),
                            MessageTypeEnum.Warning);
                        //如果取消
                        OnMessageHandler(eventArgs);
                        // When the handler marks the message cancelled, the initiative parameter
                        // with the same id is given Value "0" and the caller receives null instead
                        // of the passive collection.
                        if (eventArgs.IsCancel)
                        {
                            //恢复变化
                            initiativeParamBases.FirstOrDefault(u => u.Id ==
                            relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId)
                                .Value = "0";
                            return null;
                        }
                    }
                }
            }
            return passivityParamBases;
        }
    }
}
