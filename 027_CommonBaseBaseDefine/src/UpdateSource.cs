namespace CommonBase.BaseDefine
{
    /// <summary>
    /// Members carry explicit numbers with gaps at 13 and at 26 to 31. A member's value does not
    /// depend on its position.
    /// </summary>
    public enum UpdateSource
    {
        None = 0,
        Init = 1,
        ValueChanged = 2,
        RowValueChanged = 3,
        AddRow = 4,
        BatchAddRow = 5,
        DeleteRow = 6,
        BatchDeleteRow = 7,
        AddTable = 8,
        DeleteTable = 9,
        BatchDeleteTable = 10,
        TableMoveUp = 11,
        TableMoveDown = 12,

        Table2DMove = 14,

        RowChanged = 15,
        QueryTableData = 16,
        QueryParamData = 17,
        TemplateSave = 18,
        UpdateVirtualParams = 19,
        CheckCurrentRowBeforeSave = 20,
        RowMove = 21,
        TableMove = 22,
        InsertRows = 23,
        InsertTables = 24,
        InsertRow = 25,
        TemplateSaved = 32
    }
}
