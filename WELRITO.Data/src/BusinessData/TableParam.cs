/*
 * Holds one table of parameter rows, each a RowItemParam copied from a template row, plus extra
 * params that sit outside the rows, with a row cap and a set of add, delete and copy flags.
 * Single-row adds go through AddEmptyRow, AddDefaultRow or InsertDefaultRow, and each first checks
 * CanAddRowsCount. The default-row variants run DealIdentityFlag, which gives every identity
 * column the next index found from the values already in that column. AddDefaultRows plans a
 * starting index for each identity column, moves it forward row by row and passes it down in a
 * dictionary keyed by param id. IdentityFlagValueChangedEventRegister attaches a duplicate check
 * that compares a changed param against the same column in every other row and sets its
 * ValidationResult.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using WELRITO.Data.DialService;
using WELRITO.Data.Helpers;
using WELRITO.DataBaseService;

namespace WELRITO.Data.BusinessData
{
    using DBService.DBData;
    /// <summary>
    /// Owns its rows, template row, current-row reference and attached params, so DeepClone copies
    /// them and DisposeManagedResource disposes them.
    /// </summary>
    public class TableParam : ParamBase
    {
        #region resource

        /// <summary>
        /// release managed resources
        /// </summary>
        protected override void DisposeManagedResource()
        {
            // The base class is disposed first, then each owned object, and every reference is set
            // to null afterwards, so later access sees null rather than a disposed object.
            base.DisposeManagedResource();
            if (DataTemplate != null)
            {
                DataTemplate.Dispose();
            }
            DataTemplate = null;
            if (_currentRowItemParam != null)
            {
                _currentRowItemParam.Dispose();
            }
            _currentRowItemParam = null;
            if (AttachedData != null && AttachedData.Count > 0)
            {
                AttachedData.ForEach(x => x.Dispose());
            }
            AttachedData = null;
            if (RowParams != null && RowParams.Count > 0)
            {
                // ToList takes a snapshot of the rows, and ForEach then walks that copy instead of
                // the observable collection itself.
                RowParams.ToList().ForEach(x => x.Dispose());
            }
            RowParams = null;
            Console.WriteLine("TableParam DisposeManagedResource");
        }

        #endregion

        /// <summary>
        /// isRefresh is passed on to every child DeepClone, and the clone gets a new UniqueId from
        /// UniqueIdHelper, so the source and the clone can be told apart.
        /// </summary>
        public TableParam DeepClone(bool isRefresh = false)
        {
            // MemberwiseClone copies references only: DataTemplate, AttachedData and RowParams are
            // replaced below, curUIPage stays shared with the source, and _currentRowItemParam is
            // cleared so the clone does not hold the source's current row.
            TableParam clone = MemberwiseClone() as TableParam;
            clone._currentRowItemParam = null;
            if (DataTemplate != null)
            {
                clone.DataTemplate = DataTemplate.DeepClone(isRefresh);
            }
            if (AttachedData != null)
            {
                clone.AttachedData = AttachedData.Select(a => a.DeepClone(isRefresh)).ToList();
            }
            if (RowParams != null)
            {
                // At this point clone.RowParams is still the source's collection, because the
                // memberwise copy shares it, so each source row is cloned into a new
                // ObservableCollection.
                clone.RowParams = new ObservableCollection<RowItemParam>(clone.RowParams.Select(a => a.DeepClone(isRefresh)));
            }
            clone.UniqueId = UniqueIdHelper.NewUniqueId();
            return clone;
        }

        public DbUiPage curUIPage { get; set; }//记录表数据的父级页信息，为多页添加按钮的移动页面的判断而加
        /// <summary>
        /// These params sit outside the rows. SetName searches them by id, GetAllBasicParams
        /// appends them after the row params, and DeepClone and disposal treat them together with
        /// the rows.
        /// </summary>
        public List<ParamBase> AttachedData = new List<ParamBase>();

        public ObservableCollection<RowItemParam> RowParams = new ObservableCollection<RowItemParam>();
        /// <summary>
        /// Every new row is built from this template, and AddDefaultRows looks up identity params
        /// in it by param id.
        /// </summary>
        public RowItemParam DataTemplate;
        /// <summary>
        /// Set by IdentityFlagValueChangedEventRegister. The duplicate check uses it to find the
        /// column position of a changed param, and the check does nothing while it is null.
        /// </summary>
        public RowItemParam _currentRowItemParam;
        private string _name;
        private int _fixedIndex = -1;
        private bool _importShow;
        private bool _importAPHAPKShow;
        private bool _clearShow;
        private bool _canDeleteSelf = true;
        /// <summary>
        /// The upper bound on the row count. CanAddRowsCount, AddSimpleDefaultRows and
        /// AddDefaultRows all read it, and only the constructor and SetMaxRow write it.
        /// </summary>
        public int MaxRow { get; private set; }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }
        /// <summary>
        /// Written only by SetName, which saves the old Name here before replacing it.
        /// </summary>
        public string PrevName { get; private set; }
        public int BlockID { get; private set; }

        public bool IsAttached { get; set; }
        public bool CanUpdateRow { get; set; }

        public bool ImportShow
        {
            get { return _importShow; }
            set { _importShow = value; }
        }

        public bool ImportAPHAPKShow
        {
            get { return _importAPHAPKShow; }
            set { _importAPHAPKShow = value; }
        }

        public bool ClearShow
        {
            get { return _clearShow; }
            set { _clearShow = value; }
        }

        public int MinRowCount { get; set; }

        public int DefaultRowCount { get; set; }

        public int FixedIndex
        {
            get { return _fixedIndex; }
            set
            {
                _fixedIndex = value;
                RaisePropertyChanged("FixedIndex");
            }
        }
        /// <summary>
        /// Raises no change notification and keeps existing rows. If there are more rows than the
        /// new limit, CanAddRowsCount drops to 0.
        /// </summary>
        public void SetMaxRow(int maxrow)
        {
            this.MaxRow= maxrow;
        }

        /// <summary>
        /// The template row is created for blockId here. Add, batch add, custom add and delete
        /// start enabled, and move and insert start disabled.
        /// </summary>
        public TableParam(int blockId, int maxRows, int defaultRowCount, int minRowCount, bool canUpdateRow = true, bool canCopyRow = true)
        {
            BlockID = blockId;
            MinRowCount = minRowCount;
            this.MaxRow = maxRows;
            DefaultRowCount = defaultRowCount;
            DataTemplate = new RowItemParam(blockId);
            IsAttached = false;
            Enable = true;
            CanAdd = true;
            CanBatchAdd = true;
            CanCustomAdd = true;

            CanDelete = true;
            CanMove = false;
            CanInsert = false;

            CanCustomBatchAdd = true;

            CanUpdateRow = canUpdateRow;
            CanCopyRow = canCopyRow;

            Visiable = true;
        }

        /// <summary>
        /// 表行数
        /// </summary>
        public int Count
        {
            get
            {
                return RowParams.Count;
            }
        }

        /// <summary>
        /// Saves the old name, sets Name (which raises a change) and then copies the new name into
        /// the attached param that a Table2DLink record marks as holding this table's
        /// one-dimensional name.
        /// </summary>
        public void SetName(string value, bool needTriggerLink = false)
        {
            PrevName = Name;
            Name = value;
            // 修改表名，表名的第一列自动更新传递

            // 获取当前Block
            DBBlock relationBlock = DataBaseAdapter.Instance.FindRelationBlock(this.BlockID);
            // If no relation block is found, only the name changes and no linked value is pushed.
            if (relationBlock == null)
            {
                return;
            }
            // 查找OneDimenBlockId == 当前block，且OneDimennameallowautofill不为空的记录。
            var table2DLinkRecord = DataBaseAdapter.Instance.Table2DLinkDatas.FirstOrDefault(x => x.OneDimenBlockId == relationBlock.Id);
            if (table2DLinkRecord == null)
            {
                return;
            }
            // 在当前block的param中查找Id等于OneDimennameparamid的param，且唯一。
            ParamBase paramBaseInAttachedData = AttachedData.Find(x => x.Id == table2DLinkRecord.OneDimennameparamid);
            // The value is handed to SetUIValue with false as its second argument.
            paramBaseInAttachedData.SetUIValue(value, false);
        }

        /// <summary>
        /// only add row, not add col
        /// </summary>
        public RowItemParam AddEmptyRow()
        {
            // Returns null when the row cap or the optional add cap leaves no room. The new row is
            // a plain copy of the template, with no identity numbering.
            if (this.CanAddRowsCount <= 0)
            {
                return null;
            }
            RowItemParam newRow = new RowItemParam(BlockID, DataTemplate);
            this.RowParams.Add(newRow);
            return newRow;
        }
        /// <summary>
        /// DealIdentityFlag runs before the row is added to RowParams, so the column it reads holds
        /// only the existing rows and never the new row itself.
        /// </summary>
        public RowItemParam AddDefaultRow(bool canEdit = true, Dictionary<int, int> identityDictionary = null)
        {
            if (this.CanAddRowsCount <= 0)
            {
                return null;
            }
            RowItemParam newRow = new RowItemParam(BlockID, DataTemplate);
            newRow.CanEdit = canEdit;
            DealIdentityFlag(newRow, identityDictionary);
            this.RowParams.Add(newRow);
            return newRow;
        }

        /// <summary>
        /// Same as the overload above, but the result of DealIdentityFlag is passed back. When
        /// there is no room, the method returns null and addErrorResult keeps its incoming value.
        /// </summary>
        public RowItemParam AddDefaultRow(ref AddRowErrorEnum addErrorResult, bool canEdit = true, Dictionary<int, int> identityDictionary = null)
        {
            if (this.CanAddRowsCount <= 0)
            {
                return null;
            }
            RowItemParam newRow = new RowItemParam(BlockID, DataTemplate);
            newRow.CanEdit = canEdit;
            AddRowErrorEnum addResult = DealIdentityFlag(newRow, identityDictionary);
            addErrorResult = addResult;
            this.RowParams.Add(newRow);
            return newRow;
        }

        /// <summary>
        /// The identity index is worked out from every existing row, whatever the insert position.
        /// ObservableCollection.Insert throws ArgumentOutOfRangeException when index is negative or
        /// greater than Count.
        /// </summary>
        public RowItemParam InsertDefaultRow(ref AddRowErrorEnum addErrorResult, int index, bool canEdit = true, Dictionary<int, int> identityDictionary = null)
        {
            if (this.CanAddRowsCount <= 0)
            {
                return null;
            }
            RowItemParam newRow = new RowItemParam(BlockID, DataTemplate);
            newRow.CanEdit = canEdit;
            AddRowErrorEnum addResult = DealIdentityFlag(newRow, identityDictionary);
            addErrorResult = addResult;
            this.RowParams.Insert(index, newRow);
            return newRow;
        }

        /// <summary>
        /// 处理ParamUiType.UiMixIntStringRanges类型的UiValue（增行时，这种类型只改Value和UiValue，不能改CurrentValue）
        /// </summary>
        /// <param name="newRow">UiMixIntStringRanges类型数据所在的行</param>
        public AddRowErrorEnum DealIdentityFlag(RowItemParam newRow, Dictionary<int, int> identityDictionary = null)
        {
            // Either null check returns UnKnowError before anything is changed. Otherwise each
            // identity param of the new row gets its value from the column at the same position in
            // all existing rows.
            if (newRow == null)
            {
                return AddRowErrorEnum.UnKnowError;
            }
            var lstParamBases = newRow.GetParamList();
            if (lstParamBases == null)
            {
                return AddRowErrorEnum.UnKnowError;
            }
            // The loop position i doubles as the column index, so every row's param list must line
            // up with the template's order.
            for (int i = 0; i < lstParamBases.Count; i++)
            {
                var pb = lstParamBases[i];
                if (pb.IsIdentity)
                {
                    // 获取该pb对应列的所有值
                    List<ParamBase> colParams = GetParamBaseListByIndex(i);
                    int rowCount = colParams.Count;
                    // With no rows yet, the new row's own param stands in as the only sample and
                    // rowCount is 0.
                    if (!colParams.Any())
                    {
                        // 如果这一列本来是没有值的，那就添加一个新的数据到里边，并且将rowCount置为0
                        var param = DataTemplate.GetParamByParamId(pb.Id);
                        colParams.Add(pb);
                        rowCount = 0;
                    }
                    int tempIndex = 0;
                    // With no dictionary, the index is always worked out from the column. With a
                    // dictionary, as in batch add, the planned index is used, except that
                    // UiMixIntStringRanges params are always recomputed from the column.
                    if (identityDictionary == null)
                    {
                        // 获取最小index
                        int minIndex = GetValue(pb.Min, 0);
                        int maxIndex = GetValue(pb.Max, int.MaxValue);
                        // GenerateNameRule picks an index from the column's CurrentValue inside
                        // the range set by Min and Max. Min defaults to 0 and Max to int.MaxValue
                        // when blank.
                        tempIndex = GenerateNameRule.GenerateNameIndex(colParams, rowCount, "CurrentValue", minIndex, maxIndex);

                        tempIndex = CorrectIndex(pb, tempIndex, colParams.Select(x => x.CurrentValue.ToString()).ToList(), rowCount);
                    }
                    else
                    {
                        int tempIndexInIdDictionary = 0;
                        // If the dictionary has no entry for this param and its type is not
                        // UiMixIntStringRanges, tempIndex stays 0.
                        bool isSuccess = identityDictionary.TryGetValue(pb.Id, out tempIndexInIdDictionary);
                        if (pb.UiType == ParamUiType.UiMixIntStringRanges)
                        {
                            // 获取最小index
                            int minIndex = GetValue(pb.Min, 0);
                            int maxIndex = GetValue(pb.Max, int.MaxValue);
                            tempIndex = GenerateNameRule.GenerateNameIndex(colParams, rowCount, "CurrentValue", minIndex, maxIndex);

                            tempIndex = CorrectIndex(pb, tempIndex, colParams.Select(x => x.CurrentValue.ToString()).ToList(), rowCount);
                        }
                        else if (isSuccess)
                        {
                            tempIndex = tempIndexInIdDictionary;
                        }
                    }

                    #region 识别标志超拨处理

                    // For params with the Flat dial rule, FlatDial may move the index before it is
                    // written.
                    if (pb.DialRuleType == DialRuleType.Flat)
                    {
                        FlatDial dial = new FlatDial();
                        tempIndex = dial.CorrectIndex(pb, tempIndex);
                    }

                    #endregion

                    // Only identity params with a non-blank DefaultValue get a value written. The
                    // others keep what they copied from the template.
                    if (!string.IsNullOrWhiteSpace(pb.DefaultValue))
                    {
                        string newUiValue = null;
                        if (colParams.Count < 1)
                        {
                            newUiValue = UpdateIdentityName(pb.DefaultValue, tempIndex);
                        }
                        else
                        {
                            // The base text comes from the last row's CurrentValue. For example,
                            // "Ch12" with index 13 becomes "Ch13".
                            newUiValue = UpdateIdentityName(colParams[colParams.Count - 1].CurrentValue.ToString(), tempIndex);
                        }
                        if (pb.UiType == ParamUiType.UiMixIntStringRanges)
                        {
                            // If the numeric index is outside the param's allowed range, the value
                            // falls back to DefaultValue.
                            if (!pb.IsRamValueInRange(tempIndex.ToString()))
                            {
                                newUiValue = pb.DefaultValue;
                            }
                        }
                        else // string类型
                        {
                            // An over-long string keeps its rightmost Len characters. For example,
                            // Len 4 with "Name10008" gives tempVal 5 and the result "0008".
                            if (pb.UiType == ParamUiType.UiStringType && newUiValue.Length > pb.Len)
                            {
                                int tempVal = newUiValue.Length - pb.Len;
                                newUiValue = newUiValue.Substring(tempVal, pb.Len);
                            }
                        }
                        pb.SetRamValue(newUiValue, false);
                    }
                }
            }
            // Returns None once the two null checks are passed, whether or not any identity param
            // was written.
            return AddRowErrorEnum.None;
        }

        /// <summary>
        /// Returns defaultValue only for null or blank input. A non-numeric string gives 0, because
        /// int.TryParse sets its out value to 0 when it fails.
        /// </summary>
        private int GetValue(object value, int defaultValue)
        {
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                return defaultValue;
            }
            int outIndex = defaultValue;
            int.TryParse(value.ToString(), out outIndex);
            return outIndex;
        }

        /// <summary>
        /// Only UiMixIntStringRanges params are changed here. ParamBaseHelper.GetAnyValidValue
        /// picks the value from the column strings, the index and the row count, and every other
        /// type gets the index back unchanged.
        /// </summary>
        private int CorrectIndex(ParamBase pb, int index, List<string> colParams, int count)
        {
            if (pb == null)
            {
                return index;
            }
            List<string> colIndex = new List<string>();
            colParams.ForEach(x =>
            {
                string pattern = @"\d+$";
                var lastMatch = Regex.Matches(x, pattern).Cast<Match>().Select((Match mac) => mac).LastOrDefault();
                int tempIndex = 0;
                if (lastMatch != null)
                {
                    int.TryParse(lastMatch.Value, out tempIndex);
                    colIndex.Add(tempIndex.ToString());
                }
            });
            if (pb.UiType == ParamUiType.UiMixIntStringRanges)
            {
                return ParamBaseHelper.GetAnyValidValue(pb, colParams, index, count);
            }
            return index;
        }

        /// <summary>
        /// Every run of digits is removed, not only the trailing one, before the index is appended.
        /// For example, "A1B2" with 7 gives "AB7".
        /// </summary>
        private string UpdateIdentityName(string identityName, int index)
        {
            identityName = Regex.Replace(identityName, @"\d+", "") + index.ToString();
            return identityName;
        }

        /// <summary>
        /// Returns the param at position index from each row, in row order. With no rows, the list
        /// is empty.
        /// </summary>
        private List<ParamBase> GetParamBaseListByIndex(int index)
        {
            List<ParamBase> lstParamBase = new List<ParamBase>();
            RowParams.ToList().ForEach(x =>
            {
                lstParamBase.Add(x.GetParam(index));
            });
            return lstParamBase;
        }

        /// <summary>
        /// to add simple default row quickly
        /// </summary>
        /// <param name="rowsCount"></param>
        public int AddSimpleDefaultRows(int rowsCount)
        {
            // A batch that would pass MaxRow is refused as a whole. On success, the return value
            // is the index of the last row, so 3 rows plus 2 gives 4. If AddEmptyRow fails
            // partway, the rows already added stay.
            if (RowParams.Count + rowsCount > this.MaxRow)
            {
                return -1;
            }
            for (int i = 0; i < rowsCount; i++)
            {
                RowItemParam row = AddEmptyRow();
                if (row == null)
                {
                    return -1;
                }
            }
            return this.RowParams.Count - 1;
        }

        /// <summary>
        /// If the batch would pass MaxRow, it returns None without adding anything. Otherwise it
        /// works out a starting index for each identity column once, then adds rows one at a time,
        /// passing the planned indexes to AddDefaultRow.
        /// </summary>
        public AddRowErrorEnum AddDefaultRows(int addRowsCount)
        {
            AddRowErrorEnum addResult = AddRowErrorEnum.None;
            if (RowParams.Count + addRowsCount > this.MaxRow)
            {
                return AddRowErrorEnum.None;
            }

            // identityDictionary holds the next index for each identity param id,
            // colParamDictionary holds that column's values as strings and grows as rows are
            // planned, and paramCountDictionary holds the row count before the batch.
            Dictionary<int, int> identityDictionary = new Dictionary<int, int>();
            Dictionary<int, List<string>> colParamDictionary = new Dictionary<int, List<string>>();
            Dictionary<int, int> paramCountDictionary = new Dictionary<int, int>();
           // 如果table中含有识别标志列
            ////（当表格中有识别标志列时，识别标志列填写的数据优先，按所填数据依次累加添加N行，如果识别标志列没有填写数据并且没有默认值，
            //则复制上一行数据并且每次在上一行基础上+1累加。如果识别标志列填写数据或者在默认值的基础上修改数据，则以填写的数据做为起始值添加N行数据。
            //EG： 原表格中没有数据，
            //用户在添加窗口中将识别标志改为10008，数量改为10，点确认。
            //添加成功结果表格中会为识别标志列的前10行分别填写上10008-10017，
            //如果同时将名称填写为Name，则新增的第一行为Name10008，新增的第二行为Name10009，以此类推等等。）
            RowItemParam newRow = new RowItemParam(BlockID, DataTemplate);
            // newRow is only a scratch copy of the template, used to read the param order, and it
            // is never added to the table.
            var pbs = newRow.GetParamList();
            for (int i = 0; i < pbs.Count; i++)
            {
                var pb = pbs[i];
                if (pb.IsIdentity)
                {
                    List<ParamBase> colParams = GetParamBaseListByIndex(i);
                    int rowCount = colParams.Count;
                    // 如果这一列本来是没有值的，那就添加一个新的数据到里边，并且将rowCount置为0
                    if (!colParams.Any())
                    {
                        // With an empty column, the scratch row's own param is used as the only
                        // sample and the count is 0, the same as in DealIdentityFlag.
                        DataTemplate.GetParamByParamId(pb.Id);
                        colParams.Add(pb);
                        rowCount = 0;
                    }
                    colParamDictionary.Add(pb.Id, colParams.Select(x => x.CurrentValue.ToString()).ToList());
                    paramCountDictionary.Add(pb.Id, rowCount);

                    int minIndex = GetValue(pb.Min, 0);
                    int maxIndex = GetValue(pb.Max, int.MaxValue);
                    int tempIndex = GenerateNameRule.GenerateNameIndex(colParams, rowCount, "CurrentValue", minIndex, maxIndex);
                    tempIndex = CorrectIndex(pb, tempIndex, colParams.Select(x => x.CurrentValue.ToString()).ToList(), rowCount);
                    identityDictionary.Add(pb.Id, tempIndex);
                }
            }
            for (int i = 0; i < addRowsCount; i++)
            {
                // The keys are copied into a list so the loop can write to identityDictionary
                // while it goes over them.
                List<int> keys = new List<int>(identityDictionary.Keys);
                keys.ForEach(key =>
                {
                    var pb = this.DataTemplate.GetParamByParamId(key);
                    FlatDial dial = new FlatDial();
                    identityDictionary[key] = dial.CorrectIndex(pb, identityDictionary[key]);
                    // If the planned value is already in the column and the column had rows before
                    // the batch, it is raised by one. For example, a column holding "5","6" with a
                    // planned 6 moves to 7. This happens once per row.
                    if (colParamDictionary[key] != null && (colParamDictionary[key] != null && colParamDictionary[key].Contains(identityDictionary[key].ToString())) && paramCountDictionary[key] != 0)
                    {
                        identityDictionary[key]++;
                    }
                    // If the value fails the range check, the index is worked out again from the
                    // column. The count passed in is the original count plus i, so it reflects the
                    // rows already planned.
                    if (!IsValidRamValue(pb, identityDictionary[key].ToString()))
                    {
                        // 获取最小index
                        int minIndex = GetValue(pb.Min, 0);
                        int maxIndex = GetValue(pb.Max, int.MaxValue);
                        int tempIndex = GenerateNameRule.GenerateNameIndex(colParamDictionary[key], paramCountDictionary[key] + i, "CurrentValue", minIndex, maxIndex);
                        identityDictionary[key] = CorrectIndex(pb, tempIndex, colParamDictionary[key], paramCountDictionary[key] + i);
                    }
                    if (colParamDictionary[key] != null)
                    {
                        // Recording each planned value lets the Contains check above see values
                        // from this same batch.
                        colParamDictionary[key].Add(identityDictionary[key].ToString());
                    }
                });
                RowItemParam rowItem = AddDefaultRow(ref addResult, true, identityDictionary);
                // Every identity index moves up by one after each row, so consecutive rows get
                // consecutive values unless a clash or a range fallback changes them.
                keys.ForEach(key =>
                {
                    identityDictionary[key]++;
                });
               
                // Stops at the first row AddDefaultRow refuses for lack of room. The rows already
                // added stay, and addResult holds the last value an add wrote.
                if (rowItem == null)
                {
                    return addResult;
                }
            }
            return AddRowErrorEnum.None;
        }

        /// <summary>
        /// 逐行批量添加时拨号是否超出范围判断
        /// </summary>
        /// <param name="pb"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool IsValidRamValue(ParamBase pb, string value)
        {
            // IsRamValueInRange is tried first. If it fails and both Min and Max are non-blank,
            // the value is checked against them as integers. Any exception, including one from a
            // null Min or Max, gives false.
            try
            {
                bool isValid = false;
                isValid = pb.IsRamValueInRange(value);
                if (isValid)
                {
                    return isValid;

                }
                if (!string.IsNullOrWhiteSpace(pb.Max.ToString()) && !string.IsNullOrWhiteSpace(pb.Min.ToString()))
                {
                    int minIndex = 0;
                    int maxIndex = int.MaxValue;
                    int outIndex = 0;
                    int.TryParse(pb.Min.ToString(), out minIndex);
                    int.TryParse(pb.Max.ToString(), out maxIndex);
                    int.TryParse(value, out outIndex);
                    // 根据范围判断是否可以添加新行
                    isValid = outIndex >= minIndex && outIndex <= maxIndex;
                }
                return isValid;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null instead of throwing for a null collection, a negative index or an index at
        /// or past Count.
        /// </summary>
        public RowItemParam GetRow(int index)
        {
            if (RowParams == null)
            {
                return null;
            }
            if (index < 0)
            {
                return null;
            }
            if (RowParams.Count <= index)
            {
                return null;
            }
            return RowParams[index];
        }

        /// <summary>
        /// Returns -1 when index is at or past Count and 0 after removing the row. MinRowCount and
        /// CanDelete are not checked here.
        /// </summary>
        public int DeleteRow(int index)
        {
            if (RowParams.Count <= index)
            {
                return -1;
            }
            RowParams.RemoveAt(index);
            return 0;
        }

        /// <summary>
        /// ObservableCollection.Clear raises a single Reset notification rather than one per row.
        /// </summary>
        public void DeleteAllRows()
        {
            RowParams.Clear();
        }

        /// <summary>
        /// Returns -1 for null and also when the row is not in the table, because IndexOf returns
        /// -1 then.
        /// </summary>
        public int GetIndex(RowItemParam row)
        {
            if (row == null)
            {
                return -1;
            }
            return RowParams.IndexOf(row);
        }

        /// <summary>
        /// The constructor sets these permission flags, and the row methods in this class do not
        /// read them.
        /// </summary>
        public bool CanAdd { get; set; }
        public bool CanBatchAdd { get; set; }
        public bool CanCustomAdd { get; set; }
        public bool CanCustomBatchAdd { get; set; }

        public bool CanDelete { get; set; }
        public bool CanMove { get; set; }
        public bool CanInsert { get; set; }

        public bool CanCopyRow { get; set; }

        /// <summary>
        /// An optional extra limit on how many rows may be added. null means only MaxRow applies.
        /// </summary>
        private int? _canAddRowsCount;
        /// <summary>
        /// The room left under MaxRow, capped by _canAddRowsCount when set. With MaxRow 10 and 7
        /// rows it gives 3, and a cap of 2 lowers that to 2. A cap of 5 leaves 3, and 12 rows give
        /// 0.
        /// </summary>
        public int CanAddRowsCount
        {
            get
            {
                int result = MaxRow - RowParams.Count;
                if (result < 0)
                {
                    return 0;
                }
                if (_canAddRowsCount != null && result >= _canAddRowsCount)
                    return _canAddRowsCount.Value;
                return result;
            }
        }

        public bool CanDeleteSelf
        {
            get { return _canDeleteSelf; }
            set
            {
                _canDeleteSelf = value;
                RaisePropertyChanged("CanDeleteSelf");
            }
        }
        /// <summary>
        /// 设置表格唯一识别标志能增加的行数
        /// </summary>
        /// <param name="count"></param>
        public void SetCanAddRowsCount(int? count)
        {
            // A negative count is raised to 0, and null removes the cap. A change notification is
            // raised only when the stored value actually changes.
            if (count != null && count < 0)
            {
                count = 0;
            }
            if (count == _canAddRowsCount)
            {
                return;
            }
            _canAddRowsCount = count;
            RaisePropertyChanged("CanAddRowsCount");
        }

        public void IdentityFlagValueChangedEventRegister(RowItemParam currentRowItemParam)
        {
            // Every param handler on every row is first set to null and then set again only for
            // IsDuplication params. Assigning rather than adding means repeated calls never stack
            // handlers.
            this._currentRowItemParam = currentRowItemParam;
            foreach (var row in RowParams)
            {
                foreach (var pb in row.GetParamList())
                {
                    pb.UniqueParamBaseUIValueEventHandler = null;
                    if (pb.IsDuplication)
                    {
                        pb.UniqueParamBaseUIValueEventHandler = UniqueParamBaseUIValueEvent;
                    }
                }
            }
        }

        /// <summary>
        /// pb值改变时，检查该pb的唯一性
        /// </summary>
        /// <param name="newParamBase"></param>
        private void UniqueParamBaseUIValueEvent(ParamBase newParamBase)
        {
            // Skips the check when no current row is registered or the new value is null. Params
            // that are not IsDuplication are marked Succeed straight away.
            if (this._currentRowItemParam == null || newParamBase.CurrentValue == null)
            {
                return;
            }
            // 获取当前序列所在列的index
            int pbIndex = this._currentRowItemParam.GetIndexInParams(newParamBase);
            // -1 means the changed param is not in the registered current row, so no column can be
            // compared.
            if (pbIndex == -1)
            {
                return;
            }
            if (!newParamBase.IsDuplication)
            {
                newParamBase.ValidationResult.ErrorType = ErrorTypeEnum.Succeed;
                return;
            }
            // Blocks that TrunkingPrivateCallContactHelper can handle use its own repeat check
            // instead of the column scan below.
            if (TrunkingPrivateCallContactHelper.Instance.CanHandle(this.BlockID))
            {
                TrunkingPrivateCallContactHelper.Instance.CheckRepeat(this, _currentRowItemParam, newParamBase);
                return;
            }
            // 遍历所有行数据
            foreach (var currentRow in this.RowParams)
            {
                // Reads the param at the same position in each row. The changed param itself is
                // skipped by matching UniqueId.
                var currentRowPb = currentRow.GetParamList()[pbIndex];
                if (currentRowPb.UniqueId == newParamBase.UniqueId)
                {
                    continue;
                }
                // Params with attach information are flagged only when it is
                // MPT1343DialRuleAttachInfo and the UiValue matches. Params with any other attach
                // type are never reported as duplicates.
                if (currentRowPb.UiAttachInformation != null)
                {
                    if (currentRowPb.UiAttachInformation is MPT1343DialRuleAttachInfo)
                    {
                        // check uivalue
                        if (!currentRowPb.UiValue.Equals(newParamBase.UiValue))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }
                    newParamBase.ValidationResult.ErrorType = ErrorTypeEnum.Exist;
                    return;
                }
                // Params without attach information are compared by the string form of
                // CurrentValue, so 5 and "5" count as equal.
                if (currentRowPb.CurrentValue.ToString() == newParamBase.CurrentValue.ToString())
                {
                    newParamBase.ValidationResult.ErrorType = ErrorTypeEnum.Exist;
                    return;
                }
            }
            // Reached only when no other row holds the same value.
            newParamBase.ValidationResult.ErrorType = ErrorTypeEnum.Succeed;
        }

        /// <summary>
        /// Row params come first, in row order, followed by the attached params.
        /// </summary>
        public List<ParamBase> GetAllBasicParams()
        {
            var items = RowParams.SelectMany(a => a.GetParamList());
            if (AttachedData != null)
            {
                items = items.Concat(AttachedData);
            }
            return items.ToList();
        }

        public static List<TableParam> GetUseableTableParams(ICollection<TableParam> tables)
        {
            // Keeps only tables whose IsAttached is false, in their original order.
            return tables.Where(a => a.IsAttached == false).ToList();
        }

        public int GetMinRowCount()
        {
            // These block ids always give 0. Any other block gives 1 when MinRowCount is positive,
            // so a MinRowCount of 5 still returns 1.
            if (BlockID == 32 || BlockID == 33 || BlockID == 34 || BlockID == 607)
            {
                return 0;
            }
            if (this.MinRowCount > 0)
            {
                return 1;
            }
            return 0;
        }

        public enum AddRowErrorEnum : int
        {
            None = 0,
            UnKnowError = 1,
            StringValueOverLength = 2,
        }

        /// <summary>
        /// 设置当前Table中，隐藏的行数
        /// 以索引开始，往后计算NUM行均为隐藏
        /// </summary>
        /// <param name="index"></param>
        /// <param name="count"></param>
        public void SetHiddenRows(int index, int count)
        {
            // Hides up to count rows starting at index and stops at the last row. An empty table,
            // an index past the end or a count of 0 or less changes nothing, and rows that are
            // already hidden stay hidden.
            if (RowParams == null || RowParams.Count == 0)
            {
                return;
            }
            if (index > RowParams.Count - 1)
            {
                return;
            }
            int numberInt = 0;
            for (int i = index; i < RowParams.Count; i++)
            {
                if (numberInt >= count)
                {
                    break;
                }
                RowParams[i].IsHidden = true;
                numberInt++;
            }
        }
    }
}
