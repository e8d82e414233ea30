/*
 * Links a passive table's parameter to the rows of a home channel table, so that the passive
 * parameter's options are the home channel row numbers. AppliedPassivityBlockRule reads the first
 * initiative parameter from each home channel row and builds a map from 1-based row number to that
 * row's UI value. It then gives every passive row, template row first, that map as its range and a
 * value from it. CalculateTableRulePattern and CalculateRowItemRulePattern set RulePattern, which
 * decides how the block rule matches a passive parameter against the map.
 * AppliedPassivityParamRule does no work.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using G2CPS.DBService;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    public class SourceRule_XPTHomeChannel : ComlpexRuleBase
    {
        #region 公开属性

        /// <summary>
        /// 获取产品系列类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return (LinkProductType)LinkData.XPTSerials;
        }

        public override int GetLinkType()
        {
            return 2056;
        }

        #endregion


        #region 公共方法
        /// <summary>
        /// 计算可选项表格联动的规则模式，由子类重载
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs e)
        {
            // Table changes and row changes select the same pattern, so both reach the UI-value
            // matching branch in AppliedPassivityBlockRule; a null relation or null args selects
            // Unknown instead.
            if (relation != null && e != null)
            {
                this.RulePattern = LinkRulePattern.SetPassivityParamByRange;
                return;
            }

            this.RulePattern = LinkRulePattern.Unknown;
        }

        /// <summary>
        /// 计算可选项行联动的规则模式，由子类重载
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public override void CalculateRowItemRulePattern(ComplexLink relation, RowValueChangedArgs e)
        {
            if (relation != null && e != null)
            {
                this.RulePattern = LinkRulePattern.SetPassivityParamByRange;
                return;
            }

            this.RulePattern = LinkRulePattern.Unknown;
        }

        #endregion

        #region 受动应用
        /// <summary>
        /// 受动参数联动应用
        /// </summary>
        /// <param name="initiativeParamBases">主动行参数</param>
        /// <param name="passivityParamBases">受动参数</param>
        /// <param name="relation">目标联动</param>
        /// <param name="template">模板</param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Parameter-level passives are left untouched; returning null here means only the
            // block rule below changes data.
            return null;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Returns null when any input is null or empty, so the lookups below may assume both
            // collections have at least one element.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null ||
                initiativeParamBases.Any() == false || passivityBlockDatas.Any() == false)
            {
                return null;
            }

            var dic = new Dictionary<string, string>();

            // Only the first passive block is changed; any further blocks are returned as they
            // came in.
            BlockData lastBlockData = passivityBlockDatas.FirstOrDefault();
            // The source table is found by the block id of the first initiative parameter; without
            // rows there is nothing to build a range from.
            BlockData homChannelBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection[0].BlockId, template);
            if (homChannelBlock == null || homChannelBlock.Table == null || homChannelBlock.Table.RowParams == null)
            {
                return null;
            }

            // Builds the range map, keyed by row number. Example: rows whose parameter UI values
            // are "CH-A" and "CH-B" give {"1":"CH-A","2":"CH-B"}. A null row is skipped but still
            // uses up its number.
            for (int i = 0; i < homChannelBlock.Table.RowParams.Count; i++)
            {
                var rowParam = homChannelBlock.Table.RowParams[i];
                if (rowParam != null)
                {
                    var param = rowParam.GetParamByParamId(relation.InitiativeParamCollection[0].ParamId);
                    if (param == null)
                    {
                        // Stops at the first row lacking the parameter, so rows after it never
                        // enter the map.
                        break;
                    }
                    if (!dic.ContainsKey((i + 1).ToString()))
                    {
                        dic.Add((i + 1).ToString(), param.UiValue);
                    }
                }
            }

            //先添加第一行默认行
            List<RowItemParam> passivityRows = new List<RowItemParam>();
            // The template row goes first, so rows added later start with the same range and value
            // as the existing ones.
            passivityRows.Add(lastBlockData.Table.DataTemplate);
            passivityRows.AddRange(lastBlockData.Table.RowParams);

            foreach (RowItemParam item in passivityRows)
            {
                var AimPb = item.GetParamByParamId(relation.PassivityBlockCollection[0].ParamId);
                if (AimPb == null)
                {
                    // A row without the target parameter ends the whole loop, and rows after it
                    // keep their old range.
                    break;
                }

                string result = null;
                if (this.RulePattern == LinkRulePattern.SetPassivityParamByRange)
                {
                    // Matches on UI value and stores the row number. With the map above, a UI
                    // value of "CH-B" gives "2". A value not found falls back to DefaultValue.
                    result = dic.ContainsValue(AimPb.UiValue) ? dic.FirstOrDefault(x => x.Value == AimPb.UiValue).Key.ToString() : AimPb.DefaultValue;
                }
                else
                {
                    // Under any other pattern the stored value must already be a row number key;
                    // if it is, that key is kept.
                    result = dic.ContainsKey(AimPb.Value) ? dic.FirstOrDefault(x => x.Key == AimPb.Value).Key.ToString() : AimPb.DefaultValue;
                }

                // The value is written before the range is replaced, and both use the same map, so
                // the chosen value is always a key of the new range or the default.
                AimPb.SetRamValue(result, false);
                AimPb.SetRange(dic, true);
            }

            return passivityBlockDatas;
        }
        #endregion
    }
}
