/*
 * Builds a choice list for a passive parameter from the rows of an initiative block. Key "0" is
 * always the localized "None". For table blocks, each row i adds key i+1 with that row's display
 * value; data-service and voice-service blocks add a single key "1" from their block parameter.
 * The list is applied as the range of the passive parameter in the passive block's template row
 * and in each of its rows. The Calculate overrides set RulePattern to 1 when both the relation and
 * the arguments are present, and to 0 otherwise; the block rule reads it to decide whether an
 * existing selection is matched by display text or by key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CommonBase.BaseDefine;
using DotNet.Language;

using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using G2CPS.ConfigService.GlobalConfig;
using WELRITO.Data.Entities;
using DotNet.Utilities;
using G2CPS.RealRowItemParam;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// RulePattern is instance state set by the Calculate overrides, so they must run before the
    /// Applied methods for it to match the current change.
    /// </summary>
    public class EmergencySystemRule : ComlpexRuleBase
    {
        /// <summary>
        /// 默认索引号位置，默认为0位置。
        /// </summary>
        private const int DefaultValue = 0;

        /// <summary>
        /// 获取组ID
        /// </summary>
        /// <returns>组ID</returns>
        public override int GetLinkType()
        {
            return (int)InnerLinkTypeEnum.EmergencySystemRule;
        }
        
        /// <summary>
        /// 获取联动组要对应的协议产品类型。
        /// </summary>
        /// <returns>协议产品类型。</returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Ecll3;
        }

        /// <summary>
        /// 作用在参数表
        /// </summary>
        /// <param name="relation">联动关系配置</param>
        /// <param name="e">表内容修改消息对象参数</param>
        public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs e)
        {
            if (relation != null && e != null)
            {
                RulePattern = 1;
            }
            else { RulePattern = DefaultValue; }
        }

        /// <summary>
        /// 作用在参数表
        /// </summary>
        /// <param name="relation">联动关系配置</param>
        /// <param name="e">表内容修改消息对象参数</param>
        public override void CalculateRowItemRulePattern(ComplexLink relation, RowValueChangedArgs e)
        {
            if (relation != null && e != null)
            {
                RulePattern = 1;
            }
            else { RulePattern = DefaultValue; }
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            // The block version requires a non-empty passive block list and works only on its
            // first block.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null ||
              !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            Dictionary<string, string> enumParamDic = new Dictionary<string, string>();
            enumParamDic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            BlockData passivityBlockData = passivityBlockDatas.FirstOrDefault();
            BlockData intiativeBlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection[0].BlockId, template);
            // A null block returns null. Data-service and voice-service blocks skip the table
            // check because they are read through Params; any other block must have a table with
            // rows.
            if (intiativeBlockData == null || intiativeBlockData.ID != (int)BlockIDEnum.IXSANIX_DataServiceBlock &&
                intiativeBlockData.ID != (int)BlockIDEnum.IXSANIX_VoiceServiceBlock)
            { 
                if (intiativeBlockData == null || intiativeBlockData.Table == null || intiativeBlockData.Table.RowParams == null)
                {
                    return null;
                }
            }
            if (intiativeBlockData.ID != (int)BlockIDEnum.IXSANIX_DataServiceBlock &&
                intiativeBlockData.ID != (int)BlockIDEnum.IXSANIX_VoiceServiceBlock)
            {
                // Row i gives key i+1, so rows with display values "A" and "B" give {"0": None,
                // "1": A, "2": B}. A null row is skipped but still uses up its index. The loop
                // stops at the first row without the parameter, so later rows are left out.
                for (int i = 0; i < intiativeBlockData.Table.RowParams.Count; i++)
                {
                    var rowItem = intiativeBlockData.Table.RowParams[i];
                    if (rowItem != null)
                    {
                        var sourceParam = rowItem.GetParamByParamId(relation.InitiativeParamCollection[0].ParamId);
                        if (sourceParam == null)
                        {
                            break;
                        }
                        if (!enumParamDic.ContainsKey((i + 1).ToString()))
                        {
                            enumParamDic.Add((i + 1).ToString(), sourceParam.UiValue);
                        }
                    }
                }
            }
            else {
                // Service blocks offer one choice at key "1", and only if the parameter is found.
                var sourceParam = intiativeBlockData.Params.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection[0].ParamId);
                if (sourceParam != null && !enumParamDic.ContainsKey("1"))
                {
                    enumParamDic.Add("1", sourceParam.UiValue);
                }
            }
            // The template row comes first so new rows get the same range; the loop stops at the
            // first row that lacks the passive parameter.
            List<RowItemParam> listRI = new List<RowItemParam>();
            listRI.Add(passivityBlockData.Table.DataTemplate);
            listRI.AddRange(passivityBlockData.Table.RowParams);

            foreach (var rowItem in listRI)
            {
                var passityParam = rowItem.GetParamByParamId(relation.PassivityBlockCollection[0].ParamId);
                if (passityParam == null)
                {
                    break;
                }
                string value = "0";
                // In pattern 1 the key is found again from the current display text, so the
                // selection follows its row when rows are renumbered. Example: "B" moving from key
                // "2" to "1" yields "1". Otherwise the stored key is kept if it still exists. In
                // both cases a miss falls back to "0".
                if (this.RulePattern == 1)
                {
                    value =
                        enumParamDic.ContainsValue(passityParam.UiValue) ? enumParamDic.FirstOrDefault(x => x.Value == passityParam.UiValue).Key.ToString() : "0";
                }
                else { value = enumParamDic.ContainsKey(passityParam.Value) ? enumParamDic.FirstOrDefault(x => x.Key ==passityParam.Value).Key.ToString() : "0";}
                // The value is written before the new range is set.
                passityParam.SetRamValue(value, false);
                passityParam.SetRange(enumParamDic, true);
            }
            return passivityBlockDatas;
        }

        /// <summary>
        /// 处理联动组联动逻辑。
        /// 是配合带有遍历范围的联动组
        /// </summary>
        /// <param name="initiativeParamBases">主动参数列表。</param>
        /// <param name="passivityParamBases">被动参数列表。</param>
        /// <param name="relation">联动关系。</param>
        /// <param name="args">引用类型参数。</param>
        /// <param name="template">对联动组块的数据处理，实际是数据块的存储位置。</param>
        /// <returns>参数列表。</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Unlike the block version, the passive list is not checked or used; the rule works on
            // the block named by the first PassivityBlockCollection entry and returns the passed
            // list unchanged.
            if (initiativeParamBases == null || relation == null ||
              !initiativeParamBases.Any() || relation.PassivityBlockCollection == null)
            {
                return null;
            }

            Dictionary<string, string> enumParamDic = new Dictionary<string, string>();
            enumParamDic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            BlockData intiativeBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection[0].BlockId, template);
            if (intiativeBlock == null || intiativeBlock.ID != (int)BlockIDEnum.IXSANIX_DataServiceBlock &&
                intiativeBlock.ID != (int)BlockIDEnum.IXSANIX_VoiceServiceBlock)
            {
                if (intiativeBlock == null || intiativeBlock.Table == null || intiativeBlock.Table.RowParams == null)
                {
                    return null;
                }
            }
            // The passive block is looked up, not taken from the arguments; its Table is read
            // below without a null check.
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault().BlockId, template);
            if (intiativeBlock.ID != (int)BlockIDEnum.IXSANIX_DataServiceBlock &&
                intiativeBlock.ID != (int)BlockIDEnum.IXSANIX_VoiceServiceBlock)
            {
                for (int i = 0; i < intiativeBlock.Table.RowParams.Count; i++)
                {
                    var rowItem = intiativeBlock.Table.RowParams[i];
                    if (rowItem != null)
                    {
                        var sourceParam = rowItem.GetParamByParamId(relation.InitiativeParamCollection[0].ParamId);
                        if (sourceParam == null)
                        {
                            break;
                        }
                        if (!enumParamDic.ContainsKey((i + 1).ToString()))
                        {
                            enumParamDic.Add((i + 1).ToString(), sourceParam.UiValue);
                        }
                    }
                }
            }
            else
            {
                var sourceParam = intiativeBlock.Params.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection[0].ParamId);
                if (sourceParam != null && !enumParamDic.ContainsKey("1"))
                {
                    enumParamDic.Add("1", sourceParam.UiValue);
                }
            }
            List<RowItemParam> listRI = new List<RowItemParam>();
            listRI.Add(blockData.Table.DataTemplate);
            listRI.AddRange(blockData.Table.RowParams);

            foreach (var rowItem in listRI)
            {
                var passityParam = rowItem.GetParamByParamId(relation.PassivityBlockCollection[0].ParamId);
                if (passityParam == null)
                {
                    break;
                }
                // Keys run from 0 to Count-1, so a stored value at or above Count is reset to the
                // parameter's default. Example: with keys 0 to 2 (Count 3), "3" is reset and "2"
                // is kept. Value must hold an integer string for int.Parse.
                if (int.Parse( passityParam.Value) >= enumParamDic.Count)
                {
                    passityParam.Value = passityParam.DefaultValue;
                }
                passityParam.SetRange(enumParamDic, true);
            }

            return passivityParamBases;
        }
    }
}
