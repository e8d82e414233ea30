namespace CommonBase.BaseDefine
{
    public enum SetterRuleType
    {
        Normal = 0,
        Range = 1,
        Action = 2,
        Remove = 3,
        Add = 4,
        SourceFormTable = 5,
        SourceFormTable2D = 6,
        SetDefault = 7,
        SourceFormTableIndex = 8,
        AddKey = 9,
        ContinueRemove = 10,
        SourceFormTableByType = 11,
        DeleteSourceFromTable = 12,
        SourceFormTableWithoutSelf = 13
    }

    public enum RowValueChangedOperate
    {
        All = 0,
        OpenRow = 1,
        EditParam = 2,
        // members the 056 rules use
        Add = 3, DELETE, DbLoad,
    }

    /// <summary>
    /// Init and ValueChanged share 0, and UpdateVirtualParams and CheckCurrentRowBeforeSave share
    /// 6. Each pair is the same value, so they cannot be told apart and cannot both appear as
    /// switch cases.
    /// </summary>
    public enum TriggerWay
    {
        Init = 0,
        ValueChanged = 0,
        Confirm = 1,
        Move = 2,
        QueryTableData = 3,
        QueryParamData = 4,
        TemplateSave = 5,
        UpdateVirtualParams = 6,
        CheckCurrentRowBeforeSave = 6
    }

    /// <summary>
    /// parambase info type
    /// </summary>
    public enum ParamInfoType
    {
        /// <summary>
        /// common param which is in template and attach params
        /// </summary>
        CommonParam = 0,

        /// <summary>
        /// common param which is in tableparam rows and attach params
        /// </summary>
        TableParam = 1,

        /// <summary>
        /// table params
        /// </summary>
        Table = 2,

        /// <summary>
        /// template
        /// </summary>
        Template = 3
    }
    public interface IAffectedParamBase
    {
        WELRITO.Data.BusinessData.ParamBase CurrentParamBase { get; }
    }

    /// <summary>
    /// The table, row and 2D table views all get GetBlockId through IAffectedBlockId. The parameter
    /// and template views do not.
    /// </summary>
    public interface IAffectedTable : IAffectedBlockId
    {
        WELRITO.Data.BusinessData.TableParam CurrentTable { get; }
    }

    public interface IAffectedRow : IAffectedBlockId
    {
        WELRITO.Data.BusinessData.RowItemParam CurrentRow { get; }
    }

    public interface IAffectedTable2D : IAffectedBlockId
    {
        WELRITO.Data.BusinessData.Table2dParam CurrentTable2dParam { get; }
    }

    public interface IAffectedBlockId
    {
        int GetBlockId();
    }

    public interface IAffectedTemplate
    {
        WELRITO.Data.BusinessData.TemplateBase CurrentTemplate { get; }
    }

    /// <summary>
    /// Parambase compare type，
    /// For value changed params, every parambase can have the enum, like:
    /// ParamId, CompareType, ParamValue
    /// limiter(50,&lt;,30)
    /// </summary>
    public enum CompareType
    {
        Equal = 0,
        NotEqual = 1,
        Greater = 2,
        Less = 3,
        GreaterOrEqual = 4,
        LessOrEqual = 5,
        Contain = 6,
        none = Equal, lessmore = Greater, // the names 016's AffectParamSetterImpl reads
    }

}

namespace CommonBase.BaseDefine.Helpers
{
    public enum SetterParamType
    {
        Template = 0,
        Basic = 1,
        Table = 2,
        Row = 3
    }

    /// <summary>
    /// With no access modifier this enum is internal to its assembly.
    /// </summary>
    enum SetRangesType
    {
        ItemSource = 0,
        CollectionDatas = 1
    }
}
