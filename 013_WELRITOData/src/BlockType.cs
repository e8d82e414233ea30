namespace WELRITO.Data
{
    /// <summary>
    /// Layout of a block: not blocked, blocked in one dimension, or blocked in two.
    /// </summary>
    public enum BlockType
    {
        /// <summary>
        /// normal
        /// </summary>
        Common,
        /// <summary>
        /// one demension blocked
        /// </summary>
        OneDimen,
        /// <summary>
        /// two demension blocked
        /// </summary>
        TwoDimen
    }
}
