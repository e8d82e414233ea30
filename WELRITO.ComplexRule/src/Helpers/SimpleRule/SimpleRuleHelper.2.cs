/*
 * Applies configured simple triggers to a template and returns the ParamBase objects their setters
 * changed. A trigger's conditions are checked first, and only when they hold are its setters run.
 * The public entry points pick triggers in one of three ways: by a parameter id, by a parameter id
 * for one table row, or as all init-flagged triggers; each then hands them to the shared apply
 * methods. A trigger with any table-type condition is evaluated row by row over a block; any other
 * trigger is checked against the whole template once. In a batch, each distinct block id reported
 * by table triggers is passed once to ComplexLinkService.Instance.TryAppliedLink after every
 * trigger has run.
 */
using DotNet.Log4Net.LogBuilder;
using WELRITO.Config;
using WELRITO.ComplexRule.Helpers.Common;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;


namespace WELRITO.ComplexRule.Helpers.SimpleRule
{
    /// <summary>
    /// 简单触发规则
    /// </summary>
    public class SimpleRuleHelper
    {
        /// <summary>
        /// 行Item应用简单规则 
        /// </summary>
        /// <param name="template"></param>
        /// <param name="rowItem"></param>
        /// <param name="parambase"></param>
        /// <returns></returns>
        public static List<ParamBase> ApplySimpleRule(TemplateBase template, RowItemParam rowItem, ParamBase parambase, bool isInit = false)
        {
            var ret = new List<ParamBase>();
            var hasSimpleRule = SimpleRuleConfigHelper.HasSimpleRule(parambase.Id);
            if (!hasSimpleRule)
            {
                // This overload returns null when the parameter has no simple rule, while the
                // template-wide overload returns an empty list, so callers here must check for
                // null.
                return null;
            }

            var triggers = SimpleRuleConfigHelper.GetSimpleRules(parambase.Id);
            // Triggers are not filtered by IsInit here; isInit is only passed on to the row
            // condition and setter checks.
            ret = ApplyTriggersRow(template, triggers, rowItem, isInit);
            // Distinct uses ParamBase's default equality and removes a parameter that was reached
            // by several setters.
            ret = ret.Distinct().ToList();

            return ret;
        }

        /// <summary>
        /// 应用简单触发规则
        /// </summary>
        /// <param name="parambase"></param>
        /// <returns></returns>
        public static List<ParamBase> ApplySimpleRule(TemplateBase template, ParamBase parambase, bool isInit = false)
        {
            var ret = new List<ParamBase>();
            var hasSimpleRule = SimpleRuleConfigHelper.HasSimpleRule(parambase.Id);
            if (!hasSimpleRule)
            {
                return ret;
            }

            var triggers = SimpleRuleConfigHelper.GetSimpleRules(parambase.Id);
            if (isInit)
            {
                // With isInit set, only triggers flagged IsInit run, but ApplyTriggers below is
                // called without isInit, so their conditions and setters run in non-init mode.
                triggers = triggers.Where(x => x.IsInit).ToList();
            }
            
            ret = ApplyTriggers(template, triggers);
            ret = ret.Distinct().ToList();

            return ret;
        }


        /// <summary>
        /// 参数初始化简单规则
        /// </summary>
        /// <param name="template"></param>
        public static List<ParamBase> InitSimpleRules(TemplateBase template, bool isInit = false)
        {
            var retVals = new List<ParamBase>();
            var triggers = SimpleRuleConfigHelper.GetSimpleRules();
            // Only IsInit triggers run whatever the isInit argument is; the argument only reaches
            // the condition and setter checks.
            triggers = triggers.Where(x => x.IsInit).ToList();

            var paramBases = ApplyTriggers(template, triggers, isInit);
            retVals.AddRange(paramBases);
            retVals = retVals.Distinct().ToList();

            return retVals;
        }

        #region 应用行 

        /// <summary>
        /// Runs every trigger in order against the one given row and concatenates what each
        /// returns; unlike ApplyTriggers, no block re-linking follows.
        /// </summary>
        private static List<ParamBase> ApplyTriggersRow(TemplateBase template,
            List<ParamBaseTrigger> triggers, RowItemParam rowItem = null, bool isInit = false)
        {
            var passvityParambases = new List<ParamBase>();

            if (template == null || triggers == null)
            {
                return passvityParambases;
            }

            triggers.ForEach(trigger =>
            {
                var list = ApplyTriggerRow(template, trigger, rowItem, isInit);
                passvityParambases.AddRange(list);
            });
            return passvityParambases;
        }

