/*
 * Turns configuration strings into dial-rule and dial-ID enum values, falling back to a default
 * when the text does not match.
 */
using System;
using LogBuilder = DotNet.Log4Net.LogBuilder;

namespace WELRITO.Data.DialService
{
    public static class MPTDialExtend
    {
        public static DialRuleType AnalyzingDialRuleType(string value)
        {
            DialRuleType modelDialRuleType = DialRuleType.CPSX;
            // "0", or any integer other than 1, gives CPSX, and "1" gives MPT1343; a null string
            // converts to 0, and non-numeric text throws FormatException.
            if (Convert.ToInt32(value) == 0)
            {
                modelDialRuleType = DialRuleType.CPSX;
            }
            else if (1 == Convert.ToInt32(value))
            {
                modelDialRuleType = DialRuleType.MPT1343;
            }

            return modelDialRuleType;
        }
        
        /// <summary>
        /// analysy DialIdType value 
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static DialIdType AnalyzingDialIdType(string value)
        {
            DialIdType idInfoDialIdType = DialIdType.Private;
            // On failure Enum.TryParse stores the zero value of DialIdType in the out variable,
            // and that value is returned after the warning.
            if (!Enum.TryParse(value, out idInfoDialIdType))
            {
                LogBuilder.Logger.Warn(String.Format("{0} can not analysy to DialIdType", value));
            }

            return idInfoDialIdType;
        }
    }
}
