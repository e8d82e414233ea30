/*
 * Rebuilds the option list of a parameter in the passive blocks' tables from the parameter names
 * in the initiative blocks' 2D tables. Key "0" is the localized "None" entry, and key n+1 is the
 * name at table position n. CalculateTableRulePattern and CalculateRulePattern store a mode in the
 * shared RulePattern field, which AppliedPassivityBlockRule reads. So a pattern call must come
 * before the apply call: mode 0 keeps each stored key, and mode 1 remaps the stored key by its
 * displayed name. Each passive table's data template and every row get the new list as their
 * range.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace WELRITO.ComplexRule
{
    public class DigitalChannelRxGroupListRule : ComlpexRuleBase
    {
        /// <summary>
        /// 默认值
        /// </summary>
        private const int DefaultValue = 0;
        #region GetLinkType
        public override int GetLinkType()
        {
            return 2005;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Standard;
        }
        #endregion

        #region CalculateTableRulePattern
        public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs e)
        {
            // A table-level change with args selects pattern 1 (remap by name); a call without
            // args selects pattern 0.
            if (e != null)
            {
                RulePattern = 1;
                return;
            }


            RulePattern = 0;
        }

        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            // A plain value change always uses pattern 0, keeping stored keys.
            RulePattern = 0;
        }


        #endregion

        #region AppliedPassivityBlockRule
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
           ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation,
            BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null ||
                passivityBlockDatas == null ||
                relation == null ||
                !initiativeParamBases.Any() ||
                !passivityBlockDatas.Any())
                return null;

            // Example: a table whose params are named "A", "", "C" yields {"0": None, "1": "A",
            // "3": "C"}; the empty name leaves key "2" out, so keys follow table positions, not a
            // running count.
            var rules = new Dictionary<string, string>();
            rules.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            foreach (var item in relation.InitiativeParamCollection)// 遍历主联动参数
            {
                BlockData b = BlockDataFactory.Instance.FindBlockData(item.BlockId, template, false);//查找块数据
                if (b != null && b.Table2D != null && b.Table2D.TableParams != null)//判断块数据是否存在，表格是否存在，表格中的TableParam是否存在
                {
                    for (int p = 0; p < b.Table2D.TableParams.Count; p++)
                    {
                        var name = b.Table2D.TableParams[p].Name;//获取表格中参数的名称
                        if (!string.IsNullOrEmpty(name))
                        {
                            // When several initiative blocks are walked, the first block to supply
                            // a name for a position keeps it.
                            if (!rules.ContainsKey((p + 1).ToString()))
                            {
                                rules.Add((p + 1).ToString(), name);
                            }
                        }
                    }
                }
            }

                    //遍历被动联动
                    var pTarget = passivityBlockDatas.ToList();
                    // i indexes both pTarget and relation.PassivityBlockCollection, so the two
                    // must be in the same order and the collection must hold at least as many
                    // entries as there are passive blocks.
                    for (int i = 0; i < pTarget.Count; i++)
                    {
                        BlockData blockdata = pTarget[i];
                        if (blockdata.Table != null && blockdata.Table.RowParams != null)
                        {
                            //2.获取所有参数
                            //新建一个列表，目标参数列表
                            var test = new List<RowItemParam>() { blockdata.Table.DataTemplate };
                            test.AddRange(blockdata.Table.RowParams);

                            foreach (var param in test)
                            {
                                var pb = param.GetParamByParamId(relation.PassivityBlockCollection[i].ParamId);
                                if (pb != null)
                                {
                                    // Pattern 0 keeps the stored key unless the new list lacks it.
                                    // Example: a stored "3" after the list shrinks to keys 0–2
                                    // resets to the parameter's default.
                                    if (RulePattern == 0)
                                    {
                                        // A stored index that is not a key of the new list goes
                                        // back to the default.
                                        if (!rules.ContainsKey(pb.Value))
                                            pb.Value = pb.DefaultValue;
                                    }
                                    else
                                    {
                                        // Pattern 1 follows the displayed name. If the row showed
                                        // "C" and "C" is now key "1", the value becomes "1"; a
                                        // name no longer in the list becomes "0". UiValue is read
                                        // before SetRamValue changes the value.
                                        var value = rules.ContainsValue(pb.UiValue) ? rules.FirstOrDefault(x => x.Value == pb.UiValue).Key.ToString() : DefaultValue.ToString();
                                        pb.SetRamValue(value, false);
                                        // Guards the case where the key chosen above is still not
                                        // present in the list.
                                        if (!rules.ContainsKey(pb.Value))
                                        {//判断pb.Value 在rules中是否存在，如果不存在
                                            pb.SetRamValue(DefaultValue.ToString(), false);//将参数值重置为默认值
                                        }
                                    }
                                    // The range is replaced only after the value has been settled
                                    // against the same list.
                                    pb.SetRange(rules, true);
                                    pb.HadDefaultValue = false;
                                }
                            }
                        }

                    }

            // Returns the same passive collection, edited in place.
            return passivityBlockDatas;
        }
        #endregion
    }
}