        private static List<ParamBase> ApplyTriggerRow(TemplateBase template,
            ParamBaseTrigger trigger, RowItemParam rowItem = null, bool isInit = false)
        {
            var ret = new List<ParamBase>();
            if (template == null || trigger == null)
            {
                return ret;
            }

            // The row is passed so that row-level conditions are read from it; rowItem may be
            // null.
            var checkReult = ConditionHelper.CheckConditions(template,
                trigger.Conditions, rowItem, isInit);
            if (!checkReult)
            {
                return ret;
            }

            ret = SetterHelper.ApplyRowSetters(template, trigger.ParamBaseSetters, rowItem, isInit);
            return ret;
        }

        #endregion

        private static List<ParamBase> ApplyTriggers(TemplateBase template, List<ParamBaseTrigger> triggers, bool isInit = false)
        {
            var ret = new List<ParamBase>();

            if (template == null || triggers == null)
            {
                return ret;
            }

            var updateblockIds = new List<int>();
            foreach (var trigger in triggers)
            {
                // Reset for each trigger; 0 means the trigger reported no block to re-link.
                int updateBlockId = 0;
                var data = ApplyTrigger(template, trigger, ref updateBlockId, isInit);
                ret.AddRange(data);

                if (updateBlockId != 0 && !updateblockIds.Contains(updateBlockId))
                {
                    updateblockIds.Add(updateBlockId);
                }
            }

            // Re-linking waits until every trigger has run, so each block is linked once: reported
            // ids 5, 0, 5, 7 link block 5 and then block 7.
            foreach (var updateblockId in updateblockIds)
            {
                ComplexLinkService.Instance.TryAppliedLink(template, updateblockId);
            }

            return ret;
        }

        /// <summary>
        /// 获取触发器的类型
        /// </summary>
        /// <param name="trigger"></param>
        /// <returns></returns>
        private static string GetTriggersType(ParamBaseTrigger trigger)
        {
            // The value of the first condition whose Property is "Type" is returned, or an empty
            // string when there is none.
            var typeCondtion = trigger.Conditions.FirstOrDefault(p => p.Property == "Type");
            if (typeCondtion == null)
            {
                return string.Empty;
            }

            return typeCondtion.Value; 
        }

        /// <summary>
        /// 应用触发规则
        /// </summary>
        /// <param name="template"></param>
        /// <param name="trigger"></param>
        /// <param name="isInit"></param>
        /// <returns></returns>
        private static List<ParamBase> ApplyTrigger(TemplateBase template, ParamBaseTrigger trigger,
            ref int updateBlockId, bool isInit = false)
        {
            var retVals = new List<ParamBase>();
            try
            {
                if (template == null || trigger == null)
                {
                    return retVals;
                }

                // One table-type condition is enough to send the whole trigger down the per-row
                // table path.
                if (trigger.Conditions.Any(x => ConditionHelper.GetParamType(x) == ConditionParamType.Table))
                {
                    retVals = ApplyTriggerTable(template, trigger, ref updateBlockId, isInit);
                }
                else
                {
                    retVals = ApplyTriggerBasic(template, trigger, isInit);
                }

                return retVals;
            }
            catch (Exception ex)
            {
                // The exception is logged with the trigger id and not rethrown. retVals is only
                // assigned when the call returns, so a failing trigger contributes an empty list
                // and the other triggers still run.
                Logger.Error($"TriggerId = {trigger.TriggerID},{ex.Message + ex.StackTrace}");
                return retVals;
            }
        }

        /// <summary>
        /// 应用独立参数
        /// </summary>
        /// <param name="template"></param>
        /// <param name="trigger"></param>
        /// <param name="isInit"></param>
        /// <returns></returns>
        private static List<ParamBase> ApplyTriggerBasic(TemplateBase template,
            ParamBaseTrigger trigger, bool isInit = false)
        {
            var ret = new List<ParamBase>();

            // All conditions are checked against the template alone, with no row and without
            // isInit.
            var result = ConditionHelper.CheckConditions(template, trigger.Conditions);
            if (!result)
            {
                return ret;
            }

            Logger.Info($"TriggerId = {trigger.TriggerID}");
            ret = SetterHelper.ApplySetters(template, trigger.ParamBaseSetters, isInit);
            return ret;
        }

