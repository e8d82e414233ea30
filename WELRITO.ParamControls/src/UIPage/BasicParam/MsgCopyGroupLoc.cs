namespace WELRITO.ParamControls.UIPage.BasicParam
{
    /// <summary>
    /// 左右位置
    /// </summary>
    public enum MsgCopyGroupLoc
    {
        /// <summary>
        /// 左
        /// </summary>
        Lf,
        /// <summary>
        /// 右
        /// </summary>
        Rt
    }
}
