/*
 * Warns when a user edits one parameter of a group to a value already held by another parameter of
 * the same group. Only calls from UpdateSource.UserUI are handled. The edited parameter is removed
 * from the initiative collection, and the rest are searched for an equal Value. On a match, a
 * warning built from the localized "CantEqual" text and both aliases goes through
 * OnMessageHandler, and the edited parameter's Value is set to ChangedValue. The passivity
 * collection is returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.ComplexRule.Helpers.SimpleRule;
using WELRITO.ComplexRule.LinkGroup;
using DotNet.Language;
using CommonBase.BaseDefine;
using WELRITO.DataManager;
using WELRITO.Data;
namespace WELRITO.ComplexRule.LinkRule.MPT
{
    public class MPTStatusCodeRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }

        public override int GetLinkType()
        {
            return (int)LinkTypeEnum.StatCodeRule;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || args == null||template == null) { return null; }
            if (args.Source != UpdateSource.UserUI) { return null; }
            // Cast with as; CurrentParamBase and ChangedValue are read from it below, so UserUI
            // callers are expected to pass ValueChangedArgs.
            var valueChangeArg = args as ValueChangedArgs;
            var callTypeParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(p => p.Index == 0).ParamId);       ////呼叫类型
            var destAddressParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(p => p.Index == 1).ParamId);     ////目的地址类型
            var secondParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(p => p.Index == 2).ParamId);          ////第二参数类型
            var clientSideStatusParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(p => p.Index == 4).ParamId);  ////客户端判忙类型
            var serverSideStatusParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(p => p.Index == 3).ParamId);  ////主机判忙类型
            var initiativeOtherParam = new List<ParamBase>();
            initiativeOtherParam.Add(valueChangeArg.CurrentParamBase);  ////当前修改项
            // Except drops the edited parameter by equality, leaving every other initiative
            // parameter as a candidate; the first one with an equal Value is used.
            var initiativeBasicPool = initiativeParamBases.Except(initiativeOtherParam);   ////需要进程比较的集合
            var matchFromInitiativeBasic = initiativeBasicPool.FirstOrDefault(x => x.Value.Equals(valueChangeArg.CurrentParamBase.Value));
            if (matchFromInitiativeBasic != null)
            {
                // The Chinese alias is chosen only when the current language is "zh-CN"; every
                // other language uses the English alias.
                var currentItemName = LanguagePackage.CurrentLanguageType == "zh-CN" ? valueChangeArg.CurrentParamBase.AliasCn : valueChangeArg.CurrentParamBase.AliasEn;                                      //// 当前修改项
                var matchedItemName = LanguagePackage.CurrentLanguageType == "zh-CN" ? matchFromInitiativeBasic.AliasCn : matchFromInitiativeBasic.AliasEn;
                var message = String.Format(LanguagePackage.FindKey("CantEqual"), currentItemName, matchedItemName);                                                                                    ////  CantEqual ＝ 当前修改的值与“{0}”“{1}”相同
                MessageEventArgs e = new MessageEventArgs(message, MessageTypeEnum.WarningMsg);
                OnMessageHandler(e);
                // Writes ChangedValue onto the edited parameter after the warning has been raised.
                valueChangeArg.CurrentParamBase.Value = valueChangeArg.ChangedValue;
            }
            return passivityParamBases;
        }
    }
}
