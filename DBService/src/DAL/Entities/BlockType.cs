namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// Values of block.block_type: 0 basic, 1 one-dimensional table, 2 two-dimensional table,
    /// 3 a one-dimensional table that is also the row side of a two-dimensional one.
    /// </summary>
    public static class BlockType
    {
        public const int OneDimenBlock = 1;
        public const int TwoDimenBlock = 2;
        public const int BothBlock = 3;
    }

    /// <summary>
    /// The same block_type values, as the CPS names them.
    /// </summary>
    public enum EDbCpsBlockType
    {
        tableblock = 1,
        twodimensionTable = 2,
        specialsdfblock = 3
    }

    /// <summary>
    /// Values of the language_type columns (EnumsDefine.LanguageType).
    /// </summary>
    public static class LanguageType
    {
        public const int CN = 0;
        public const int EN = 1;
        public const int Chinese = CN;
        public const int English = EN;
    }
}
