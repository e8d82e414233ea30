using CommonBase.LinkBase;

namespace CommonBase.CommonLinkServer
{
    /// <summary>
    /// 接口：单选框 1 和 0 类型
    /// </summary>
    public interface IRadioTypeSetter:ISetter
    {
        /// <summary>
        /// Strings standing for the checked and unchecked states of a radio field.
        /// </summary>
        string TrueValue { get; set; }

        string FalseValue { get; set; }       
    }
}
