/*
 * Rebuilds the choice list of a passive parameter from the entries of an initiative block, so that
 * a passive field picks one initiative entry by index and 0 means none. The two Calculate methods
 * set RulePattern according to whether both of their arguments are present. The block rule reads
 * that state to decide whether existing passive values are matched by display text or by key, so a
 * pattern should be computed before the block rule runs. Both applied rules build the range the
 * same way: key "0" holds the localized None text, then one key is added per initiative row, or a
 * single key "1" when the initiative block is 636 or 637.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Controls;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    public class EmergencySystemRule : ComlpexRuleBase
    {
        /// <summary>
        /// Key of the None entry that heads every range; passive values that match nothing fall
        /// back to the same string "0".
        /// </summary>
        private const int DefaultValue = 0;

        #region IComplexRule 成员

        public override int GetLinkType()
        {
            return 2007;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.GT800;
        }

        public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs e)
        {
            // RulePattern is instance state: 1 makes the block rule keep passive values by
            // matching display text, and 0 by matching the stored key.
            if (relation != null && e != null)
            {
                RulePattern = 1;
            }
            else
            {
                RulePattern = 0;
            }
        }

        public override void CalculateRowItemRulePattern(ComplexLink relation, RowValueChangedArgs e)
        {
            if (relation != null && e != null)
            {
                RulePattern = 1;
            }
            else
            {
                RulePattern = 0;
            }
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation,
            BaseSourceArgs args, TemplateBase template = null)
        {
            #region 验证

            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            #endregion
            //媒体通道列表数据
            Dictionary<string, string> ranges = new Dictionary<string, string>();
            ranges.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            BlockData passivityBlockData = passivityBlockDatas.FirstOrDefault();

            BlockData block = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection[0].BlockId, template, false);
            // Blocks 636 and 637 are treated as flat blocks holding one parameter. Any other
            // block, or a missing one, takes the table path, where a missing block, table or row
            // list ends the rule with null.
            if (block == null || block.ID != 637 && block.ID != 636)
            {
                #region 对规则组主动参数
                if (block == null || block.Table == null || block.Table.RowParams == null)
                {
                    return null;
                }
                #endregion
                // Key i+1 points at row i, so rows whose texts are A and B give {0: None, 1: A, 2:
                // B}. The first row that lacks the parameter stops the scan and leaves all later
                // rows out.
                for (int i = 0; i < block.Table.RowParams.Count; i++)
                {
                    RowItemParam row = block.Table.RowParams[i];
                    if (row != null)
                    {
                        ParamBase media = row.GetParamByParamId(relation.InitiativeParamCollection[0].ParamId);
                        if (media == null)
                        {
                            break;
                        }
                        if (!ranges.ContainsKey((i + 1).ToString()))
                        {
                            ranges.Add((i + 1).ToString(), media.UiValue);
                        }
                    }
                }
            }
            else
            {
                // A flat block contributes only one choice besides None, under key 1.
                ParamBase media = block.Params.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection[0].ParamId);
                if (media != null)
                {
                    if (!ranges.ContainsKey("1"))
                    {
                        ranges.Add("1", media.UiValue);
                    }

                }

            }
            #region 对规则组被动参数赋值
            // The data template goes first so rows added later also start with the new range; the
            // first row lacking the passive parameter stops the loop.
            List<RowItemParam> rows = new List<RowItemParam>() { passivityBlockData.Table.DataTemplate };
            rows.AddRange(passivityBlockData.Table.RowParams);
            foreach (RowItemParam row in rows)
            {
                ParamBase param = row.GetParamByParamId(relation.PassivityBlockCollection[0].ParamId);
                if (param == null)
                {
                    break;
                }

                string paramValue = "0";
                // Pattern 1 finds the key whose text equals the current display text, so a value
                // follows its entry by name; with duplicate texts the first inserted key wins.
                // Pattern 0 keeps the raw value only if it is still a key. With range {0: None, 1:
                // A, 2: B}, text B gives 2 and raw value 5 gives 0.
                if (RulePattern == 1)
                {
                    paramValue = ranges.ContainsValue(param.UiValue) ? ranges.FirstOrDefault(x => x.Value == (param.UiValue)).Key.ToString() : "0";
                }
                else
                {
                    paramValue = ranges.ContainsKey(param.Value) ? ranges.FirstOrDefault(x => x.Key == (param.Value)).Key.ToString() : "0";
                }
                // The value is written first, then SetRange installs the rebuilt list on the same
                // parameter.
                param.SetRamValue(paramValue, false);
                param.SetRange(ranges, true);
            }

            #endregion
            return passivityBlockDatas;


        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            #region  验证

            if (initiativeParamBases == null || relation == null || !initiativeParamBases.Any() || relation.PassivityBlockCollection == null)
            {
                return null;
            }
            #endregion

            // Same range building as the block rule, but the result is applied to the passive
            // block's rows rather than to the passed parameters.
            Dictionary<string, string> ranges = new Dictionary<string, string>();
            ranges.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));

            BlockData block = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection[0].BlockId, template, false);
            if (block == null || block.ID != 637 && block.ID != 636)
            {
                #region 对规则组主动参数
                if (block == null || block.Table == null || block.Table.RowParams == null)
                {
                    return null;
                }
                #endregion
                for (int i = 0; i < block.Table.RowParams.Count; i++)
                {
                    RowItemParam row = block.Table.RowParams[i];
                    if (row != null)
                    {
                        ParamBase media = row.GetParamByParamId(relation.InitiativeParamCollection[0].ParamId);
                        if (media == null)
                        {
                            break;
                        }
                        if (!ranges.ContainsKey((i + 1).ToString()))
                        {
                            ranges.Add((i + 1).ToString(), media.UiValue);
                        }
                    }
                }
            }
            else
            {
                ParamBase media = block.Params.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection[0].ParamId);
                if (media != null)
                {
                    if (!ranges.ContainsKey("1"))
                    {
                        ranges.Add("1", media.UiValue);
                    }
                }
            }
            #region  对规则组被动参数赋值
            // The passive block is looked up from the first passive block entry, not taken from
            // passivityParamBases, which is returned untouched.
            BlockData block2 = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault().BlockId, template, false);

            List<RowItemParam> rows = new List<RowItemParam>() { block2.Table.DataTemplate };
            rows.AddRange(block2.Table.RowParams);
            foreach (RowItemParam row in rows)
            {
                ParamBase param = row.GetParamByParamId(relation.PassivityBlockCollection[0].ParamId);
                if (param == null)
                {
                    break;
                }

                // Values are read as indexes. With range {0: None, 1: A, 2: B}, Count is 3, so a
                // stored 3 or more no longer names an entry and reverts to the parameter's
                // default. Unlike the block rule, this path does not remap by text.
                if (int.Parse(param.Value) >= ranges.Count)
                {
                    param.Value = param.DefaultValue;
                }

                param.SetRange(ranges, true);

            }
            #endregion
            return passivityParamBases;
        }

        #endregion
    }
}
