/*
 * Parses stored text into the dial rule and dial ID enums: numeric codes for the rule, and enum
 * names or numbers for the ID type.
 */
using System;

namespace WELRITO.Data.DialService
{
    public static class TrunkingDialExtend
    {
        public static DialRuleType AnalyzingDialRuleType(string value)
        {
            DialRuleType result = DialRuleType.None;
            // 0, 1 and 2 select P3Dial, Flat and ZJDial; other numbers give None.
            if (Convert.ToInt32(value) == 0)
            {
                result = DialRuleType.P3Dial;
            }
            else if (1 == Convert.ToInt32(value))
            {
                result = DialRuleType.Flat;
            }
            else if (2 == Convert.ToInt32(value))
            {
                result = DialRuleType.ZJDial;
            }

            return result;
        }

        public static DialIdType AnalyzingDialIdType(string value)
        {
            DialIdType result = DialIdType.Private;
            // On failure Enum.TryParse sets result to the enum's default value, which is returned
            // after the warning.
            if (!Enum.TryParse(value, out result))
            {
                DotNet.Log4Net.LogBuilder.Logger.Warn(string.Format("{0} 不能解析成 DialIdType", value));
            }

            return result;
        }
    }
}
