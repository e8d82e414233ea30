/*
 * Maps text settings to dial enums: the rule type by integer comparison, defaulting to CPSX, and
 * the id type by Enum.TryParse with a logged warning.
 */
using System;
using DotNet.Log4Net.LogBuilder;


namespace WELRITO.Data.DialService
{
    public static class MPTDialExtend
    {
        /// <summary>
        /// 拨号规则
        /// </summary>
        public static DialRuleType AnalyzingDialRuleType(string value)
        {
            DialRuleType dType = DialRuleType.CPSX;

            // Any number other than MPT1343 yields CPSX. Text that is not a number throws.
            if (Convert.ToInt32(value) == (int)DialRuleType.CPSX)
                dType = DialRuleType.CPSX;
            else if (Convert.ToInt32(value) == (int)DialRuleType.MPT1343)
                dType = DialRuleType.MPT1343;

            return dType;
        }

        /// <summary>
        /// 拨号Id
        /// </summary>
        public static DialIdType AnalyzingDialIdType(string value)
        {
            DialIdType dType; 
            bool IsValid =Enum.TryParse<DialIdType>(value, out dType);
            if (!IsValid)
            {
                Logger.Warn(string.Format("{0} can not analysy to DialIdType", value));
            }

            // When parsing fails, dType holds the default value TryParse assigns, which is zero as
            // a DialIdType.
            return dType;
        }
    }
}
