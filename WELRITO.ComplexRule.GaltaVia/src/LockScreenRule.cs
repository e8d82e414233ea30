/*
 * Drives the lock screen pattern fields from a set of initiative parameters. A call with null args
 * is the initial setup pass: it only marks the second pattern field as a password and sets its
 * digit-count regex. Later calls react to value changes and load events. They can switch the main
 * parameter to "2" and enable both pattern fields, reset the pattern to a run of '1' characters,
 * or reject the value "3" with a localized message. The returned list holds the main parameter and
 * both pattern fields.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;

using System.Collections.Generic;
using System.Linq;
using MessageEventArgs = WELRITO.ComplexRule.MessageEventArgs;

namespace WELRITO.ComplexRule
{
    /// <summary>
    ///锁屏规则（只适用于SK1）
    /// </summary>
    /// 修改时间：2015-06-23 
    /// 修改内容：重写方法：GetLinkType、 AppliedPassivityParamRule

    public class LockScreenRule: ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.GRBSL2;
        }

        public override int GetLinkType()
        {
            return (int) LinkType.LockScreen;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Unlike the other rules, this one also requires a non-empty PassivityParamCollection,
            // because both pattern fields are looked up through it.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any() ||
                relation.PassivityParamCollection == null ||
                !relation.PassivityParamCollection.Any())
            {
                return null;
            }

            if (template == null)
            {
                return null;
            }

            // Initiative link indexes map to roles: 0 is the main parameter, 1 is the override
            // flag, 2 is the length parameter and 3 is not used further. Each lookup needs an
            // entry with that index to exist in the relation.
            var initiativeParamBase =
                initiativeParamBases.FirstOrDefault(
                    u => u.Id == (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0)).ParamId);

            var initiativeLengthParamBase =
                initiativeParamBases.FirstOrDefault(
                    u => u.Id == (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2)).ParamId);

            var initiativeOverrandBase =
                initiativeParamBases.FirstOrDefault(
                    u => u.Id == (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1)).ParamId);

            var initiativeEXheadBase =
                initiativeParamBases.FirstOrDefault(
                    u => u.Id == (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3)).ParamId);

            // Passive index 0 holds the required digit count, and index 1 holds the pattern text
            // that is checked against it.
            var passivityPattenBase =
                passivityParamBases.FirstOrDefault(
                    u => u.Id == (relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0)).ParamId);

            var passivityPatten2Base =
                passivityParamBases.FirstOrDefault(
                    u => u.Id == (relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1)).ParamId);

            // The list is built before any checks, so a lookup that missed leaves a null entry in
            // it.
            ICollection<ParamBase> paramBases = new List<ParamBase>
            {
                initiativeParamBase,
                passivityPattenBase,
                passivityPatten2Base
            };

            // With null args this is the setup pass. It needs both pattern fields and stops after
            // applying the UI type and regex, returning null.
            if (args == null)
            {
                if (passivityPatten2Base == null || passivityPattenBase == null)
                {
                    return null;
                }
                int patternDigit = int.Parse(passivityPattenBase.CurrentValue.ToString());
                // Worked example: a digit count of 4 builds "[0-9]{3}[0-9]+$". That demands at
                // least four digits at the end of the text, with no anchor at the start.
                string regexString = "[0-9]{" + (patternDigit - 1).ToString() + "}[0-9]+$";
                passivityPatten2Base.SetUiType(ParamUiType.Password);
                passivityPatten2Base.RegexString = regexString;
                return null;
            }

            // On load, if the changed parameter is the override flag and its value is "0", the
            // main parameter is set to "2" without notification and both pattern fields are
            // enabled.
            if (args.Source == UpdateSource.Load
                && (args as ValueChangedArgs).CurrentParamBase.Id == initiativeOverrandBase.Id
                && initiativeOverrandBase.Value.Equals("0"))
            {
                initiativeParamBase.SetRamValue("2", false);
                passivityPattenBase.Enable = true;
                passivityPatten2Base.Enable = true;
            }

            var valueChangedArgs = args as ValueChangedArgs;         

            passivityPatten2Base.SetUiType(ParamUiType.Password);
            // The digit count is read again from the pattern-length field on every change, so the
            // regex and padding always follow its current value.
            int patternDigit1 = int.Parse(passivityPattenBase.CurrentValue.ToString());

            if (valueChangedArgs != null)
            {
                // When the length parameter (initiative index 2) changes, the old pattern is
                // discarded. For a count of 4 it becomes "1111".
                if (valueChangedArgs.CurrentParamBase.Id ==
                    (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2)).ParamId)
                {
                    passivityPatten2Base.Value = string.Empty;
                    passivityPatten2Base.Value = passivityPatten2Base.Value.PadRight(patternDigit1, '1');
                }
            }
            string regexString1 = "[0-9]{" + (patternDigit1 - 1).ToString() + "}[0-9]+$";
            passivityPatten2Base.RegexString = regexString1;
            // A main value of "3" shows the pattern error message, then writes the event's
            // ChangedValue back with notification set to true.
            if (valueChangedArgs != null && valueChangedArgs.CurrentParamBase.Id == initiativeParamBase.Id && initiativeParamBase.CurrentValue.ToString() == "3")
            {
                MessageEventArgs messageEventArgs = new MessageEventArgs(LanguagePackage.FindKey("LockScreenPatternErrorMessage"));
                OnMessageHandler(messageEventArgs);

                initiativeParamBase.SetRamValue(valueChangedArgs.ChangedValue,true);
            }
                
            // A pattern shorter than the digit count is replaced entirely with '1' characters.
            // Longer patterns are left alone.
            if (passivityPatten2Base.CurrentValue.ToString().Length < patternDigit1)
            {
                passivityPatten2Base.Value = string.Empty;
                passivityPatten2Base.Value = passivityPatten2Base.Value.PadRight(patternDigit1, '1');
            }

            return paramBases;
        }
    }
}
