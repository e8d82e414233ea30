/*
 * Maps stored setting strings to the DialRuleType and DialIdType enums, logging a warning when a
 * dial id type cannot be parsed.
 */
using System;
using DotNet.Log4Net.LogBuilder;

namespace WELRITO.Data.DialService
{
    /// <summary>
    /// 与 <see cref="TrunkingDial" /> 联动的扩展
    /// </summary>
    public static class TrunkingDialExtend
    {
        /// <summary>
        /// 解析拨号规则
        /// </summary>
        /// <param name="value">rcdb2 dialrule相应值</param>
        /// <returns></returns>
        public static DialRuleType AnalyzingDialRuleType(string value)
        {
            DialRuleType dialRuleType = DialRuleType.None;

            // value is parsed again for each comparison: 0, 1 and 2 select P3Dial, Flat and
            // ZJDial, any other integer leaves None, and non-numeric text throws a
            // FormatException.
            if (Convert.ToInt32(value) == 0)
            {
                dialRuleType = DialRuleType.P3Dial;
            }
            else if (1 == Convert.ToInt32(value))
            {
                dialRuleType = DialRuleType.Flat;
            }
            else if (2 == Convert.ToInt32(value))
            {
                dialRuleType = DialRuleType.ZJDial;
            }

            return dialRuleType;
        }

        /// <summary>
        /// 解析拨号号码类型
        /// </summary>
        /// <param name="value">rcdb2 diallisttype 相应值</param>
        /// <returns></returns>
        public static DialIdType AnalyzingDialIdType(string value)
        {
            DialIdType dialIdType = DialIdType.Private;

            // TryParse accepts enum names or numbers; on failure it sets the out value to the
            // enum's zero value, replacing the Private default set above.
            bool rv = Enum.TryParse(value, out dialIdType);
            if (!rv)
            {
                LogBuilder.Logger.Warn($"{value} 不能解析成 DialIdType");
            }

            return dialIdType;
        }
    }
}
