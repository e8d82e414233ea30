/*
 * Checks up to four min/max pairs of initiative parameters, mapped at indexes 0/1, 2/3, 4/5 and
 * 6/7, whenever one member of a pair changes. A pair is checked only if both parameters are found
 * and the changed parameter is one of them. CheckRight compares the two integer values, warns
 * through OnMessageHandler and writes valueArgs.ChangedValue into the changed parameter on
 * failure. Both members of each failing pair go into the returned list. An empty list means no
 * checked pair failed, while null means missing input or args that are not ValueChangedArgs.
 */
using WELRITO.Config;
using WELRITO.ComplexRule;
using WELRITO.Data.BusinessData;
using WELRITO.Data.BusinessData.Base;
using WELRITO.DataBaseService.G2K;
using G2CPS.DataManager.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    public class ParamValueCompareRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            // Returns the fixed link-type code 2022.
            return 2022;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.None;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation,
            CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null
                || passivityParamBases == null
                || relation == null
                || !initiativeParamBases.Any()
                || !passivityParamBases.Any()
                || relation.PassivityParamCollection == null
                || !relation.PassivityParamCollection.Any())
            {
                return null;
            }
            if (args == null)
            {
                return null;
            }
            // Only ValueChangedArgs carries the changed parameter and value, so any other args
            // type returns null.
            var valueArgs = args as CommonBase.BaseDefine.ValueChangedArgs;
            if (valueArgs == null)
            {
                return null;
            }
            // An unmatched mapping index makes the inner FirstOrDefault return null and reading
            // ParamId throws NullReferenceException.
            var minPagingValue = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            var maxPagingValue = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            var MinDigitDuration = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
            var MaxDigitDuration = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
            var LiveMinDigitDuration = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);
            var LiveMaxDigitDuration = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
            var MinRkiOfflineTimeValue = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);
            var MaxRkiOfflineTimeValue = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 7).ParamId);
            // Stays empty when no checked pair fails, which callers can tell apart from the null
            // returns above.
            var toReturnValue = new List<ParamBase>();
            if (minPagingValue != null && maxPagingValue != null)
            {
                if (valueArgs.CurrentParamBase.Id.Equals(minPagingValue.Id) || valueArgs.CurrentParamBase.Id.Equals(maxPagingValue.Id))
                {
                    // CheckRight receives the index-1 parameter as its minParam and the index-0
                    // parameter as its maxParam; equality fails here because canEquals is false.
                    if (!this.CheckRight(maxPagingValue, minPagingValue, valueArgs))
                    {
                        toReturnValue.Add(maxPagingValue);
                        toReturnValue.Add(minPagingValue);
                    }
                }
            }
            if (MinDigitDuration != null && MaxDigitDuration != null)
            {
                if (valueArgs.CurrentParamBase.Id.Equals(MinDigitDuration.Id) || valueArgs.CurrentParamBase.Id.Equals(MaxDigitDuration.Id))
                {
                    if (!this.CheckRight(MaxDigitDuration, MinDigitDuration, valueArgs, true))
                    {
                        toReturnValue.Add(MaxDigitDuration);
                        toReturnValue.Add(MinDigitDuration);
                    }
                }
            }
            if (LiveMinDigitDuration != null && LiveMaxDigitDuration != null)
            {
                if (valueArgs.CurrentParamBase.Id.Equals(LiveMinDigitDuration.Id) || valueArgs.CurrentParamBase.Id.Equals(LiveMaxDigitDuration.Id))
                {
                    // Ratio 60 multiplies the value of CheckRight's maxParam, here
                    // LiveMinDigitDuration, before comparing; e.g. a value of 2 becomes 120.
                    if (!this.CheckRight(LiveMaxDigitDuration, LiveMinDigitDuration, valueArgs,false,60))
                    {
                        toReturnValue.Add(LiveMaxDigitDuration);
                        toReturnValue.Add(LiveMinDigitDuration);
                    }
                }
            }
            
            if (MinRkiOfflineTimeValue != null && MaxRkiOfflineTimeValue != null)
            {
                if (valueArgs.CurrentParamBase.Id.Equals(MinRkiOfflineTimeValue.Id) ||
                    valueArgs.CurrentParamBase.Id.Equals(MaxRkiOfflineTimeValue.Id))
                {
                    if (!this.CheckRight(MaxRkiOfflineTimeValue, MinRkiOfflineTimeValue, valueArgs, true))
                    {
                        // This pair adds the lower-index parameter first, unlike the three pairs
                        // above.
                        toReturnValue.Add(MinRkiOfflineTimeValue);
                        toReturnValue.Add(MaxRkiOfflineTimeValue);
                    }
                }
            }
            return toReturnValue;
        }

        /// <summary>
        /// Only the parameter whose Id matches the changed one is tested; if neither matches, it
        /// returns true.
        /// </summary>
        private bool CheckRight(ParamBase minParam, 
            ParamBase maxParam,
            CommonBase.BaseDefine.ValueChangedArgs valueArgs,
            bool canEquals = false,
            int ratio=1)
        {
            // Names for the warning use the Chinese alias when the current language is "zh-CN",
            // otherwise the English alias.
            var minValueName = DotNet.Language.LanguagePackage.CurrentLanguageType == "zh-CN"
                        ? minParam.AliasCn : minParam.AliasEn;
            var maxValueName = DotNet.Language.LanguagePackage.CurrentLanguageType == "zh-CN"
                        ? maxParam.AliasCn : maxParam.AliasEn;
            int minValue = this.GetInt(minParam.Value, 0);
            // Non-numeric values count as 0 through GetInt, and only maxParam's value is scaled by
            // ratio.
            int maxValue = this.GetInt(maxParam.Value, 0)*ratio;
            if (valueArgs.CurrentParamBase.Id.Equals(minParam.Id))
            {
                if (minValue < maxValue)
                    return true;
                if (canEquals && minValue == maxValue)
                    return true;
                string message;
                // canEquals also selects which message key is used, so the pairs that allow
                // equality share one pair of message texts.
                if (canEquals)
                {
                    message = string.Format(DotNet.Language.LanguagePackage.FindKey("BSctrlCallTimerMinErrorMessage"), minValueName, maxValueName);
                }
                else
                {
                    message = string.Format(DotNet.Language.LanguagePackage.FindKey("liveDialMinDigitDurationErrorMessage"), minValueName, maxValueName);
                }
                var args = new MessageEventArgs(message, _MessageType: MessageTypeEnum.Warning);
                this.OnMessageHandler(args);
                // The changed parameter is overwritten with valueArgs.ChangedValue before false is
                // returned.
                minParam.Value = valueArgs.ChangedValue;
                return false;
            }
            if (valueArgs.CurrentParamBase.Id.Equals(maxParam.Id))
            {
                // When equality is allowed, a tie also passes, e.g. 5 and 5 with canEquals true
                // returns true.
                if (maxValue > minValue)
                    return true;
                if (canEquals && minValue == maxValue)
                    return true;
                string message;
                if (canEquals)
                {
                    message = string.Format(DotNet.Language.LanguagePackage.FindKey("BSctrlCallTimerMaxErrorMessage"), maxValueName, minValueName);
                }
                else
                {
                    message = string.Format(DotNet.Language.LanguagePackage.FindKey("liveDialMaxDigitDurationErrorMessage"), maxValueName, minValueName);
                }
                var args = new MessageEventArgs(message, _MessageType: MessageTypeEnum.Warning);
                this.OnMessageHandler(args);
                maxParam.Value = valueArgs.ChangedValue;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the parsed integer or defaultValue, e.g. "12" gives 12, while "" or "abc" gives
        /// defaultValue because TryParse fails.
        /// </summary>
        private int GetInt(string value, int defaultValue)
        {
            int resultValue = defaultValue;
            bool hasOk = false;
            try
            {
                hasOk = int.TryParse(value, out resultValue);
            }
            catch
            {
                //ignore
            }
            if (!hasOk)
            {
                return defaultValue;
            }
            return resultValue;
        }
    }
}
