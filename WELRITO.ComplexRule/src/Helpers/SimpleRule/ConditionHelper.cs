/*
 * Evaluates the trigger conditions of Simple rules. Each condition reads a text value from one of
 * three places: the template itself, a template parameter, or a table row parameter. It then
 * compares that value with the condition's expected value. CheckConditions combines a list of
 * conditions into one result, CheckCondition handles a single condition, and GetParamType decides
 * where that condition's value is read from. A value that cannot be found is compared as an empty
 * string instead of failing the check outright.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace  WELRITO.ComplexRule.Helpers.SimpleRule
{
    /// <summary>
    /// Simple规则核心功能：检测条件
    /// </summary>
    public class ConditionHelper
    {

        /// <summary>
        /// called by part or all of all the conditions
        /// </summary>
        /// <param name="template"></param>
        /// <param name="conditions"></param>
        /// <param name="rowItem"></param>
        /// <returns></returns>
        public static bool CheckConditions(TemplateBase template, List<ParamBaseCondition> conditions, RowItemParam rowItem = null, bool isInit = false)
        {
            // A null or empty list counts as met, so a trigger with no conditions is satisfied.
            if (conditions == null || !conditions.Any())
            {
                return true;
            }
            // Every condition must hold. Because Select is lazy and Any stops at the first false,
            // conditions after the first failing one are never evaluated.
            return !conditions.Select(x => CheckCondition(template, x, rowItem)).Any(x => !x);
        }
        /// <summary>
        /// called by oen specified condition
        /// </summary>
        /// <param name="template"></param>
        /// <param name="condition"></param>
        /// <param name="rowItem"></param>
        /// <returns></returns>
        public static bool CheckCondition(TemplateBase template, ParamBaseCondition condition, RowItemParam rowItem)
        {
            ConditionParamType targetType = GetParamType(condition);
            // targetValue stays empty when the property is missing or, for a table condition, when
            // no row is given; an Equal condition whose Value is "" then passes.
            string targetValue = string.Empty;
            FindPropertyResult findPropertyResult = new FindPropertyResult();
            switch (targetType)
            {
                case ConditionParamType.Template:
                    // Template conditions read the named property from the template object itself.
                    findPropertyResult = SetterHelper.GetValue(template, condition.Property);
                    if (findPropertyResult.HasProperty)
                    {
                        targetValue = findPropertyResult.Value;
                    }
                    break;
                case ConditionParamType.Basic:
                    // Basic conditions read the property from the template parameter with the
                    // condition's ParamId.
                    findPropertyResult = SetterHelper.GetValue(template.GetParamBase(condition.ParamId), condition.Property);
                    if (findPropertyResult.HasProperty)
                    {
                        targetValue = findPropertyResult.Value;
                    }
                    break;
                case ConditionParamType.Table:
                    if (rowItem != null)
                    {
                        findPropertyResult = SetterHelper.GetValue(rowItem.GetParamByParamId(condition.ParamId), condition.Property);
                        if (findPropertyResult.HasProperty)
                        {
                            targetValue = findPropertyResult.Value;
                        }
                    }
                    break;
            }
            // A rule type with no case below leaves the result true.
            bool result = true;
            switch (condition.RuleType)
            {
                case TriggerRuleType.Equal://等于
                    result = targetValue == condition.Value;
                    break;
                case TriggerRuleType.NotEqual://不等于
                    result = targetValue != condition.Value;
                    break;
                case TriggerRuleType.Contain://包含
                    // Contain means "is one of": Value "A|B" with target "B" gives true, but
                    // target "AB" gives false, because whole segments are compared, not
                    // substrings.
                    string[] valueArray = condition.Value.Split('|');
                    if (valueArray.Length == 0)
                    {
                        result = false;
                    }
                    else
                    {
                        result = valueArray.Contains<string>(targetValue);
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// 获取条件参数类型
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public static ConditionParamType GetParamType(ParamBaseCondition condition)
        {
            // The order of the checks matters: BlockId 3 with ParamId 7 is Table, ParamId 0 is
            // Template whatever the BlockId, and BlockId 0 with ParamId 7 is Basic.
            if (condition.BlockId != 0 && condition.ParamId != 0)
            {
                return ConditionParamType.Table;
            }
            if (condition.ParamId == 0)
            {
                return ConditionParamType.Template;
            }
            return ConditionParamType.Basic;
        }


    }
}
