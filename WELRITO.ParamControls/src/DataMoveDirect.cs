namespace WELRITO.ParamControls
{
    /// <summary>
    /// The move modes that UIPageNodeEntityFactory.MoveNodeMsg hands to ParamEditorViewModel.UpDownNode:
    /// 1 moves a row node up, 0 moves it down.
    /// </summary>
    public static class DataMoveDirect
    {
        public const int DownMove = 0;
        public const int UpMove = 1;
    }
}
