/*
 * Rebuilds the hunt-mode choices of one param from two fixed modes plus the named entries of a 2D
 * table block, and keeps its value valid against them. The Calculate methods set RulePattern, 1
 * only for table events with args and 0 otherwise. AppliedPassivityParamRule then repairs the
 * value by index bound for 0, or by matching shown text back to its key for 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Data;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    public class HuntModeRule : ComlpexRuleBase
    {
        /// <summary>
        /// These serve as the first two keys, "0" and "1", and CHunt is also the RulePattern
        /// compared below.
        /// </summary>
        private const int CHunt = 0;
        private const int shortHunt = 1;




        /// <summary>
        /// 要素类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 2058;
        }

        /// <summary>
        /// 取要素属于产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Special;
        }

        /// <summary>
        /// 触发规则方式
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="e"></param>
        public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs e)
        {
            if (e != null)
            {
                this.RulePattern = 1;
            }
            else
            {
                this.RulePattern = 0;
            }
        }

        /// <summary>
        /// 触发规则方式
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="e"></param>
        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            this.RulePattern = 0;
        }

        /// <summary>
        /// 应用关联参数规则
        /// </summary>
        /// <param name="initiativeParamBases">主动参数集合</param>
        /// <param name="passivityParamBases">被动参数集合</param>
        /// <param name="relation">要素规则</param>
        /// <param name="args">选项参数</param>
        /// <returns>被删除的被动参数</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            if (initiativeParamBases == null || relation == null
                || !initiativeParamBases.Any() || passivityParamBases == null)
            {
                return null;
            }

            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add(CHunt.ToString(), DotNet.Language.LanguagePackage.FindKey("ComprehHunt"));
            dictionary.Add(shortHunt.ToString(), DotNet.Language.LanguagePackage.FindKey("shortHunt"));

            // Only the block of the first initiative entry is used; a missing block or table ends
            // the rule with null.
            int initiativeBlockId = relation.InitiativeParamCollection.FirstOrDefault().BlockId;
            BlockData initiativeBlock = BlockDataFactory.Instance.FindBlockData(initiativeBlockId, template, false);
            if (initiativeBlock == null || initiativeBlock.Table2D == null || initiativeBlock.Table2D.TableParams == null)
            {
                return null;
            }

            // Table params take keys from "2" up, one past their 1-based position, so they never
            // collide with the fixed modes. Example: names "A", "", "C" give "2" for A and "4" for
            // C, leaving "3" unused.
            for (int i = 1; i <= initiativeBlock.Table2D.TableParams.Count; i++)
            {
                string name = initiativeBlock.Table2D.TableParams[i - 1].Name;
                if (!string.IsNullOrEmpty(name))
                {
                    if (!dictionary.ContainsKey((i + 1).ToString()))
                    {
                        dictionary.Add((i + 1).ToString(), name);
                    }
                }
            }

            ParamBase AimPb = passivityParamBases.FirstOrDefault();

            if (AimPb == null)
            {
                return null;
            }

            if (this.RulePattern == CHunt)
            {
                // With pattern 0 the value must be below the entry count; with keys 0 to 3, a
                // value "4" resets to the default. int.Parse throws FormatException on a
                // non-numeric value.
                if (int.Parse(AimPb.Value) >= dictionary.Count)
                {
                    AimPb.Value = AimPb.DefaultValue;
                }
            }
            else
            {
                // The shown text is mapped back to its key, so a selection follows its table entry
                // when keys shift: a UiValue "C" now at key "3" stores "3". Duplicate names take
                // the first matching key, and unknown text takes the default.
                string value = dictionary.ContainsValue(AimPb.UiValue) ?
                dictionary.FirstOrDefault(x => x.Value == AimPb.UiValue).Key.ToString() : AimPb.DefaultValue;
                AimPb.SetRamValue(value, false);
                // If even the default is not a key, short hunt ("1") is stored.
                if (!dictionary.ContainsKey(AimPb.Value))
                {
                    AimPb.SetRamValue(shortHunt.ToString(), false);
                }
            }

            // The range is set last, after the value was checked against the new dictionary.
            AimPb.SetRange(dictionary, true);

            return passivityParamBases;

        }
    }
}
