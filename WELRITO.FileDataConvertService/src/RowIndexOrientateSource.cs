/*
 * Fills a destination column row by row, using each destination row's own sequence number to pick
 * a source row (or, for a two-dimensional source, a sub-table). The sequence column is found by
 * name (DestIndexParamAliasCn or DestIndexParamAliasEn) in the import table's first row. Its
 * integer value, minus StartIndex, becomes a zero-based position in the source. MapSourceParamData
 * resolves the columns and hands off to a dispatcher, which loops over every destination table and
 * row. Unparseable or out-of-range numbers leave the per-row default in place.
 */
using WELRITO.BusinessData;
using WELRITO.FileDataDefine;
using System;
using System.Linq;
using System.Collections.Generic;

namespace WELRITO.FileDataConvertService
{
    public class RowIndexOrientateSource : SourceBase
    {
        # region 属性

        /// <summary>
        /// Matched by equality against ParamInformation.Name in the destination's first row, not by
        /// alias containment.
        /// </summary>
        public string DestIndexParamAliasCn { get; set; }

        public string DestIndexParamAliasEn { get; set; }

        /// <summary>
        /// The number the sequence column uses for the first source row; it is subtracted to get a
        /// zero-based position.
        /// </summary>
        public int StartIndex { get; set; }

        # endregion

        #region 公共方法

        /// <summary>
        /// Resolves destParam's column position and the value column, then fills that column in
        /// every row of importData. The passed destParam serves only to locate the column, or to
        /// receive defaults when the mapping cannot proceed.
        /// </summary>
        public override void MapSourceParamData(FileData fileData, ParamInformation destParam, ImportDataBase importData = null)
        {
            if (fileData == null || destParam == null)
            {
                return;
            }

            // The column position is reused for every destination row, so all rows are assumed to
            // share one layout.
            int destParamIndex = this.GetDestParamIndex(destParam, importData);
            if (destParamIndex < 0)
            {
                return;
            }

            // Used only when the whole mapping falls back to defaults.
            List<ParamInformation> destParams = this.GetDestParams(destParam, importData);
            if (destParams == null || !destParams.Any())
            {
                return;
            }

            if (TableDataType.OneDimensional == SourceTableType)
            {
                TableData sourceTable = this.GetSourceTable(fileData);
                if (null == sourceTable || !sourceTable.Rows.Any())
                {
                    this.SetDefaultValue(sourceTable, destParams, fileData.LanguageType);
                    return;
                }

                int sourceParamIndex = this.GetSourceParamIndex(sourceTable, fileData.LanguageType);
                if (sourceParamIndex < 0)
                {
                    this.SetDefaultValue(sourceTable, destParams, fileData.LanguageType);
                    return;
                }

                this.MapSourceParamValue(sourceTable, sourceParamIndex, destParamIndex, destParams, importData, fileData.LanguageType);
            }
            else if (TableDataType.TwoDimensional == SourceTableType)
            {
                TableData2D sourceTable2D = GetSourceTable2D(fileData);
                if (sourceTable2D == null || !sourceTable2D.Tables.Any())
                {
                    this.SetDefaultValue(sourceTable2D, destParams, fileData.LanguageType);
                    return;
                }

                // A negative index is allowed for two-dimensional sources; the row mapper copies
                // the sub-table's Alias in that case.
                int sourceParamIndex = this.GetSourceParamIndex(sourceTable2D, fileData.LanguageType);

                this.MapSourceParamValue(sourceTable2D, sourceParamIndex, destParamIndex, destParams, importData, fileData.LanguageType);
            }
        }

        # endregion

        # region 私有方法

        public RowIndexOrientateSource()
        {
            this.SourceTableType = TableDataType.OneDimensional;
        }  

        /// <summary>
        /// Searches the first destination row's ParamsData for the sequence column and returns its
        /// position, or -1 if it is absent. Any language other than Chinese uses the English alias.
        /// </summary>
        private int GetDestIndexParamIndexs(TableInformation destTable, LanguageType languageType)
        { 
            // 查找序号的参数位置
            List<ParamInformation> destParamsData = destTable.TableData.FirstOrDefault().ParamsData;
            string destIndexParamAlias = null;
            if (languageType == LanguageType.Chinese)
            {
                destIndexParamAlias = this.DestIndexParamAliasCn;
            }
            else
            {
                destIndexParamAlias = this.DestIndexParamAliasEn;
            }

            ParamInformation indexParam = destParamsData.FirstOrDefault(p =>
            {
                return destIndexParamAlias == p.Name;
            });

            if (indexParam == null)
            {
                return -1;
            }
            return destParamsData.IndexOf(indexParam);
        }

