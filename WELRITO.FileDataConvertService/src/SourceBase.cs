/*
 * Holds the shared configuration and lookups for rules that read a value from the parsed file and
 * write it into destination parameters of the business data package. Source tables and columns are
 * chosen by language-specific aliases. GetSourceTable or GetSourceTable2D finds the table, and
 * GetSourceParamIndex finds the column from the first row or the first inner table. GetDestParams
 * expands one destination parameter into the matching cell of every row of its package table,
 * using the header position from GetDestParamIndex. SetDefaultValue writes the configured default
 * for the language, or else the source value at DefaultSourceIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;
using WELRITO.BusinessData;
using System.Xml.Serialization;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 参数源
    /// </summary>
    public abstract class SourceBase
    {
        /// <summary>
        /// 映射参数数据
        /// </summary>
        /// <param name="fileData">源数据</param>
        /// <param name="destParam">映射的参数</param>
        /// <param name="importData">参数所属的数据包(前端)</param>
        public abstract void MapSourceParamData(FileData fileData, ParamInformation destParam, ImportDataBase importData = null);

        /// <summary>
        /// 中文表头
        /// </summary>
        public List<string> SourceAliasCn { get; set; }

        /// <summary>
        /// 英文表头
        /// </summary>
        public List<string> SourceAliasEn { get; set; }

        /// <summary>
        /// 中文表格映射字段
        /// </summary>
        public string SourceTableAliasCn { get; set; }

        /// <summary>
        /// 英文表格映射字段
        /// </summary>
        public string SourceTableAliasEn { get; set; }

        /// <summary>
        /// 中文类型下的默认值
        /// </summary>
        public string DefaultValueCn { get; set; }

        /// <summary>
        /// 英文类型下的默认值
        /// </summary>
        public string DefaultValueEn { get; set; }

        /// <summary>
        /// 数据包中任意数据行无法映射上的数据参数时，使用缺省的数据行的数据对参数进行映射，未设置或超出范围时使用第一行
        /// </summary>
        public int? DefaultSourceIndex { get; set; }

        /// <summary>
        /// 源表格类型  0:一维表格，1：二维表格
        /// </summary>
        public TableDataType SourceTableType { get; set; }

        /// <summary>
        /// 根据配置获取对应的表格
        /// </summary>
        /// <param name="fileData"></param>
        /// <returns></returns>
        protected TableData GetSourceTable(FileData fileData)
        {
            // Only the alias for the file's language is used, and with that alias unset, or for
            // another language, the result is null. The first table whose alias matches exactly is
            // taken.
            TableData sourceTable = null;
            if (LanguageType.Chinese == fileData.LanguageType && !string.IsNullOrEmpty(SourceTableAliasCn))
            {
                sourceTable = fileData.Tables.FirstOrDefault(P => P.Alias == SourceTableAliasCn);
            }
            else if (LanguageType.English == fileData.LanguageType && !string.IsNullOrEmpty(SourceTableAliasEn))
            {
                sourceTable = fileData.Tables.FirstOrDefault(P => P.Alias == SourceTableAliasEn);
            }
            return sourceTable;
        }

        /// <summary>
        /// 根据配置获取对应的二维表格
        /// </summary>
        /// <param name="fileData"></param>
        /// <returns></returns>
        protected TableData2D GetSourceTable2D(FileData fileData)
        {
            // Uses the same selection as GetSourceTable, over the two-dimensional tables.
            TableData2D sourceTable = null;
            if (LanguageType.Chinese == fileData.LanguageType && !string.IsNullOrEmpty(SourceTableAliasCn))
            {
                sourceTable = fileData.Table2Ds.FirstOrDefault(P => P.Alias == SourceTableAliasCn);
            }
            else if (LanguageType.English == fileData.LanguageType && !string.IsNullOrEmpty(SourceTableAliasEn))
            {
                sourceTable = fileData.Table2Ds.FirstOrDefault(P => P.Alias == SourceTableAliasEn);
            }
            return sourceTable;
        }

        /// <summary>
        /// 根据源表格，配置及参数信息设置默认值
        /// </summary>
        /// <param name="sourceData"></param>
        /// <param name="destParams"></param>
        /// <param name="languageType"></param>
        protected void SetDefaultValue(DisplayBase sourceData, List<ParamInformation> destParams, LanguageType languageType)
        {
            // The order of preference is: the configured default for the language, which applies
            // even when sourceData is null; then the source value at DefaultSourceIndex; otherwise
            // destParams are left unchanged.
            if (destParams == null || !destParams.Any()) return;
            if (LanguageType.Chinese == languageType && !string.IsNullOrEmpty(DefaultValueCn))
            {
                destParams.ForEach(p => p.Value = DefaultValueCn);
                return;
            }
            else if (LanguageType.English == languageType && !string.IsNullOrEmpty(DefaultValueEn))
            {
                destParams.ForEach(p => p.Value = DefaultValueEn);
                return;
            }
            if (sourceData != null)
            {
                // sourceData is read as the table type named by SourceTableType, so callers pass a
                // source of that kind.
                if (SourceTableType == TableDataType.OneDimensional)
                {
                    TableData sourceTable = sourceData as TableData;
                    if (!sourceTable.Rows.Any()) return;
                    int sourceParamIndex = GetSourceParamIndex(sourceTable, languageType);
                    // For a flat table, a missing column leaves the values untouched. The
                    // two-dimensional branch passes a negative index on, where it selects the
                    // table alias.
                    if (sourceParamIndex < 0) return;
                    MapSourceParamValueAsDefaultSourceIndex(sourceTable, destParams, sourceParamIndex); 
                }
                else if(TableDataType.TwoDimensional == SourceTableType)
                {
                    TableData2D sourceTable2D = sourceData as TableData2D;
                    if (!sourceTable2D.Tables.Any()) return;
                    int sourceParamIndex = GetSourceParamIndex(sourceTable2D, languageType);
                    MapSourceParamValueAsDefaultSourceIndex(sourceTable2D, destParams, sourceParamIndex);
                }
            }
        }

        /// <summary>
        /// 获取目的参数集，数据包中的多行数据描述内的参数
        /// </summary>
        /// <param name="destParam"></param>
        /// <param name="importData"></param>
        /// <returns></returns>
        protected List<ParamInformation> GetDestParams(ParamInformation destParam, ImportDataBase importData)
        {
            // Always returns a list, which may be empty; callers treat an empty list as nothing to
            // map.
            var destParams = new List<ParamInformation>();
            if (destParam == null) return destParams;
            if (importData == null)
            {
                // Without a package table, the destination is just the given parameter.
                destParams.Add(destParam);
            }
            else if (importData is TableInformation)
            {
                // Collects every row's cell at the header column named like destParam. Each row is
                // a clone of the header, so a header position is the same position in every row.
                // Example: header [A, B, C] and destParam named B gives the second cell of each
                // row.
                int index = GetDestParamIndex(destParam, importData);
                TableInformation table = importData as TableInformation;
                if (index >= 0 && table.TableData != null)
                {
                    table.TableData.ForEach(p => destParams.Add(p.ParamsData[index]));
                }
            }
            else if (importData is Table2DInformation)
            {
                // The index comes from the first inner table's header and is reused for every
                // inner table. CommonTableMap builds each inner header from the same
                // RowParamItems.
                int index = GetDestParamIndex(destParam, importData);
                Table2DInformation table = importData as Table2DInformation;
                if (index >= 0 && table.TablesData != null)
                {
                    foreach (var t in table.TablesData)
                    {
                        t.TableData.ForEach(p => destParams.Add(p.ParamsData[index]));
                    }
                }
            }
            return destParams;
        }

        /// <summary>
        /// 获取目的参数信息在数据包的表头中的位置（NameIndex）
        /// </summary>
        /// <param name="destParam"></param>
        /// <param name="importData"></param>
        /// <returns></returns>
        protected int GetDestParamIndex(ParamInformation destParam, ImportDataBase importData)
        {
            // Returns -1 when no header is found or no header entry has destParam's name. Names
            // are compared exactly, and the first match wins.
            if (importData == null || destParam == null) return -1;
            TableInformation table = null;
            if (importData is TableInformation)
            {
                table = importData as TableInformation;
            }
            else if (importData is Table2DInformation)
            {
                Table2DInformation tables = importData as Table2DInformation;
                if (tables.TablesData != null && tables.TablesData.Any())
                {
                    // Only the first inner table's header is consulted.
                    table = tables.TablesData.FirstOrDefault();
                }
            }
            if (table == null ||
                table.TableColumnHeader == null || !table.TableColumnHeader.ParamsData.Any())
            {
                return -1;
            }
            return table.TableColumnHeader.ParamsData.FindIndex(p => p.Name == destParam.Name);
        }

        /// <summary>
        /// 根据默认表格索引值映射一维表格中的参数
        /// </summary>
        /// <param name="sourceTable"></param>
        /// <param name="destParams"></param>
        /// <param name="sourceParamIndex"></param>
        private void MapSourceParamValueAsDefaultSourceIndex(TableData sourceTable, List<ParamInformation> destParams, int sourceParamIndex)
        {
            if (!sourceTable.Rows.Any()) return;
            // An unset or out-of-range index is read as 0 for this table only. Example: index 5
            // with 3 rows picks row 0, and DefaultSourceIndex stays 5 for later calls.
            var defaultSourceIndex = DefaultSourceIndex.HasValue ? DefaultSourceIndex.Value : 0;
            if (defaultSourceIndex < 0 || defaultSourceIndex >= sourceTable.Rows.Count)
            {
                defaultSourceIndex = 0;
            }
            // The column value from the chosen row is written to every destination parameter.
            string defaultValue = sourceTable.Rows[defaultSourceIndex][sourceParamIndex].DisplayValue;
            destParams.ForEach(p => p.Value = defaultValue);
        }

        /// <summary>
        /// 根据默认表格索引值映射二维表格中的参数
        /// </summary>
        /// <param name="sourceTable2D"></param>
        /// <param name="destParams"></param>
        /// <param name="sourceParamIndex"></param>
        private void MapSourceParamValueAsDefaultSourceIndex(TableData2D sourceTable2D, List<ParamInformation> destParams, int sourceParamIndex)
        {
            if (!sourceTable2D.Tables.Any()) return;
            // An unset or out-of-range index falls back to the first inner table for this call
            // only, as in the flat overload.
            var defaultSourceIndex = DefaultSourceIndex.HasValue ? DefaultSourceIndex.Value : 0;
            if (defaultSourceIndex < 0 || defaultSourceIndex >= sourceTable2D.Tables.Count)
            {
                defaultSourceIndex = 0;
            }
            string defaultValue = null;
            // A negative column index means no column alias matched, so the inner table's alias
            // itself becomes the value.
            if (sourceParamIndex < 0)
            {
                defaultValue = sourceTable2D.Tables[defaultSourceIndex].Alias;
            }
            else
            {
                defaultValue = sourceTable2D.Tables[defaultSourceIndex].Params[sourceParamIndex].DisplayValue;
            }
            destParams.ForEach(p => p.Value = defaultValue);
        }

        /// <summary>
        /// 获取表头(表格参数)在源数据表头(表格参数)中的位置（NameIndex）
        /// </summary>
        /// <param name="sourceData"></param>
        /// <param name="languageType"></param>
        /// <returns></returns>
        protected int GetSourceParamIndex(DisplayBase sourceData, LanguageType languageType)
        {
            // Only the alias list for the given language is used, and if it is unset or empty no
            // column is found.
            List<string> sourceParamAlias = null;
            if (languageType == LanguageType.Chinese)
            {
                sourceParamAlias = SourceAliasCn;
            }
            else if (LanguageType.English == languageType)
            {
                sourceParamAlias = SourceAliasEn;
            }
            if (sourceParamAlias == null || !sourceParamAlias.Any()) return -1;
            List<ParamData> pds = null;
            // The column position is read from the first row, or from the first inner table's
            // params, and that position is then used for every row or table.
            if (SourceTableType == TableDataType.OneDimensional)
            {
                TableData table = sourceData as TableData;
                if (table.Rows != null && table.Rows.Any())
                {
                    pds = table.Rows.FirstOrDefault();
                }
            }
            else if (TableDataType.TwoDimensional == this.SourceTableType)
            {
                TableData2D table = sourceData as TableData2D;
                if (table.Tables != null && table.Tables.Any())
                {
                    pds = table.Tables.FirstOrDefault().Params;
                }
            }
            if (pds == null || !pds.Any()) return -1;

            // The first source param in source order whose alias appears anywhere in the list
            // wins, so the list's own order does not rank the aliases. Example: aliases [A, B]
            // against a row [B, A] give index 0.
            ParamData pd = pds.FirstOrDefault(p => sourceParamAlias.Contains(p.Alias));
            if (pd == null) return -1;
            return pds.IndexOf(pd);
        }
    }
}
