/*
 * Enforces the order between four pairs of integer parameters on MS8820 products. When one member
 * of a pair is edited, the rule checks that the pair still keeps its lower/upper order. If it
 * doesn't, the rule warns the user, writes valueArgs.ChangedValue into the edited parameter and
 * returns that pair. AppliedPassivityParamRule finds the eight parameters through the relation's
 * initiative entries at indexes 0 to 7 and hands each pair to CheckRight, which reads the values
 * through GetInt. Only ValueChangedArgs events are handled; any other argument yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
    public class ParamValueCompareRule : ComlpexRuleBase
    {
        #region ComlpexRuleBase 成员

        public override int GetLinkType()
        {
            return 2022;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MS8820;
        }

        protected override ICollection<WELRITO.Data.BusinessData.ParamBase> AppliedPassivityParamRule(ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, ICollection<WELRITO.Data.BusinessData.ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template = null)
        {
            // A null result here is different from the empty list returned when every check
            // passes.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any()
                || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }
            if (args == null)
            {
                return null;
            }
            // The checks need CurrentParamBase, the edited parameter, and ChangedValue, and only
            // ValueChangedArgs supplies them; any other BaseSourceArgs type ends the rule with
            // null.
            ValueChangedArgs valueArgs = args as ValueChangedArgs;
            if (valueArgs == null)
            {
                return null;
            }

            // The Index of each relation entry fixes the parameter's role: 0/1, 2/3, 4/5 and 6/7
            // form the four pairs. A parameter missing from initiativeParamBases stays null, which
            // skips its pair below.
            ParamBase CallTimerMin = initiativeParamBases.FirstOrDefault(u => u.Id == (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0)).ParamId);
            ParamBase CallTimerMax = initiativeParamBases.FirstOrDefault(u => u.Id == (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1)).ParamId);

            ParamBase ReorgCollectionAgeMin = initiativeParamBases.FirstOrDefault(u => u.Id == (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2)).ParamId);
            ParamBase ReorgCollectionAgeMax = initiativeParamBases.FirstOrDefault(u => u.Id == (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3)).ParamId);

            ParamBase LiveDialMin = initiativeParamBases.FirstOrDefault(u => u.Id == (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4)).ParamId);
            ParamBase LiveDialMax = initiativeParamBases.FirstOrDefault(u => u.Id == (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5)).ParamId);

            ParamBase PerfMeasSecEnhMin = initiativeParamBases.FirstOrDefault(u => u.Id == (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 6)).ParamId);
            ParamBase PerfMeasSecEnhMax = initiativeParamBases.FirstOrDefault(u => u.Id == (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 7)).ParamId);

            // Collects the parameters of every pair that failed its check. It stays empty, and is
            // still returned, when every check passes or the edited parameter belongs to no pair.
            ICollection<ParamBase> rtnParams = new List<ParamBase>();

           //1
            if (CallTimerMin != null && CallTimerMax != null)
            {
                // Only the pair that contains the edited parameter is checked, so editing an
                // unrelated parameter never raises a warning for this pair.
                if (valueArgs.CurrentParamBase.Id.Equals(CallTimerMin.Id) || valueArgs.CurrentParamBase.Id.Equals(CallTimerMax.Id))
                {
                    // The index 1 parameter is passed as CheckRight's minParam, so its value must
                    // be strictly below the index 0 value. Equal values fail here because
                    // canEquals is false.
                    if (!CheckRight(CallTimerMax, CallTimerMin, valueArgs, false))
                    {
                        rtnParams.Add(CallTimerMax);
                        rtnParams.Add(CallTimerMin);
                    }
                }
            }

            //2
            if (ReorgCollectionAgeMin != null && ReorgCollectionAgeMax != null)
            {
                if (valueArgs.CurrentParamBase.Id.Equals(ReorgCollectionAgeMin.Id) || valueArgs.CurrentParamBase.Id.Equals(ReorgCollectionAgeMax.Id))
                {
                    // Same check as pair 1 but with canEquals true, so equal values pass and the
                    // warning text comes from the BSctrlCallTimer message keys.
                    if (!CheckRight(ReorgCollectionAgeMax, ReorgCollectionAgeMin, valueArgs, true))
                    {
                        rtnParams.Add(ReorgCollectionAgeMax);
                        rtnParams.Add(ReorgCollectionAgeMin);
                    }
                }
            }

            //3
            if (LiveDialMin != null && LiveDialMax != null)
            {
                if (valueArgs.CurrentParamBase.Id.Equals(LiveDialMin.Id) || valueArgs.CurrentParamBase.Id.Equals(LiveDialMax.Id))
                {
                    // The ratio of 60 scales only the second argument (index 4) before the
                    // comparison. With index 4 at 2 and index 5 at 100, 100 < 120 passes; index 5
                    // at 120 fails because equality is not allowed.
                    if (!CheckRight(LiveDialMax, LiveDialMin, valueArgs, false, 60))
                    {
                        rtnParams.Add(LiveDialMax);
                        rtnParams.Add(LiveDialMin);
                    }
                }
            }

            //4
            if (PerfMeasSecEnhMin != null && PerfMeasSecEnhMax != null)
            {
                if (valueArgs.CurrentParamBase.Id.Equals(PerfMeasSecEnhMin.Id) || valueArgs.CurrentParamBase.Id.Equals(PerfMeasSecEnhMax.Id))
                {
                    // Equality is allowed here as in pair 2. On failure this pair is added in
                    // index 6, index 7 order, the reverse of the other pairs.
                    if (!CheckRight(PerfMeasSecEnhMax, PerfMeasSecEnhMin, valueArgs, true))
                    {
                        rtnParams.Add(PerfMeasSecEnhMin);
                        rtnParams.Add(PerfMeasSecEnhMax);
                    }
                }
            }

            return rtnParams;
        }

        /// <summary>
        /// Returns false when the edited parameter breaks minParam value &lt; maxParam value ×
        /// ratio, or ≤ when canEquals is true. In that case it raises a warning through
        /// OnMessageHandler and assigns valueArgs.ChangedValue to whichever parameter was edited.
        /// Returns true when the order holds or when neither parameter is the edited one.
        /// </summary>
        private bool CheckRight(ParamBase minParam, ParamBase maxParam, ValueChangedArgs valueArgs, bool canEquals, int ratio = 1)
        {
            // Display names follow the current UI language: AliasCn for zh-CN and AliasEn for
            // every other language.
            string minName = LanguagePackage.CurrentLanguageType == "zh-CN" ? minParam.AliasCn : minParam.AliasEn;
            string maxName = LanguagePackage.CurrentLanguageType == "zh-CN" ? maxParam.AliasCn : maxParam.AliasEn;
            // Values that are unparsable, empty or null count as 0, so a blank bound compares as
            // zero instead of causing an error.
            int minValue = GetInt(minParam.Value, 0);
            int maxValue = GetInt(maxParam.Value, 0) * ratio;
            // Both branches test the same inequality. They differ only in which parameter is named
            // first in the message and which one receives ChangedValue.
            if (valueArgs.CurrentParamBase.Id.Equals(minParam.Id))
            {
                if (minValue < maxValue)
                {
                    return true;
                }
                else
                {
                    if (canEquals && minValue == maxValue)
                    {
                        return true;
                    }
                    else
                    {
                        string message = null;
                        // The message key depends only on canEquals and not on which pair is
                        // checked, so pairs 2 and 4 share one text and pairs 1 and 3 share the
                        // other.
                        if (canEquals)
                        {
                            message = string.Format(LanguagePackage.FindKey("BSctrlCallTimerMinErrorMessage"), minName, maxName);
                        }
                        else
                        {
                            message = string.Format(LanguagePackage.FindKey("liveDialMinDigitDurationErrorMessage"), minName, maxName);
                        }
                        MessageEventArgs arg = new MessageEventArgs(message, MessageTypeEnum.Warn);
                        this.OnMessageHandler(arg);
                        // Only the edited parameter is overwritten; the other member of the pair
                        // keeps its value.
                        minParam.Value = valueArgs.ChangedValue;
                    }
                    return false;
                }
            }
            else if (valueArgs.CurrentParamBase.Id.Equals(maxParam.Id))
            {
                if (maxValue > minValue)
                {
                    return true;
                }
                else
                {
                    if (canEquals && minValue == maxValue)
                    {
                        return true;
                    }
                    else
                    {
                        string message = null;
                        if (canEquals)
                        {
                            message = string.Format(LanguagePackage.FindKey("BSctrlCallTimerMaxErrorMessage"), maxName, minName);
                        }
                        else
                        {
                            message = string.Format(LanguagePackage.FindKey("liveDialMaxDigitDurationErrorMessage"), maxName, minName);
                        }
                        MessageEventArgs arg = new MessageEventArgs(message, MessageTypeEnum.Warn);
                        this.OnMessageHandler(arg);
                        maxParam.Value = valueArgs.ChangedValue;
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Parses value as a decimal int and returns defaultValue on any failure. That covers null,
        /// non-numeric text, or a number outside the int range such as 3000000000, because in each
        /// case TryParse returns false.
        /// </summary>
        private int GetInt(string value, int defaultValue)
        {
            int result = defaultValue;
            bool success = false;
            try
            {
                success = int.TryParse(value, out result);

            }
            catch
            {
            }
            if (!success)
            {
                return defaultValue;
            }
            return result;
        }
        #endregion
    }

}
