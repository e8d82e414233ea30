namespace WELRITO.Special
{
    /// <summary>
    /// Shares the value 12 with ImportType.GCK.
    /// </summary>
    public enum ClearType
    {
        /// <summary>
        /// GCK
        /// </summary>
        GCK = 12,
    }
}
