/*
 * Checks the hook-flash and dial-digit timing parameters against each other when one of them is
 * edited, and either adjusts a related value or rejects the edit with a localized message. The
 * method resolves five initiative parameters by Index 0 to 4 and four passive parameters by Index
 * 0 to 3 from the relation. It then branches on which initiative parameter the ValueChangedArgs
 * names. A rejected edit writes the args' ChangedValue back into the edited parameter and returns
 * that parameter. The wakeup adjustment returns the wakeup parameter, the pickup correction
 * returns the whole passive collection, and every other path returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using WELRITO.DataManager;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using DotNet.Language;
using CommonBase.BaseDefine;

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
            return LinkProductType.GV500;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            // Nothing runs without both parameter sets, the relation, the template and update
            // args, so initialization with null args does nothing here.
            if (initiativeParamBases == null || (!initiativeParamBases.Any()) || passivityParamBases == null ||
                !passivityParamBases.Any() || relation == null || template == null)
            {
                return null;
            }
            if (args == null)
            {
                return null;
            }

            // Each lookup expects the relation to hold an entry for that Index and the matching
            // parameter to be in the given collection.
            var DialedDigitWakeup =
                initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            var DigitOutputActivation =
                initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            var MinimumNumberofDigitDuration =
                initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
            var HookFlashDrop =
                initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
            var HookFlashPickup =
                initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);
            // Message aliases use the Chinese alias when the current language is zh-CN and the
            // English alias otherwise.
            var dialedDigitWakeupAlias = LanguagePackage.CurrentLanguageType == "zh-CN"
                ? DialedDigitWakeup.AliasCn
                : DialedDigitWakeup.AliasEn;
            var digitOutputActivationAlias = LanguagePackage.CurrentLanguageType == "zh-CN"
                ? DigitOutputActivation.AliasCn
                : DigitOutputActivation.AliasEn;
            var mindAlias = LanguagePackage.CurrentLanguageType == "zh-CN"
                ? MinimumNumberofDigitDuration.AliasCn
                : MinimumNumberofDigitDuration.AliasEn;
            var hfDropAlias = LanguagePackage.CurrentLanguageType == "zh-CN" ? HookFlashDrop.AliasCn : HookFlashDrop.AliasEn;

            var OutboundMinimumHookFlashTime =
                passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            var InboundMinimumHookFlashTime =
                passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            var MinimumDialDigitAuUCadence =
                passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
            var MinimumDialDigitPeriodPulse =
                passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
            // Only value-change args with a non-empty new value are checked; the values compared
            // below go through Convert.ToInt32, which throws on text that is not a whole number.
            var valueChanged = args as ValueChangedArgs;
            if (valueChanged == null || valueChanged.CurrentParamBase.Value == "")
            {
                return null;
            }
            // Example: with an outbound minimum hook-flash time of 30 and a new activation of 50,
            // the check 30 <= 50 holds, so the wakeup parameter is set to the activation value
            // plus one, "51".
            if (valueChanged.CurrentParamBase.Id == DigitOutputActivation.Id)
            {
                if (Math.Abs(Convert.ToInt32(OutboundMinimumHookFlashTime.Value)) <= Math.Abs(Convert.ToInt32(valueChanged.CurrentParamBase.Value)))
                {
                    var number = Convert.ToInt32(DigitOutputActivation.Value);
                    DialedDigitWakeup.SetRamValue((number + 1).ToString());
                    return new List<ParamBase> { DialedDigitWakeup };
                }
            }
            else if (valueChanged.CurrentParamBase.Id == DialedDigitWakeup.Id)
            {
                // A wakeup whose magnitude is not above the inbound minimum hook-flash time is
                // rejected, for example a wakeup of 20 against an inbound time of 25.
                if (Math.Abs(Convert.ToInt32(valueChanged.CurrentParamBase.Value)) <= Math.Abs(Convert.ToInt32(InboundMinimumHookFlashTime.Value)))
                {
                    var message = string.Format(LanguagePackage.FindKey("liveDialMinDigitDurationErrorMessage"),
                        dialedDigitWakeupAlias, digitOutputActivationAlias);
                    OnMessageHandler(new MessageEventArgs(message));
                    valueChanged.CurrentParamBase.SetRamValue(valueChanged.ChangedValue);
                    return new List<ParamBase>() { valueChanged.CurrentParamBase };
                }
            }
            else if (valueChanged.CurrentParamBase.Id == MinimumNumberofDigitDuration.Id ||
                     valueChanged.CurrentParamBase.Id == HookFlashDrop.Id)
            {
                // While the minimum digit duration is disabled, both of these checks are skipped.
                if (!MinimumNumberofDigitDuration.Enable)
                {
                    return null;
                }
                // An edit is rejected when the new minimum digit duration exceeds the minimum
                // period pulse, or when the minimum cadence exceeds the new hook-flash drop;
                // unlike the branches above, these compare signed values rather than magnitudes.
                if ((valueChanged.CurrentParamBase.Id == MinimumNumberofDigitDuration.Id && Convert.ToInt32(valueChanged.CurrentParamBase.Value) > Convert.ToInt32(MinimumDialDigitPeriodPulse.Value)) ||
                     (valueChanged.CurrentParamBase.Id == HookFlashDrop.Id && Convert.ToInt32(MinimumDialDigitAuUCadence.Value) > Convert.ToInt32(valueChanged.CurrentParamBase.Value)))
                {
                    var message2 = string.Format(LanguagePackage.FindKey("CanNotMoreThan"), mindAlias,
                        hfDropAlias);
                    OnMessageHandler(new MessageEventArgs(message2));
                    valueChanged.CurrentParamBase.SetRamValue(valueChanged.ChangedValue);
                    return new List<ParamBase> { valueChanged.CurrentParamBase };
                }
            }
            else if (valueChanged.CurrentParamBase.Id == HookFlashPickup.Id)
            {
                // With pickup set to anything but "0", a cadence above the period pulse is
                // corrected rather than rejected: a cadence of 80 against a pulse of 60 sets the
                // cadence to "60".
                if (valueChanged.CurrentParamBase.Value != "0" && Convert.ToInt32(MinimumDialDigitAuUCadence.Value) > Convert.ToInt32(MinimumDialDigitPeriodPulse.Value))
                {
                    var message3 = string.Format(LanguagePackage.FindKey("CanNotMoreThan"), mindAlias,
                            hfDropAlias);
                    OnMessageHandler(new MessageEventArgs(message3));
                    MinimumDialDigitAuUCadence.SetRamValue(MinimumDialDigitPeriodPulse.Value);
                    return passivityParamBases;
                }
            }
            return null;
        }
    }
}