        /// <summary>
        /// Gathers the destination tables from importData, locates the sequence column once, and
        /// maps each destination row independently. The sequence column's position comes from the
        /// first table and is applied to all of them.
        /// </summary>
        private void MapSourceParamValue(DisplayBase sourceData, int sourceParamIndex, int destParamIndex, List<ParamInformation> destParams, ImportDataBase importData, LanguageType languageType)
        {
            int destIndexParamIndex = -1;
            List<TableInformation> destTables = new List<TableInformation>();
            // A single table contributes itself; a Table2DInformation contributes every table in
            // TablesData.
            if (importData is TableInformation)
            {
                TableInformation destTable = importData as TableInformation;
                destIndexParamIndex = GetDestIndexParamIndexs(destTable, languageType);
                destTables.Add(destTable);
            }
            else if (importData is Table2DInformation)
            {
                Table2DInformation destTable2D = importData as Table2DInformation;
                destIndexParamIndex = GetDestIndexParamIndexs(destTable2D.TablesData.FirstOrDefault(), languageType);
                destTables.AddRange(destTable2D.TablesData);
            }          

            // -1 also covers an importData of any other type, since no table was examined.
            if (destIndexParamIndex < 0)
            {
                this.SetDefaultValue(sourceData, destParams, languageType);
                return;
            }
            
            foreach (var destTable in destTables)
            {
                foreach (var destRow in destTable.TableData)
                {
                    if (TableDataType.OneDimensional == SourceTableType)
                    {
                        TableData sourceTable = sourceData as TableData;
                        this.MapSourceParamValue(sourceTable, destRow, sourceParamIndex, destParamIndex, destIndexParamIndex, languageType);
                    }
                    else if (TableDataType.TwoDimensional == SourceTableType)
                    {
                        TableData2D sourceTable2D = sourceData as TableData2D;
                        this.MapSourceParamValue(sourceTable2D, destRow, sourceParamIndex, destParamIndex, destIndexParamIndex, languageType);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the language default first, so every early return below leaves that default in
        /// place. For other languages, the row's existing value is kept.
        /// </summary>
        private void MapSourceParamValue(TableData sourceTable, ParamGroupInformation destRow, int sourceParamIndex, int destParamIndex, int destIndexParamIndex, LanguageType languageType)
        {
            // 设置目标参数的默认值
            ParamInformation destParam = destRow.ParamsData[destParamIndex];
            if (languageType == LanguageType.Chinese)
            {
                destParam.Value = this.DefaultValueCn;
            }
            else if (LanguageType.English == languageType)
            {
                destParam.Value = this.DefaultValueEn;
            }

            // 获取目标序号
            int currentIndex = 0;
            // A sequence value that is empty or non-numeric leaves the default.
            if (!int.TryParse(destRow.ParamsData[destIndexParamIndex].Value, out currentIndex))
            {
                return;
            }
            // Example: with StartIndex 1 and a sequence value "3", currentIndex becomes 2,
            // selecting the third source row.
            currentIndex -= this.StartIndex;
            // A value below StartIndex, or one pointing past the last row, keeps the default.
            if (currentIndex < 0 || currentIndex >= sourceTable.Rows.Count)
            {
                return;
            }

            destParam.Value = sourceTable.Rows[currentIndex][sourceParamIndex].DisplayValue;
        }

        private void MapSourceParamValue(TableData2D sourceTable2D, ParamGroupInformation destRow, int sourceParamIndex, int destParamIndex, int destIndexParamIndex, LanguageType languageType)
        {
            // 设置目标参数的默认值
            ParamInformation destParam = destRow.ParamsData[destParamIndex];
            if (languageType == LanguageType.Chinese)
            {
                destParam.Value = this.DefaultValueCn;
            }
            else if (LanguageType.English == languageType)
            {
                destParam.Value = this.DefaultValueEn;
            }

            // 获取目标序号
            int currentIndex = 0;
            if (!int.TryParse(destRow.ParamsData[destIndexParamIndex].Value, out currentIndex))
            {
                return;
            }
            // Here the adjusted number indexes sub-tables rather than rows.
            currentIndex -= this.StartIndex;
            if (currentIndex < 0 || currentIndex >= sourceTable2D.Tables.Count)
            {
                return;
            }

            // No resolved value column means the chosen sub-table's Alias is copied instead.
            if (sourceParamIndex < 0)
            {
                destParam.Value = sourceTable2D.Tables[currentIndex].Alias;
            }
            else
            {
                destParam.Value = sourceTable2D.Tables[currentIndex].Params[sourceParamIndex].DisplayValue;
            }
        }

        # endregion
    }
}
