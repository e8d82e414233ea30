/*
 * Builds the choice lists for alert tone parameters from the rows of a source table block and
 * applies them to the dependent (passive) parameters. Keys "0" and "1" always map to the localized
 * None and Default texts, and each table row adds one more key holding that row's text. Two lists
 * are built: a filtered one that skips rows whose flag parameter reads "0", and a full one with
 * every row. The passive parameter at Index 2 of the relation gets the filtered list and all
 * others get the full list. RulePattern is set by the two Calculate methods and chooses whether
 * current values are kept by key or remapped by their displayed text.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 警报音规则
    /// </summary>
    public class AlertToneRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.警报音;
        }

        private static object _lock = new object();

        public override int GetLinkType()
        {
            return 2;
        }

        public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs e)
        {
            // Pattern 0 is chosen only when both relation and args are null; any other call,
            // including one where only one of them is null, chooses pattern 1.
            if (relation == null && e == null)
            {
                this.RulePattern = 0;
                return;
            }

            this.RulePattern = 1;
            return;
        }

        public override void CalculateRowItemRulePattern(ComplexLink relation, RowValueChangedArgs e)
        {
            // Row-level changes always choose pattern 0, so stored keys are kept rather than
            // remapped by text.
            this.RulePattern = 0;
            return;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // 检查参数的合法性
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // Keys are numbers held as strings; "0" and "1" are reserved, so table rows start at
            // key "2".
            Dictionary<string, string> range = new Dictionary<string, string>();
            range.Add("0", LanguagePackage.FindKey("None"));
            range.Add("1", LanguagePackage.FindKey("Default"));

            Dictionary<string, string> range_all = new Dictionary<string, string>();
            range_all.Add("0", LanguagePackage.FindKey("None"));
            range_all.Add("1", LanguagePackage.FindKey("Default"));

            // The Index 0 source parameter supplies each option's text, and the Index 1 source
            // parameter is the flag that decides whether that row enters the filtered list.
            var sourceParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var sourceParam2 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var sourceBlock = BlockDataFactory.Instance.FindBlockData(sourceParam.BlockId, template, false);

            if (sourceBlock == null || sourceBlock.Table == null || sourceBlock.Table.RowParams == null)
            {
                return null;
            }

            for (int i = 0; i < sourceBlock.Table.RowParams.Count; i++)
            {
                var parambase = sourceBlock.Table.RowParams[i].GetParamByParamId(sourceParam.ParamId);
                var parambase2 = sourceBlock.Table.RowParams[i].GetParamByParamId(sourceParam2.ParamId);

                if (parambase != null)
                {
                    // Rows are shifted past the two reserved keys, so row 0 becomes key "2" and
                    // row 3 becomes key "5". Keys follow row position, so inserting or removing a
                    // row changes the keys of every later row.
                    var index = i + 2;
                    // A row whose flag UiValue is "0" is left out of the filtered list only. For
                    // example, three rows with flags 1, 0 and 1 give filtered keys 0, 1, 2 and 4,
                    // and full keys 0 through 4.
                    if (!range.ContainsKey(index.ToString())&& parambase2.UiValue != "0" )
                    {
                        range.Add(index.ToString(), parambase.Value);
                    }
                    if (!range_all.ContainsKey(index.ToString()))
                    {
                        range_all.Add(index.ToString(), parambase.Value);
                    }

                }
            }

            // Any RulePattern value other than 1 falls back to pattern 0.
            switch (this.RulePattern)
            {
                case 0:
                    //全部可选
                    AppliedPassivityParamRulePattern0(range,passivityParamBases,relation, range_all);
                    break;
                case 1:
                    //判断设与不设与选项不冲突
                    AppliedPassivityParamRulePattern1(range, passivityParamBases, relation, range_all);
                    break;
                default:
                    AppliedPassivityParamRulePattern0(range, passivityParamBases, relation, range_all);
                    break;

            }

            // The same collection is returned, with its items changed in place.
            return passivityParamBases;
        }

        /// <summary>
        /// 判断设与不设与选项不冲突
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        private void AppliedPassivityParamRulePattern1(Dictionary<string, string> dic, ICollection<ParamBase> passivityParamBases, ComplexLink relation, Dictionary<string, string> dic_all)
        {
            // Only the passive parameter at Index 2 is limited to the filtered list; every other
            // passive parameter receives the full list.
            var param = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            foreach (ParamBase temp in passivityParamBases)
            {
                if (temp == null)
                {
                    continue;
                }

                var param_all = new Dictionary<string, string>();
                if (temp.Id == param.ParamId)// 国标
                {
                    param_all = dic;
                }
                else
                {
                    param_all = dic_all;
                }

                //取承接方的value 对应选项 
                //借承接方的的值值对应选项 得到key  通过key在选项 得到value
                //把取得的value在设置的选项中查询 得到key
                //更新值
                var key_ram = param_all.ContainsValue(temp.UiValue) ? param_all.FirstOrDefault(x => x.Value == temp.UiValue).Key.ToString() : "1";
                temp.SetRamValue(key_ram , false);

                // After the remap, a value whose key is not in the chosen list is forced to "1".
                if (!param_all.ContainsKey(temp.Value)) //判断当前值存存在 不存在设置第一个选项
                {
                    temp.SetRamValue("1", false);
                }

                // 设置可选的值范围是源参数的值
                temp.SetRange(param_all, true);
            }
        }

        private void AppliedPassivityParamRulePattern0(Dictionary<string, string> dic, ICollection<ParamBase> passivityParamBases, ComplexLink relation,Dictionary<string, string> dic_all)
        {
            var param = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            foreach (var temp in passivityParamBases)
            {
                if (temp == null)
                {
                    continue;
                }
                var param_all = new Dictionary<string, string>();
                if (temp.Id == param.ParamId)// 国标
                {
                    param_all = dic;
                }
                else
                {
                    param_all = dic_all;
                }

                // int.Parse throws if Value is not an integer. A value whose key is not among the
                // choices is reset to "1"; e.g. with keys 0, 1, 2 and 4, 4 is kept and 3 is reset.
                var Value = int.Parse(temp.Value);
                if (!param_all.ContainsKey(temp.Value))
                {
                    //超范围设置
                    temp.SetRange(param_all, true);
                    temp.SetRamValue("1", false);
                }
                else
                {
                    // The current key is saved, the range is replaced, and then the saved key is
                    // written back.
                    var key = temp.Value;
                    temp.SetRange(param_all, true);
                    temp.SetRamValue(key, false);
                }
            }
        }
    }
}
