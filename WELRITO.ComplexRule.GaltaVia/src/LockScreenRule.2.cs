/*
 * Keeps a lock-screen password field in step with a digit count and a display mode. The count is
 * parsed from the passive parameter at index 0. The passive parameter at index 1 holds the
 * password as plain text, constrained by a regex built from that count. At parse time (null args)
 * only the regex is set. On later events a combobox change may reset the mode, a change to
 * initiative index 2 refills the password, mode "3" is refused with a message, and a short
 * password is padded with '1's.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 锁屏密码规则
    /// </summary>
    [Export(typeof(IComplexRule))]
    public class LockScreenRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.小屏手机;
        }

        public override int GetLinkType()
        {
            return 1007;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // The passive relation list is checked here too, because two passive parameters are
            // looked up by index below.
            if (null == initiativeParamBases || null == passivityParamBases || null == relation || !initiativeParamBases.Any() || !passivityParamBases.Any() || null == relation.PassivityParamCollection || !relation.PassivityParamCollection.Any())
            {
                return null;
            }

            if (null == template)
            {
                return null;
            }

            var displayTypeTable = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            var oldPasswordTable = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
            var enableTable = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            var passwordNumberTable = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);

            var newPasswordTable = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            var setIntervalTimeTable = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            // The returned list holds the display-mode parameter and the two passive parameters
            // that this rule rewrites.
            var initiativeParams = new List<ParamBase> { displayTypeTable, newPasswordTable, setIntervalTimeTable, };

            if (null == args) // 表格被解析的时候
            {
                if (null == setIntervalTimeTable || null == newPasswordTable)
                {
                    return null;
                }

                // int.Parse throws if the count is not a plain integer. With a count of 4 the
                // pattern is "[0-9]{3}[0-9]+$", which accepts text ending in at least four digits.
                var passwordNumber = int.Parse(newPasswordTable.CurrentValue.ToString());
                var regex = "[0-9]{" + (passwordNumber - 1) + "}[0-9]+$";
                setIntervalTimeTable.SetUiType(ParamUiType.Text);
                setIntervalTimeTable.RegexString = regex;
                return null;
            }
            else if (args.Source == UpdateSource.Combobox)
            {
                var valueChangeArgs = args as ValueChangedArgs;
                if (valueChangeArgs.CurrentParamBase.Id == enableTable.Id && enableTable.Value.Equals("0"))
                {
                    displayTypeTable.SetRamValue("2", false);
                    newPasswordTable.Enable = true;
                    setIntervalTimeTable.Enable = true;
                }
            }

            var valueChanged = args as ValueChangedArgs;
            setIntervalTimeTable.SetUiType(ParamUiType.Text); // 设置其Ui作为文本类型，因为弹出密码框的时候会遇到Ui为其他类型的情况，就无法完全作为密码。
            int passwordNum = int.Parse(newPasswordTable.CurrentValue.ToString());
            if (null != valueChanged) // 当初始密码模式发生变化的时候
            {
                // Changing the initiative parameter at index 2 discards the current password and
                // fills it with as many '1' characters as the count, e.g. "111111" for 6.
                if (valueChanged.CurrentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId)
                {
                    setIntervalTimeTable.Value = string.Empty;
                    setIntervalTimeTable.Value = setIntervalTimeTable.Value.PadRight(passwordNum, '1');
                }
            }

            var regexString = "[0-9]{" + (passwordNum - 1) + "}[0-9]+$";
            setIntervalTimeTable.RegexString = regexString;
            // Mode "3" is not kept: after the OK/Cancel message, the mode is set back to
            // ChangedValue whatever the user answered.
            if (null != valueChanged && valueChanged.CurrentParamBase.Id == displayTypeTable.Id && displayTypeTable.CurrentValue.ToString() == "3")
            {
                // 弹出提示对话框
                var str = LanguagePackage.FindKey("LockScreenPatternErrorMessage");
                var messageEventArgs = new MessageEventArgs(str, MessageTypeEnum.OkCancel);
                OnMessageHandler(messageEventArgs);
                displayTypeTable.SetRamValue(valueChanged.ChangedValue, true);
            }

            // Padding always starts from empty, so "12" with a count of 4 becomes "1111", not
            // "1211".
            if (setIntervalTimeTable.CurrentValue.ToString().Length < passwordNum)
            {
                setIntervalTimeTable.Value = string.Empty;
                setIntervalTimeTable.Value = setIntervalTimeTable.Value.PadRight(passwordNum, '1');
            }

            return initiativeParams;
        }
    }
}
