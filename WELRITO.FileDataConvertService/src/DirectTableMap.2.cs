/*
 * Maps a source table, or each sub-table of a two-dimensional table, into the business data by
 * copying every param as it stands rather than only the configured ones. Attach params go into one
 * group with an empty name, and each non-empty row goes into its own group. Names come from a
 * configured item matched by alias, or otherwise from the source alias, and values come from
 * DisplayValue. Each value then passes through switch normalization. That step uses static on/off
 * word sets and alias data loaded once from the first template seen, and finds the template
 * parameter by table alias and param name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataMapService;
using WELRITO.FileDataDefine;
using LanguageType = WELRITO.FileDataDefine.LanguageType;

namespace WELRITO.FileDataConvertService
{
    public class DirectTableMap : TableMapBase
    {
        [XmlArrayItem("AttachParamItem", typeof(AttachParamMapBase))]
        public List<AttachParamMapBase> AttachParamItems { get; set; }

        /// <summary>
        /// Used to rename row params and column headers. After the rows are copied, each item's
        /// MapRowParamData is called with the unfiltered source table.
        /// </summary>
        [XmlArrayItem("RowParamItem", typeof(RowParamMapBase))]
        public List<RowParamMapBase> RowParamItems { get; set; }

        public override void MapTableData(FileData fileData, FileBusinessData businessData,
            WELRITO.Data.BusinessData.TemplateBase template)
        {
            if (fileData == null || businessData == null)
            {
                return;
            }
            if (TableType == TableDataType.Common)
            {
                TableData sourceTable = FileDataHelper.Instance.GetTable(fileData, AliasEn, AliasCn);
                if (sourceTable == null)
                {
                    return;
                }
                // An unset destination alias falls back to the source alias and stays on this
                // instance for later calls.
                if (fileData.LanguageType == LanguageType.Chinese && DestAliasCn == null)
                {
                    DestAliasCn = sourceTable.Alias;
                }
                else if (LanguageType.English == fileData.LanguageType && DestAliasEn == null)
                {
                    DestAliasEn = sourceTable.Alias;
                }
                TableInformation destTableInfo = GetOrCreatTableInformation(businessData, fileData.LanguageType, null);
                if (destTableInfo == null)
                {
                    return;
                }
                destTableInfo.Display = sourceTable.Display;
                // Attach params are mapped before rows, and both use the same destination and
                // template.
                MapTableAttachParams(sourceTable, destTableInfo, fileData, template);
                MapTableRowParams(sourceTable, destTableInfo, fileData, template);
            }
            else if (TableType == TableDataType.TwoDimensional)
            {
                TableData2D table2D = FileDataHelper.Instance.GetTable2D(fileData, AliasEn, AliasCn);
                if (table2D == null)
                {
                    return;
                }
                if (fileData.LanguageType == LanguageType.Chinese && DestAliasCn == null)
                {
                    DestAliasCn = table2D.Alias;
                }
                else if (LanguageType.English == fileData.LanguageType && DestAliasEn == null)
                {
                    DestAliasEn = table2D.Alias;
                }
                Table2DInformation destTableInfo = GetOrCreatTable2DInformation(businessData, fileData.LanguageType);
                if (destTableInfo == null)
                {
                    return;
                }
                destTableInfo.Display = table2D.Display;
                if (destTableInfo.TablesData == null)
                {
                    destTableInfo.TablesData = new List<TableInformation>();
                }
                else
                {
                    // Sub-tables from an earlier call are dropped even when the source has none.
                    destTableInfo.TablesData.Clear();
                }
                if (table2D.Tables == null || !table2D.Tables.Any())
                {
                    return;
                }
                foreach (TableData sourceTable in table2D.Tables)
                {
                    TableInformation destTableInfo_2 = new TableInformation();
                    destTableInfo_2.Name = sourceTable.Alias;
                    destTableInfo.TablesData.Add(destTableInfo_2);
                    MapTableAttachParams(sourceTable, destTableInfo_2, fileData, template);
                    MapTableRowParams(sourceTable, destTableInfo_2, fileData, template);
                }
            }
        }

        #region Private Method

        /// <summary>
        /// Puts all source params into one group with an empty GroupName, replacing whatever
        /// AttachParams held. With no source params it returns before touching AttachParams.
        /// </summary>
        private void MapTableAttachParams(TableData sourceTable, TableInformation destTableInfo, FileData fileData, TemplateBase template)
        {
            if (!sourceTable.Params.Any() || destTableInfo == null)
            {
                return;
            }
            if (destTableInfo.AttachParams == null)
            {
                destTableInfo.AttachParams = new List<ParamGroupInformation>();
            }
            else
            {
                destTableInfo.AttachParams.Clear();
            }
            ParamGroupInformation destAttachParamGroup = new ParamGroupInformation();
            destAttachParamGroup.GroupName = string.Empty;
            destTableInfo.AttachParams.Add(destAttachParamGroup);
            // For each param the value is set first and the name resolved after. The name must be
            // in place before MapSwitchParamValue, which finds the template parameter by that
            // name.
            foreach (ParamData attachParam in sourceTable.Params)
            {
                ParamInformation destParam = new ParamInformation();
                destParam.Value = attachParam.DisplayValue;
                destAttachParamGroup.ParamsData.Add(destParam);
                AttachParamMapBase attachParamMap = this.GetAttachParamMapItem(AttachParamItems, attachParam.Alias, fileData.LanguageType);
                if (attachParamMap == null)
                {
                    destParam.Name = attachParam.Alias;
                }else
                {
                    destParam.Name = fileData.LanguageType == LanguageType.Chinese ? attachParamMap.DestAliasCn : attachParamMap.DestAliasEn;
                    // The matched item is called once for each matching source param, with the
                    // whole source table. An item whose alias matches two params therefore runs
                    // twice.
                    attachParamMap.MapAttachParamData(fileData, sourceTable, destTableInfo);
                }
                MapSwitchParamValue(destParam, fileData.LanguageType, template);
            }
        }

        /// <summary>
        /// Builds the column header first, then one group per row. Null or empty rows are skipped
        /// and add no group, so TableData can have fewer entries than the source has rows.
        /// </summary>
        private void MapTableRowParams(TableData sourceTable, TableInformation destTableInfo, FileData fileData, TemplateBase template)
        {
            MapTableColumnData(sourceTable, destTableInfo, fileData.LanguageType, template);
            foreach (List<ParamData> rowParams in sourceTable.Rows)
            {
                if (rowParams == null || !rowParams.Any())
                {
                    continue;
                }
                ParamGroupInformation destTableRowData = new ParamGroupInformation();
                destTableInfo.TableData.Add(destTableRowData);
                if (destTableRowData.ParamsData == null)
                {
                    destTableRowData.ParamsData = new List<ParamInformation>();
                }
                else
                {
                    destTableRowData.ParamsData.Clear();
                }
                foreach (ParamData rowParam in rowParams)
                {
                    ParamInformation destParam = new ParamInformation();
                    destParam.Value = rowParam.DisplayValue;
                    destTableRowData.ParamsData.Add(destParam);
                    RowParamMapBase rowParamMap = this.GetAttachParamMapItem(RowParamItems, rowParam.Alias, fileData.LanguageType);
                    if (rowParamMap == null)
                    {
                        destParam.Name = rowParam.Alias;
                    }
                    else
                    {
                        destParam.Name = fileData.LanguageType == LanguageType.Chinese ? rowParamMap.DestAliasCn : rowParamMap.DestAliasEn;
                    }
                    MapSwitchParamValue(destParam, fileData.LanguageType, template);
                }
            }
            // Row items run after every row is copied, each in list order, and get the source
            // table with all of its rows.
            if (RowParamItems != null && RowParamItems.Any())
            {
                foreach (RowParamMapBase rowParamItem in RowParamItems)
                {
                    rowParamItem.MapRowParamData(fileData, sourceTable, destTableInfo);
                }
            }
        }

        /// <summary>
        /// Header names come from ColumnNames when it has entries, otherwise from the aliases of
        /// the first row. Example: with no ColumnNames and a first row with aliases A and B, the
        /// result is two headers, A and B, unless a row item matches and renames them. A null first
        /// row gives no headers, and later rows are not tried.
        /// </summary>
        private void MapTableColumnData(TableData sourceTable, TableInformation destTableInfo, LanguageType languageType, TemplateBase template)
        {
            if (sourceTable == null || destTableInfo == null)
            {
                return;
            }
            if (sourceTable.ColumnNames != null && sourceTable.ColumnNames.Any())
            {
                foreach (string paramAlias in sourceTable.ColumnNames)
                {
                    ParamInformation destParam = new ParamInformation();
                    destTableInfo.TableColumnHeader.ParamsData.Add(destParam);
                    RowParamMapBase rowParamMap = this.GetAttachParamMapItem(RowParamItems, paramAlias, languageType);
                    if (rowParamMap == null)
                    {
                        destParam.Name = paramAlias;
                    }
                    else
                    {
                        destParam.Name = languageType == LanguageType.Chinese ? rowParamMap.DestAliasCn : rowParamMap.DestAliasEn;
                    }
                }
            }
            else if (sourceTable.Rows != null && sourceTable.Rows.Any() && sourceTable.Rows.FirstOrDefault() != null)
            {
                foreach (ParamData rowParam in sourceTable.Rows.FirstOrDefault())
                {
                    ParamInformation destParam = new ParamInformation();
                    destTableInfo.TableColumnHeader.ParamsData.Add(destParam);
                    RowParamMapBase rowParamMap = this.GetAttachParamMapItem(RowParamItems, rowParam.Alias, languageType);
                    if (rowParamMap == null)
                    {
                        destParam.Name = rowParam.Alias;
                    }
                    else
                    {
                        destParam.Name = languageType == LanguageType.Chinese ? rowParamMap.DestAliasCn : rowParamMap.DestAliasEn;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first item, in list order, whose AliasCn (for Chinese) or AliasEn
        /// (otherwise) contains the given alias. Returns null when none does or when the list is
        /// null or empty, and callers then keep the source alias. The ParamMapBase constraint lets
        /// both attach items and row items share this lookup.
        /// </summary>
        private T GetAttachParamMapItem<T>(List<T> attachParamItems, string paramAlias, LanguageType languageType) where T : ParamMapBase
        {
            if (attachParamItems == null || !attachParamItems.Any())
            {
                return null;
            }
            var findItem = attachParamItems.FirstOrDefault(p => languageType == LanguageType.Chinese ? p.AliasCn.Contains(paramAlias) : p.AliasEn.Contains(paramAlias));
            return findItem;
        }
        #endregion Private Method

        #region 参数为开关类型的数据处理

        //对于参数是开关值，保存在模板开关参数值中为On/Off，在文件数据中存储可能各种各样，需刷新为On/Off。
        private static bool _hadLoadSwitchParamValues = false;

        /// <summary>
        /// These sets are static, so every DirectTableMap instance shares them and they are filled
        /// once per process.
        /// </summary>
        private static System.Collections.Generic.SortedSet<string> _onValues = new System.Collections.Generic.SortedSet<string>();
        private static System.Collections.Generic.SortedSet<string> _offValues = new System.Collections.Generic.SortedSet<string>();

        /// <summary>
        /// Leaves the value unchanged unless it is a known on/off word and the template parameter
        /// found through the table and parameter aliases is a switch. In that case the value
        /// becomes the first word of the same polarity, in sorted order, that the parameter's UI
        /// values allow. If none of those words is allowed, the value is kept.
        /// </summary>
        private void MapSwitchParamValue(ParamInformation param, LanguageType languageType, TemplateBase template)
        {
            // The word sets and the template alias data load on the first call only. Templates
            // passed on later calls do not reload the alias data.
            LoadSwitchParamValues(template);
            // The sets use the default string comparer, which is case-sensitive. 'On' and 'ON' are
            // separate entries, and 'on' matches neither, so such a value is left as is.
            if (!_onValues.Contains(param.Value) && !_offValues.Contains(param.Value))
            {
                //不属于开关值相关的字符串，则直接返回
                return;
            }
            DataMapService.LanguageType dataMapLanType = GetDataMapLanguageType(languageType);
            // The table's destination alias in the file's language selects the template block, and
            // the param's mapped name then selects the parameter inside it. Any lookup that fails
            // leaves the value unchanged.
            string ctAliasName = DestAliasEn;
            if (languageType == LanguageType.Chinese)
            {
                ctAliasName = DestAliasCn;
            }
            int? blockId = AliasMapHelper.Instance.GetBlockId(ctAliasName, dataMapLanType, DataMapService.TemplateType.Param);
            if (blockId == null)
            {
                return;
            }
            int? paramId = AliasMapHelper.Instance.GetParamId(param.Name, dataMapLanType, DataMapService.TemplateType.Param, blockId, false);
            if (paramId == null)
            {
                return;
            }
            var paramBase = template.GetParamBase(paramId.Value, false);
            if (paramBase == null)
            {
                return;
            }
            // Only the Switch and smCheckBoxSwitch UI types are rewritten; any other parameter
            // keeps its file value.
            if (ParamUiType.Switch == paramBase.UiType || ParamUiType.smCheckBoxSwitch == paramBase.UiType)
            {
                // Example: the value '开启' for a switch whose UI values are On and Off. '开启' is an
                // on word, and the first on word found in the UI values is 'On', so the value
                // becomes 'On'. If the UI values contain no on word, '开启' is kept.
                bool checkOn = false; 
                if (_onValues.Contains(param.Value))
                {
                    checkOn = true;
                }
                var uiValues = paramBase.CollectionRange.GetUIDatas();
                string value = null;
                if(checkOn)
                {
                    value = _onValues.FirstOrDefault(p => uiValues.Contains(p));
                }
                else
                {
                    value = _offValues.FirstOrDefault(p => uiValues.Contains(p));
                }
                param.Value = value ?? param.Value;
            }
        }
        /// <summary>
        /// Fills both word sets and loads the template's alias data into AliasMapHelper, which the
        /// block and param id lookups rely on. The flag is set last and is never reset.
        /// </summary>
        private void LoadSwitchParamValues(TemplateBase template)
        {
            if (_hadLoadSwitchParamValues)
            {
                return;
            }
            _onValues.Add("On");
            _onValues.Add("ON");
            _onValues.Add("Enable");
            _onValues.Add("开启");
            _onValues.Add("勾选");

            _offValues.Add("Off");
            _offValues.Add("OFF");
            _offValues.Add("Disable");
            _offValues.Add("关闭");
            _offValues.Add("未勾选");

            AliasMapHelper.Instance.LoadTemplateAliasData(template);
            _hadLoadSwitchParamValues = true;
        }

        /// <summary>
        /// Every language other than Chinese maps to the Enlish member.
        /// </summary>
        private DataMapService.LanguageType GetDataMapLanguageType(LanguageType languageType)
        {
            if (languageType == LanguageType.Chinese)
            {
                return DataMapService.LanguageType.Chinese;
            }
            else
            {
                return DataMapService.LanguageType.Enlish;
            }
        }
        #endregion 参数为开关类型的数据处理
    }
}
