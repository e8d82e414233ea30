/*
 * Answers trigger lookups from the shared SimpleRuleConfig.Instance.Config.ParamBaseTriggers list.
 * HasSimpleRule reports whether any condition names a parameter id, and GetSimpleRules returns the
 * matching triggers, or every trigger when no id is given. Both methods treat a null or empty
 * configured list as having no rules.
 */
using DotNet.Log4Net.LogBuilder;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.Helpers
{
    /// <summary>
    /// 简单规则自动配置辅助类
    /// </summary>
    public class SimpleRuleConfigHelper
    {
        /// <summary>
        /// 是否有简单规则
        /// </summary>
        /// <param name="paramId"></param>
        /// <returns></returns>
        public static bool HasSimpleRule(int paramId)
        {
            var simpleTriggers = SimpleRuleConfig.Instance.Config.ParamBaseTriggers;
            if (simpleTriggers == null || !simpleTriggers.Any())
            {
                return false;
            }

            // Any condition of any trigger counts here, whatever its TriggerState.
            if (simpleTriggers.SelectMany(x => x.Conditions).Any(x => x.ParamId == paramId))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取简单规则
        /// </summary>
        /// <param name="paramId"></param>
        /// <returns></returns>
        public static List<ParamBaseTrigger> GetSimpleRules(int? paramId = null)
        {
            var retList = new List<ParamBaseTrigger>();
            var simpleTriggers = SimpleRuleConfig.Instance.Config.ParamBaseTriggers;
            if (simpleTriggers == null || !simpleTriggers.Any())
            {
                return retList;
            }

            if (paramId.HasValue)
            {
                // Only conditions with TriggerState 0 select a trigger, so HasSimpleRule can be
                // true for a parameter while this returns an empty list.
                retList = simpleTriggers.Where(x => x.Conditions.Any(condition => condition.ParamId == paramId &&
                                                                                  condition.TriggerState == 0)).ToList();
            }
            else
            {
                // The configured list instance itself is returned, so changing the returned list
                // changes the configuration.
                retList = simpleTriggers;
            }

            return retList;
        }

    }
}
