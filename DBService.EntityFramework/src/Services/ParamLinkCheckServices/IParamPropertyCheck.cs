/*
 * Declares the result codes of a parameter property check, a contract whose Check call returns one
 * of those codes, and the kind of range a parameter uses.
 */
using DBService.DBData;

namespace DBService.Services.ParamLinkCheckServices
{
    /// <summary>
    /// 探测器参数，检测输入输出（用指定只有己一个）,及数据范围
    /// 检测结果枚举
    /// </summary>
    public enum CheckPropertyResult
    {
        /// <summary>
        /// As the first member, UnKnow has the value 0 and is the enum's default value.
        /// </summary>
        UnKnow,//未知类型错误
        Succeed, //设置参数属性成功
        OutOfTypeLength,//某一项超过类型的范围
        OutOfSelfLength,//某一项类型的长度超了
        PointNotMatch,  //小数点不匹配
        RangeHasOverlap, //有重叠的范围
        NoCondition,
        NoResult,
        NotSetUnion,
        UnionIniOverlap,
        UnionPassOverlap,
        UnionIniParamTypeWrong,
        UnionPassParamNotUnion
    }

    public interface IParamPropertyCheck
    {
        CheckPropertyResult Check();
    }

    public enum ParamRangeType
    {
        DefaultRange,
        ModelNumberRange
    }
}
