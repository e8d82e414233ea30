/*
 * Holds a table-shaped parameter: rows built from a row template, limited by a maximum row count
 * and an optional add cap, plus attached params that sit outside the rows. Rows can be added
 * empty, with defaults, inserted, or added in batches. Each identity column gets a number worked
 * out from the values already in that column; when the param has a default value, that number
 * replaces the digits of the last column value. Batch adds work out one starting number per
 * identity column and pass it through AddDefaultRow into DealIdentityFlag. Duplicate checking
 * works only after IdentityFlagValueChangedEventRegister has attached handlers to the rows'
 * params.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using WELRITO.Data.DAL;
using WELRITO.Data.Helpers;
using WELRITO.Data.DialService;
using WELRITO.DataBaseService;
using WELRITO.DataBaseService.Data;
using G2CPS.DBService.DBData;

namespace WELRITO.Data.BusinessData
{
    public class TableParam : ParamBase
    {
        public DbUiPage curUIPage { get; set; }
        /// <summary>
        /// Upper bound checked by CanAddRowsCount and by the batch methods; after construction it
        /// changes only through SetMaxRow.
        /// </summary>
        public int MaxRow { get; private set; }



        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Holds the name from before the latest SetName call; assigning Name directly does not
        /// update it.
        /// </summary>
        public string PrevName { get; private set; }
        /// <summary>
        /// Template that every new row is built from; AddDefaultRows also looks identity params up
        /// in it by param id.
        /// </summary>
        public RowItemParam DataTemplate;
        /// <summary>
        /// Row registered by IdentityFlagValueChangedEventRegister; the duplicate check locates
        /// changed params only inside this row.
        /// </summary>
        public RowItemParam _currentRowItemParam;


        public int BlockID { get; private set; }

        /// <summary>
        /// Params that belong to the table but sit outside any row; SetName writes the linked name
        /// into one of them, and GetAllBasicParams appends them after the row params.
        /// </summary>
        public List<ParamBase> AttachedData = new List<ParamBase>();
        /// <summary>
        /// Observable so that adds, inserts and removals reach bound views; every row index in this
        /// class is a position in this collection.
        /// </summary>
        public ObservableCollection<RowItemParam> RowParams = new ObservableCollection<RowItemParam>();

        private bool _importShow;
        private bool _importAPHAPKShow;
        private bool _clearShow;
        public bool IsAttached { get; set; }
        public bool CanUpdateRow { get; set; }

        /// <summary>
        /// Disposes the template, the registered row, the attached params and every row, then nulls
        /// each reference, so members that read RowParams or AttachedData, such as Count, cannot be
        /// used afterwards.
        /// </summary>
        protected override void DisposeManagedResource()
        {
            base.DisposeManagedResource();

            if (this.DataTemplate != null)
            {
                this.DataTemplate.Dispose();
            }

            this.DataTemplate = null;

            if (this._currentRowItemParam != null)
            {
                this._currentRowItemParam.Dispose();
            }

            this._currentRowItemParam = null;
            if (this.AttachedData!= null && this.AttachedData.Count>0)
            {
                this.AttachedData.ForEach(x=>x.Dispose());
            }

            this.AttachedData = null;

            if (this.RowParams != null && this.RowParams.Count>0)
            {
                // The rows are disposed from a copied list, so the loop does not enumerate the
                // observable collection itself.
                this.RowParams.ToList().ForEach(x=>x.Dispose());
            }

            this.RowParams = null;
            Console.WriteLine("TableParam DisposeManagedResource");
        }

        public TableParam DeepClone(bool isRefresh = false)
        {
            // MemberwiseClone shares reference fields, so the template and attached data are
            // cloned explicitly, and the source's current row is not kept. The clone gets a fresh
            // UniqueId so it is not taken for the source.
            var clone = this.MemberwiseClone() as TableParam;
            clone._currentRowItemParam = null;

            if (this.DataTemplate != null)
            {
                clone.DataTemplate = this.DataTemplate.DeepClone(isRefresh);
            }

            if (this.AttachedData != null)
            {
                clone.AttachedData = (from a in this.AttachedData
                                      select a.DeepClone(isRefresh)).ToList();
            }

            if (this.RowParams != null)
            {
                // After MemberwiseClone, clone.RowParams still refers to the source collection, so
                // this deep-clones the source rows into a new collection owned by the clone.
                clone.RowParams = new ObservableCollection<RowItemParam>((from a in clone.RowParams select a.DeepClone(isRefresh)));
            }
            clone.UniqueId = Data.Helpers.UniqueIdHelper.NewUniqueId();

            return clone;
        }

        /// <summary>
        /// Stores the limits as given, without checking them against each other. Moving and
        /// inserting are off by default while the add and delete switches are on, and Name stays
        /// unset until SetName or the setter assigns it.
        /// </summary>
        public TableParam(int blockId, int maxRows, int defaultRowCount, int minRowCount, bool canUpdateRow = true)
        {
            this.BlockID = blockId;
            this.MinRowCount = minRowCount;
            this.MaxRow = maxRows;
            this.DefaultRowCount = defaultRowCount;
            this.DataTemplate = new RowItemParam(blockId);
            this.IsAttached = false;
            this.Enable = true;

            this.CanAdd = true;
            this.CanBatchAdd = true;
            this.CanCustomAdd = true;
            this.CanDelete = true;
            this.CanMove = false;
            this.CanInsert = false;
            this.CanCustomBatchAdd = true;
            this.CanUpdateRow = canUpdateRow;
        }

        /// <summary>
        /// 获取当前有多少行值
        /// </summary>
        public int Count
        {
            get
            {
                return this.RowParams.Count;
            }
        }

        /// <summary>
        /// 设置表格名称，必要时联动关联表
        /// </summary>
        /// <param name="value">表格名称</param>
        /// <param name="needTriggerLink">是否需要触发表格联动</param>
        public void SetName(string value, bool needTriggerLink = false)
        {
            // PrevName is read before Name changes, and Name raises its change notification even
            // when no linked param is found below.
            this.PrevName = this.Name;
            this.Name = value;

            // Each lookup below ends the method quietly when it finds nothing: no relation block,
            // no link whose one-dimension block is that block, or no attached param with the
            // linked name param id.
            var dbBlock = DataBaseAdapter.Instance.FindRelationBlock(BlockID);
            if (dbBlock == null)
                return;

            var dbLink = DataBaseAdapter.Instance.Table2DLinkDatas.FirstOrDefault(x => x.OneDimenBlockId == dbBlock.Id);
            if (dbLink == null)
                return;

            var dbParam = AttachedData.Find(x => x.Id == dbLink.OneDimennameparamid);
            if (dbParam == null)
                return;
            // Only the linked attached param receives the new name; the rows are not touched.
            dbParam.SetUIValue(value, false);

        }

        /// <summary>
        /// 添加一个空的行参数
        /// </summary>
        public RowItemParam AddEmptyRow()
        {
            // Same capacity rule as the other add methods: null means there is no room, either
            // because MaxRow is reached or because the add cap is zero.
            if (this.CanAddRowsCount <= 0)
            {
                return null;
            }

            // Built from the template with no identity handling, so identity columns keep the
            // template's values.
            RowItemParam newRow = new RowItemParam(this.BlockID, this.DataTemplate);
            this.RowParams.Add(newRow);
            return newRow;
        }

        /// <summary>
        /// 添加一个默认的行参数
        /// </summary>
        /// <param name="canEdit">表格是否可编辑</param>
        public RowItemParam AddDefaultRow(bool canEdit = true, Dictionary<int, int> identityDictionary = null)
        {
            if (this.CanAddRowsCount <= 0)
            {
                return null;
            }

            RowItemParam newRow = new RowItemParam(this.BlockID, this.DataTemplate);
            newRow.CanEdit = canEdit;
            // Identity values are filled in before the row is added, so the column scan inside
            // DealIdentityFlag sees only rows already in the table; this overload discards its
            // result.
            DealIdentityFlag(newRow, identityDictionary);
            this.RowParams.Add(newRow);
            return newRow;
        }

        /// <summary>
        /// 添加一个默认的行参数
        /// </summary>
        /// <param name="addErrorResult">添加行时的错误结果</param>
        /// <param name="canEdit">表格是否可编辑</param>
        public RowItemParam AddDefaultRow(ref AddRowErrorEnum addErrorResult, bool canEdit = true, Dictionary<int, int> identityDictionary = null)
        {
            // When there is no room, addErrorResult keeps whatever value the caller passed in, and
            // null is returned.
            if (this.CanAddRowsCount <= 0)
            {
                return null;
            }
            RowItemParam newRow = new RowItemParam(this.BlockID, this.DataTemplate);
            newRow.CanEdit = canEdit;
            var dealIdentityResult = this.DealIdentityFlag(newRow, identityDictionary);
            addErrorResult = dealIdentityResult;
            this.RowParams.Add(newRow);
            return newRow;
        }


        /// <summary>
        /// 插入一个默认的行参数
        /// </summary>
        /// <param name="addErrorResult">插入行时的错误结果</param>
        /// <param name="index">插入行的索引值</param>
        /// <param name="canEdit">表格是否可编辑</param>
        public RowItemParam InsertDefaultRow(ref AddRowErrorEnum addErrorResult, int index, bool canEdit = true, Dictionary<int, int> identityDictionary = null)
        {
            if (this.CanAddRowsCount <= 0)
            {
                return null;
            }
            RowItemParam newRow = new RowItemParam(this.BlockID, this.DataTemplate);
            newRow.CanEdit = canEdit;
            var dealIdentityResult = this.DealIdentityFlag(newRow, identityDictionary);
            addErrorResult = dealIdentityResult;
            // Collection<T>.Insert throws for an index below zero or above Count; the capacity
            // check does not look at the index.
            this.RowParams.Insert(index, newRow);
            return newRow;
        }
        public enum AddRowErrorEnum
        {
            None,
            UnKnowError,
            /// <summary>
            /// 字符串长度超过规定长度
            /// </summary>
            StringValueOverLength

        }

        /// <summary>
        /// Fills every identity column of newRow. The number comes from the existing column values,
        /// from the batch dictionary, or is regenerated for mixed range columns, and the flat dial
        /// rule may then move it. This method returns only None or UnKnowError.
        /// </summary>
        public AddRowErrorEnum DealIdentityFlag(RowItemParam newRow, Dictionary<int,int> identityDictionary = null)
        {
            if (newRow == null)
            {
                return AddRowErrorEnum.UnKnowError;
            }

            List<ParamBase> curParamList = newRow.GetParamList();
            if (curParamList == null)
            {
                return AddRowErrorEnum.UnKnowError;
            }
            for (int i = 0; i < curParamList.Count; i++)
            {
                ParamBase pb = curParamList[i];
                if (pb.IsIdentity)
                {
                    // colParams has one entry per existing row, each taken from the same column
                    // position i.
                    List<ParamBase> colParams = GetParamBaseListByIndex(i);
                    int paramCount = colParams.Count;
                    if (!colParams.Any())
                    {
                        ParamBase paramBase = this.DataTemplate.GetParamByParamId(pb.Id);
                        // On an empty table the new param itself becomes the only column entry,
                        // while paramCount is set to 0, so the generator gets the new param's
                        // value to work from and a count of no rows.
                        colParams.Add(pb);
                        paramCount = 0;
                    }
                    int index = 0;

                    // Without a dictionary, the number is generated from the column's current
                    // values within pb.Min to pb.Max; blank bounds give 0 and Int32.MaxValue.
                    if (identityDictionary == null)
                    {
                        // 获取最小值
                        int min = GetValue(pb.Min, 0);
                        // 获取最大值
                        int max = GetValue(pb.Max, Int32.MaxValue);
                        // 获取下一行标识位值
                        index = GenerateNameRule.GenerateNameIndex(colParams, paramCount, "CurrentValue", min, max);
                        // 校正识别符
                        index = CorrectIndex(pb, index, colParams.Select(x => x.CurrentValue.ToString()).ToList(), paramCount);
                    }
                    else
                    {
                        int identityValue;
                        var hasValue = identityDictionary.TryGetValue(pb.Id, out identityValue);
                        // Mixed int and string range columns ignore the dictionary and are
                        // regenerated from the table. Other types take the dictionary value for
                        // pb.Id, or keep 0 when that id is missing.
                        if (pb.UiType == ParamUiType.UiMixIntStringRanges)
                        {
                            // 获取最小值
                            int min = GetValue(pb.Min, 0);
                            // 获取最大值
                            int max = GetValue(pb.Max, Int32.MaxValue);
                            // 获取下一行标识位值
                            index = GenerateNameRule.GenerateNameIndex(colParams, paramCount, "CurrentValue", min, max);
                            // 校正识别符
                            index = CorrectIndex(pb, index, colParams.Select(x => x.CurrentValue.ToString()).ToList(), paramCount);
                        }
                        else
                        {
                            if (hasValue)
                            {
                                index = identityValue;
                            }
                        }
                    }

                    // The flat dial rule gets the final say on the number, whichever source above
                    // produced it.
                    if (pb.DialRuleType == DialRuleType.Flat)
                    {
                        FlatDial flatDial = new FlatDial();
                        index = flatDial.CorrectIndex(pb, index);
                    }

                    // 修改默认值
                    if (!String.IsNullOrWhiteSpace(pb.DefaultValue))
                    {
                        string identityName = null;
                        if (colParams.Count < 1)
                        {
                            identityName = this.UpdateIdentityName(pb.DefaultValue, index);
                        }
                        else
                        {
                            // The base text is the last column entry: the last existing row's
                            // value, or, on an empty table, the new param's own current value.
                            identityName = this.UpdateIdentityName(colParams[colParams.Count - 1].CurrentValue.ToString(), index);
                        }

                        if (pb.UiType == ParamUiType.UiMixIntStringRanges)
                        {
                            // If the number is outside the param's ranges, the identity falls back
                            // to the plain DefaultValue.
                            var dealResult = pb.IsRamValueInRange(index.ToString());
                            if (!dealResult)
                            {
                                identityName = pb.DefaultValue;
                            }
                        }
                        else if (pb.UiType == ParamUiType.UiStringType)
                        {
                            // Text that is too long keeps its last pb.Len characters, so the
                            // trailing number survives; for example, "Line1000" with Len 6 starts
                            // at index 2 and becomes "ne1000".
                            if (identityName.Length > pb.Len)
                            {
                                int startIndex = identityName.Length - pb.Len;
                                identityName = identityName.Substring(startIndex, pb.Len);
                            }
                        }
                        pb.SetRamValue(identityName, false);
                    }
                }
            }
            return AddRowErrorEnum.None;
        }

        /// <summary>
        /// Null or blank gives defaultValue, but text that fails to parse gives 0, because
        /// Int32.TryParse sets its out value to 0 on failure; for example, "abc" returns 0, not
        /// defaultValue.
        /// </summary>
        private int GetValue(Object value, int defaultValue)
        {
            if (value == null || String.IsNullOrWhiteSpace(value.ToString()))
            {
                return defaultValue;
            }
            int result = defaultValue;
            Int32.TryParse(value.ToString(), out result);
            return result;
        }

        /// <summary>
        /// 校正识别符
        /// </summary>
        /// <param name="pb"></param>
        /// <param name="index"></param>
        /// <param name="colParams"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private int CorrectIndex(ParamBase pb, int index, List<String> colParams, int count)
        {
            // A null param returns index unchanged. Only UiMixIntStringRanges params are adjusted,
            // by ParamBaseHelper.GetAnyValidValue over the column values and count; every other
            // type keeps the generated index.
            if (pb == null)
            {
                return index;
            }
            List<string> colIndex = new List<string>();
            //正则表达式字符串：分割数字和类型字段
            string pattern = @"\d+$";
            colParams.ForEach(x =>
            {
                //先分割数值和类型
                var m1 = Regex.Matches(x, pattern).Cast<Match>().Select(mac => mac).LastOrDefault();

                int value = 0;
                if (m1 != null)
                {
                    Int32.TryParse(m1.Value, out value);
                    colIndex.Add(value.ToString());
                }
            });

            if (pb.UiType == ParamUiType.UiMixIntStringRanges)
            {
                return ParamBaseHelper.GetAnyValidValue(pb, colParams, index, count);
            }
            return index;
        }

        /// <summary>
        /// 更新标识符
        /// </summary>
        /// <param name="identityName"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private string UpdateIdentityName(string identityName, int index)
        {
            // Removes every run of digits, not only the trailing one, then appends index:
            // "Trunk12" with 13 gives "Trunk13", while "A1B2" with 7 gives "AB7".
            var str = Regex.Replace(identityName, @"\d+", "");
            identityName = str + index;
            return identityName;
        }

        /// <summary>
        /// 根据index获取行列
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private List<ParamBase> GetParamBaseListByIndex(int index)
        {
            var curParamBaseList = new List<ParamBase>();
            // One entry per row, in row order, each the param at the given column position.
            this.RowParams.ToList().ForEach(x => { curParamBaseList.Add(x.GetParam(index)); });
            return curParamBaseList;
        }

        /// <summary>
        /// 添加一批简单行参数
        /// </summary>
        /// <param name="rowsCount">添加的行数</param>
        public int AddSimpleDefaultRows(int rowsCount)
        {
            // Adds rows without identity values. Returns -1 when the batch would pass MaxRow, or
            // when the add cap stops it part way, in which case the rows already added stay.
            // Otherwise it returns the index of the last row, which is -1 for a zero batch on an
            // empty table.
            if (this.RowParams.Count + rowsCount > this.MaxRow)
            {
                return -1;
            }

            for (int i = 0; i < rowsCount; i++)
            {
                RowItemParam item = AddEmptyRow();
                if (item == null)
                {
                    return -1;
                }
            }
            return this.RowParams.Count - 1;
        }

        /// <summary>
        /// 添加一批默认的行参数
        /// </summary>
        /// <param name="addRowsCount">添加的行数</param>
        public AddRowErrorEnum AddDefaultRows(int addRowsCount)
        {
            // Works in two passes. First it finds one starting number per identity column from the
            // rows already present; then, one row at a time, it checks, records and passes those
            // numbers to AddDefaultRow. A batch that would pass MaxRow adds nothing and still
            // returns None.
            AddRowErrorEnum addRowResult = AddRowErrorEnum.None;
            if (this.RowParams.Count + addRowsCount > this.MaxRow)
            {
                return AddRowErrorEnum.None;
            }
            // 1、存储区分唯一性的值
            Dictionary<int, int> identityDictionary = new Dictionary<int, int>();
            //2. 当前标识符集合
            Dictionary<int, List<string>> colParamDictionary = new Dictionary<int, List<string>>();
            Dictionary<int, int> paramCountDictionary = new Dictionary<int, int>();
            // A scratch row from the template supplies the column layout and the identity params;
            // it is never added to the table.
            RowItemParam newRow = new RowItemParam(this.BlockID, this.DataTemplate);
            var paramList = newRow.GetParamList();
            for (int i = 0; i < paramList.Count; i++)
            {
                ParamBase pb = paramList[i];
                if (pb.IsIdentity)
                {
                    List<ParamBase> colParams = GetParamBaseListByIndex(i);
                    int paramCount = colParams.Count;
                    if (!colParams.Any())
                    {
                        ParamBase paramBase = this.DataTemplate.GetParamByParamId(pb.Id);
                        colParams.Add(pb);
                        paramCount = 0;
                    }

                    // Keyed by param id, so two identity params sharing an id would make
                    // Dictionary.Add throw.
                    colParamDictionary.Add(pb.Id, colParams.Select(x => x.CurrentValue.ToString()).ToList());
                    paramCountDictionary.Add(pb.Id,paramCount);
                    // 获取最小值
                    int min = GetValue(pb.Min, 0);
                    // 获取最大值
                    int max = GetValue(pb.Max, Int32.MaxValue);
                    // 获取下一行标识位值
                    var index = GenerateNameRule.GenerateNameIndex(colParams, paramCount, "CurrentValue", min, max);
                    // 校正识别符
                    index = CorrectIndex(pb, index, colParams.Select(x => x.CurrentValue.ToString()).ToList(), paramCount);
                    identityDictionary.Add(pb.Id, index);
                }
            }

            for (int i = 0; i < addRowsCount; i++)
            {
                // The keys are copied into a list so the loop can assign dictionary values without
                // enumerating the dictionary itself.
                var identityList = new List<int>(identityDictionary.Keys);
                identityList.ForEach(key =>
                    {
                        ParamBase pb = this.DataTemplate.GetParamByParamId(key);
                        FlatDial flatDial = new FlatDial();
                        identityDictionary[key] = flatDial.CorrectIndex(pb, identityDictionary[key]);

                        if (colParamDictionary[key] != null)
                        {
                            var identityFlagList = colParamDictionary[key];
                            if (identityFlagList != null)
                            {
                                // A number already used in a column that had rows moves up by one,
                                // once; with existing values "1", "2", "3", a number of 3 becomes
                                // 4. The check is skipped when the column started empty.
                                if (identityFlagList.Contains(identityDictionary[key].ToString()) && paramCountDictionary[key] != 0)
                                {
                                    identityDictionary[key]++;
                                }
                            }
                        }

                        // A number outside the param's range is regenerated from the recorded
                        // values, with the count raised by the number of rows already added in
                        // this batch.
                        if (!IsValidRamValue(pb, identityDictionary[key].ToString()))
                        {
                            // 获取最小值
                            int min = GetValue(pb.Min, 0);
                            // 获取最大值
                            int max = GetValue(pb.Max, Int32.MaxValue);
                            // 获取下一行标识位值
                            var index = GenerateNameRule.GenerateNameIndex(colParamDictionary[key], paramCountDictionary[key] + i, "CurrentValue", min, max);
                            // 校正识别符
                            identityDictionary[key] = CorrectIndex(pb, index, colParamDictionary[key], paramCountDictionary[key] + i);
                        }

                        if (colParamDictionary[key] != null)
                        {
                            // Recording each number lets the later rows of this batch see it as
                            // taken.
                            colParamDictionary[key].Add(identityDictionary[key].ToString());
                        }
                    });
                // AddDefaultRow hands the dictionary to DealIdentityFlag, where non-mixed columns
                // take these numbers as they are.
                var addResult = AddDefaultRow(ref addRowResult, true, identityDictionary);
                // Every number goes up by one after each row, so the next row starts one higher
                // before the checks run again; a 4 placed in this row leads to 5 for the next.
                identityList.ForEach(key => { identityDictionary[key]++; });
                if (addResult == null)
                {
                    // When capacity runs out, the result returned is the one left by the last
                    // successful add, or None if no add succeeded.
                    return addRowResult;
                }
            }
            return AddRowErrorEnum.None;
        }


        private bool IsValidRamValue(ParamBase pb, string value)
        {
            try
            {
                // Accepts the value if IsRamValueInRange does. Otherwise, when both Min and Max
                // have text, the parsed value is checked inclusively: Min "1", Max "100" and value
                // "50" pass. Text that fails to parse counts as 0, bounds included, and any
                // exception, such as from a null Min or Max, gives false.
                bool result = false;
                result = pb.IsRamValueInRange(value);
                if (result)
                {
                    return result;
                }

                if (!String.IsNullOrWhiteSpace(pb.Max.ToString()) && !String.IsNullOrWhiteSpace(pb.Min.ToString()))
                {
                    int minValue = 0;
                    int maxValue = Int32.MaxValue;
                    int rowValue = 0;
                    Int32.TryParse(pb.Min.ToString(), out minValue);
                    Int32.TryParse(pb.Max.ToString(), out maxValue);
                    Int32.TryParse(value, out rowValue);
                    result = ((rowValue >= minValue && rowValue <= maxValue));

                }
                return result;
            }
            catch (Exception)
            {
                return false;
            }

        }


        /// <summary>
        /// 获取一个行参数
        /// </summary>
        /// <param name="index">行参数索引值</param>
        public RowItemParam GetRow(int index)
        {
            // An index at or past Count gives null; a negative index is not checked, so the
            // indexer throws.
            if (this.RowParams.Count <= index)
            {
                return null;
            }
            return this.RowParams[index];
        }

        /// <summary>
        /// 删除一个行参数
        /// </summary>
        public int DeleteRow(int index)
        {
            // Returns -1 for an index at or past Count and 0 after removal; the removed row is not
            // disposed here, and a negative index throws.
            if (this.RowParams.Count <= index)
            {
                return -1;
            }
            this.RowParams.RemoveAt(index);
            return 0;
        }

        public void DeleteAllRows()
        {
            // Removes every row without disposing any of them.
            this.RowParams.Clear();
        }

        public int GetIndex(RowItemParam row)
        {
            if (row == null)
            {
                // Returns -1 for null; IndexOf also gives -1 for a row that is not in this table.
                return -1;
            }
            return this.RowParams.IndexOf(row);
        }

        public bool CanAdd { get; set; }
        public bool CanBatchAdd { get; set; }
        public bool CanCustomAdd { get; set; }
        public bool CanCustomBatchAdd { get; set; }
        public bool CanDelete { get; set; }
        public bool CanMove { get; set; }
        public bool CanInsert { get; set; }
        /// <summary>
        /// Optional cap on CanAddRowsCount; null means only MaxRow limits adding.
        /// </summary>
        private int? _canAddRowsCount = null;

        public bool ImportShow { get { return _importShow; } set { _importShow = value; } }
        public bool ImportAPHAPKShow { get { return _importAPHAPKShow; } set { _importAPHAPKShow = value; } }
        public bool ClearShow { get { return _clearShow; } set { _clearShow = value; } }

        public int MinRowCount { get; set; }
        public int DefaultRowCount { get; set; }

        public int CanAddRowsCount
        {
            get
            {
                // Room is MaxRow minus the row count, clamped at 0, then lowered to the cap if one
                // is set. MaxRow 10 with 7 rows gives 3; a cap of 2 gives 2, and a cap of 5 gives
                // 3. Adds do not use up the cap, so only a cap of 0 stops adding while room
                // remains.
                int result = this.MaxRow - this.RowParams.Count;

                if (result < 0)
                {
                    return 0;
                }

                if (this._canAddRowsCount == null)
                {
                    return result;
                }

                if (result >= this._canAddRowsCount)
                {
                    return this._canAddRowsCount.Value;
                }
                
                return result;
            }
        }

        public void SetCanAddRowsCount(int? count)
        {
            // Negative counts become 0 and null removes the cap. The change notification is raised
            // only when the stored cap changes, not when rows or MaxRow change.
            if(count != null && count < 0)
            {
                count = 0;
            }

            if (this._canAddRowsCount == count)
            {
                return;
            }

            this._canAddRowsCount = count;
            this.RaisePropertyChanged("CanAddRowsCount");
        }

        public void SetMaxRow(int maxrow)
        {
            // Not checked against the current rows; a value below the row count makes
            // CanAddRowsCount report 0 without removing any rows.
            this.MaxRow = maxrow;
        }

        /// <summary>
        /// 标识值变化
        /// </summary>
        /// <param name="currentRowItemParam">当前行参数对象</param>
        public void IdentityFlagValueChangedEventRegister(RowItemParam currentRowItemParam)
        {
            // Every handler is cleared first, so calling this again leaves no old handlers on
            // these params; only IsDuplication params get the duplicate check attached.
            this._currentRowItemParam = currentRowItemParam;
            foreach (var row in this.RowParams)
            {
                foreach (var pbItem in row.GetParamList())
                {
                    pbItem.UniqueParamBaseUIValueEventHandler = null;

                    if (pbItem.IsDuplication)
                    {
                        pbItem.UniqueParamBaseUIValueEventHandler = new Action<ParamBase>(UniqueParamBaseUIValueEvent);

                    }

                }
            }
        }

        /// <summary>
        /// 标识符被更改之后的事件
        /// </summary>
        /// <param name="newParamBase">行标识符　例如外线１</param>
        private void UniqueParamBaseUIValueEvent(ParamBase newParamBase)
        {
            // Ignores the change when no row is registered or the value is null. Only params found
            // in the registered row are checked, and their column index selects the same param in
            // every row.
            if (this._currentRowItemParam == null || newParamBase.CurrentValue == null)
            {
                return;
            }

            int paramIndex = this._currentRowItemParam.GetIndexInParams(newParamBase);

            if (paramIndex == -1)
            {
                return;
            }

            if (!newParamBase.IsDuplication)
            {
                newParamBase.ValidationResult.ErrorType = ErrorTypeEnum.Succeed;
                return;
            }

            // Blocks handled by TrunkingPrivateCallContactHelper use that helper's repeat check
            // instead of the scan below.
            if (TrunkingPrivateCallContactHelper.Instance.CanHandle(this.BlockID))
            {
                TrunkingPrivateCallContactHelper.Instance.CheckRepeat(this, this._currentRowItemParam, newParamBase);
                return;
            }

            foreach (RowItemParam rowParamItem in this.RowParams)
            {
                List<ParamBase> items = rowParamItem.GetParamList();
                ParamBase pbItem = items[paramIndex];

                // The changed param is skipped by UniqueId. Params with MPT1343 dial attach info
                // are compared by UiValue, params with other attach info are not compared, and the
                // rest are compared by the text of CurrentValue; the first match marks the change
                // as Exist.
                if (pbItem.UniqueId != newParamBase.UniqueId)
                {
                    if (pbItem.UiAttachInformation != null)
                    {
                        if ((pbItem.UiAttachInformation as MPT1343DialRuleAttachInfo) == null)
                        {
                            continue;
                        }

                        if (pbItem.UiValue.Equals(newParamBase.UiValue))
                        {
                            newParamBase.ValidationResult.ErrorType = ErrorTypeEnum.Exist;
                            return;
                        }

                        continue;
                    }

                    if (pbItem.CurrentValue.ToString() == newParamBase.CurrentValue.ToString())
                    {
                        newParamBase.ValidationResult.ErrorType = ErrorTypeEnum.Exist;
                        return;
                    }

                }
            }

            // No other row holds the value, so the change is marked Succeed.
            newParamBase.ValidationResult.ErrorType = ErrorTypeEnum.Succeed;
        }

        public List<ParamBase> GetAllBasicParams()
        {
            // Row params in row order, then the attached params; the query runs only at the ToList
            // at the end.
            var result = this.RowParams.SelectMany(a => a.GetParamList());

            if (this.AttachedData != null)
            {
                result = result.Concat(this.AttachedData);
            }

            return result.ToList();
        }
         
        public static List<TableParam> GetUseableTableParams(ICollection<TableParam> tables)  
        {
            // Keeps only tables that are not attached, in their input order.
            return tables.Where(a => !a.IsAttached).ToList();
        }

        public int GetMinRowCount()
        {
            //接入网许可~移动配置交换信息~呼叫接续信息~位置更新信息~准入控制判决 ~漫游限制~扩展业务许可~专用网号码表与移动用户号段~专用编码协议手&网优二选一~信号音维护~被叫域10 请注意:这些表可有0行
            if (this.BlockID == 32 || this.BlockID == 33 || this.BlockID == 34 || this.BlockID == 607 )
            {
                return 0;
            }

            // MinRowCount is reduced to 0 or 1: for example, 5 gives 1, while 0 or a negative
            // value gives 0.
            if (this.MinRowCount <= 0)
            {
                return 0;
            }
                      
            return 1;
        }
    }
}
