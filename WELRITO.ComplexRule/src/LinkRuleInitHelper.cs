/*
 * Fills the virtual parameters of tables tied to a complex rule. The rule is looked up per block,
 * and the table's data template is given a virtual parameter for that rule. Each row then gets its
 * own clone of that parameter, whose Value is set to an alias. The alias comes from
 * LinkRuleCommonHelper.GetAlias, which is fed a dictionary built from the rule's related blocks.
 * That dictionary maps an orientation key (the index value, optionally joined with type and
 * phone-number parts by " - ") to the related row's alias UiValue. One-dimensional blocks are
 * filled directly, while two-dimensional blocks build the dictionary once and reuse it for every
 * inner table.
 */
using System.Linq;
using System.Collections.Generic;

using DotNet.Language;

using static DBService.Common.EnumsDefine;

using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    using ComplexRule = WELRITO.Config.ComplexRule;

    /// <summary>
    /// 联合规则初始化
    /// </summary>
    public class LinkRuleInitHelper
    {
        /// <summary>
        /// Created on first read of Instance. The field is public, so it can also be set or reset
        /// directly.
        /// </summary>
        public static LinkRuleInitHelper _instance;
        public static LinkRuleInitHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LinkRuleInitHelper();
                }
                return _instance;
            }
        }

        /// <summary>
        /// 初始化时，更新联合块VirtualParam内容
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="blockID"></param>
        internal void UpdateAllVirtualParams(TemplateBase template, ComplexLink relation, int blockID)
        {
            // Nothing happens when the block has no complex rule configured.
            ComplexRule complexRule = ComplexRelateAdapter.Instance.GetComplexRule(blockID);
            if (complexRule == null)
            {
                return;
            }
            // The block is resolved from the rule's own BlockID in this template and is used
            // without a null check, so that block must exist in the template.
            BlockData currentBlockData = BlockDataFactory.Instance.FindBlockData(complexRule.BlockID, template, false);
            // A one-dimensional block (as IsBlockOneDimen decides) fills its single table, and the
            // source dictionary is built from the related blocks.
            if (BlockTypeBase.IsBlockOneDimen(currentBlockData.BlockType))   //表格块
            {
                UpdateTableVirtualParams(template, currentBlockData.Table, complexRule, false);
                return;
            }
            // A two-dimensional block shares one source dictionary across all its inner tables.
            // Any other block type is left untouched.
            if (currentBlockData.BlockType == DBService.Common.EnumsDefine.BlockType.TwoDimen)   //二维表块
            {
                UpdateTable2dVirtualParams(template, currentBlockData.Table2D, complexRule);
                return;
            }
        }

        /// <summary>
        /// Table为联合块的一个行参数，表格非第一列，初始化时，更新VirtualParam内容
        /// </summary>
        /// <param name="template"></param>
        /// <param name="relation"></param>
        /// <param name="table"></param>
        internal void UpdateTableVirtualParams(TemplateBase template, ComplexLink relation, TableParam table)
        {
            // The rule is looked up by the passed table's own BlockID.
            ComplexRule complexRule = ComplexRelateAdapter.Instance.GetComplexRule(table.BlockID);
            if (complexRule == null)
            {
                return;
            }
            BlockData currentBlockData = BlockDataFactory.Instance.FindBlockData(complexRule.BlockID, template,
                                                                                 false);
            // For a one-dimensional block, the block's own table is refreshed rather than the
            // passed table object.
            if (BlockTypeBase.IsBlockOneDimen(currentBlockData.BlockType))   //表格块
            {
                UpdateTableVirtualParams(template, currentBlockData.Table, complexRule, false);
                return;
            }
            // For a two-dimensional block, only the passed inner table is refreshed. Passing false
            // makes the source dictionary get rebuilt for this single table.
            if (currentBlockData.BlockType == DBService.Common.EnumsDefine.BlockType.TwoDimen)   //二维表块
            {
                UpdateTableVirtualParams(template, table, complexRule, false);
                return;
            }
        }

        /// <summary>
        /// Builds a map from orientation key to alias UiValue over every row of every related
        /// block. It returns null when ParamIsID is 0, or when any related block is
        /// two-dimensional, has no table, or lacks the index or alias parameter in its data
        /// template. A single such block discards the entries already collected from other blocks.
        /// </summary>
        private Dictionary<string, string> GetSourceOrientateValues(TemplateBase template, ComplexRule complexRule)
        {
            if (complexRule.ParamIsID == 0)   //非参数ID的情况
            {
                return null;
            }

            // Data template row of the rule's own block. It is read only in the branch where the
            // phone number is configured on that block.
            RowItemParam sourceRowParam = TemplateHelper.Instance.GetTableDataTemplate(template, complexRule.BlockID);
            Dictionary<string, string> orientateValues = new Dictionary<string, string>();
            foreach (RelatedBlock relatedBlock in complexRule.RelatedBlockCollection)
            {
                BlockData currentBlockData = BlockDataFactory.Instance.FindBlockData(relatedBlock.BlockID, template, false);
                if ((DBService.Common.EnumsDefine.BlockType.TwoDimen) == currentBlockData.BlockType)
                {
                    return null;
                }
                if (currentBlockData.Table == null)
                {
                    return null;
                }
                ParamBase indexPb = currentBlockData.Table.DataTemplate.GetParamByParamId(relatedBlock.IndexParamId);
                if (indexPb == null)
                {
                    return null;
                }

                ParamBase aliasPb = currentBlockData.Table.DataTemplate.GetParamByParamId(relatedBlock.AliasParamId);
                if (aliasPb == null)
                {
                    return null;
                }

                // The rule wants a type part (TypeParamId > 0), but this related block offers
                // neither a TypeParamId nor a TypeValue, so the whole result is null.
                if (0 < complexRule.TypeParamId && 0 >= relatedBlock.TypeParamId && string.IsNullOrEmpty(relatedBlock.TypeValue))
                {
                    return null;
                }

                foreach (RowItemParam row in currentBlockData.Table.RowParams)
                {
                    if (row == null)
                    {
                        continue;
                    }

                    // A FilterParamId of 0 disables filtering. With EqualFilterValue 1, only rows
                    // whose filter value equals FilterParamValue are kept; with any other value,
                    // those equal rows are skipped. A row that lacks the filter parameter is kept
                    // either way.
                    if (relatedBlock.FilterParamId != 0)
                    {
                        ParamBase filterParam = row.GetParamByParamId(relatedBlock.FilterParamId);
                        if (filterParam != null &&
                            ((1 == relatedBlock.EqualFilterValue && filterParam.Value != relatedBlock.FilterParamValue) ||
                             (1 != relatedBlock.EqualFilterValue && filterParam.Value == relatedBlock.FilterParamValue)))
                        {
                            continue;
                        }
                    }

                    indexPb = row.GetParamByParamId(relatedBlock.IndexParamId);
                    if (indexPb != null)
                    {
                        string orientateValue = null;
                        // Parameters with UiAttachInformation contribute their UiValue to the key,
                        // and all others contribute their raw Value.
                        if (indexPb.UiAttachInformation != null)
                        {
                            orientateValue = indexPb.UiValue;
                        }
                        else
                        {
                            orientateValue = indexPb.Value;
                        }

                        // Example: index "3" with fixed TypeValue "A" and PhoneNumValue "2" gives
                        // the key "3 - A - 2". When the rule has no TypeParamId, the type part is
                        // skipped.
                        if (0 < complexRule.TypeParamId)
                        {
                            if (!string.IsNullOrEmpty(relatedBlock.TypeValue))
                            {
                                orientateValue = orientateValue + " - " + relatedBlock.TypeValue;
                            }
                            else if (relatedBlock.TypeParamId > 0)
                            {
                                ParamBase temp = row.GetParamByParamId(relatedBlock.TypeParamId);
                                if (temp != null)
                                {
                                    orientateValue = orientateValue + " - " + temp.Value;
                                }
                            }
                        }

                        if (0 < complexRule.PhoneNumId)
                        {
                            if (!string.IsNullOrEmpty(relatedBlock.PhoneNumValue))   //相当于相关块只有手机频率或PhoneNumParamId配置为O（默认）的情况
                            {
                                orientateValue = orientateValue + " - " + relatedBlock.PhoneNumValue;
                            }
                            else if (relatedBlock.PhoneNumParamId == complexRule.PhoneNumId)   //手机频率配置在联合块中
                            {
                                ParamBase phoneNumPb = sourceRowParam.GetParamByParamId(complexRule.PhoneNumId);   //此处找手机频率时，不能通过相关块，因为相关块整个行上未必有该配置信息。
                                if (phoneNumPb != null)
                                {
                                    orientateValue = orientateValue + " - " + phoneNumPb.Value;
                                }
                            }
                            else if (relatedBlock.PhoneNumParamId > 0)
                            {
                                ParamBase temp = row.GetParamByParamId(relatedBlock.PhoneNumParamId);
                                if (temp != null)
                                {
                                    orientateValue = orientateValue + " - " + temp.Value;

                                }
                            }
                        }

                        aliasPb = row.GetParamByParamId(relatedBlock.AliasParamId);
                        // Duplicate keys keep the first row's alias, and later rows with the same
                        // key are ignored.
                        if (aliasPb != null && !orientateValues.ContainsKey(orientateValue))
                        {
                            orientateValues.Add(orientateValue, aliasPb.UiValue);
                        }
                    }
                }
            }
            return orientateValues;
        }

        /// <summary>
        /// Gives the target table's data template this rule's virtual parameter, then sets each
        /// row's copy to the alias computed from the source dictionary. isTable2D true means the
        /// caller already supplied the dictionary (possibly null), so it is not rebuilt here.
        /// </summary>
        private void UpdateTableVirtualParams(TemplateBase template, TableParam targetTable, ComplexRule complexRule, bool isTable2D, Dictionary<string, string> sourceOrientateValues = null)
        {
            // If the template lacks this rule's parameter, any other virtual parameters on it are
            // cleared and replaced by the single new one. A list that already has the Id is left
            // as is.
            if ((targetTable.DataTemplate.VirtualParams == null)
                 || !(targetTable.DataTemplate.VirtualParams.Exists(p => p.Id == complexRule.VirtualParamId)))
            {
                if (targetTable.DataTemplate.VirtualParams == null)
                {
                    targetTable.DataTemplate.VirtualParams = new List<VirtualParam>();
                }
                else
                {
                    targetTable.DataTemplate.VirtualParams.Clear();
                }
                VirtualParam virtualPb = CreateVirtualParamTemplate(complexRule);
                if (virtualPb == null)
                {
                    return;
                }
                targetTable.DataTemplate.VirtualParams.Add(virtualPb);
            }

            //用sourceOrientateValues[]数组是想简化代码，也方便统一控制
            if (!isTable2D && sourceOrientateValues == null)
            {
                sourceOrientateValues = GetSourceOrientateValues(template, complexRule);
            }
            // Found here either because it already existed or because it was just added above.
            VirtualParam vPb = targetTable.DataTemplate.VirtualParams.FirstOrDefault(p => p.Id == complexRule.VirtualParamId);
            // index counts every row, so indexList holds positions in the RowParams list as it was
            // before any removal.
            int index = 0;
            List<int> indexList = new List<int>();
            foreach (RowItemParam row in targetTable.RowParams)
            {
                string ret = LinkRuleCommonHelper.Instance.GetAlias(template, row, complexRule, sourceOrientateValues);

                //防止[7.4]中选择“指定IMT-2000参考试验信道的RF指标”后，添加、删除行而导致系统参数9中“上行链路频谱泄露掩模指标”是“指定值100%”还是“与受电仪主信道相关的值a%”状态不对的问题。
                VirtualParam currentVpb = null;
                // Each row holds its own clone. A row whose list lacks this Id has its list
                // cleared and replaced, while a row that already has the Id reuses its existing
                // entry.
                if (row.VirtualParams == null)
                {
                    row.VirtualParams = new List<VirtualParam>();
                    currentVpb = vPb.CloneNewInstance();
                    row.VirtualParams.Add(currentVpb);
                }
                else if (!row.VirtualParams.Exists(p => p.Id == complexRule.VirtualParamId))
                {
                    row.VirtualParams.Clear();
                    currentVpb = vPb.CloneNewInstance();
                    row.VirtualParams.Add(currentVpb);
                }
                else
                {
                    currentVpb = row.VirtualParams.FirstOrDefault(p => p.Id == complexRule.VirtualParamId);
                }
                if (currentVpb == null)
                {
                    return;
                }

                // The alias is set first. Index values 65535 or 65534 then replace it with the
                // localized CurrentChanel text.
                currentVpb.Value = ret;
                if (0 < complexRule.IndexParamId)
                {
                    currentVpb.IndexPb = row.GetParamByParamId(complexRule.IndexParamId);
                    if (currentVpb.IndexPb != null && (currentVpb.IndexPb.Value == "65535" || currentVpb.IndexPb.Value == "65534"))
                    {
                        currentVpb.Value = LanguagePackage.FindKey("CurrentChanel");
                    }
                }

                if (0 < complexRule.IndexParamId)
                {
                    currentVpb.TypePb = row.GetParamByParamId(complexRule.TypeParamId);
                }
                
                // An empty alias falls back to the row's own index UiValue, which is null if the
                // row lacks that parameter. In table 25 such rows are also queued for removal.
                if (string.IsNullOrWhiteSpace(ret) && 0 < complexRule.IndexParamId)
                {
                    if (targetTable.BlockID == 25)   //测量接口,linkRule-12D8C7F6-8351-41a1-B309-D5E8627DB461
                    {
                        indexList.Add(index);
                    }
                    ret = row.GetParamByParamId(complexRule.IndexParamId)?.UiValue;
                    currentVpb.Value = ret;
                }
               
                index++;
            }
            // Rows are removed after the loop and from the highest position down, so each removal
            // leaves the positions still pending unchanged. For example, rows 1 and 4 are removed
            // as 4, then 1.
            indexList.OrderByDescending(x => x).ToList().ForEach((i) =>
                {
                    targetTable.RowParams.RemoveAt(i);
                });
        }

        /// <summary>
        /// A null 2D table is ignored. The dictionary is built once and passed with isTable2D true
        /// to every inner table, so each inner table gets its own row clones but shares one alias
        /// source.
        /// </summary>
        private void UpdateTable2dVirtualParams(TemplateBase template, Table2dParam table2D, ComplexRule complexRule)
        {
            if (table2D == null)
            {
                return;
            }

            // Applies the same add-or-replace step to the 2D table's own data template. Inner
            // table templates are handled in the per-table call.
            if (table2D.DataTemplate.VirtualParams == null ||
                !(table2D.DataTemplate.VirtualParams.Exists(p => p.Id == complexRule.VirtualParamId)))
            {
                if (table2D.DataTemplate.VirtualParams == null)
                {
                    table2D.DataTemplate.VirtualParams = new List<VirtualParam>();
                }
                else
                {
                    table2D.DataTemplate.VirtualParams.Clear();
                }
                VirtualParam virtualPb = CreateVirtualParamTemplate(complexRule);
                if (virtualPb == null)
                {
                    return;
                }
                table2D.DataTemplate.VirtualParams.Add(virtualPb);
            }

            //复制二维表中所有table一级，取得相关值，然后赋予对应table中虚拟参数
            Dictionary<string, string> sourceOrientateValues = GetSourceOrientateValues(template, complexRule);

            foreach (var targetTable in table2D.TableParams)
            {
                UpdateTableVirtualParams(template, targetTable, complexRule, true, sourceOrientateValues);
            }
        }

        /// <summary>
        ///  创建新的VirtualParamTemplate
        /// </summary>
        /// <param name="complexRule"></param>
        /// <returns></returns>
        private VirtualParam CreateVirtualParamTemplate(ComplexRule complexRule)
        {
            // Sets the rule's VirtualParamId and a localized name from NameKey. Only one alias is
            // filled: AliasCn for zh-CN, AliasEn for any other language. The UI type is a
            // string-range type.
            VirtualParam param = new VirtualParam();
            param.Id = complexRule.VirtualParamId;
            if ("zh-CN" == LanguagePackage.CurrentLanguageType)
            {
                param.AliasCn = LanguagePackage.FindKey(complexRule.NameKey);
            }
            else
            {
                param.AliasEn = LanguagePackage.FindKey(complexRule.NameKey);
            }
            param.SetUiType(ParamUiType.UiStringRangesType);
            return param;
        }
    }
}
