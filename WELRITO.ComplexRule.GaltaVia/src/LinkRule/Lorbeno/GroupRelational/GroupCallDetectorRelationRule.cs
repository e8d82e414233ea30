/*
 * Keeps the index-0 initiative parameter from holding the same value as the index-1 passive
 * parameter. AppliedPassivityParamRule looks up both parameters and their display names in the
 * current language. On a UI change it compares their values, and if they match it reports an error
 * naming both and rolls back the edited parameter. Otherwise it returns the initiative parameter
 * as the changed one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.ComplexRule;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    class GroupCallDetectorRelationRule : ComlpexRuleBase
    {
        #region 复杂规则属性方法
        /// <summary>
        /// 获取当前产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }
        /// <summary>
        /// 获取当前产品关联种类
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 4230;
        }

        #endregion

        #region 被动联动方法
        /// <summary>
        /// 被动联动
        /// </summary>
        /// <param name="initiativeParamBases">主动参数集合</param>
        /// <param name="passivityParamBases">被动参数参数集合</param>
        /// <param name="relation">复杂联动关系</param>
        /// <param name="args">传入参数</param>
        /// <param name="template">数据模板</param>
        /// <returns>发生变动的被动参数</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            #region 检查合法性
            // A null template also returns null here, along with missing or empty collections and
            // a null relation.
            if (initiativeParamBases == null || !initiativeParamBases.Any() || passivityParamBases == null
                || !passivityParamBases.Any() || relation == null || template == null)
            {
                return null;
            }

            if (args == null)
            {
                return null;
            }

            #endregion

            var InitiativeParamBase_GroupCallDetector = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

            // Both display names are chosen before the source check, so the alias lookups run for
            // every update.
            var msg_GroupCallDetector = LanguagePackage.CurrentLanguageType == "zh-CN" ? InitiativeParamBase_GroupCallDetector.AliasCn : InitiativeParamBase_GroupCallDetector.AliasEn;

            //控呼检测器配置表
            var PassivityParamBase_ControlCallDetectorConfigureList = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);

            var msg_ControlCallDetectorConfigureList = LanguagePackage.CurrentLanguageType == "zh-CN" ? PassivityParamBase_ControlCallDetectorConfigureList.AliasCn : PassivityParamBase_ControlCallDetectorConfigureList.AliasEn;
            if (args.Source == UpdateSource.UiChanged)
            {
                var currentArg = args as ValueChangedArgs;
                // The values are compared as strings, so "5" and "05" count as different.
                if (InitiativeParamBase_GroupCallDetector.Value == PassivityParamBase_ControlCallDetectorConfigureList.Value)
                {
                    var message = string.Format(LanguagePackage.FindKey("IdExit"), msg_GroupCallDetector, msg_ControlCallDetectorConfigureList);
                    OnMessageHandler(new MessageEventArgs(message, MessageTypeEnum.ErrorInfo));
                    //进行回退
                    currentArg.CurrentParamBase.SetRamValue(currentArg.ChangedValue, false);

                    // After the rollback, only the edited parameter is returned, whichever of the
                    // two it was.
                    return new List<ParamBase>() { currentArg.CurrentParamBase };
                }
            }
            // Otherwise the initiative parameter is reported as changed, including for non-UI
            // sources where no comparison ran.
            return new List<ParamBase>() { InitiativeParamBase_GroupCallDetector };
        }

        #endregion
    }
}