        /// <summary>
        /// 应用表格的 Trigger
        /// </summary>
        /// <param name="template"></param>
        /// <param name="trigger"></param>
        /// <param name="isInit"></param>
        /// <returns></returns>
        private static List<ParamBase> ApplyTriggerTable(TemplateBase template, ParamBaseTrigger trigger,
            ref int updateBlockId, bool isInit = false)
        {
            var retVals = new List<ParamBase>();

            //获取blockid
            var link = trigger.Conditions.FirstOrDefault(x => x.BlockId != 0);
            // The first condition with a non-zero BlockId decides which block's rows are read.
            var blockId = link.BlockId;

            // 获取行ranges
            var rowRanges = TableRowHelper.Instance.GetBlockRows(template, blockId);
            // With no rows nothing runs, not even the block-independent setters, and updateBlockId
            // stays 0.
            if (rowRanges == null ||
                !rowRanges.Any())
            {
                return retVals;
            }

            //本块级别的判断
            var targetConditions = new List<ParamBaseCondition>(trigger.Conditions);
            // The copy lets template-level conditions be removed without changing the configured
            // trigger. Unknown and Basic conditions are checked once against the template and
            // dropped, which leaves only the row-level ones for the row loop.
            bool checkResult = true;
            // index advances only when nothing was removed, because RemoveAt shifts the next item
            // into the same slot. Example: [Basic A, Table B, Basic C] checks A and removes it,
            // steps past B, checks C and removes it, and leaves [B].
            for (int index = 0; index < targetConditions.Count;)
            {
                var condition = targetConditions[index];
                var paramType = ConditionHelper.GetParamType(condition);
                if (paramType == ConditionParamType.Unknown ||
                    ConditionParamType.Basic == paramType)
                {
                    if (!ConditionHelper.CheckCondition(template, condition))
                    {
                        checkResult = false;
                        // The first template-level condition that fails stops the whole trigger
                        // before any setter runs.
                        break;
                    }
                    targetConditions.RemoveAt(index);
                }
                else
                {
                    ++index;
                }
            }

            if (!checkResult)
            {
                return retVals;
            }

            Logger.Info($"TriggerId = {trigger.TriggerID}");

            //表格设置器
            var targetParamBaseSetters = isInit
                            ? trigger.ParamBaseSetters.Where(x => x.IsInit).ToList()
                            : new List<ParamBaseSetter>(trigger.ParamBaseSetters);
            // In init mode only IsInit setters are used. Setters with BlockId 0 run once with no
            // row and are then removed, and the parameters they change are not added to retVals;
            // the setters that remain run per row.
            for (int index = 0; index < targetParamBaseSetters.Count;)
            {
                var setter = targetParamBaseSetters[index];
                if (setter.BlockId == 0)
                {
                    var paramBase = template.GetParamBase(setter.ParamId);
                    if (paramBase != null)
                    {
                        // A setter whose ParamId is not found in the template is dropped without
                        // being applied.
                        SetterHelper.SetRowValue(template, paramBase, setter, null);
                    }

                    targetParamBaseSetters.RemoveAt(index);
                }
                else
                {
                    ++index;
                }
            }

            foreach (var rowRange in rowRanges)
            {
                // Each row is checked against the remaining row-level conditions, using its
                // TargetRow.
                if (ConditionHelper.CheckConditions(template, targetConditions, rowRange.TargetRow))
                {
                    var json = SetterHelper.ApplyRowSetters(template, targetParamBaseSetters, rowRange.TargetRow, isInit);
                    // The setters have already run for a null TargetRow; only their results are
                    // left out of retVals.
                    if (rowRange.TargetRow != null)
                    {
                        retVals.AddRange(json);
                    }

                }
            }

            // Reports the block of the first row range that has a row, or the condition block
            // otherwise, so the caller can re-link it. The ranges
            // are known to be non-empty here. The block id is set even if no row matched.
            updateBlockId = rowRanges.FirstOrDefault(x => x.TargetRow != null)?.TargetRow.BlockID ?? blockId;
            return retVals;
        }
    }


    /// <summary>
    /// 查找属性的结果
    /// </summary>
    public class FindPropertyResult
    {
        /// <summary>
        /// HasProperty starts as true, and Value stays null until a SetResult call sets it.
        /// </summary>
        public FindPropertyResult()
        {
            HasProperty = true;
        }

        public bool HasProperty { get; set; }

        public string Value { get; set; }


        /// <summary>
        /// Passing false clears Value to an empty string; passing true keeps whatever Value held
        /// before.
        /// </summary>
        public void SetResult(bool hasProperty)
        {
            HasProperty = hasProperty;
            if (!hasProperty)
            {
                Value = string.Empty;
            }
        }

        public void SetResult(bool hasProperty, string value)
        {
            HasProperty = hasProperty;
            Value = value;
        }
    }
}
