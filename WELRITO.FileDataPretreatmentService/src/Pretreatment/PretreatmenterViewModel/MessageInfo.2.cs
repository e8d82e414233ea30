namespace WELRITO.FileDataPretreatmentService.Pretreatment.PretreatmenterViewModel
{
    /// <summary>
    /// 消息类型
    /// </summary>
    public enum MessageInfo
    {
        TotalCntIsOver,//总数溢出弹出框
        TopIsOver, //Top个数溢出弹出框
        /// <summary>
        /// Shown when the selected count is 0.
        /// </summary>
        ChooseClose, //选择的个数为0弹出框
    }
}
