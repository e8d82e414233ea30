/*
 * Builds the dropdown choices (CanUseItem) for a row's virtual parameter by following the complex
 * rule registered for the row's block out to that rule's related blocks. SetRelateRowsWithFilter
 * takes the current table and row from the query args and gets the choices through
 * QueryRelateRows. It lets an optional caller func reshape them, then stores them as the range of
 * the row's first virtual param. QueryRelateRows checks that the table template has virtual
 * params, then GetRelatedItems looks up the rule and the row's index param. It then takes either
 * the sheets of a 2D block or the rows of each related table block. Every choice gets an index
 * string counted from the index param's Min, a type, a display value and, for table rows, its
 * source row.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using CommonBase.BaseDefine;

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
    /// 联合规则：相关源的查询：Query
    /// </summary>
    public class LinkRuleQueryRelateHelper
    {
        /// <summary>
        /// Created on first access and reused for every later call.
        /// </summary>
        public static LinkRuleQueryRelateHelper _instance;
        /// <summary>
        /// Every caller shares this one helper; it has no instance fields, so sharing it does not
        /// carry data from one call into the next.
        /// </summary>
        public static LinkRuleQueryRelateHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LinkRuleQueryRelateHelper();
                }
                return _instance;
            }
        }

        /// <summary>
        /// 显示前，设置
        /// </summary>
        /// <param name="args"></param>
        internal void SetRelateRowsWithFilter(TemplateBase template, ComplexLink relation, QueryTableDataArgs args, Func<TemplateBase, ComplexLink, QueryTableDataArgs, List<CanUseItem>, List<CanUseItem>> func = null)
        {
            // The args carry the table and row being displayed; if either is missing there is
            // nothing to fill, and no range is touched.
            TableParam currentTable = args.CurrentTable;
            RowItemParam currentRow = args.CurrentRow;

            if (currentTable == null || currentRow == null)
            {
                return;
            }
            List<CanUseItem> canUseItems = QueryRelateRows(template, currentTable, currentRow);

            //由哥哥模块进行过滤。
            if (func != null)
            {
                // func gets the full list, and its result replaces the list as is.
                canUseItems = func(template, relation, args, canUseItems);
            }
           
            // Only the row's first virtual param receives the choices; a row with no virtual param
            // leaves the computed list unused.
            VirtualParam vPb = currentRow.GetVirtualParamList().FirstOrDefault();
            if (vPb != null)
            {
                vPb.SetRange(canUseItems, true);
            }
        }

        /// <summary>
        /// 查询相关联实例列表
        /// </summary>
        /// <param name="table"></param>
        /// <param name="rowItem"></param>
        /// <returns></returns>
        public List<CanUseItem> QueryRelateRows(TemplateBase template, TableParam table, RowItemParam rowItem)
        {
            List<CanUseItem> canUseItems = new List<CanUseItem>();

            List<VirtualParam> virtualParams = table.DataTemplate.GetVirtualParamList();
            // Tables whose data template has no virtual params get an empty list.
            if (virtualParams == null || !virtualParams.Any())
            {
                return canUseItems;
            }
            // The rule is looked up by the current table's own block id; the blocks it points to
            // are read later.
            canUseItems = GetRelatedItems(template, table.BlockID, rowItem);
            return canUseItems;
        }

        private List<CanUseItem> GetRelatedItems(TemplateBase template, int blockId, RowItemParam rowItem)
        {
            List<CanUseItem> canUseItems = new List<CanUseItem>();

            // A block with no registered complex rule yields an empty list.
            ComplexRule rule = ComplexRelateAdapter.Instance.GetComplexRule(blockId);
            if (rule == null)
            {
                return canUseItems;
            }

            //源的Index参数，例如8.22中的“使用射频连接器/试验端口”中“使用射频连接器/试验端口”
            ParamBase indexPb = rowItem.GetParamByParamId(rule.IndexParamId);
            // The index param's Min is the base both sources use to number their choices, so a row
            // without this param gets no choices at all.
            if (indexPb == null)
            {
                return canUseItems;
            }

            // RuleType 1 reads only the first related block, as a 2D source. Other types append
            // the candidates of every related block in order.
            if (rule.RuleType == 1)
            {
                // ParamIsID is handed on here, but the 2D source numbers choices by sheet position
                // whatever its value.
                canUseItems = GetTable2DVirtualSource(template, rule.RelatedBlockCollection.FirstOrDefault(), rule.ParamIsID, indexPb);
            }
            else
            {
                foreach (var relatedBlock in rule.RelatedBlockCollection)
                {
                    // IsNeedFilter comes from the rule as a whole, while each related block
                    // supplies its own filter param, value and match mode.
                    List<CanUseItem> items = GetTableVirtualSource(template, relatedBlock, rule.ParamIsID, indexPb, rule.IsNeedFilter);
                    canUseItems.AddRange(items);
                }
            }
            return canUseItems;
        }

        /// <summary>
        /// 查询相关联实例列表, Table块作为相关参考
        /// </summary>
        /// <param name="relatedBlock"></param>
        /// <param name="paramIsID"></param>
        /// <param name="indexPb2D"></param>
        /// <returns></returns>
        private List<CanUseItem> GetTableVirtualSource(TemplateBase template, RelatedBlock relatedBlock, int paramIsID, ParamBase indexPb2D,bool isneedfilter = false)
        {
            List<CanUseItem> canUseItems = new List<CanUseItem>();

            TableParam relatedBlockBlock = TemplateHelper.Instance.GetTable(template, relatedBlock.BlockID);
            // A related block that is not a table, or has no rows, contributes nothing.
            if (relatedBlockBlock != null && relatedBlockBlock.RowParams != null && relatedBlockBlock.RowParams.Any())
            {
                for (int i = 0; i < relatedBlockBlock.RowParams.Count; i++)
                {
                    RowItemParam rowItem = relatedBlockBlock.RowParams[i];

                    //Filter过滤源的指定列
                    if(  (relatedBlock.FilterParamId != 0 && !string.IsNullOrEmpty(relatedBlock.FilterParamValue))&& isneedfilter)
                    {
                        ParamBase filterParam = rowItem.GetParamByParamId(relatedBlock.FilterParamId);
                        if ((1 == relatedBlock.EqualFilterValue && filterParam?.Value != relatedBlock.FilterParamValue) ||
                            (1 != relatedBlock.EqualFilterValue && filterParam?.Value == relatedBlock.FilterParamValue))
                        {
                            continue;
                        }
                    }

                    ParamBase typePb = rowItem.GetParamByParamId(relatedBlock.TypeParamId);
                    ParamBase aliasPb = rowItem.GetParamByParamId(relatedBlock.AliasParamId);
                    ParamBase indexPb = rowItem.GetParamByParamId(relatedBlock.IndexParamId);

                    //对于联合规则中只是将联合块本身的Id作为一个待选择项，而该行本身是被Link的，实际上是没有值的，因此不能以List.[i]作为序号，应该使用联合规则中的索引Min值。
                    //NOTES:需要卸磨杀驴的是，1,2,3的输入是ID，但是联合规则中只用ID作为Max/Min值，例如前缀迫击炮的联合规则配置，Max="3"
                    Int32 index = System.Convert.ToInt32(indexPb2D.Min);
                    string indexString = index.ToString();
                    // With ParamIsID 1 the index is the related row's own index value, or Min as
                    // text when the row has none. Otherwise it is Min plus the row position, so
                    // Min 1 gives the third row (i 2) the index "3". Rows skipped by the filter or
                    // the type check still advance i, so the numbers can have gaps.
                    if (1 == paramIsID)
                    {
                        //这种情况下，关联块的索引参数可以为任意值，在有索引参数的情况下取候选对象的索引参数代表的值，没有索引参数的参数默认从关联规则中min开始
                        if (indexPb != null)
                        {
                            indexString = indexPb.Value;
                        }
                    }
                    else    //1,2,3不是ID而是进行相关选择的候选表的下标值
                    {
                        index += i;
                        indexString = index.ToString();
                    }

                    CanUseItem item = new CanUseItem();
                    item.Index = indexString;
                    if (typePb != null)
                    {
                        // When TypeValueInt has a value, rows whose type differs from TypeValue
                        // are dropped.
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
                    // The choice keeps a reference to the related row it came from, so later code
                    // can reach that row from the selected item.
                    item.SourceItem = rowItem;
                    // A blank alias, or one equal to the localized "None" text, shows the index
                    // string instead.
                    item.Value = aliasPb == null || string.IsNullOrWhiteSpace(aliasPb.UiValue) || aliasPb.UiValue == LanguagePackage.FindKey("None") ? indexString : aliasPb.UiValue;
                    canUseItems.Add(item);
                }
            }

            return canUseItems;
        }

        /// <summary>
        /// 查询相关联实例列表，Table2D块整体作为相关参考
        /// 在3.1的待选参数表新规则的checkin下，这个func只针对1-9对2选择的特殊情况，从模板中读取相关数据
        /// </summary>
        /// <param name="relatedBlock"></param>
        /// <param name="paramIsID"></param>
        /// <param name="indexPb2D"></param>
        /// <returns></returns>
        private List<CanUseItem> GetTable2DVirtualSource(TemplateBase template, RelatedBlock relatedBlock, int paramIsID, ParamBase indexPb2D)
        {
            List<CanUseItem> canUseItems = new List<CanUseItem>();

            Table2dParam relatedBlockBlock = TemplateHelper.Instance.GetTable2d(template, relatedBlock.BlockID);
            // A related block that is not a 2D table, or has no sheets, yields an empty list.
            if (relatedBlockBlock != null && relatedBlockBlock.TableParams != null && relatedBlockBlock.TableParams.Any())
            {
                for (int i = 0; i < relatedBlockBlock.TableParams.Count; i++)
                {
                    //对于联合规则中只是将联合块本身的Id作为一个待选择项，而该行本身是被Link的，实际上是没有值的，因此不能以List.[i]作为序号，应该使用联合规则中的索引Min值。
                    //NOTES:需要卸磨杀驴的是，1,2,3的输入是ID，但是联合规则中只用ID作为Max/Min值，例如前缀迫击炮的联合规则配置，Max="3"
                    Int32 index = System.Convert.ToInt32(indexPb2D.Min);
                    string indexString = index.ToString();
                    // Each sheet is numbered Min plus its position, e.g. Min 1 over three sheets
                    // gives "1", "2", "3"; paramIsID is never read in this method.
                    index += i;
                    indexString = index.ToString();

                    CanUseItem item = new CanUseItem();
                    item.Index = indexString;
                    // Every sheet choice takes the block's configured TypeValue, has no source
                    // row, and shows the sheet name as its value.
                    item.Type = relatedBlock.TypeValue;
                    item.SourceItem = null;
                    item.Value = relatedBlockBlock.TableParams[i].Name;
                    canUseItems.Add(item);
                }
            }
            return canUseItems;
        }

        #region Ex
        /// <summary>
        /// 查询相关联实例列表
        /// 被调用为了单独查询2D块接口
        /// 
        /// </summary>
        /// <param name="table"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public List<CanUseItem> QueryRelatedRows(TemplateBase template, TableParam table, RowItemParam row)
        {
            // Returns exactly what QueryRelateRows returns, under a second public name.
            return QueryRelateRows(template, table, row);
        }
        #endregion
    }
}
