/*
 * Names the ordered steps of the read-list window: Start, One, End.
 */
namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// 此机型已读列表窗口步骤
    /// </summary>
    public enum ReadFrequencyStep
    {
        Start,
        One,
        End
    }
}
