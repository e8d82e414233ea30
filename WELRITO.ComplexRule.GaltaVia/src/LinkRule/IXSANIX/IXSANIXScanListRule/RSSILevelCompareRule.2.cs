/*
 * Checks, when one of two numeric parameters in a table row changes, that the row's minimum stays
 * below its maximum, and reports a message when it does not. AppliedPassivityParamRule finds the
 * changed value's row by matching UniqueId against the fast-vote or start-vote config parameter of
 * each row in the block's table. It then reads the min and max parameters from that row and hands
 * them to CheckRight. CheckRight parses both values with GetInt and picks Chinese or English
 * aliases for the message. On a violation it shows a message box and writes the args' ChangedValue
 * into the changed parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.IXSANIXScanListRule
{
    public class RSSILevelCompareRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2062;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TrunkIXSANIX;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any null or empty input collection, or a relation without passivity parameters, ends
            // the rule with null and no check.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any()
                || !passivityParamBases.Any() || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }

            if (args == null)
            {
                return null;
            }

            // The rule needs CurrentParamBase and ChangedValue from a ValueChangedArgs; any other
            // argument type returns null.
            ValueChangedArgs valueArgs = args as ValueChangedArgs;
            if (valueArgs == null)
            {
                return null;
            }

            var FastVoteRSSILevelConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            var StartVoteRSSILevelConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);

            // The table is loaded from the block holding the fast-vote config parameter, and the
            // start-vote lookup below searches that same table.
            var blockData = BlockDataFactory.Instance.FindBlockData(FastVoteRSSILevelConfig.BlockId, template, false);
            var tableParams = blockData.Table2D.TableParams.ToList();


            TableParam cuurent = null;
            // The changed parameter's Id decides which config column is searched and its UniqueId
            // picks the row; if it matches neither config Id, cuurent stays null and the rule
            // returns null.
            if (valueArgs.CurrentParamBase.Id == FastVoteRSSILevelConfig.ParamId)
            {
                cuurent = tableParams.FirstOrDefault(x => x.AttachedData.FirstOrDefault(u => u.Id == FastVoteRSSILevelConfig.ParamId).UniqueId == valueArgs.CurrentParamBase.UniqueId);
            }
            else if (valueArgs.CurrentParamBase.Id == StartVoteRSSILevelConfig.ParamId)
            {
                cuurent = tableParams.FirstOrDefault(x => x.AttachedData.FirstOrDefault(u => u.Id == StartVoteRSSILevelConfig.ParamId).UniqueId == valueArgs.CurrentParamBase.UniqueId);
            }

            if (cuurent == null)
            {
                return null;
            }
            var cuurentIndex = tableParams.IndexOf(cuurent);


            var minParams = new List<ParamBase>();
            // Min and max are read from the found row by the ids at initiative indexes 0 and 1.
            ParamBase minParam = cuurent.AttachedData.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            ParamBase maxParam = cuurent.AttachedData.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            minParams.Add(minParam);
            minParams.Add(maxParam);
            if (minParam == null || maxParam == null)
            {
                return null;
            }

            // The comparison runs only when the changed parameter's Id equals the min or max Id,
            // and the pair is returned whether or not CheckRight passes.
            if (minParam.Id == valueArgs.CurrentParamBase.Id || maxParam.Id == valueArgs.CurrentParamBase.Id)
            {
                CheckRight(minParam, maxParam, valueArgs, false);
            }
            else
            {
                return null;
            }

            return minParams;
        }

        /// <summary>
        /// With canEquals false, equal values fail, and ratio scales only max. Example: min "5",
        /// max "3", ratio 1, min changed: 5 &lt; 3 is false, so the min error message is shown with
        /// max's alias first and min's second, and min's Value is set to ChangedValue.
        /// </summary>
        private bool CheckRight(ParamBase minParam, ParamBase maxParam, ValueChangedArgs valueArgs, bool canEquals, int ratio = 1)
        {
            string minSource = LanguagePackage.CurrentLanguageType == "zh-CN" ? minParam.AliasCn : minParam.AliasEn;
            string maxSource = LanguagePackage.CurrentLanguageType == "zh-CN" ? maxParam.AliasCn : maxParam.AliasEn;

            int min = GetInt(minParam.Value, 0);
            int max = GetInt(maxParam.Value, 0) * ratio;

            if (valueArgs.CurrentParamBase.Id.Equals(minParam.Id))
            {
                if (min < max)
                {
                    return true;
                }
                if (canEquals)
                {
                    if (min == max)
                    {
                        return true;
                    }
                }

                string errorString = string.Format(LanguagePackage.FindKey("liveDialMinDigitDurationErrorMessage"), maxSource, minSource);

                MessageEventArgs eventArgs = new MessageEventArgs(errorString, MessageTypeEnum.MessageBox);
                OnMessageHandler(eventArgs);

                minParam.Value = valueArgs.ChangedValue;
                return false;
            }
            else if (valueArgs.CurrentParamBase.Id.Equals(maxParam.Id))
            {
                // Changing max fails under the same condition seen from the other side: max must
                // be greater than min, or equal to it when canEquals allows.
                if (max > min)
                {
                    return true;
                }
                if (canEquals)
                {
                    if (min == max)
                    {
                        return true;
                    }
                }
                string errorString = string.Format(LanguagePackage.FindKey("liveDialMaxDigitDurationErrorMessage"), minSource, maxSource);

                MessageEventArgs eventArgs = new MessageEventArgs(errorString, MessageTypeEnum.MessageBox);
                OnMessageHandler(eventArgs);
                maxParam.Value = valueArgs.ChangedValue;

                return false;
            }
            // A changed parameter that is neither min nor max passes without a check.
            return true;
        }

        /// <summary>
        /// Text that does not parse, including null or empty text, yields defaultValue; for example
        /// "abc" gives 0 when called with 0, and "12" gives 12.
        /// </summary>
        private int GetInt(string value, int defaultValue)
        {
            int result = defaultValue;
            bool state = false;

            try
            {
                state = int.TryParse(value, out result);
            }
            catch
            {

            }
            if (!state)
            {
                return defaultValue;
            }
            return result;
        }
    }
}
