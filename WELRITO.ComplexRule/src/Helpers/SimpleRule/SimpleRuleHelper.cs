/*
 * Runs configured simple rules, where a trigger whose conditions pass applies its setters and
 * reports the affected parameters. A changed row item runs every trigger for its parameter against
 * that row. A changed single item runs the parameter's triggers against the template, and
 * initialization runs all triggers flagged IsInit. Template-level triggers take either a basic
 * path or a table path that filters block rows one by one; blocks touched by the table path each
 * get one link application after all triggers finish. Result lists are de-duplicated before
 * returning.
 */
using DotNet.Log4Net.LogBuilder;
using WELRITO.ComplexRule.Helpers.Common;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.Helpers.SimpleRule
{
    /// <summary>
    /// 简单联动触发
    /// 1.页面手操：触发： Item，Row，Table的属性值发生变化，触发。
    /// 2.导入替换时：调用ApplySimpleRule方法触发。
    /// 3.初始化
    /// </summary>
    public class SimpleRuleHelper
    {
        /// <summary>
        /// 简单联动配置时，联动运行处理  Table 行操作
        /// </summary>
        public static List<ParamBase> ApplySimpleRule(TemplateBase template, RowItemParam rowItem, ParamBase parambase, bool isInit = false)
        {
            List<ParamBase> havingBlockIds = new List<ParamBase>();

            // With no configured rule for this parameter the row overload returns null, whereas
            // the item overload returns an empty list.
            if (!SimpleRuleConfigHelper.HasSimpleRule(parambase.Id)) //如果不存在规则则无须继续
            {
                return null;
            }


            //只需要重新查找符合当前的触发即可
            var triggers = SimpleRuleConfigHelper.GetSimpleRules(parambase.Id);
            // Triggers are not filtered by IsInit here; isInit is instead passed on to the
            // condition check and to the row setters.
            return ApplyTriggersRow(template, triggers, rowItem, isInit).Distinct().ToList();
        }

        /// <summary>
        /// 简单联动配置时，联动运行处理 Item和Tab单项
        /// </summary>
        public static List<ParamBase> ApplySimpleRule(TemplateBase template, ParamBase parambase, bool isInit = false)
        {
            List<ParamBase> havingBlockIds = new List<ParamBase>();

            if (!SimpleRuleConfigHelper.HasSimpleRule(parambase.Id)) //如果不存在规则则无须继续
            {
                return havingBlockIds;
            }

            var triggers = SimpleRuleConfigHelper.GetSimpleRules(parambase.Id);

            // During initialization only triggers flagged IsInit run; otherwise every trigger for
            // the parameter runs.
            if (isInit)
            {
                triggers = triggers.Where(x => x.IsInit).ToList();
            }
            havingBlockIds = ApplyTriggers(template, triggers);

            havingBlockIds = havingBlockIds.Distinct().ToList();
            return havingBlockIds;
        }

        /// <summary>
        /// 模板初始化时策略执行
        /// 只执行IsInit = true的触发
        /// </summary>
        public static List<ParamBase> InitSimpleRules(TemplateBase template, bool isInit = false)
        {
            var resultBlockIds = new List<ParamBase>();
            // The triggers are already limited to IsInit ones, but the isInit argument, false by
            // default, is what ApplyTriggers forwards to decide whether table-path setters are
            // filtered.
            var triggers = SimpleRuleConfigHelper.GetSimpleRules();
            triggers = triggers.Where(x => x.IsInit).ToList();

            var havingBlockIds = ApplyTriggers(template, triggers, isInit);
            resultBlockIds.AddRange(havingBlockIds);

            return resultBlockIds.Distinct().ToList();
        }

        /// <summary>
        /// 条件为Template判断
        /// 条件判断是Row触发
        /// </summary>
        private static List<ParamBase> ApplyTriggersRow(TemplateBase template, List<ParamBaseTrigger> triggers, RowItemParam rowItem = null, bool isInit = false)
        {
            var passvityParambases = new List<ParamBase>();
            if (template == null || triggers == null) { return passvityParambases; }

            // Results from every trigger are concatenated without de-duplication; ApplySimpleRule
            // removes duplicates afterwards.
            triggers.ForEach(trigger =>
            {
                var parambases = ApplyTriggerRow(template, trigger, rowItem, isInit);
                passvityParambases.AddRange(parambases);
            });

            return passvityParambases;
        }


        /// <summary>
        /// Row-应用触发,返回被触发的条目
        /// （策略使用内）
        /// 1.Row触发，使用当前Row，检查TriggerConditoin，可以被策略使用
        /// 2.默认Row触发，检查TriggerConditon,可以不使用条件判断，但是要写Row
        /// </summary>
        private static List<ParamBase> ApplyTriggerRow(TemplateBase template, ParamBaseTrigger trigger, RowItemParam rowItem = null, bool isInit = false)
        {
            List<ParamBase> passvityParambases = new List<ParamBase>();
            if (template == null || trigger == null) { return passvityParambases; }

            // The row is given both to the condition check and to the setters, so conditions can
            // test this row's values and setters write into it.
            if (!ConditionHelper.CheckConditions(template, trigger.Conditions, rowItem, isInit)) { return passvityParambases; }

            //传递进来的RowItem是处理的entity
            passvityParambases = SetterHelper.ApplyRowSetters(template, trigger.ParamBaseSetters, rowItem, isInit);
            return passvityParambases;
        }

        /// 应用触发,返回被触发的条目
        /// （策略使用内）
        /// 1.Template触发，直接检查Condition
        /// 2.默认模板触发，不携带任何默认参数
        private static List<ParamBase> ApplyTriggers(TemplateBase template, List<ParamBaseTrigger> triggers, bool isInit = false)
        {
            var passvityParambases = new List<ParamBase>();
            if (template == null || triggers == null) { return passvityParambases; }

            var blockIds = new List<int>();
            foreach (var trigger in triggers)
            {
                // Reset for each trigger; only the table path sets it, so basic triggers leave it
                // at 0 and are not counted.
                int updateBlockId = 0;
                var paramBases = ApplyTrigger(template, trigger, ref updateBlockId, isInit);
                passvityParambases.AddRange(paramBases);
                if (updateBlockId != 0 && !blockIds.Contains(updateBlockId))
                {
                    blockIds.Add(updateBlockId);
                }
            }

            // Links run once per distinct block after all triggers, so two table triggers on block
            // 808 cause a single TryAppliedLink for 808.
            foreach (var blockId in blockIds)
            {
                ComplexLinkService.Instance.TryAppliedLink(template, blockId);
            }

            return passvityParambases;
        }

        private static string GetTriggersType(ParamBaseTrigger trigger)
        {
            // Returns the Value of the first condition whose Property is "Type", or an empty
            // string when there is none.
            var typeCondition = trigger.Conditions.FirstOrDefault(p => p.Property == "Type");

            if (typeCondition == null)
            {
                return string.Empty;
            }

            return typeCondition.Value;
        }

        /// <summary>
        /// 应用单个触发器
        /// </summary>
        private static List<ParamBase> ApplyTrigger(TemplateBase template, ParamBaseTrigger trigger, ref int updateBlockId, bool isInit = false)
        {
            List<ParamBase> passvityParambases = new List<ParamBase>();
            try
            {

                if (template == null || trigger == null) { return passvityParambases; }

                // One Table-type condition is enough to send the whole trigger down the table
                // path.
                if (trigger.Conditions.Any(x => ConditionHelper.GetParamType(x) == ConditionParamType.Table))
                {
                    passvityParambases = ApplyTriggerTable(template, trigger, ref updateBlockId, isInit);
                }
                else
                {
                    passvityParambases = ApplyTriggerBasic(template, trigger, isInit);
                }

                return passvityParambases;
            }
            catch (System.Exception ex)
            {
                // Errors are logged with the trigger id and swallowed, so one failing trigger does
                // not stop the rest; since the assignment never completed, the caller gets the
                // initial empty list.
                Logger.Error(string.Format("TriggerId = {0},{1}", trigger.TriggerID, ex.Message + ex.StackTrace));
                return passvityParambases;
            }

        }

        /// <summary>
        /// 例如：基本参数某参数触发
        /// </summary>
        private static List<ParamBase> ApplyTriggerBasic(TemplateBase template, ParamBaseTrigger trigger, bool isInit = false)
        {
            List<ParamBase> passvityParambases = new List<ParamBase>();

            // Conditions are checked with no row and isInit false here; isInit only affects which
            // setters apply.
            if (!ConditionHelper.CheckConditions(template, trigger.Conditions, null, false))//如果判断说不符合条件直接返回，避免匹配计算的额外效率消耗
                return passvityParambases;

            Logger.Info(string.Format("TriggerId = {0}", trigger.TriggerID));

            passvityParambases = SetterHelper.ApplySetters(template, trigger.ParamBaseSetters, isInit);

            return passvityParambases;
        }


        /// <summary>
        /// 例如：panelid == 808 触发 ，两步
        /// 1.targetRow 参数为Panel Id判断Condition,满足条件.
        /// 2.targetBlockRow 枚举Block中的所有Row，解析Conditiont中TableParam属性是否符合
        /// 循环每一行Rows时都需要和Conditoins判断
        /// </summary>
        private static List<ParamBase> ApplyTriggerTable(TemplateBase template, ParamBaseTrigger trigger, ref int updateBlockId, bool isInit = false)
        {
            List<ParamBase> passvityParambases = new List<ParamBase>();

            // The block to scan is taken from the first condition with a non-zero BlockId.
            var blockId = trigger.Conditions.FirstOrDefault(x => x.BlockId != 0).BlockId;
            var newTableRows = TableRowHelper.Instance.GetBlockRows(template, blockId);

            if (newTableRows == null || !newTableRows.Any()) { return passvityParambases; }

            var needChangeToBasic = true;
            List<ParamBaseCondition> Conditions = new List<ParamBaseCondition>(trigger.Conditions);
            // Template and Basic conditions are checked once up front and removed, leaving only
            // row-level conditions for the per-row loop. With [Basic A, Row B, Template C], A
            // passes and is removed, B stays and i becomes 1, then C passes and is removed,
            // leaving [B]. If any of them fails, the loop stops and the trigger returns nothing.
            for (int i = 0; i < Conditions.Count;)
            {
                var condition = Conditions[i];
                var conditionType = ConditionHelper.GetParamType(condition);

                if (conditionType == ConditionParamType.Template || ConditionParamType.Basic == conditionType)
                {
                    if (!ConditionHelper.CheckCondition(template, condition, null))
                    {
                        needChangeToBasic = false;
                        break;
                    }
                    Conditions.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            if (!needChangeToBasic)
            {
                return passvityParambases;
            }
            Logger.Info(string.Format("TriggerId = {0}", trigger.TriggerID));

            // During initialization only setters flagged IsInit are applied.
            var setters = isInit ? trigger.ParamBaseSetters.Where(x => x.IsInit).ToList() : trigger.ParamBaseSetters.ToList();

            // Setters with BlockId 0 target a template-level parameter, so each is applied once
            // with no row and removed, and the rest are applied per matching row. A setter whose
            // parameter is not found is still removed.
            for (int i = 0; i < setters.Count;)
            {
                var setter = setters[i];
                if (setter.BlockId == 0)
                {
                    var paramBase = template.GetParamBase(setter.ParamId, false);
                    if (paramBase != null)
                    {
                        SetterHelper.SetRowValue(template, paramBase, setter, null);
                    }
                    setters.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            newTableRows.ForEach(tabRow =>
            {
                // Each row, including the DataTemplate row appended by GetBlockRows, is checked
                // against the remaining row-level conditions.
                if (ConditionHelper.CheckConditions(template, Conditions, tabRow.TargetRow, false))
                {
                    //传递进来的RowItem是处理的entity
                    List<ParamBase> paramBases = SetterHelper.ApplyRowSetters(template, setters, tabRow.TargetRow, isInit);


                    if (tabRow.TargetRow != null)
                    {
                        passvityParambases.AddRange(paramBases);
                    }
                }
            });

            var firstTargetTabRow = newTableRows.FirstOrDefault(x => x.TargetRow != null);
            // The reported block id comes from the first row that has a TargetRow and falls back
            // to the condition's block id.
            updateBlockId = firstTargetTabRow != null ? firstTargetTabRow.TargetRow.BlockID : blockId;
            return passvityParambases;
        }

    }
}
