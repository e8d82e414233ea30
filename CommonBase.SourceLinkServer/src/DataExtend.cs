using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using CommonBase.BaseDefine;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using DotNet.Language;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// Extend the value of target param by value affect of other param. For example, If linkCode is 19001(control mode), then blockDefaultParamItem.UpBound may be 600s.
    /// And If linkCode is 19002, then blockDefaultParamItem.UpBound may be 300s.
    /// </summary>
    public class ParamValueExtend : DataExtendBase
    {
        public List<string> RamValues { get; set; }

        public List<string> UiValues { get; set; }

        private Dictionary<string, string> _values = new Dictionary<string, string>();

        private bool _affectByLanguageType;

        private LanguageType _currentLanguageType;

        public override CollectionDataBase GetExtendDatas(TemplateBase template, bool doFilter,
            TableParam targetTable = null, RowItemParam targetRow = null)
        {
            if (template == null)
            {
                throw new ArgumentNullException("GetExtendDatas Argument null!");
            }

            if (!ParseDataRight)
            {
                throw new ErrorCodeException(1179667, "GetExtendDatas NotParseData!");
            }

            //If UiValue is a language key, whole value depend on the CurrentLanguageType, If the CurrentType doesn't match the latest pasrse, update _values by ParseData
            if (_affectByLanguageType && LinkHelper.Instance.GetCurrentLanguageType() != _currentLanguageType)
            {
                // ParseDataRight is cleared first because ParseData returns early while it is set.
                ParseDataRight = false;
                ParseData(LinkItem);
            }

            if (!_values.Any())
            {
                return null;
            }
            // The collection wraps a copy of _values, so a filter that edits Values leaves this
            // cache intact.
            var dataCollection = new RamUiValueCollection(new Dictionary<string, string>(_values));
            if (!doFilter)
            {
                return dataCollection;
            }

            if (FilterItems == null || !FilterItems.Any())
            {
                return dataCollection;
            }

            foreach (var filterTemp in FilterItems)
            {
                filterTemp.FilterData(template, dataCollection);
            }

            return dataCollection;
        }

        /// <summary>
        /// Parse parameter value to judge is DataExend match controlledObject. Note: Convert ui Value to real value when _affectByLanguageType.
        /// </summary>
        public override void ParseData(SourceLinkItem linkItem)
        {
            if (ParseDataRight)
            {
                return;
            }

            if (linkItem == null || linkItem.ParamId == null)
            {
                ThrowParseDataError();
            }

            LinkItem = linkItem;
            // RamValues[i] pairs with UiValues[i], so both lists must have the same non-zero
            // length.
            if (RamValues == null || !RamValues.Any() || UiValues == null || RamValues.Count != UiValues.Count)
            {
                ThrowParseDataError();
            }

            _values.Clear();
            for (var i = 0; i < RamValues.Count; i++)
            {
                // A repeated ram value keeps its first label.
                if (!_values.ContainsKey(RamValues[i]))
                {
                    var uiValue = UiValues[i];
                    if (uiValue.StartsWith("@")) //It's a language key.
                    {
                        _affectByLanguageType = true;
                        // The '@' is stripped and the key is looked up. If the key is not found,
                        // the bare key is used as the label, e.g. "@Mode" with no entry gives
                        // "Mode".
                        uiValue = uiValue.Substring(1, uiValue.Length - 1);
                        var realValue = LanguagePackage.FindKey(uiValue);
                        if (realValue != null)
                        {
                            uiValue = realValue;
                        }
                    }
                    _values.Add(RamValues[i], uiValue);
                }
            }
            // The flag is never cleared in ParseData, so once a key has been seen, every later
            // language change causes a re-parse.
            if (_affectByLanguageType) //It's a language key.
            {
                _currentLanguageType = LinkHelper.Instance.GetCurrentLanguageType();
            }
            ParseDataRight = true;
        }

        private void ThrowParseDataError()
        {
            throw new ErrorCodeException(1179649, "ParamValueExtend ParseData error!");
        }

        private void ThrowGetExtendDataError()
        {
            throw new ErrorCodeException(1179650,
                "ParamValueExtend GetExtendData error!");
        }
    }

    /// <summary>
    /// Extend the rows of target table by value affect of other param. For example, If linkCode is 19001(control mode), then blockDefaultParamRowItems may be some MODE_AUTO rows.
    /// And If linkCode is 19002, then blockDefaultParamRowItems may be some MODE_TEST rows.
    /// </summary>
    public class RowExtend : DataExtendBase
    {                                                
        [XmlArrayItem(ElementName = "RowParamExtendItem", Type = typeof(RowParamExtendItem))]
        public List<RowParamExtendItem> RowParamExtendItems { get; set; }

        private bool _affectByLanguageType;

        private LanguageType _currentLanguageType;

        //cache
        private List<RowItemParam> _rows;

        /// <summary>
        /// <para>Two indications: SourceLinkType and blockId. </para>
        /// <para>1.Get SourceLinkType.   -->   2. Get ExtendDatas. Remember convert ui value to real value when _affectByLanguageType.</para>
        /// <para>3. Filter ExtendDatas.  -->   4. return ExtendDatas. </para>
        /// </summary>
        public override CollectionDataBase GetExtendDatas(TemplateBase template, bool doFilter,
            TableParam targetTable = null, RowItemParam targetRow = null)
        {
            if (template == null)
            {
                throw new ArgumentNullException("GetExtendDatas Argument null!");
            }

            if (!ParseDataRight)
            {
                throw new ErrorCodeException(1179667, "GetExtendDatas NotParseData!");
            }

            //If UiValue is a language key, whole value depend on the CurrentLanguageType, If the CurrentType doesn't match the latest pasrse, update _rows by ParseData
            if (_affectByLanguageType && LinkHelper.Instance.GetCurrentLanguageType() != _currentLanguageType)
            {
                // ParseDataRight is cleared so ParseData runs again. _rows is cleared so
                // InitExtendRows rebuilds the rows with the new labels.
                ParseDataRight = false;
                _rows = null; //Clear former cache rows.
                ParseData(LinkItem);
            }

            // Rows are built on first use because building them needs the template, which
            // ParseData does not get.
            if (_rows == null)
            {
                InitExtendRows(template);
            }


            if (!_rows.Any())
            {
                return null;
            }

            // Each call gets a new list, but the row objects are the cached ones. Filters that
            // remove rows do not shrink the cache, while changes to a row persist.
            var collection = new RowCollection(targetTable);
            collection.Rows.AddRange(_rows);
            if (!doFilter)
            {
                return collection;
            }

            if (FilterItems == null || !FilterItems.Any())
            {
                return collection;
            }

            foreach (var filterTemp in FilterItems)
            {
                filterTemp.FilterData(template, collection);
            }
            return collection;
        }

        /// <summary>
        /// Parse parameter value to judge is DataExend match controlledObject. Note: Convert ui Value to real value when _affectByLanguageType.
        /// </summary>
        public override void ParseData(SourceLinkItem linkItem)
        {
            if (ParseDataRight)
            {
                return;
            }
            if (linkItem == null || linkItem.BlockId == null)
            {
                ThrowParseDataError();
            }
            LinkItem = linkItem;

            var linkType = SourceLinkItemHelper.Instance.GetSourceLinkType(linkItem);
            // Only a RowLink link is accepted.
            if (linkType == null || linkType != SourceLinkType.RowLink)
            {
                ThrowParseDataError();
            }

            if (RowParamExtendItems == null || !RowParamExtendItems.Any())
            {
                ThrowParseDataError();
            }

            if (RowParamExtendItems.FirstOrDefault().RamValues == null ||
                !RowParamExtendItems.FirstOrDefault().RamValues.Any())
            {
                ThrowParseDataError();
            }

            // Every item must have the same number of ram values, and that number is the row
            // count. UiValues may be empty; otherwise it must have the same length.
            var valuesCount = RowParamExtendItems.FirstOrDefault().RamValues.Count;
            if (RowParamExtendItems.Exists(p => p.RamValues.Count != valuesCount))
            {
                ThrowParseDataError();
            }

            foreach (var rowTemp in RowParamExtendItems)
            {
                if (rowTemp.UiValues != null && rowTemp.UiValues.Any() && valuesCount != rowTemp.UiValues.Count)
                {
                    ThrowParseDataError();
                }
            }

            if (FilterItems != null)
            {
                // This extend's own filters are parsed here with the same link item.
                FilterItems.ForEach(p => p.ParseData(linkItem));
            }

            // The flag is set by GetRealValue while InitExtendRows runs, which is after ParseData,
            // so InitExtendRows records the language too.
            if (_affectByLanguageType) //It's a language key.
            {
                _currentLanguageType = LinkHelper.Instance.GetCurrentLanguageType();
            }
            ParseDataRight = true;
        }

        /// <summary>
        /// Unlike ParamValueExtend, a missing language key returns null rather than the bare key.
        /// </summary>
        private string GetRealValue(string value)
        {
            if (!value.StartsWith("@"))
            {
                return value;
            }
            _affectByLanguageType = true;
            return LanguagePackage.FindKey(value.Substring(1, value.Length - 1));
        }

        private void InitExtendRows(TemplateBase template)
        {
            var rows = new List<RowItemParam>();
            _currentLanguageType = LinkHelper.Instance.GetCurrentLanguageType();
            var tableDataTemplate = TemplateHelper.Instance.GetTableDataTemplate(template, LinkItem.BlockId.Value);
            if (tableDataTemplate == null)
            {
                ThrowParseDataError();
            }

            // Example: two items with three ram values each give three rows, and row 1 takes the
            // second ram value of each item.
            var countRows = RowParamExtendItems.FirstOrDefault().RamValues.Count;
            var paramValues = new Dictionary<int, Dictionary<string, string>>();
            foreach (var rowTemp in RowParamExtendItems)
            {
                // An item without a full set of labels gets no range, but its ram values are still
                // written into each row.
                if (rowTemp.UiValues == null || rowTemp.UiValues.Count != countRows)
                {
                    continue;
                }

                var sourceParam = tableDataTemplate.GetParamByParamId(rowTemp.ParamId);
                if (sourceParam == null)
                {
                    ThrowParseDataError();
                }

                // The range starts as a copy of the param's existing range. Add throws
                // ArgumentException if a ram value is already there or repeats, and
                // paramValues.Add throws when two items share a ParamId.
                var range = new Dictionary<string, string>(sourceParam.CollectionRange.Values);
                for (var i = 0; i < countRows; i++)
                {
                    var ramValue = GetRealValue(rowTemp.RamValues[i]);
                    // A null ram value aborts; a null label is stored as null.
                    if (ramValue == null)
                    {
                        ThrowParseDataError();
                    }

                    range.Add(ramValue, GetRealValue(rowTemp.UiValues[i]));
                }
                paramValues.Add(rowTemp.ParamId, range);
            }

            for (var i = 0; i < countRows; i++)
            {
                // Each row is a fresh copy built from the table data template.
                var row = new SourceRowItemParam(tableDataTemplate as SourceRowItemParam);
                foreach (var paramTemp in RowParamExtendItems)
                {
                    var attachParam = row.GetParamByParamId(paramTemp.ParamId);
                    if (paramValues.ContainsKey(paramTemp.ParamId))
                    {
                        attachParam.UiType = ParamUiType.MultiCoordinateValue;
                        attachParam.SetRange(paramValues[paramTemp.ParamId], true);
                    }
                    attachParam.SetRamValue(GetRealValue(paramTemp.RamValues[i]), false);
                }
                rows.Add(row);
            }
            // The cache is set only once every row is built, so a failed build is retried.
            _rows = rows;
        }

        private void ThrowParseDataError()
        {
            throw new ErrorCodeException(1179649, "RowExtend ParseData error!");
        }

        private void ThrowGetExtendDataError()
        {
            throw new ErrorCodeException(1179650, "RowExtend GetExtendData error!");
        }
    }

    public class RamUiValueCollection : CollectionDataBase
    {
        public RamUiValueCollection(Dictionary<string, string> values = null)
            : base(CollectionDataType.RamUiValue)
        {
            if (values == null)
            {
                Values = new Dictionary<string, string>();
                return;
            }
            // The passed dictionary is used as is, not copied.
            Values = values;
        }

        //(value,UiValue)
        public Dictionary<string, string> Values { get; set; }
    }

    public class RowCollection : CollectionDataBase
    {
        public RowCollection(TableParam table, List<RowItemParam> rows = null)
            : base(CollectionDataType.Row)
        {
            Table = table;
            if (rows == null)
            {
                Rows = new List<RowItemParam>();
                return;
            }
            // The passed list is used as is, so filters remove rows from it directly.
            Rows = rows;
        }

        public TableParam Table { get; private set; }

        public List<RowItemParam> Rows { get; private set; }
    }

    public class TableCollection : CollectionDataBase
    {
        public TableCollection(Table2dParam table2d, List<TableParam> tables = null)
            : base(CollectionDataType.Table)
        {
            Table2d = table2d;
            if (tables == null)
            {
                Tables = new List<TableParam>();
                return;
            }
            // The passed list is used as is, so filters remove tables from it directly.
            Tables = tables;
        }

        public Table2dParam Table2d { get; private set; }

        public List<TableParam> Tables { get; private set; }
    }

    public class RowParamExtendItem
    {
        public int ParamId { get; set; }

        public List<string> RamValues { get; set; }

        public List<string> UiValues { get; set; }
    }
}
