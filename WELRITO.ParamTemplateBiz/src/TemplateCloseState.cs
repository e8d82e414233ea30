namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// The choice made when closing a template: save, discard, or cancel.
    /// </summary>
    public enum TemplateCloseState
    {
        /// <summary>
        /// 保存
        /// </summary>
        Save,
        /// <summary>
        /// 不保存
        /// </summary>
        UnSave,
        /// <summary>
        /// 关闭
        /// </summary>
        Cancel
    }
}
