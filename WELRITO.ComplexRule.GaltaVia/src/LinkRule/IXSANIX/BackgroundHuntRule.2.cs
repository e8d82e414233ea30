/*
 * Applies GSM link rule 4269. When one of the initiative hunt parameters is edited, it checks the
 * new value against the passive Live Dial 1 parameters. It then either adjusts a related value, or
 * shows a message box and restores the edited value. Parameters are matched by Index: 0 to 4 in
 * the relation's initiative collection and 0 to 3 in its passivity collection. The method returns
 * the parameters it changed, or null when inputs are missing or nothing was changed.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Special;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    public class BackgroundHuntRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4269;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.GSM;
        }

        /// <summary>
        /// Only the value-changed path does anything: args must be a ValueChangedArgs whose current
        /// parameter has a non-empty Value.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || !initiativeParamBases.Any() || passivityParamBases == null || !passivityParamBases.Any() || relation == null || template == null)
            {
                return null;
            }

            if (args == null)
            {
                return null;
            }
            // Each lookup takes the relation entry with the given Index and finds the parameter
            // with that Id. Every Index from 0 to 4 must have an entry, because reading ParamId
            // from a missing entry throws.
            var hunt1 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId); // hunt1
            var hunt1Count = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId); // hunt1 Count
            var hunt1MinPermissibleDuration = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId); // hunt1 Minimum Permissible Duration
            var hunt1MaxPermissibleDuration = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId); // hunt1 Maximum Permissible Duration
            var hunttimer = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId); // Hunt Timer
            // Display names are Chinese when the current language is zh-CN and English otherwise.
            // They fill the message templates below.
            string hunt1Str = LanguagePackage.CurrentLanguageType == "zh-CN" ? hunt1.AliasCn : hunt1.AliasEn;
            string hunt1CountStr = LanguagePackage.CurrentLanguageType == "zh-CN" ? hunt1Count.AliasCn : hunt1Count.AliasEn;
            string hunt1MinPermissibleDurationStr = LanguagePackage.CurrentLanguageType == "zh-CN" ? hunt1MinPermissibleDuration.AliasCn : hunt1MinPermissibleDuration.AliasEn;
            string hunt1MaxPermissibleDurationStr = LanguagePackage.CurrentLanguageType == "zh-CN" ? hunt1MaxPermissibleDuration.AliasCn : hunt1MaxPermissibleDuration.AliasEn;
            var liveDial1Count = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId); // Live Dial 1 Count
            var liveDial1MinPermissibleDuration = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId); // Live Dial 1 Minimum Permissible Duration
            var liveDial1MaxPermissibleDuration = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId); // Live Dial 1 Maximum Permissible Duration
            var liveDial1QuietPeriod = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId); // Live Dial 1 Quiet Period

            // Values below are compared as integers through Convert.ToInt32, so every Value
            // involved in a comparison must be a numeric string.
            var current = args as ValueChangedArgs;
            if (current == null || current.CurrentParamBase.Value == string.Empty)
            {
                return null;
            }
            string warningMessage;
            // Example: Hunt 1 Count is edited to 5 while Live Dial 1 Count is 5. Since |5| <= |5|,
            // Hunt 1 is set to Hunt 1 Count's value plus one and returned alone. If Live Dial 1
            // Count were 7, null is returned.
            if (current.CurrentParamBase.Id == hunt1Count.Id)
            {
                // When Live Dial 1 Count is no greater than Hunt 1 Count, Hunt 1 is set to Hunt 1 Count + 1
                if (Math.Abs(Convert.ToInt32(liveDial1Count.Value)) <= Math.Abs(Convert.ToInt32(current.CurrentParamBase.Value)))
                {
                    var max = Convert.ToInt32(hunt1Count.Value);
                    hunt1.SetRamValue((max + 1).ToString(), false);
                    return new List<ParamBase>() { hunt1 };
                }
            }
            else if (current.CurrentParamBase.Id == hunt1.Id)
            {
                // Hunt 1 must be greater than Live Dial 1 Minimum Permissible Duration, otherwise prompt and restore
                if (Math.Abs(Convert.ToInt32(current.CurrentParamBase.Value)) <= Math.Abs(Convert.ToInt32(liveDial1MinPermissibleDuration.Value)))
                {
                    // Example: with Live Dial 1 Minimum Permissible Duration at 3, a Hunt 1 value
                    // of 3 fails (3 <= 3) and 4 passes. Absolute values are compared, so -3 also
                    // fails.
                    warningMessage = string.Format(LanguagePackage.FindKey("liveDialMinDigitDurationErrorMessage"), hunt1Str, hunt1CountStr);
                    this.OnMessageHandler(new MessageEventArgs(warningMessage, MessageTypeEnum.ShowMessageBox));
                    // Writes current.ChangedValue back into the edited parameter and returns only
                    // that parameter.
                    current.CurrentParamBase.SetRamValue(current.ChangedValue, false);
                    return new List<ParamBase>() { current.CurrentParamBase };
                }
            }
            else if (current.CurrentParamBase.Id == hunt1MinPermissibleDuration.Id || current.CurrentParamBase.Id == hunt1MaxPermissibleDuration.Id)
            {
                // After changing the values of Hunt 1 Minimum Permissible Duration and Hunt 1 Maximum Permissible Duration,
                // check them against the Live Dial 1 values, else prompt and restore;

                if (!hunt1MinPermissibleDuration.Enable)
                {
                    // While Hunt 1 Minimum Permissible Duration is disabled, neither duration is
                    // checked, including edits to the maximum.
                    return null;
                }
                // The minimum fails when it is above Live Dial 1 Quiet Period. The maximum fails
                // when it is below Live Dial 1 Maximum Permissible Duration. Example: with a quiet
                // period of 10, a minimum of 12 fails; with a Live Dial maximum of 8, a Hunt
                // maximum of 6 fails and 8 passes.
                if ((current.CurrentParamBase.Id == hunt1MinPermissibleDuration.Id && Convert.ToInt32(current.CurrentParamBase.Value) > Convert.ToInt32(liveDial1QuietPeriod.Value) )||
                    (current.CurrentParamBase.Id == hunt1MaxPermissibleDuration.Id && Convert.ToInt32(liveDial1MaxPermissibleDuration.Value) > Convert.ToInt32(current.CurrentParamBase.Value)))
                {
                    warningMessage = string.Format(LanguagePackage.FindKey("CanNotMoreThan"), hunt1MinPermissibleDurationStr, hunt1MaxPermissibleDurationStr);
                    this.OnMessageHandler(new MessageEventArgs(warningMessage, MessageTypeEnum.ShowMessageBox));
                    current.CurrentParamBase.SetRamValue(current.ChangedValue, false);
                    return new List<ParamBase>() { current.CurrentParamBase };
                }
            }
            else if (current.CurrentParamBase.Id == hunttimer.Id)
            {
                // After changing the Hunt timer value, Live Dial 1 Maximum Permissible Duration must not exceed Live Dial 1 Quiet Period, else prompt;
                if (current.CurrentParamBase.Value != "0" && Convert.ToInt32(liveDial1MaxPermissibleDuration.Value) > Convert.ToInt32(liveDial1QuietPeriod.Value))
                {
                    warningMessage = string.Format(LanguagePackage.FindKey("CanNotMoreThan"), hunt1MinPermissibleDurationStr, hunt1MaxPermissibleDurationStr);
                    this.OnMessageHandler(new MessageEventArgs(warningMessage, MessageTypeEnum.ShowMessageBox));
                    // A Hunt Timer of "0" skips this branch. Otherwise Live Dial 1 Maximum
                    // Permissible Duration is clamped down to the quiet period, for example from
                    // 15 to 10, and the whole passivity collection is returned rather than a
                    // single parameter.
                    liveDial1MaxPermissibleDuration.SetRamValue(liveDial1QuietPeriod.Value, false);
                    return passivityParamBases;
                }
            }
            // Reached when no check fired, or when the edited parameter is none of the four
            // tracked branches; null signals that nothing changed.
            return null;
        }
    }
}
