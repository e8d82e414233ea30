/*
 * Turns a CheckPropertyResult value into the fixed Chinese message text shown for it. Twelve
 * private constants hold the texts, and GetCheckPropertyResultMessage maps twelve enum members to
 * them, one each, through a single switch. Nothing is stored between calls, so the method can be
 * called at any time and in any order.
 */
using DBService.Services.ParamLinkCheckServices;

namespace DBService.Common
{
    public static class CheckPropertyResultMessage
    {
        /// <summary>
        /// Each constant pairs with exactly one case below, so editing a text here changes what
        /// every caller shows for that one result and nothing else.
        /// </summary>
        const string UnknowString = "未知错误!";
        const string SucceedString = "成功!";
        const string OutOfTypeLengthString = "超过参数类型!";
        const string OutOfSelfLengthString = "超过自身范围!";
        const string RangeHasOverlapString = "范围有重叠部分";
        const string NoConditionString = "主动参数没有设置条件";
        const string NoResultString = "被动参数没有设置结果";
        const string NotSetUnionString = "没有配置Union成员对应关系";
        const string UnionIniOverlapString = "Union关联的 主动 参数值有重复";
        const string UnionPassOverlapString = "Union关联的 成员 有重复";
        const string UnionIniParamTypeWrongString = "Union关联的 主动 参数类型错误";
        const string UnionPassParamNotUnionString = "Union关联的 被动 参数不是Union类型";

        /// <summary>
        /// 根据CheckPropertyResult的枚举值返回对应的提示信息
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static string GetCheckPropertyResultMessage(CheckPropertyResult result)
        {
            // A value that has no case here falls to default and yields string.Empty rather than
            // the UnKnow text. That covers a CheckPropertyResult member without a case and any int
            // cast to the enum. A caller therefore gets no message at all for such a value, not an
            // error.
            switch (result)
            {
                case CheckPropertyResult.UnKnow:
                    return UnknowString;

                case CheckPropertyResult.Succeed:
                    return SucceedString;

                case CheckPropertyResult.OutOfTypeLength:
                    return OutOfTypeLengthString;

                case CheckPropertyResult.OutOfSelfLength:
                    return OutOfSelfLengthString;

                case CheckPropertyResult.RangeHasOverlap:
                    return RangeHasOverlapString;

                case CheckPropertyResult.NoCondition:
                    return NoConditionString;

                case CheckPropertyResult.NoResult:
                    return NoResultString;

                case CheckPropertyResult.NotSetUnion:
                    return NotSetUnionString;

                case CheckPropertyResult.UnionIniOverlap:
                    return UnionIniOverlapString;

                case CheckPropertyResult.UnionPassOverlap:
                    return UnionPassOverlapString;

                case CheckPropertyResult.UnionIniParamTypeWrong:
                    return UnionIniParamTypeWrongString;

                case CheckPropertyResult.UnionPassParamNotUnion:
                    return UnionPassParamNotUnionString;

                default:
                    return string.Empty;
            }
        }
    }
}
