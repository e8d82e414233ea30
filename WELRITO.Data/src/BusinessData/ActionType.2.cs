namespace WELRITO.Data.BusinessData {
    /// <summary>
    /// Normal processing, or a pass that only checks the UI value.
    /// </summary>
    public enum ActionType
    {
        Normal,
        /// <summary>
        /// UI value check
        /// </summary>
        CheckUiValue
    }
}
