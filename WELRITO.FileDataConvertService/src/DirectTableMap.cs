/*
 * Converts one configured source table from the file data into the business data's table
 * structures. A one-dimensional table maps to a single TableInformation. A two-dimensional table
 * rebuilds its list of sub-tables, one per source sub-table. For each table, attached parameters
 * are copied first, then column headers and rows. AttachParamItems and RowParamItems rename
 * matching parameters, and their own mapping logic is run. Every copied value also passes through
 * MapSwitchParamValue. That method rewrites on/off style words to the wording the template offers,
 * using word sets held in static fields and filled once for the whole process.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataMapService;
using WELRITO.FileDataDefine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using LanguageType = WELRITO.FileDataDefine.LanguageType;

namespace WELRITO.FileDataConvertService
{
    public class DirectTableMap : TableMapBase
    {
        /// <summary>
        /// 附加参数项
        /// </summary>
        [XmlArrayItem(ElementName = "AttachParamItem", Type = typeof(AttachParamMapBase))]
        public List<AttachParamMapBase> AttachParamItems { get; set; }

        /// <summary>
        /// 行参数项
        /// </summary>
        [XmlArrayItem(ElementName = "RowParamItem", Type = typeof(RowParamMapBase))]
        public List<RowParamMapBase> RowParamItems { get; set; }

        #region Functions
        /// <summary>
        /// A table type other than one- or two-dimensional maps nothing.
        /// </summary>
        public override void MapTableData(FileData fileData, FileBusinessData businessData, TemplateBase template)
        {
            if (fileData == null ||businessData == null)
            {
                return;
            }
            if (TableDataType.OneDimensional == TableType)
            {
                TableData sourceTable = FileDataHelper.Instance.GetTable(fileData, AliasEn, AliasCn);
                if (sourceTable == null)
                {
                    return;
                }
                // When no destination alias is configured, the source table's alias is written
                // into this mapper's property. Later calls therefore keep the alias from the first
                // table seen.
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
                // The destination takes the source table's Display value.
                destTableInfo.Display = sourceTable.Display;
                // Attached parameters are mapped before rows. Each step writes its own part of
                // destTableInfo.
                MapTableAttachParams(sourceTable, destTableInfo, fileData, template);//附属报表参数转换
                MapTableRowParams(sourceTable, destTableInfo, fileData, template);//各行报表参数转换
            }
            else if (TableDataType.TwoDimensional == TableType)
            {
                TableData2D sourceTable2D = FileDataHelper.Instance.GetTable2D(fileData, AliasEn, AliasCn);
                if (sourceTable2D == null)
                {
                    return;
                }
                if (fileData.LanguageType == LanguageType.Chinese && DestAliasCn == null)
                {
                    DestAliasCn = sourceTable2D.Alias;
                }
                else if (LanguageType.English == fileData.LanguageType && DestAliasEn == null)
                {
                    DestAliasEn = sourceTable2D.Alias;
                }
                Table2DInformation destTable2DInfo = GetOrCreatTable2DInformation(businessData, fileData.LanguageType);
                if (destTable2DInfo == null)
                {
                    return;
                }
                destTable2DInfo.Display = sourceTable2D.Display;
                // Sub-tables are rebuilt from scratch on each call rather than merged.
                if (destTable2DInfo.TablesData == null)
                {
                    destTable2DInfo.TablesData = new List<TableInformation>();
                }
                else
                {
                    destTable2DInfo.TablesData.Clear();
                }
                // The list is already cleared at this point, so a source with no sub-tables leaves
                // the destination with none.
                if (sourceTable2D.Tables == null || !sourceTable2D.Tables.Any())
                {
                    return;
                }
                foreach (TableData sourceTable in sourceTable2D.Tables)
                {
                    TableInformation destTableInfo = new TableInformation();
                    // Each sub-table is named by its source alias.
                    destTableInfo.Name = sourceTable.Alias;
                    destTable2DInfo.TablesData.Add(destTableInfo);
                    MapTableAttachParams(sourceTable, destTableInfo, fileData, template);//附属报表参数转换
                    MapTableRowParams(sourceTable, destTableInfo, fileData, template);//各行报表参数转换
                }
            }
        }

        /// <summary>
        /// 报表附加属性转换
        /// </summary>
        /// <param name="sourceTable"></param>
        /// <param name="destTableInfo"></param>
        /// <param name="fileData"></param>
        /// <param name="template"></param>
        private void MapTableAttachParams(TableData sourceTable, TableInformation destTableInfo, FileData fileData, TemplateBase template)
        {
            // With no source parameters, the destination's existing attached parameters are left
            // as they are.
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
                // Clearing stops groups from piling up when the same table is mapped again.
                destTableInfo.AttachParams.Clear();
            }
            ParamGroupInformation paramsData = new ParamGroupInformation();
            paramsData.GroupName = string.Empty;
            destTableInfo.AttachParams.Add(paramsData);

            // Each source parameter yields exactly one destination parameter, in source order. The
            // value is copied before the name is set.
            foreach (ParamData sourceParam in sourceTable.Params)
            {
                ParamInformation paramInfo = new ParamInformation();
                paramInfo.Value = sourceParam.DisplayValue;
                paramsData.ParamsData.Add(paramInfo);
                // The mapper is found by the source alias in the language's alias list. The first
                // match in AttachParamItems wins.
                AttachParamMapBase paramMapItem = GetAttachParamMapItem<AttachParamMapBase>(AttachParamItems, sourceParam.Alias, fileData.LanguageType);
                if (paramMapItem == null)//如果没有定义参数映射，转换后参数名取FileData中原来的参数名，参数数量不变
                {
                    paramInfo.Name = sourceParam.Alias;
                }
                else
                {
                    // A matched parameter is renamed to the mapper's destination alias for the
                    // language. Chinese uses the Chinese alias; any other language uses the
                    // English one.
                    paramInfo.Name = fileData.LanguageType == LanguageType.Chinese ? paramMapItem.DestAliasCn : paramMapItem.DestAliasEn;
                    // The mapper gets the whole source table and destination table, and runs once
                    // for each source parameter it matched.
                    paramMapItem.MapAttachParamData(fileData, sourceTable, destTableInfo);
                }
                // This must follow naming, because the switch lookup finds the template parameter
                // by param.Name.
                MapSwitchParamValue(paramInfo, fileData.LanguageType, template);
            }
        }

        /// <summary>
        /// 转换表格的行参数
        /// </summary>
        /// <param name="sourceTable"></param>
        /// <param name="destTableInfo"></param>
        /// <param name="fileData"></param>
        /// <param name="template"></param>
        private void MapTableRowParams(TableData sourceTable, TableInformation destTableInfo, FileData fileData, TemplateBase template)
        {
            //添加报表列头
            MapTableColumnData(sourceTable, destTableInfo, fileData.LanguageType,template);

            //生成报表行
            foreach (List<ParamData> sourceRowParams in sourceTable.Rows)//逐行生成转换后表格数据
            {
                // Null or empty source rows are skipped. The destination can then have fewer rows
                // than the source, and a row mapper that needs equal counts, such as
                // CommonRowParamMap, will do nothing.
                if (sourceRowParams != null && sourceRowParams.Any())
                {
                    ParamGroupInformation destRowParams = new ParamGroupInformation();
                    // Rows are appended; TableData is not cleared here.
                    destTableInfo.TableData.Add(destRowParams);
                    if (destRowParams.ParamsData == null)
                    {
                        destRowParams.ParamsData = new List<ParamInformation>();
                    }
                    else
                    {
                        destRowParams.ParamsData.Clear();
                    }

                    // Each cell is copied with its display value and renamed by the first matching
                    // RowParamItems entry. Otherwise it keeps its source alias, so the row width
                    // never changes.
                    foreach (ParamData rowParam in sourceRowParams)//生成行参数
                    {
                        ParamInformation paramInfo = new ParamInformation();
                        paramInfo.Value = rowParam.DisplayValue;
                        destRowParams.ParamsData.Add(paramInfo);//记录行数据信息
                        RowParamMapBase rowParamMapItem = GetAttachParamMapItem<RowParamMapBase>(RowParamItems, rowParam.Alias, fileData.LanguageType);
                        if (rowParamMapItem == null)//如果没有定义参数映射，转换后参数名取FileData中原来的参数名，参数数量不变
                        {
                            paramInfo.Name = rowParam.Alias;
                        }
                        else
                        {
                            paramInfo.Name = fileData.LanguageType == LanguageType.Chinese ? rowParamMapItem.DestAliasCn: rowParamMapItem.DestAliasEn;
                        }
                        MapSwitchParamValue(paramInfo, fileData.LanguageType, template);
                    }
                }
            }

            // The row mappers run only after every row exists, in list order, each across the
            // whole table. A later mapper can overwrite values written by an earlier one.
            if (RowParamItems != null && RowParamItems.Any())//自定义参数处理
            {
                foreach (RowParamMapBase paramItemMap in RowParamItems)
                {
                    paramItemMap.MapRowParamData(fileData, sourceTable, destTableInfo);
                }
            }
        }

        /// <summary>
        /// 生成表格的列头数据
        /// </summary>
        /// <param name="sourceTable"></param>
        /// <param name="destTableInfo"></param>
        /// <param name="languageType"></param>
        private void MapTableColumnData(TableData sourceTable, TableInformation destTableInfo, LanguageType languageType, TemplateBase template)
        {
            // Column headers are appended to TableColumnHeader, which is not cleared here.
            if (sourceTable == null || destTableInfo == null)
            {
                return;
            }
            // Headers come from the explicit ColumnNames when present, otherwise from the aliases
            // of the first row. With neither, no headers are added. Names are renamed by
            // RowParamItems in the same way as row cells.
            if (sourceTable.ColumnNames != null && sourceTable.ColumnNames.Any())//采用转换后的列头数据
            {
                foreach (string destColumnData in sourceTable.ColumnNames)
                {
                    ParamInformation paramInfo = new ParamInformation();
                    destTableInfo.TableColumnHeader.ParamsData.Add(paramInfo);
                    RowParamMapBase rowParamMapItem = GetAttachParamMapItem<RowParamMapBase>(RowParamItems, destColumnData, languageType);
                    if (rowParamMapItem == null)//如果没有定义参数映射，转换后参数名取FileData中原来的参数名，参数数量不变
                    {
                        paramInfo.Name = destColumnData;
                    }
                    else
                    {
                        paramInfo.Name = languageType == LanguageType.Chinese ? rowParamMapItem.DestAliasCn : rowParamMapItem.DestAliasEn;
                    }
                }
            }
            else if (sourceTable.Rows != null && sourceTable.Rows.Any() && sourceTable.Rows.FirstOrDefault() != null)//采用行数据的第一行的别名,否则取空
            {
                foreach (ParamData rowParam in sourceTable.Rows.FirstOrDefault())
                {
                    ParamInformation paramInfo = new ParamInformation();
                    destTableInfo.TableColumnHeader.ParamsData.Add(paramInfo);
                    RowParamMapBase rowParamMapItem = GetAttachParamMapItem<RowParamMapBase>(RowParamItems, rowParam.Alias, languageType);
                    if (rowParamMapItem == null)//如果没有定义参数映射，转换后参数名取FileData中原来的参数名，参数数量不变
                    {
                        paramInfo.Name = rowParam.Alias;
                    }
                    else
                    {
                        paramInfo.Name = languageType == LanguageType.Chinese ? rowParamMapItem.DestAliasCn : rowParamMapItem.DestAliasEn;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first item whose alias list for the language contains the alias, or null for
        /// a null or empty list. Example: alias "Temp" with items whose AliasEn lists are ["X"] and
        /// ["Temp","T"] returns the second item. Any language other than Chinese checks AliasEn.
        /// </summary>
        private T GetAttachParamMapItem<T>(List<T> attachParamItems, string paramAlias, LanguageType languageType) where T : ParamMapBase
        {
            if (attachParamItems == null || !attachParamItems.Any())
            {
                return default(T);
            }
            return attachParamItems.FirstOrDefault(p => languageType == LanguageType.Chinese ? p.AliasCn.Contains(paramAlias) : p.AliasEn.Contains(paramAlias));
        }

        /// <summary>
        /// These statics are shared by every DirectTableMap instance and filled at most once per
        /// process.
        /// </summary>
        private static bool _hadLoadSwitchParamValues = false;
        /// <summary>
        /// SortedSet orders words with the default string comparer, and that order decides which
        /// word is picked in MapSwitchParamValue.
        /// </summary>
        private static SortedSet<string> _onValues = new SortedSet<string>();
        private static SortedSet<string> _offValues = new SortedSet<string>();

        /// <summary>
        /// 根据模板中的开关量选项，转换开关参数值
        /// </summary>
        /// <param name="param">参数值</param>
        /// <param name="template">模板</param>
        private void MapSwitchParamValue(ParamInformation param, LanguageType languageType, TemplateBase template)
        {
            // Only the first call loads a template's aliases through this path; templates passed
            // in later calls are not loaded here.
            LoadSwitchParamValues(template);
            // Values that are neither on-words nor off-words return at once, before any id lookup.
            if (!_onValues.Contains(param.Value) && !_offValues.Contains(param.Value))
            {
                return;
            }
            DataMapService.LanguageType dataMapLanguageType = GetDataMapLanguageType(languageType);
            // The block is found by this table mapper's own destination alias, and the parameter
            // by param.Name within that block. Both lookups use TemplateType.None.
            string destAlias = DestAliasEn;
            if (languageType == LanguageType.Chinese)
            {
                destAlias = DestAliasCn;
            }
            int? blockUuid = AliasMapHelper.Instance.GetBlockId(destAlias, dataMapLanguageType, TemplateType.None);
            if (!blockUuid.HasValue)
            {
                return;
            }
            int? paramUuid = AliasMapHelper.Instance.GetParamId(param.Name, dataMapLanguageType, TemplateType.None, blockUuid);
            if (!paramUuid.HasValue)
            {
                return;
            }
            ParamBase paramBase = template.GetParamBase(paramUuid.Value);
            if (paramBase == null)
            {
                return;
            }
            // Only combobox parameters are rewritten. The value becomes the first word of the same
            // on/off list, in the set's sort order, that the template offers. If the template
            // offers none, the value is kept.
            if (ParamUiType.UiIntRangesComboxType == paramBase.UiType || ParamUiType.UiStringRangesCanEditType == paramBase.UiType)
            {
                bool isOnParam = false;
                if (_onValues.Contains(param.Value))
                {
                    isOnParam = true;
                }
                // The combobox's offered UI values are the candidates for the rewritten value.
                var uiValues = paramBase.CollectionRange.GetUIDatas();
                string destParamUIValue = null;
                if (isOnParam)
                {
                    // Takes the first on-word, in sort order, that the template offers. Example:
                    // if the template offers "ON" and "Enable", "Enable" is picked, because it
                    // sorts before "ON".
                    destParamUIValue = _onValues.FirstOrDefault(p => uiValues.Contains(p));
                }
                else
                {
                    destParamUIValue = _offValues.FirstOrDefault(p => uiValues.Contains(p));
                }
                param.Value = destParamUIValue ?? param.Value;
            }
        }

        /// <summary>
        /// 获取开关量的UI值
        /// </summary>
        private void LoadSwitchParamValues(TemplateBase template)
        {
            // The flag is set only after both sets are filled. Calls after the first do nothing.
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
            // The template given on this first call is also loaded into the shared AliasMapHelper.
            AliasMapHelper.Instance.LoadTemplateAliasData(template);
            _hadLoadSwitchParamValues = true;
        }

        /// <summary>
        /// 获取分析语言类型
        /// </summary>
        /// <param name="languageType">文件数据分析语言类型</param>
        /// <returns></returns>
        private DataMapService.LanguageType GetDataMapLanguageType(FileDataDefine.LanguageType languageType)
        {
            // Every language other than Chinese maps to English.
            if (languageType == FileDataDefine.LanguageType.Chinese)
            {
                return DataMapService.LanguageType.Chinese;
            }
            return DataMapService.LanguageType.English;
        }
        #endregion
    }
}
