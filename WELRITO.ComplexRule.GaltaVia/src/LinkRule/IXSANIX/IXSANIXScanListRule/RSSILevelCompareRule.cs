/*
 * Checks that two paired values in one table row stay ordered whenever one of them is edited. The
 * row is found from the changed parameter's unique id. The two values are read from that row and
 * compared strictly, so the first must be below the second. If the order breaks, a localized
 * message is raised and the edited parameter is written back from the change arguments. Null is
 * returned when inputs are missing or when the edited parameter is not one of the pair; otherwise
 * both row parameters are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.DataManager;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.IXSANIXScanListRule
{
    /// <summary>
    /// 如果所配置的“快速投票门限”大于或等于“启动投票门限”，则出现报错
    /// </summary>
    public class RSSILevelCompareRule : ComlpexRuleBase
    {

        public override int GetLinkType()
        {
            return 2062;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //默认情况下，主设置没有值变化，参数参数对被动参数无任何影响
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || (relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any()))
            {//没有参与运算的主动参数
                return null;
            }
            if (args == null)
            {
                return null;
            }
            ValueChangedArgs ValueArgs = args as ValueChangedArgs;
            if (ValueArgs == null)
            {
                return null;
            }

            // The passivity entries at Index 0 and 1 identify the two configured parameters. The
            // table is taken only from the Index 0 entry's block, so both parameters are searched
            // in that one table.
            PassivityParam FastVoteRSSILevelConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            PassivityParam StartVoteRSSILevelConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);

            // Each table row carries its own instance of every column parameter in AttachedData.
            List<TableParam> tps = BlockDataFactory.Instance.FindBlockData(FastVoteRSSILevelConfig.BlockId, template).Table2D.TableParams.ToList();
            TableParam currentTableParam = null;
            // Every row has a parameter with this Id, so matching on Id alone is not enough. The
            // UniqueId comparison picks the one row whose instance was actually edited.
            if (ValueArgs.CurrentParamBase.Id == FastVoteRSSILevelConfig.ParamId)
            {
                currentTableParam = tps.FirstOrDefault(x => x.AttachedData.FirstOrDefault(u => u.Id == FastVoteRSSILevelConfig.ParamId).UniqueId == ValueArgs.CurrentParamBase.UniqueId);
            }
            else if (ValueArgs.CurrentParamBase.Id == StartVoteRSSILevelConfig.ParamId)
            {
                currentTableParam = tps.FirstOrDefault(x => x.AttachedData.FirstOrDefault(u => u.Id == StartVoteRSSILevelConfig.ParamId).UniqueId == ValueArgs.CurrentParamBase.UniqueId);
            }

            if (currentTableParam == null)
                return null;

            var index = tps.IndexOf(currentTableParam);

            ICollection<ParamBase> outputCollection = new List<ParamBase>();
            // The compared operands come from the initiative entries at Index 0 and Index 1, read
            // from the same row that was edited.
            var iParams = currentTableParam.AttachedData.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            var iParams1 = currentTableParam.AttachedData.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);

            outputCollection.Add(iParams);
            outputCollection.Add(iParams1);
            if (iParams == null || iParams1 == null)
                return null;

            // The check runs only when the edited parameter is one of the two operands; any other
            // change yields null.
            if (!ValueArgs.CurrentParamBase.Id.Equals(iParams.Id))
            {
                if (!ValueArgs.CurrentParamBase.Id.Equals(iParams1.Id))
                {
                    return null;
                }
            }

            //如果modeA大于等于modeB 消息框提示
            CheckRight(iParams, iParams1, ValueArgs, false);

            // The pair is returned whether or not the check passed. On failure, CheckRight has
            // already rewritten the edited value.
            return outputCollection;
        }

        /// <summary>
        /// Compares the two values, with the max value multiplied by ratio first. The branch taken
        /// depends on which of the two parameters was edited. For example, with min=5, max=5 and
        /// canEquals false, editing min fails both tests, raises the min message and rewrites min.
        /// If neither parameter was edited, the result is true.
        /// </summary>
        private bool CheckRight(ParamBase minParam, ParamBase maxParam, ValueChangedArgs valueArgs, bool canEquals, int ratio = 1)
        {
            var minName = LanguagePackage.CurrentLanguageType == "zh-CN" ? minParam.AliasCn : minParam.AliasEn;
            var maxName = LanguagePackage.CurrentLanguageType == "zh-CN" ? maxParam.AliasCn : maxParam.AliasEn;
            // A value that cannot be parsed counts as 0, so an empty field always compares as 0.
            var minValue = GetInt(minParam.Value, 0);
            var maxValue = GetInt(maxParam.Value, 0) * ratio;
            if (valueArgs.CurrentParamBase.Id.Equals(minParam.Id))
            {
                if (minValue < maxValue)
                {
                    return true;
                }
                else if (canEquals && minValue == maxValue)
                {
                    return true;
                }
                else
                {
                    // The format arguments put the max name first and the min name second; the max
                    // branch below reverses this order.
                    MessageEventArgs arg = new MessageEventArgs(string.Format(LanguagePackage.FindKey("liveDialMinDigitDurationErrorMessage"), maxName, minName));
                    OnMessageHandler(arg);
                    //恢复当前值
                    minParam.Value = valueArgs.ChangedValue;
                    return false;
                }
            }
            else if (valueArgs.CurrentParamBase.Id.Equals(maxParam.Id))
            {
                if (maxValue > minValue)
                {
                    return true;
                }
                else if (canEquals && minValue == maxValue)
                {
                    return true;
                }
                else
                {
                    MessageEventArgs arg = new MessageEventArgs(string.Format(LanguagePackage.FindKey("liveDialMaxDigitDurationErrorMessage"), minName, maxName));
                    OnMessageHandler(arg);
                    //恢复当前值
                    maxParam.Value = valueArgs.ChangedValue;
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Int32.TryParse returns false for null or non-numeric text instead of throwing, and the
        /// default is then returned. For example, "12" gives 12 and "abc" gives defaultValue.
        /// </summary>
        private int GetInt(string value, int defaultValue)
        {
            int retIntValue = defaultValue;
            bool success = false;
            try
            {
                success = Int32.TryParse(value, out retIntValue);
            }
            catch { }
            if (!success)
            {
                return defaultValue;
            }
            return retIntValue;
        }
    }
}
