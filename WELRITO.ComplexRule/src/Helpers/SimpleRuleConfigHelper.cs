/*
 * Looks up Simple rule triggers in the global Simple rule configuration. It can check whether a
 * parameter is referenced by any trigger condition, or list the triggers for a parameter. A
 * missing or empty trigger list gives false or an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.Helpers
{
    /// <summary>
    /// Simple规则配置辅助类
    /// </summary>
    public class SimpleRuleConfigHelper
    {
        /// <summary>
        /// 是否含有Simple规则配置
        /// </summary>
        /// <param name="paramId">参数Id</param>
        /// <returns></returns>
        public static bool HasSimpleRule(int paramId)
        {
            List<ParamBaseTrigger> paramBaseTriggers = SimpleRuleConfig.Instance.Config.ParamBaseTriggers;
            if (paramBaseTriggers == null || !paramBaseTriggers.Any())
            {
                return false;
            }
            // A condition of any trigger counts here whatever its TriggerState, unlike in
            // GetSimpleRules.
            if (paramBaseTriggers.SelectMany(x => x.Conditions).Any(x => x.ParamId == paramId))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 在全局SimpleRule配置中，找到目标(参数Id)配置Simple规则;如果参数Id为空则返回全部
        /// </summary>
        /// <param name="paramId">参数Id</param>
        /// <returns></returns>
        public static List<ParamBaseTrigger> GetSimpleRules(int? paramId = null)
        {
            List<ParamBaseTrigger> paramBaseTriggers = new List<ParamBaseTrigger>();
            List<ParamBaseTrigger> simpleRules = SimpleRuleConfig.Instance.Config.ParamBaseTriggers;
            if (simpleRules == null || !simpleRules.Any())
            {
                return paramBaseTriggers;
            }
            if (paramId != null)
            {
                // A trigger is kept when at least one of its conditions names this parameter with
                // TriggerState 0; the trigger's other conditions are not checked.
                paramBaseTriggers = simpleRules.Where(x => x.Conditions.Any(condition => condition.ParamId == paramId && condition.TriggerState == 0)).ToList();
            }
            else
            {
                // With no paramId, the configured trigger list is returned without filtering.
                paramBaseTriggers = simpleRules;
            }

            return paramBaseTriggers;
        }
    }
}
