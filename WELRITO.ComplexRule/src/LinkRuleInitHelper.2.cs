/*
 * Builds the virtual parameter (combined display column) on tables governed by a complex rule,
 * which ComplexRelateAdapter looks up by block ID. The two entry methods find the rule, locate the
 * rule's own block through BlockDataFactory, and send it down a one-dimensional path or a
 * NormalComplex2DHoriCal path. Each path makes sure the table's data template carries a virtual
 * param template with the rule's VirtualParamId, made by CreateVirtualParamTemplate, then gives
 * every row its own clone. Each clone's Value comes from LinkRuleCommonHelper.GetAlias, using the
 * key-to-alias dictionary built by GetSourceOrientateValues. For 2D tables that dictionary is
 * built once and shared by every inner table.
 */
using System.ComponentModel.Composition;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DBService.Common;
using System.Collections.Generic;
using DotNet.Language;
using BlockType = DBService.Common.EnumsDefine.BlockType;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 链接规则辅助类
    /// </summary>
    public class LinkRuleInitHelper
    {
        /// <summary>
        /// Backing field for the lazily created shared instance; it is public, so callers can also
        /// replace or reset it.
        /// </summary>
        public static LinkRuleInitHelper _instance;
        public static LinkRuleInitHelper Instance
        {
            get
            {
                // The instance is created on first access and reused after that.
                if (_instance == null)
                {
                    _instance = new LinkRuleInitHelper();
                }
                return _instance;
            }
        }

        #region 初始化数据中的虚拟参数值

        /// <summary>
        /// The relation argument plays no part in the result. The block updated is the one named by
        /// the rule's BlockID, which can differ from blockID. One-dimensional blocks get their
        /// Table filled, NormalComplex2DHoriCal blocks get their Table2D filled, and any other
        /// block type is left unchanged.
        /// </summary>
        internal void UpdateAllVirtualParams(TemplateBase template, ComplexLink relation, int blockID)
        {
            //1 查找blockID对应的关联规则集ID
            var complexRule = ComplexRelateAdapter.Instance.GetComplexRule(blockID);
            // With no rule for this block there is nothing to build, so the tables stay as they
            // are.
            if (complexRule == null)
            {
                return; //没有找到关联规则
            }

            //2 查找所有关联规则ID对应的block
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(complexRule.BlockID, template, false);
            // Dispatch is on the block type of the rule's block, not of the block whose ID was
            // passed in.
            if (BlockTypeBase.IsBlockOneDimen(blockData.BlockType))
            {
                UpdateTableVirtualParams(template, blockData.Table, complexRule, false);
            }
            else if (blockData.BlockType == BlockType.NormalComplex2DHoriCal)
            {
                //直接在2D_Table上加入所有的虚拟参数
                UpdateTable2dVirtualParams(template, blockData.Table2D, complexRule);
            }
        }

        /// <summary>
        /// 刷新TableParam内的虚拟模板
        /// </summary>
        /// <param name="template"></param>
        /// <param name="relation"></param>
        /// <param name="table"></param>
        internal void UpdateTableVirtualParams(TemplateBase template, ComplexLink relation, TableParam table)
        {
            //1 查找blockID对应的关联规则集ID
            var complexRule = ComplexRelateAdapter.Instance.GetComplexRule(table.BlockID);
            // The rule is looked up by the ID of the table passed in, not by a separate block ID.
            if (complexRule == null)
            {
                return; //没有找到关联规则
            }

            //2 查找所有关联规则ID对应的block
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(complexRule.BlockID, template, false);
            // A one-dimensional rule block gets its own Table refreshed. For a 2D rule block, the
            // passed table is refreshed instead, as a plain table with the dictionary computed
            // inside.
            if (BlockTypeBase.IsBlockOneDimen(blockData.BlockType))
            {
                UpdateTableVirtualParams(template, blockData.Table, complexRule, false);
            }
            else if (blockData.BlockType == BlockType.NormalComplex2DHoriCal)
            {
                //VAT或CT-4的税率情形
                UpdateTableVirtualParams(template, table, complexRule, false);
            }
        }

        /// <summary>
        /// 获取#款项#的值-用于显示在界面之上
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> GetSourceOrientateValues(TemplateBase template, Config.ComplexRule complexRule)
        {
            // A ParamIsID of 0 gives null, so GetAlias then receives no dictionary.
            if (complexRule.ParamIsID == 0)
            {
                return null;
            }

            // Template of the rule's own block, read later when a related block's phone param is
            // the rule's own phone param.
            var sourceTableParam = TemplateHelper.Instance.GetTableDataTemplate(template, complexRule.BlockID);
            var dict = new Dictionary<string, string>();

            foreach (RelatedBlock block in complexRule.RelatedBlockCollection)
            {
                BlockData blockData = BlockDataFactory.Instance.FindBlockData(block.BlockID, template, false);
                // Any related block that is 2D, has no Table, or lacks the index or alias param
                // gives null for the whole rule, dropping the keys already collected from earlier
                // blocks.
                if (BlockType.NormalComplex2DHoriCal == blockData.BlockType) //税率和 2D表
                {
                    return null;
                }
                if (blockData.Table == null)
                {
                    return null;
                }
                var type = blockData.Table.DataTemplate.GetParamByParamId(block.IndexParamId);
                if (type == null)
                {
                    return null;
                }
                ParamBase alias = blockData.Table.DataTemplate.GetParamByParamId(block.AliasParamId);
                if (alias == null)
                {
                    return null;
                }
                //如果有子类名，但孙子类名为空
                if (complexRule.TypeParamId > 0 && block.TypeParamId <= 0 && string.IsNullOrEmpty(block.TypeValue))
                {
                    return null;
                }
                foreach (var rowItem in blockData.Table.RowParams)
                {
                    if (rowItem == null)
                    {
                        continue;
                    }
                    // Row filter: with EqualFilterValue 1, only rows whose filter value equals
                    // FilterParamValue are kept; with any other value, those rows are skipped.
                    // Rows that lack the filter param are always kept.
                    if (block.FilterParamId != 0)
                    {
                        //配置公司内科目和公司间科目,需要筛选
                        ParamBase filterType = rowItem.GetParamByParamId(block.FilterParamId);
                        if (filterType != null
                            && ((block.EqualFilterValue == 1 && filterType.Value != block.FilterParamValue)
                                || (block.EqualFilterValue != 1 && filterType.Value == block.FilterParamValue)))
                        {
                            continue;
                        }
                    }
                    type = rowItem.GetParamByParamId(block.IndexParamId);
                    if (type == null)
                    {
                       continue;
                    }
                    string key = null;
                    // The key uses the display value when the param carries UI attach information,
                    // and the raw Value otherwise.
                    if (type.UiAttachInformation != null)
                    {
                        key = type.UiValue;
                    }
                    else
                    {
                        key = type.Value;
                    }
                    //孙子类名
                    if (complexRule.TypeParamId > 0)
                    {
                        if (!string.IsNullOrEmpty(block.TypeValue))
                        {
                            key += " - " + block.TypeValue;
                        }
                        else if (block.TypeParamId > 0)
                        {
                            var subType = rowItem.GetParamByParamId(block.TypeParamId);
                            if (subType != null)
                            {
                                key += " - " + subType.Value;
                            }
                        }
                    }
                    //Phone和Mobile
                    if (complexRule.PhoneNumId > 0)
                    {
                        if (!string.IsNullOrEmpty(block.PhoneNumValue))
                        {
                            // Phone/ Mobile 写死的情形，直接取这个值就好啦
                            key += " - " + block.PhoneNumValue;
                        }
                        else if (block.PhoneNumParamId == complexRule.PhoneNumId)
                        {
                            var subPb = sourceTableParam.GetParamByParamId(complexRule.PhoneNumId);
                            if (subPb != null)
                            {
                                key += " - " + subPb.Value;
                            }
                        }
                        else if (block.PhoneNumParamId > 0)
                        {
                            var subPb = rowItem.GetParamByParamId(block.PhoneNumParamId);
                            if (subPb != null)
                            {
                                key += " - " + subPb.Value;
                            }
                        }
                    }

                    alias = rowItem.GetParamByParamId(block.AliasParamId);
                    // On a duplicate key the first alias found is kept, including across related
                    // blocks. Rows without an alias param add nothing.
                    if (alias != null && !dict.ContainsKey(key))
                    {
                        dict.Add(key, alias.UiValue);
                    }
                }
            }
            return dict;
        }

        /// <summary>
        /// Fills targetTable so that each row has one virtual param with the rule's VirtualParamId.
        /// For 2D callers, isTable2D is true and the dictionary is passed in, so it is not rebuilt
        /// once per inner table.
        /// </summary>
        private void UpdateTableVirtualParams(TemplateBase template, TableParam targetTable,
            Config.ComplexRule complexRule, bool isTable2D, Dictionary<string, string> sourceOrientateValues = null)
        {
            //这个BlockID对应的table 首列虚拟模板只生成一次
            if (targetTable.DataTemplate.VirtualParams == null
                || !targetTable.DataTemplate.VirtualParams.Exists(p => p.Id == complexRule.VirtualParamId))
            {
                if (targetTable.DataTemplate.VirtualParams == null)
                {
                    targetTable.DataTemplate.VirtualParams = new List<VirtualParam>();
                }
                else
                {
                    targetTable.DataTemplate.VirtualParams.Clear();
                }
                VirtualParam vTemplate = CreateVirtualParamTemplate(complexRule);
                if (vTemplate == null)
                {
                    return;
                }

                targetTable.DataTemplate.VirtualParams.Add(vTemplate);
            }

            // For a one-dimensional table with no dictionary passed in, the dictionary is built
            // here. It may still be null, and GetAlias then works without it.
            if (!isTable2D && sourceOrientateValues == null)
            {
                sourceOrientateValues = GetSourceOrientateValues(template, complexRule);
            }
            VirtualParam templateVirtualParam = targetTable.DataTemplate.VirtualParams.FirstOrDefault(p => p.Id == complexRule.VirtualParamId);

            int sn = 0;
            //所有无效的tax
            var deleteRowIndex = new List<int>();

            foreach (var rowItem in targetTable.RowParams)
            {
                #region 刷新数据
                string uivalue = LinkRuleCommonHelper.Instance.GetAlias(template, rowItem, complexRule, sourceOrientateValues);

                //若可以找到SourceAliasUiValue，则赋予显示值
                VirtualParam virtualParam = null;
                // Each row gets its own clone of the template, so values set on one row never
                // touch another. Rows holding virtual params for a different rule are cleared
                // first.
                if (rowItem.VirtualParams == null)
                {
                    rowItem.VirtualParams = new List<VirtualParam>();
                    virtualParam = templateVirtualParam.CloneNewInstance();
                    rowItem.VirtualParams.Add(virtualParam);
                }
                else if (!rowItem.VirtualParams.Exists(p => p.Id == complexRule.VirtualParamId))
                {
                    rowItem.VirtualParams.Clear();
                    virtualParam = templateVirtualParam.CloneNewInstance();
                    rowItem.VirtualParams.Add(virtualParam);
                }
                else
                {
                    virtualParam = rowItem.VirtualParams.FirstOrDefault(p => p.Id == complexRule.VirtualParamId);
                }

                if (virtualParam == null)
                {
                    // Returning here skips the remaining rows and the deletion step below.
                    return;
                }
                virtualParam.Value = uivalue;
                
                //将以科目、子类、孙子类的方式存起来，作为后面判断使用
                
                if (complexRule.IndexParamId > 0)
                {
                    // 如果是渠道类型
                    virtualParam.IndexPb = rowItem.GetParamByParamId(complexRule.IndexParamId);
                    // These two index values swap the display text for the localized
                    // "CurrentChanel" entry. A blank alias found later still overwrites it below.
                    if (virtualParam.IndexPb != null &&
                        (virtualParam.IndexPb.Value == "65535" ||
                        virtualParam.IndexPb.Value == "65534"))
                    {
                        virtualParam.Value = LanguagePackage.FindKey("CurrentChanel");
                    }
                }
                // The sub-type param is stored next to the index param so that later checks can
                // compare rows by account, sub-type and sub-sub-type.
                if (complexRule.IndexParamId > 0)
                {
                    virtualParam.TypePb = rowItem.GetParamByParamId(complexRule.TypeParamId);
                }

                //当找不到时使用默认规则
                if (string.IsNullOrWhiteSpace(uivalue) && complexRule.IndexParamId > 0)
                {
                    // When no alias was found, the index param's display value is used instead.
                    // Rows of block 25 are also marked for removal.
                    if (targetTable.BlockID == 25)
                    {
                        deleteRowIndex.Add(sn); //仅仅针对外币处理
                    }
                    uivalue = rowItem.GetParamByParamId(complexRule.IndexParamId)?.UiValue;
                    virtualParam.Value = uivalue;
                }

                #endregion
                // sn counts every row, so it matches the row's position in RowParams.
                sn++;
            }
            #region 删除无效的tax
            // Removal runs from the highest index down, so earlier removals don't shift later
            // targets. For example, marks [1, 3] remove row 3 first and then row 1.
            deleteRowIndex
                .OrderByDescending(x => x)
                .ToList()
                .ForEach(i =>
                {
                    targetTable.RowParams.RemoveAt(i);
                });
            #endregion
        }

        /// <summary>
        /// Puts the virtual param template on the 2D table's own data template, then fills each
        /// inner TableParam. Each inner table also gets its own template through the
        /// one-dimensional method.
        /// </summary>
        private void UpdateTable2dVirtualParams(TemplateBase template, Table2dParam table2D, Config.ComplexRule complexRule)
        {
            if (table2D == null)
            {
                return;
            }

            //这个BlockID对应的table 首列虚拟模板只生成一次
            if (table2D.DataTemplate.VirtualParams == null ||
                !table2D.DataTemplate.VirtualParams.Exists(p => p.Id == complexRule.VirtualParamId))
            {
                if (table2D.DataTemplate.VirtualParams == null)
                {
                    table2D.DataTemplate.VirtualParams = new List<VirtualParam>();
                }
                else
                {
                    table2D.DataTemplate.VirtualParams.Clear();
                }
                VirtualParam vTemplate = CreateVirtualParamTemplate(complexRule);
                if (vTemplate == null)
                {
                    return;
                }
                table2D.DataTemplate.VirtualParams.Add(vTemplate);
            }

            // Built once here and passed to every inner table.
            Dictionary<string, string> sourceOrientateValues = GetSourceOrientateValues(template, complexRule);

            foreach (TableParam table in table2D.TableParams)
            {
                UpdateTableVirtualParams(template, table, complexRule, true, sourceOrientateValues);
            }
        }

        /// <summary>
        /// Makes the template that rows clone: its Id is the rule's VirtualParamId and its UI type
        /// is VirtualParam.
        /// </summary>
        private VirtualParam CreateVirtualParamTemplate(Config.ComplexRule complexRule)
        {
            //生成组合参数虚拟模板
            VirtualParam virtualParam = new VirtualParam
            {
                Id = complexRule.VirtualParamId
            };
            // Only one alias is set: AliasCn when the current language is "zh-CN", AliasEn
            // otherwise, both using the localized text for the rule's NameKey.
            if ("zh-CN" == LanguagePackage.CurrentLanguageType)
            {
                virtualParam.AliasCn = LanguagePackage.FindKey(complexRule.NameKey);
            }
            else
            {
                virtualParam.AliasEn = LanguagePackage.FindKey(complexRule.NameKey);
            }
            virtualParam.SetUiType(ParamUiType.VirtualParam);

            return virtualParam;
        }

        #endregion
    }
}
