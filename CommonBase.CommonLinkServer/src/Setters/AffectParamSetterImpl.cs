/*
 * Applies a configured property value to the parameter that changed. When a message id is
 * configured, it also shows a mutual-exclusion message naming that parameter and the one it is
 * compared with. The compared parameter comes from a matching CommonParamCompareConditionImpl in
 * this setter's LinkItem, or else from ParamId itself. Labels use the Chinese alias when the
 * current language is zh-CN and the English alias otherwise.
 */
using CommonBase.BaseDefine;
using CommonBase.CommonLinkServer.BaseImplement;
using CommonBase.CommonLinkServer.Conditions;
using DotNet.Language;
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using Sharp.Common;
using System;
using System.Linq;

namespace CommonBase.CommonLinkServer.Setters
{
    /// <summary>
    /// 通用设置属性
    /// </summary>
    public class AffectParamSetterImpl : BaseSetterImplement
    {
        public bool IsBC
        {
            set;
            get;
        }

        public string msgId
        {
            get;
            set;
        }
        
        public override void ApplySetter(TemplateBase template, BaseSourceArgs args)
        {
            if (args is IAffectedParamBase == false)
            {
                return;
            }

            string cmpValue = "";

            ParamBase curParam = null;
            // With a Value configured, the changed parameter's Property is overwritten with it.
            // Otherwise ParamId is pointed at the changed parameter when its Property is non-null,
            // and that new ParamId stays on this setter for later calls.
            if (string.IsNullOrEmpty(Value) == false)
            {
                curParam = (args as IAffectedParamBase).CurrentParamBase;
                InstanceBase<ClassHelper>.Instance.SetPropertyValue(curParam, Property, Value);
                cmpValue = LanguagePackage.CurrentLanguageType == "zh-CN" ?
                    curParam.AliasCn : curParam.AliasEn;
            }
            else
            {
                curParam = (args as IAffectedParamBase).CurrentParamBase;
                if (InstanceBase<ClassHelper>.Instance.GetPropertyValue(curParam, Property) != null)
                {
                    var stare = InstanceBase<ClassHelper>.Instance.GetPropertyValue(curParam, Property);
                    ParamId = curParam.Id;
                }
                cmpValue = LanguagePackage.CurrentLanguageType == "zh-CN" ?
                    curParam.AliasCn : curParam.AliasEn;
            }
            // The lookup uses the possibly updated ParamId; a matching condition of another type
            // leaves dealType as none and falls back to ParamId's parameter.
            var cond = LinkItem.MultiConditions.MultiConditions.FirstOrDefault(x => x.ParamId == ParamId);
            ParamBase cmpParam = null;
            CompareType dealType = CompareType.none;
            if (cond != null && cond is CommonParamCompareConditionImpl)
            {
                var tempCond = cond as CommonParamCompareConditionImpl;
                cmpParam = template.GetParamBase(tempCond.CmpParamId);
                // Enum.TryParse leaves dealType at the enum's default value when CmpType does not
                // parse.
                Enum.TryParse(tempCond.CmpType, out dealType);
            }
            if (cmpParam == null)
            {
                cmpParam = template.GetParamBase(ParamId);
            }

            string cmpValueNew = LanguagePackage.CurrentLanguageType == "zh-CN" ?
                    cmpParam.AliasCn : cmpParam.AliasEn;
            // Without msgId nothing further happens: no dialog and no change to the parameter's
            // Value.
            if (string.IsNullOrEmpty(msgId))
            {
                return;
            }
            string msg;
            // Only the lessmore compare type picks the LargerNumberMutex text; every other type,
            // including none, uses SmallerNumberMutex.
            if (dealType == CompareType.lessmore)
            {
                msg = string.Format(LanguagePackage.FindKey("LargerNumberMutex"), cmpValue, cmpValueNew);
            }
            else
            {
                msg = string.Format(LanguagePackage.FindKey("SmallerNumberMutex"), cmpValue, cmpValueNew);
            }
            AutoCloseWindow.ShowDialog(msg, 100, 300);
            var changedArgs = args as ValueChangedArgs;
            if (changedArgs != null)
            {
                // After the dialog, a ValueChangedArgs source has its ChangedValue copied into the
                // changed parameter's Value.
                curParam.Value = changedArgs.ChangedValue;
            }
        }

        /// <summary>
        /// Left empty, so this setter never replaces the args seen by later setters and by
        /// ConvetBaseSourceArgs.
        /// </summary>
        public override void CheckArgsNeedToRetrigger(ref BaseSourceArgs args)
        {
        }
    }
}
