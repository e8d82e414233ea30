namespace WELRITO.ParamControls
{
    /// <summary>
    /// Messenger tokens of the parameter editor.
    /// </summary>
    public static class MessageToken
    {
        /// <summary>
        /// The busy panel (WaitingMessage) that UIPageTemplateEditorCtl1 and PassWordWindow use.
        /// </summary>
        public const int WarningPanel = 0x100001;

        /// <summary>
        /// The table-name editor's result.
        /// </summary>
        public const int EditTableParamNameResult = 0x100100;
    }
}
