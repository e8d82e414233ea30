/*
 * Fills one parameter column in every row of a destination table. Each row's own index parameter
 * picks the source entry to copy from. When TableType is one-dimensional that entry is a row of a
 * flat source table; when it is two-dimensional it is a sub-table of a 2D source. The source
 * table, source parameter, destination parameter and index parameter are all found by alias for
 * the file's language. Their column positions come from the first row and are reused for every
 * row. Rows that cannot be matched keep the language-specific default value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.FileDataDefine;
using WELRITO.ErrorService;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 根据源参数索引指向的源表，以列为维度映射到目标行，如果未找到索引参数对应的参数，则设置为默认值
    /// </summary>
    public class RowSourceIndexMap : RowParamMapBase
    {
        #region 属性

        /// <summary>
        /// 将整个TCP的一列按行映射到一个目标一行上
        /// </summary>
        public string SourceTableAliasCn { get; set; }

        /// <summary>
        /// English alias matched against the Alias of fileData.Tables or Table2Ds when the file
        /// language is English; the Cn variant is used for Chinese.
        /// </summary>
        public string SourceTableAliasEn { get; set; }

        /// <summary>
        /// Name of the destination parameter that holds each row's index value, used in Chinese
        /// mode.
        /// </summary>
        public string DestIndexParamAliasCn { get; set; }

        public string DestIndexParamAliasEn { get; set; }

        /// <summary>
        /// Value written to the destination parameter whenever no source value can be copied, in
        /// Chinese mode.
        /// </summary>
        public string DefaultValueCn { get; set; }

        public string DefaultValueEn { get; set; }

        /// <summary>
        /// 索引参数中记录的起始值
        /// </summary>
        public int StartIndex { get; set; }

        /// <summary>
        /// Chooses which branch of MapRowParamData runs; the constructor sets it to OneDimensional.
        /// </summary>
        public TableDataType TableType { get; set; }

        #endregion

        public override void MapRowParamData(FileData fileData, TableData tableData, TableInformation destTableInfo)
        {
            // Exits without writing defaults, because there are no rows to fill.
            if (tableData == null || destTableInfo == null || !destTableInfo.TableData.Any())
            {
                return;
            }

            if (TableDataType.OneDimensional == TableType)
            {
                TableData sourceTable = GetSourceTable(fileData);
                if (sourceTable == null || !sourceTable.Rows.Any())
                {
                    // A missing or empty source table still gives every row the default value, so
                    // no stale value survives.
                    SetAllRowDefaultValue(destTableInfo, fileData.LanguageType);
                    return;
                }

                // Each of these indices is taken from the first row of its table and later applied
                // to every row.
                int sourceParamIndex = GetSourceParamIndex(sourceTable, fileData.LanguageType);
                int destParamIndex = GetDestParamIndex(destTableInfo, fileData.LanguageType);
                int destIndexParamIndex = GetDestIndexParamIndexs(destTableInfo, fileData.LanguageType);

                // Without the destination parameter there is nowhere to write, so even defaults
                // are skipped.
                if (destParamIndex < 0)
                {
                    return;
                }

                // In the flat case both the source column and the index column are required; if
                // either is missing, all rows get the default.
                if (sourceParamIndex < 0 || destIndexParamIndex < 0)
                {
                    SetAllRowDefaultValue(destTableInfo, fileData.LanguageType);
                    return;
                }

                foreach (var row in destTableInfo.TableData)
                {
                    MapSourceParamValue(sourceTable, row, sourceParamIndex, destParamIndex, destIndexParamIndex, fileData.LanguageType);
                }
            }
            else if (TableDataType.TwoDimensional == TableType)
            {
                TableData2D sourceTable2D = GetSourceTable2D(fileData);
                if (sourceTable2D == null || !sourceTable2D.Tables.Any())
                {
                    SetAllRowDefaultValue(destTableInfo, fileData.LanguageType);
                    return;
                }

                // Here -1 is allowed for the source parameter: MapSourceParamValue then copies the
                // sub-table's alias instead of a parameter value.
                int sourceParamIndex = GetSourceParamIndex(sourceTable2D, fileData.LanguageType);
                int destParamIndex = GetDestParamIndex(destTableInfo, fileData.LanguageType);
                int destIndexParamIndex = GetDestIndexParamIndexs(destTableInfo, fileData.LanguageType);

                if (destParamIndex < 0)
                {
                    return;
                }

                // Only a missing index parameter forces defaults in the 2D case.
                if (destIndexParamIndex < 0)
                {
                    SetAllRowDefaultValue(destTableInfo, fileData.LanguageType);
                    return;
                }

                foreach (var row in destTableInfo.TableData)
                {
                    MapSourceParamValue(sourceTable2D, row, sourceParamIndex, destParamIndex, destIndexParamIndex, fileData.LanguageType);
                }
            }
        }

        public RowSourceIndexMap()
        {
            TableType = TableDataType.OneDimensional;
        }

        /// <summary>
        /// Finds the destination parameter by name in the first row only, then writes the default
        /// at that position in every row. If the language is neither Chinese nor English, or the
        /// alias is empty, nothing is written.
        /// </summary>
        private void SetAllRowDefaultValue(TableInformation tableInfo, LanguageType languageType)
        {
            if (tableInfo == null || !tableInfo.TableData.Any())
            {
                return;
            }

            ParamInformation destParam = null;

            if (languageType == LanguageType.Chinese && !string.IsNullOrEmpty(this.DestAliasCn))
            {
                destParam = tableInfo.TableData.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Name == DestAliasCn);
            }
            else if (LanguageType.English == languageType && !string.IsNullOrEmpty(this.DestAliasEn))
            {
                destParam = tableInfo.TableData.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Name == DestAliasEn);
            }

            if (destParam == null)
            {
                return;
            }

            // The position is reused for every row, so each row must list its parameters in the
            // same order as the first row.
            int destParamIndex = tableInfo.TableData.FirstOrDefault().ParamsData.IndexOf(destParam);

            foreach (var row in tableInfo.TableData)
            {
                destParam = row.ParamsData[destParamIndex];
                if (languageType == LanguageType.Chinese)
                {
                    destParam.Value = DefaultValueCn;
                }
                else if (LanguageType.English == languageType)
                {
                    destParam.Value = DefaultValueEn;
                }
            }
        }

        /// <summary>
        /// Sets the default on a single row, looking the destination parameter up by name within
        /// that row rather than by a shared position.
        /// </summary>
        private void SetRowDefaultValue(ParamGroupInformation rowInfo, LanguageType languageType)
        {
            if (rowInfo == null || !rowInfo.ParamsData.Any())
            {
                return;
            }

            ParamInformation destParam = null;

            if (languageType == LanguageType.Chinese && !string.IsNullOrEmpty(this.DestAliasCn))
            {
                destParam = rowInfo.ParamsData.FirstOrDefault(p => p.Name == DestAliasCn);
            }
            else if (LanguageType.English == languageType && !string.IsNullOrEmpty(this.DestAliasEn))
            {
                destParam = rowInfo.ParamsData.FirstOrDefault(p => p.Name == DestAliasEn);
            }

            if (destParam == null)
            {
                return;
            }

            if (languageType == LanguageType.Chinese)
            {
                destParam.Value = DefaultValueCn;
            }
            else if (LanguageType.English == languageType)
            {
                destParam.Value = DefaultValueEn;
            }
        }

        /// <summary>
        /// Returns the first table whose alias matches for the file's language, or null when none
        /// matches or the language is neither Chinese nor English.
        /// </summary>
        private TableData GetSourceTable(FileData fileData)
        {
            TableData sourceTable = null;

            if (fileData.LanguageType == LanguageType.Chinese)
            {
                sourceTable = fileData.Tables.FirstOrDefault(P => P.Alias == SourceTableAliasCn);
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                sourceTable = fileData.Tables.FirstOrDefault(P => P.Alias == SourceTableAliasEn);
            }

            return sourceTable;
        }

        private TableData2D GetSourceTable2D(FileData fileData)
        {
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                return fileData.Table2Ds.FirstOrDefault(P => P.Alias == SourceTableAliasCn);
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                return fileData.Table2Ds.FirstOrDefault(P => P.Alias == SourceTableAliasEn);
            }

            return null;
        }

        /// <summary>
        /// Needs at least one source row; the caller checks this first. Picks the first parameter
        /// of the first row whose alias is contained in AliasCn or AliasEn, and returns its
        /// position, or -1.
        /// </summary>
        private int GetSourceParamIndex(TableData sourceTable, LanguageType languageType)
        {
            ParamData sourceParam = null;
            List<ParamData> sourceRow = sourceTable.Rows.FirstOrDefault();

            if (languageType == LanguageType.Chinese)
            {
                sourceParam = sourceRow.FirstOrDefault(p => this.AliasCn.Contains(p.Alias));

            }
            else if (LanguageType.English == languageType)
            {
                sourceParam = sourceRow.FirstOrDefault(p => this.AliasEn.Contains(p.Alias));
            }

            if (sourceParam == null)
            {
                return -1;
            }

            return sourceRow.IndexOf(sourceParam);
        }

        private int GetDestParamIndex(TableInformation destTable, LanguageType languageType)
        {
            ParamInformation destParam = null;
            // Assumes the destination table has rows; MapRowParamData exits early when it does
            // not.
            List<ParamInformation> row = destTable.TableData.FirstOrDefault().ParamsData;

            if (languageType == LanguageType.Chinese)
            {
                destParam = row.FirstOrDefault(p => this.DestAliasCn == p.Name);
            }
            else if (LanguageType.English == languageType)
            {
                destParam = row.FirstOrDefault(p => this.DestAliasEn == p.Name);
            }

            if (destParam == null)
            {
                return -1;
            }

            return row.IndexOf(destParam);
        }

        /// <summary>
        /// Unlike the other lookups, any language other than Chinese falls back to the English
        /// alias here.
        /// </summary>
        private int GetDestIndexParamIndexs(TableInformation destTable, LanguageType languageType)
        {
            List<ParamInformation> row = destTable.TableData.FirstOrDefault().ParamsData;
            string destIndexParamAlias = null;

            if (languageType == LanguageType.Chinese)
            {
                destIndexParamAlias = DestIndexParamAliasCn;
            }
            else
            {
                destIndexParamAlias = DestIndexParamAliasEn;
            }

            ParamInformation destIndexParam = row.FirstOrDefault(p => destIndexParamAlias == p.Name);

            if (destIndexParam == null)
            {
                return -1;
            }

            return row.IndexOf(destIndexParam);
        }

        private int GetSourceParamIndex(TableData2D sourceTable2D, LanguageType languageType)
        {
            // An absent or empty alias set returns -1 at once. The 2D mapper reads -1 as "copy the
            // sub-table alias".
            if ((languageType == LanguageType.Chinese && (this.AliasCn == null || !this.AliasCn.Any()))
                || (LanguageType.English == languageType && (this.AliasEn == null || !this.AliasEn.Any())))
            {
                return -1;
            }

            ParamData sourceParam = null;
            // Positions come from the first sub-table's Params, so every sub-table must order its
            // parameters the same way.
            List<ParamData> sourceRow = sourceTable2D.Tables.FirstOrDefault().Params;

            if (languageType == LanguageType.Chinese)
            {
                sourceParam = sourceRow.FirstOrDefault(p => this.AliasCn.Contains(p.Alias));
            }
            else if (LanguageType.English == languageType)
            {
                sourceParam = sourceRow.FirstOrDefault(p => this.AliasEn.Contains(p.Alias));
            }

            if (sourceParam == null)
            {
                return -1;
            }

            return sourceRow.IndexOf(sourceParam);
        }

        /// <summary>
        /// Writes the default first, so a row whose index cannot be parsed or is out of range still
        /// ends up with the default. Example: StartIndex 1 and index value "3" give position 2, the
        /// third source row; "0" gives -1 and keeps the default.
        /// </summary>
        private void MapSourceParamValue(TableData sourceTable, ParamGroupInformation destRow, int sourceParamIndex, int destParamIndex, int destIndexParamIndex, LanguageType languageType)
        {
            ParamInformation destParam = destRow.ParamsData[destParamIndex];

            if (languageType == LanguageType.Chinese)
            {
                destParam.Value = DefaultValueCn;
            }
            else if (LanguageType.English == languageType)
            {
                destParam.Value = DefaultValueEn;
            }

            int index = 0;

            if (!int.TryParse(destRow.ParamsData[destIndexParamIndex].Value, out index))
            {
                return;
            }

            // StartIndex turns the recorded index into a zero-based position in the source rows.
            index -= StartIndex;

            if (index < 0 || index >= sourceTable.Rows.Count)
            {
                return;
            }

            // Copies the source cell's DisplayValue into the destination.
            destParam.Value = sourceTable.Rows[index][sourceParamIndex].DisplayValue;
        }

        /// <summary>
        /// Works like the flat version, but the index selects a sub-table of the 2D source instead
        /// of a row.
        /// </summary>
        private void MapSourceParamValue(TableData2D sourceTable2D, ParamGroupInformation destRow, int sourceParamIndex, int destParamIndex, int destIndexParamIndex, LanguageType languageType)
        {
            ParamInformation destParam = destRow.ParamsData[destParamIndex];

            if (languageType == LanguageType.Chinese)
            {
                destParam.Value = DefaultValueCn;
            }
            else if (LanguageType.English == languageType)
            {
                destParam.Value = DefaultValueEn;
            }

            int index = 0;

            if (!int.TryParse(destRow.ParamsData[destIndexParamIndex].Value, out index))
            {
                return;
            }

            index -= StartIndex;

            // Bounds are checked against the number of sub-tables. Example: with StartIndex 0 and
            // three sub-tables, the value "3" is out of range and keeps the default.
            if (index < 0 || index >= sourceTable2D.Tables.Count)
            {
                return;
            }

            // With no source parameter, the sub-table's alias is copied. Example: StartIndex 0 and
            // index "1" write Tables[1].Alias.
            if (sourceParamIndex < 0)
            {
                destParam.Value = sourceTable2D.Tables[index].Alias;
            }
            else
            {
                destParam.Value = sourceTable2D.Tables[index].Params[sourceParamIndex].DisplayValue;
            }
        }
    }
}
