/*
 * Works out the options (CanUseItem entries) that a row's virtual param may take.
 * SetRelateRowsWithFilter takes the current table and row from the query args, gets the options
 * from QueryRelateRows, lets an optional caller function rewrite the list, and sets the result as
 * the range of the row's first virtual param. Options are built only when the table's data
 * template has virtual params. They come from the complex rule of the table's block: a RuleType of
 * 1 gives one option per inner table of a 2D block, and any other rule type gives one option per
 * row of each related block. Option indexes count up from the Min of the row's index param.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    public class LinkRuleQueryRelateHelper
    {
        /// <summary>
        /// Backing field for the lazily created shared instance; it is public and can be replaced
        /// from outside.
        /// </summary>
        public static LinkRuleQueryRelateHelper _instance;
        public static LinkRuleQueryRelateHelper Instance
        {
            get
            {
                // Created on first access and reused after that.
                if (_instance == null)
                {
                    _instance = new LinkRuleQueryRelateHelper();
                }
                return _instance;
            }
        }

        internal void SetRelateRowsWithFilter(TemplateBase template, ComplexLink relation, QueryTableDataArgs args,
            Func<TemplateBase, ComplexLink, QueryTableDataArgs, List<CanUseItem>, List<CanUseItem>> func = null)
        {
            TableParam table = args.CurrentTable;
            RowItemParam row = args.CurrentRow;
            if (table == null || row == null)
            {
                return;
            }
            // When func is null, the computed list is used unchanged.
            List<CanUseItem> allCanUseItems = QueryRelateRows(template, table, row);
            if (func != null)
            {
                allCanUseItems = func(template, relation, args, allCanUseItems);
            }

            // Only the row's first virtual param receives the range. A row without one is left
            // alone.
            var vp = row.GetVirtualParamList().FirstOrDefault();
            if (vp != null)
            {
                vp.SetRange(allCanUseItems, true);
            }
        }

        /// <summary>
        /// 先从TableParam中查询VirtualParam
        /// </summary>
        public List<CanUseItem> QueryRelateRows(TemplateBase template, TableParam table, RowItemParam rowItem)
        {
            List<CanUseItem> allCanUseItems = new List<CanUseItem>();
            List<VirtualParam> virtualParamList = table.DataTemplate.GetVirtualParamList();
            // A table whose template has no virtual params gets an empty list, without a rule
            // lookup.
            if (virtualParamList == null || !virtualParamList.Any())
            {
                return allCanUseItems;
            }

            allCanUseItems = GetRelatedItems(template, table.BlockID, rowItem);

            return allCanUseItems;
        }

        /// <summary>
        /// 获取某个Block下所有的跨页签关系以及其可选值集合
        /// </summary>
        /// <param name="blockId">Block编号</param>
        /// <returns>起止值</returns>
        private List<CanUseItem> GetRelatedItems(TemplateBase template, int blockId, RowItemParam rowItem)
        {
            var dependencies = new List<CanUseItem>();
            //当前复杂规则的对端
            var rule = ComplexRelateAdapter.Instance.GetComplexRule(blockId);
            if (rule == null)
            {
                return dependencies;
            }

            ParamBase indexPb2D = rowItem.GetParamByParamId(rule.IndexParamId);
            // A row without the rule's index param gets no options, since every option index is
            // counted from that param's Min.
            if (indexPb2D == null)
            {
                return dependencies;
            }
            #region 设置下拉框可以使用的选项 conditionparam
            //目标表(税项，外币，融资，现金流量表)
            if (rule.RuleType == 1) //VAT, Tax 需从界面Block抓数据
            {
                // Only the first related block is used on this path.
                dependencies = this.GetTable2DVirtualSource(template: template, relatedBlock: rule.RelatedBlockCollection.FirstOrDefault(),
                    paramIsID: rule.ParamIsID, indexPb2D: indexPb2D);
            }
            else
            {
                foreach (var relatedBlock in rule.RelatedBlockCollection)
                {
                    // Options from each related block are appended in order, so the same Index can
                    // occur more than once across blocks.
                    var items = this.GetTableVirtualSource(template: template, relatedBlock: relatedBlock,
                        paramIsID: rule.ParamIsID, indexPb2D: indexPb2D, isneedfilter: rule.IsNeedFilter);
                    dependencies.AddRange(items);
                }
            }
            #endregion

            return dependencies;
        }

        private List<CanUseItem> GetTableVirtualSource(TemplateBase template, RelatedBlock relatedBlock, int paramIsID,
            ParamBase indexPb2D, bool isneedfilter = false)
        {
            var dependencies = new List<CanUseItem>();
            //1 遍历TableParam的所有行RowItemParam
            TableParam table = TemplateHelper.Instance.GetTable(template, relatedBlock.BlockID);
            if (table != null && table.RowParams != null && table.RowParams.Any())
            {
                for (int i = 0; i < table.RowParams.Count; i++)
                {
                    RowItemParam row = table.RowParams[i];
                    ParamBase pb = null;
                    //配置公司内科目和公司间科目,需要筛选
                    if (relatedBlock.FilterParamId != 0 && !string.IsNullOrEmpty(relatedBlock.FilterParamValue))
                    {
                        if (isneedfilter)
                        {
                            pb = row.GetParamByParamId(relatedBlock.FilterParamId);
                            if ((relatedBlock.EqualFilterValue == 1 && pb?.Value != relatedBlock.FilterParamValue)
                            || (relatedBlock.EqualFilterValue != 1 && pb?.Value == relatedBlock.FilterParamValue))
                            {
                                continue;
                            }
                        }
                    }
                    //2 获取行参数项RowItemParam的TypePb对应的显示Alias-用于生成一个CanUseItem
                    var typePb = row.GetParamByParamId(relatedBlock.TypeParamId);
                    var aliasPb = row.GetParamByParamId(relatedBlock.AliasParamId);
                    var indexPpb = row.GetParamByParamId(relatedBlock.IndexParamId);
                    //4 生成一个可选项的start值
                    int start = Convert.ToInt32(indexPb2D.Min);
                    string startValue = start.ToString();
                    if (paramIsID == 1)
                    {
                        if (indexPpb != null)
                        {
                            startValue = indexPpb.Value;
                        }
                    }
                    else //默认以行与行顺序
                    {
                        start += i;
                        startValue = start.ToString();
                    }
                    //3 生成CanUseItem
                    var item = new CanUseItem
                    {
                        Index = startValue,
                    };
                    //display the different data by the type
                    if (typePb != null)
                    {
                        // When the block fixes a type, rows of any other type are dropped. Rows
                        // without a type param take the block's TypeValue instead.
                        if (relatedBlock.TypeValueInt.HasValue && typePb.Value != relatedBlock.TypeValue)
                        {
                            continue;
                        }

                        item.Type = typePb.Value;
                    }
                    else
                    {
                        item.Type = relatedBlock.TypeValue;
                    }

                    // The source row is kept so that later lookups can go from an option back to
                    // its row.
                    item.SourceItem = row;
                    item.Value = aliasPb?.UiValue;

                    dependencies.Add(item);
                }
            }
            return dependencies;
        }

        /// <summary>
        /// Gives one option per inner table, named after that table. Index is always Min plus the
        /// table's position, paramIsID plays no part, and SourceItem stays null.
        /// </summary>
        private List<CanUseItem> GetTable2DVirtualSource(TemplateBase template, RelatedBlock relatedBlock, int paramIsID, 
            ParamBase indexPb2D)
        {
            var dependencies = new List<CanUseItem>();
            //1 遍历TableParam的所有行RowItemParam
            Table2dParam table = TemplateHelper.Instance.GetTable2d(template, relatedBlock.BlockID);
            if (table != null && table.TableParams != null && table.TableParams.Any())
            {
                int i = 0;
                foreach (TableParam tp in table.TableParams)
                {
                    int start = Convert.ToInt32(indexPb2D.Min);
                    string startValue = start.ToString();
                    start += i;
                    startValue = start.ToString(); ;
                    //3 生成CanUseItem
                    CanUseItem item = new CanUseItem()
                    {
                        Index = startValue,
                        Type = relatedBlock.TypeValue,
                        SourceItem = null,
                        Value = tp.Name,
                    };

                    dependencies.Add(item);
                    i++;
                }
            }
            return dependencies;
        }

        /// <summary>
        /// 将跨页签关系存储在tableParam的VirtualParam的值上
        /// 查询某一行可以使用的虚拟参数的值
        /// </summary>
        public List<CanUseItem> QueryRelatedRows(TemplateBase template, TableParam table, RowItemParam row)
        {
            // Gives the same result as QueryRelateRows.
            List<CanUseItem> canUseList = QueryRelateRows(template, table, row);
            return canUseList;
        }



    }
}
