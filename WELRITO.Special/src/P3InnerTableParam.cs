/*
 * Carries one call-number row of an inner table: its number and type parameters, their current
 * values and the row itself. From these it derives the allowed range for the number. CallIdMax
 * picks its upper bound from the parameter's DialRuleType together with CallTypeValue. CallIdMin
 * looks at DialRuleType and the parameter's own DialIdType, so the two bounds can follow different
 * type sources. When no trunk rule matches, both fall back to the parameter's Max and Min, then to
 * a fixed default.
 */
using System;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;

namespace WELRITO.Special
{
    public class P3InnerTableParam
    {

        public int Index { get; set; }
        /// <summary>
        /// 拨打算号码参数
        /// </summary>
        public ParamBase CallIdParam { get; set; }
        /// <summary>
        /// 拨打算号码类型参数
        /// </summary>
        public ParamBase CallTypeParam { get; set; }
        /// <summary>
        /// 拨打算号码Value属性
        /// </summary>
        public int CallValue { get; set; }
        /// <summary>
        /// 拨打算类型Value属性
        /// </summary>
        public int CallTypeValue { get; set; }

        public RowItemParam CurrentRow { get; set; }

        public P3InnerTableParam() { }

        /// <summary>
        /// The stored values are kept as given and are not re-read from the parameters by this
        /// class.
        /// </summary>
        public P3InnerTableParam(int index, ParamBase callIdParam, ParamBase callTypeParam, int callValue, int callTypeValue, RowItemParam row)
        {
            Index = index;
            CallIdParam = callIdParam;
            CallTypeParam = callTypeParam;
            CallValue = callValue;
            CallTypeValue = callTypeValue;
            CurrentRow = row;
        }

        /// <summary>
        /// Leaves CallTypeParam null. Neither bound reads it, because CallIdMax uses CallTypeValue
        /// instead.
        /// </summary>
        public P3InnerTableParam(int index, ParamBase callIdParam, int callValue, int callTypeValue, RowItemParam row)
        {
            Index = index;
            CallIdParam = callIdParam;
            CallTypeParam = null;
            CallValue = callValue;
            CallTypeValue = callTypeValue;
            CurrentRow = row;
        }

        /// <summary>
        /// 拨打算号码类型数据类型
        /// </summary>
        public int CallIdMax
        {
            // Checks trunk rule and type pairs in order, so a matching pair wins over Max. If
            // CallIdParam is null, every branch is skipped and the final default is returned.
            get
            {
                if (CallIdParam != null && CallIdParam.DialRuleType == DialRuleType.E1Trunk && CallTypeValue == (int)DialIdType.GroupAddress)
                {
                    //E1中继-主叫选择群地址
                    return 16728680;
                }
                else if (CallIdParam != null && CallIdParam.DialRuleType == DialRuleType.E1Trunk && CallTypeValue == (int)DialIdType.PhoneNumber)
                {
                    //E1中继-主叫选择号码
                    return 16776929;
                }
                else if (CallIdParam != null && CallIdParam.DialRuleType == DialRuleType.SIPTrunk && CallTypeValue == (int)DialIdType.PhoneNumber)
                {
                    //SIP中继-主叫选择号码
                    return 16741699;
                }
                else if (CallIdParam != null && CallIdParam.DialRuleType == DialRuleType.SIPTrunk && CallTypeValue == (int)DialIdType.GroupAddress)
                {
                    //SIP中继-主叫选择群地址
                    return 16728680;
                }
                else if (CallIdParam != null && CallIdParam.DialRuleType == DialRuleType.ImsSIPTrunk && CallTypeValue == (int)DialIdType.PhoneNumber)
                {
                    //IMSSIP中继-主叫选择号码
                    return 9999999;
                }
                else if (CallIdParam != null && CallIdParam.DialRuleType == DialRuleType.ImsSIPTrunk && CallTypeValue == (int)DialIdType.GroupAddress)
                {
                    //IMSSIP中继-主叫选择群地址
                    return 14639535;
                }
                else if (CallIdParam != null && CallIdParam.DialRuleType == DialRuleType.E1Trunk && CallTypeValue == (int)DialIdType.IPAddress)
                {
                    return 16743880;   // E1中继-主叫选择IP地址
                }
                else if (CallIdParam != null && CallIdParam.DialRuleType == DialRuleType.SIPTrunk && CallTypeValue == (int)DialIdType.IPAddress)
                {
                    return 16741699;   // SIP中继-主叫选择IP地址
                }
                else if (CallIdParam != null && CallIdParam.DialRuleType == DialRuleType.ImsSIPTrunk && CallTypeValue == (int)DialIdType.IPAddress)
                {
                    return 9999999;   // IMSSIP中继-主叫选择IP地址
                }
                else if (CallIdParam != null && CallIdParam.Max !=null)
                {
                    //J3参数
                    var result = 0; 
                    // Max is read through its string form, and a value that fits in an int is used
                    // directly.
                    if (!int.TryParse(CallIdParam.Max.ToString(), out result))
                    {
                        uint valueMaxID = 0;
                        // Values above int.MaxValue parse as uint and are cast, which in the
                        // default unchecked context wraps them negative: 3000000000 becomes
                        // -1294967296. If both parses fail, the result is 0.
                        uint.TryParse(CallIdParam.Max.ToString(), out valueMaxID);
                        result = (int)valueMaxID;
                    }
                    return result;
                }
                // Reached when CallIdParam is null, or when it has neither a listed trunk and type
                // pair nor a Max.
                return 16776415; //拨打算其他选项
            }
        }
        /// <summary>
        /// 拨打算号码类型数据类型
        /// </summary>
        public int CallIdMin
        {
            // E1Trunk returns its minimum for every type. SIPTrunk splits on DialIdType, and a
            // SIPTrunk with any other type falls through to the checks below.
            get
            {
                if (CallIdParam != null && CallIdParam.DialRuleType == DialRuleType.E1Trunk) //E1中继-主叫选择
                    return 1048577;
                else if (CallIdParam != null && CallIdParam.DialRuleType == DialRuleType.SIPTrunk) //SIP中继-主叫选择
                {
                    if (CallIdParam.DialIdType == DialIdType.PhoneNumber || CallIdParam.DialIdType == DialIdType.IPAddress) //SIP中继-主叫选择
                        return 1048577;
                    else if (CallIdParam.DialIdType == DialIdType.GroupAddress) //SIP中继-主叫选择
                        return 1055577;
                }
                // Min is converted only when Max is set, so a parameter with Min but no Max gets
                // the default of 1.
                if (CallIdParam != null && CallIdParam.DialRuleType == DialRuleType.ImsSIPTrunk) //IMSSIP中继-主叫选择
                    return 1;
                else if (CallIdParam != null && CallIdParam.Max != null)
                {
                    //J3参数
                    return Convert.ToInt32(CallIdParam.Min);
                }
                return 1;
            }
        }
    }

}
