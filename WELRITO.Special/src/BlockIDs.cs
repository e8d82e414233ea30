namespace WELRITO.Special
{
    /// <summary>
    /// Values are block IDs; CheckService casts its blockId argument to this enum.
    /// </summary>
    public enum BlockIds
    {
        /// <summary>
        /// 专用群
        /// </summary>
        BackGroup_Trunking = 617,
        /// <summary>
        /// 专用群
        /// </summary>
        BackGroup_MPT = 726,
        /// <summary>
        /// 收藏夹
        /// </summary>
        FavouriteFolder = 839,
    }
}
