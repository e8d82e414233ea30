/*
 * String extension methods that turn stored text into DialRuleType and DialIdType values.
 * Unrecognised input falls back to None or to a default id type.
 */
using System;
using WELRITO.DataBaseService;
using LogBuilder = DotNet.Log4Net.LogBuilder;

namespace WELRITO.Data.DialService
{
    public static class ConventionalDialExtend
    {
        /// <summary>
        /// 解析拨号方式的对应值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static DialRuleType AnalyzingDialRuleType(this string value)
        {
            DialRuleType type = DialRuleType.None;
            // Convert.ToInt32 throws on non-numeric text. Only None, P3Dial and ZJDial are
            // recognised, and any other number, including those of the Flat, MPT1343 and CPSX
            // rules, gives None.
            if (Convert.ToInt32(value) == (int)DialRuleType.None)
            {
                type = DialRuleType.None;
            }
            else if (Convert.ToInt32(value) == (int)DialRuleType.P3Dial)
            {
                type = DialRuleType.P3Dial;
            }
            else if (Convert.ToInt32(value) == (int)DialRuleType.ZJDial)
            {
                type = DialRuleType.ZJDial;
            }
            return type;
        }


        /// <summary>
        /// 解析号码类型
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static DialIdType AnalyzingDialIdType(this string value)
        {
            DialIdType idType = DialIdType.Private;
            // Names and numeric strings both parse, including numbers that are not defined
            // members. On failure TryParse overwrites the initial Private with the enum's zero
            // value, which is then returned after the warning is logged.
            if (!Enum.TryParse<DialIdType>(value, out idType))
            {
                LogBuilder.Logger.Warn(String.Format("{0} can not analysy to DialIdType", value));
            }
            return idType;
        }
    }
}
