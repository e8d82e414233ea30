namespace CommonBase.CommonLinkServer
{
    /// <summary>
    /// 选择是 CB 的条件
    /// </summary>
    public interface IRadioTypeCondition:IConditon
    {
        /// <summary>
        /// 根据参数项获取单选结果
        /// </summary>
        /// <param name="currentAffectValue"></param>
        /// <returns></returns>
        bool GetRadioType(string currentAffectValue);

        /// <summary>
        /// 影响项Id
        /// </summary>
        int ParamId { get; set; }
    }
}
