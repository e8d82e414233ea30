namespace WELRITO.ParamControls
{
    /// <summary>
    /// The S35 region (zone) table the add dialog counts channel rows in: the zone 2D table, block 7, as 056's zone rules read it.
    /// </summary>
    public enum RegionIndex
    {
        SelChn = 7,
    }
}
