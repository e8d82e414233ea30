/*
 * Lists the causes of an update, and its values are plain integers that can be compared or stored.
 * Explicit values run from 0 to 32 with gaps, followed by a block that counts up from 33 and a
 * final fixed 400. Many names are aliases that take the value of the member they are set to, so a
 * switch or an equality test cannot tell them apart. For example, RowAdd, AppendRow and
 * TableNewRowAdded all equal AddRow (4). For such a value, Enum.ToString returns one of the
 * sharing names, and which one is not fixed.
 */
namespace CommonBase.BaseDefine
{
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

        /// <summary>
        /// No member has the value 13.
        /// </summary>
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
        /// <summary>
        /// The values 26 to 31 are unassigned.
        /// </summary>
        TemplateSaved = 32,
        // members the 056 rules use
        Add_Row = AddRow, Add_Table_Row_Of_Batch = BatchAddRow, AppendRow = AddRow, ChangedVale = ValueChanged,
        /// <summary>
        /// Each alias here equals its target, for example DeleteRows and Delete_Row_Of_Batch are
        /// both BatchDeleteRow (7), and MoveRow is RowMove (21).
        /// </summary>
        ControlBatchAddRow = BatchAddRow, DeleteRows = BatchDeleteRow,
        Delete_Row_Of_Batch = BatchDeleteRow, MoveRow = RowMove,
        ParamValueChanged = ValueChanged, QueryTableUpdate = QueryTableData, RemoveRow = DeleteRow, RowAdd = AddRow,
        RowDelete = DeleteRow, RowRemove = DeleteRow, TableCreated = AddTable, TableDeleted = DeleteTable,
        TableMoveDownValue = TableMoveDown, TableMoveUpValue = TableMoveUp, TableNewRowAdded = AddRow,
        TableRowAdded = AddRow, TableRowDeleted = DeleteRow, TableRowValueChanged = RowValueChanged,
        ValueChange = ValueChanged,
        /// <summary>
        /// Only A is numbered, and each following member is one more than the one before it: Add is
        /// 34, AddEntity is 35, AddRowUpdate is 36 and so on. Inserting or reordering a member in
        /// this block therefore shifts the values of every later member.
        /// </summary>
        A = 33, Add, AddEntity, AddRowUpdate, AddTable2d, AddTableParam, AutoSync, BATCH_DATA_UPDATE,
        BATCH_REFRESH_GROUP_CALL, BaseData, BaseHgc, BatchDelete, BatchDeleteBlockData, BlockChange, ButtonClick, Change,
        CheckBoxUpdate, ClearEntity, ClearRow, ClearTable, Combine, Control, ControlAddRow, CopyFromEmbedded, CopyTable,
        CopyTableParam, CustomBatchAdd, CustomDelete, CustomeRuleOperate, DBService, DataFormUpdate, DataLoading,
        DataSave, Decode, Delete, DeleteBatchTableParam, DeleteBlockData, DeleteController, DeleteEntity,
        DeleteTableParam, DialogResult, Download, DragFile, ElementClick, EntityChanged, EventChangedValue, FileFormat,
        FirstLoad, Form, FormSetEvetChanged, FormSetTextChanged, GeneralEdit, GroupLoad, ImmediatelyValue,
        ImportBlockParam, InitPassivity, InitUpdate, InstanceChange, JsChanged, Lanuage, LinkRule, Load, LoadData,
        LoadFile, LoadProject, LoadTemplate, LocalDataUpdate, MessageResult, ModifySingleParam, Module_Chanel_Setting,
        Module_ChannelCountry_setting_Ta, MoveTable2DParam, MoveUpOrDown, MutualDependValueChanged, OPENBILLING,
        OperateButtonChanged, OverWriteData, ParamTypeChanged, PasteCell, PasteDataRow, PasteDataTable, ProductChange,
        QueryDataImport, QueryPoolInit, QueryTableSourceChanged, RandomChanged, Refresh, RowButtonChanged,
        RowChangeBegin, RowDataChanged, RowEnableChanged, SaveConfigSucceed, ScanListPriorityChannelRule, SelectRow,
        SelectedChanged, SelfManagerAgent, SignalExpend, SignalReduction, SingleBlock, SingleEdit, Special, StandBy,
        Status_Sync, SwitchValueChanged, Table, TableCopied, TableDataRowChanged, TableEditingComlete, TablePasted,
        TableRow, TableRowNumberChanged, TableValue, TemplateActive, TemplateBlockLoaded, TemplateChanged, TemplateInit,
        TemplateLoaded, TimeToTime, TouchBegin, TouchEnd, UIDBRelativeProcess, Ui, UiChanged, UiSource, Undefined,
        Update, UpdateParamValue, UpdateSource_Init_Open, UpdateSource_Init_Paste, UpdateSource_Init_SaveSelfLink,
        Updated, User, UserUpper, ValueChangeBegin, ValueChangeEnd, ValueProxyUpdate, Whole, XmlParse, ZoneAdded,
        ZoneDel, CustomBatchDeleteRow, EntityRowValueChanged, UpdateValueChanged,
        /// <summary>
        /// UI differs from Ui only in case, so it is a separate name that shares Ui's value.
        /// Handwork is fixed at 400 and does not depend on the counted block.
        /// </summary>
        UI = Ui, Handwork = 400, // and 060's
    }
}
