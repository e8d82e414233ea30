namespace DBService.DBData
{
    /// <summary>
    /// Blocks that the 2D-table content treats apart. The calibration block's id stands nowhere in
    /// this tree, so CalibrationData takes an id no block uses (-1): every table shows the busy panel.
    /// </summary>
    public enum BlockInitType
    {
        CalibrationData = -1,
    }
}
