/*
 * Holds the configuration and helpers shared by sources that copy a value from an imported file
 * into destination parameters. A subclass's MapSourceParamData uses GetSourceTable or
 * GetSourceTable2D to pick the file table by the alias for the file's language,
 * GetSourceParamIndex to find the value column, and GetDestParams to expand one destination into
 * the matching column of every imported row. When no value is found, SetDefaultValue applies the
 * language's default string or, lacking one, the value column of the record at DefaultSourceIndex.
 * Chinese and English each have their own aliases and defaults; any other language leaves alias
 * lookups empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using WELRITO.BusinessData;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService
{
    public abstract class SourceBase
    {
        public abstract void MapSourceParamData(FileData fileData, ParamInformation destParam, ImportDataBase importData = null);

        /// <summary>
        /// Aliases the value column may carry; the first column in record order whose Alias equals
        /// any entry wins.
        /// </summary>
        public List<string> SourceAliasCn { get; set; }
        public List<string> SourceAliasEn { get; set; }
        /// <summary>
        /// Alias of the file table to read, compared exactly with each table's Alias; an empty
        /// value means no table is found for that language.
        /// </summary>
        public string SourceTableAliasCn { get; set; }
        public string SourceTableAliasEn { get; set; }
        /// <summary>
        /// A non-empty default for the language takes precedence over the DefaultSourceIndex
        /// fallback in SetDefaultValue.
        /// </summary>
        public string DefaultValueCn { get; set; }
        public string DefaultValueEn { get; set; }
        /// <summary>
        /// Row index (one-dimensional) or sub-table index (two-dimensional) used when nothing
        /// matches. Out-of-range or null values are read as 0; the property keeps its value.
        /// </summary>
        public int? DefaultSourceIndex { get; set; }
        /// <summary>
        /// Chooses between fileData.Tables (rows of ParamData lists) and fileData.Table2Ds
        /// (sub-tables with Params) and decides which cast every helper applies to a DisplayBase
        /// argument.
        /// </summary>
        public TableDataType SourceTableType { get; set; }

        /// <summary>
        /// Returns null when the language is neither Chinese nor English, the alias for that
        /// language is empty, or no table has that alias; with duplicate aliases the first table
        /// wins.
        /// </summary>
        protected TableData GetSourceTable(FileData fileData)
        {
            TableData sourceTable = null;
            if (fileData.LanguageType == LanguageType.SimpleChinese && !string.IsNullOrEmpty(this.SourceTableAliasCn))
            {
                sourceTable = fileData.Tables.FirstOrDefault(P => P.Alias == this.SourceTableAliasCn);
            }
            else if (LanguageType.English == fileData.LanguageType && !string.IsNullOrEmpty(this.SourceTableAliasEn))
            {
                sourceTable = fileData.Tables.FirstOrDefault(P => P.Alias == this.SourceTableAliasEn);
            }

            return sourceTable;
        }

        /// <summary>
        /// Same lookup as GetSourceTable, over Table2Ds.
        /// </summary>
        protected TableData2D GetSourceTable2D(FileData fileData)
        {
            TableData2D sourceTable2D = null;
            if (fileData.LanguageType == LanguageType.SimpleChinese && !string.IsNullOrEmpty(this.SourceTableAliasCn))
            {
                sourceTable2D = fileData.Table2Ds.FirstOrDefault(P => P.Alias == this.SourceTableAliasCn);
            }
            else if (LanguageType.English == fileData.LanguageType && !string.IsNullOrEmpty(this.SourceTableAliasEn))
            {
                sourceTable2D = fileData.Table2Ds.FirstOrDefault(P => P.Alias == this.SourceTableAliasEn);
            }

            return sourceTable2D;
        }

        /// <summary>
        /// Tries, in order, the configured default string for the language, then the source value
        /// column at DefaultSourceIndex; if neither applies the destinations keep their current
        /// values. A null sourceData stops after the first step, and a one-dimensional source
        /// without a value column also gives up, while a two-dimensional one falls back to the
        /// sub-table Alias.
        /// </summary>
        protected void SetDefaultValue(DisplayBase sourceData, List<ParamInformation> destParams, LanguageType languageType)
        {
            if (destParams == null || !destParams.Any())
            {
                return;
            }

            if (languageType == LanguageType.SimpleChinese && !string.IsNullOrEmpty(this.DefaultValueCn))
            {
                destParams.ForEach(p=>
                {
                    p.Value = this.DefaultValueCn;
                });

                return;
            }
            if (LanguageType.English == languageType && !string.IsNullOrEmpty(DefaultValueEn))
            {
                destParams.ForEach(p =>
                {
                    p.Value = this.DefaultValueEn;
                });

                return;
            }

            if (sourceData != null)
            {
                if (TableDataType.OneDimensional == this.SourceTableType)
                {
                    TableData sourceTable = sourceData as TableData;
                    if (!sourceTable.Rows.Any())
                    {
                        return;
                    }

                    // Without a value column a row has nothing to offer, so the destinations stay
                    // unchanged.
                    int sourceParamIndex = this.GetSourceParamIndex(sourceTable, languageType);
                    if (sourceParamIndex < 0)
                    {
                        return;
                    }

                    MapSourceParamValueAsDefaultSourceIndex(sourceTable, destParams, sourceParamIndex);
                }
                else if (TableDataType.TwoDimensional == this.SourceTableType)
                {
                    TableData2D sourceTable2D = sourceData as TableData2D;
                    if (!sourceTable2D.Tables.Any())
                    {
                        return;
                    }

                    // A negative index is passed on; the callee then uses the chosen sub-table's
                    // Alias.
                    int sourceParamIndex = this.GetSourceParamIndex(sourceTable2D, languageType);

                    MapSourceParamValueAsDefaultSourceIndex(sourceTable2D, destParams, sourceParamIndex);
                }
            }
        }

        /// <summary>
        /// 获取目标参数列表
        /// </summary>
        /// <param name="destParam">目标参数</param>
        /// <param name="importData">导入数据</param>
        /// <returns>目标参数列表</returns>
        protected List<ParamInformation> GetDestParams(ParamInformation destParam, ImportDataBase importData)
        {
            // Returns the destinations to write: destParam alone without importData, or the cell
            // in destParam's column of every imported row. The list is empty when destParam is
            // null, its Name is not in the header, or the imported rows are null.
            var destParams = new List<ParamInformation>();
            if (destParam == null)
            {
                return destParams;
            }

            if (importData == null)
            {
                destParams.Add(destParam);
                return destParams;
            }

            if (importData is TableInformation)
            {
                // The column position comes from the header by Name, so every row is expected to
                // share the header's column order.
                int destParamIndex = GetDestParamIndex(destParam, importData);
                var tableData = importData as TableInformation;
                if (destParamIndex >= 0 && tableData.TableData != null)
                {
                    tableData.TableData.ForEach(p => 
                    {
                        destParams.Add(p.ParamsData[destParamIndex]);
                    });
                }
            }
            else if (importData is Table2DInformation)
            {
                // The first sub-table's header sets the column position used for rows of every
                // sub-table.
                int destParamIndex = this.GetDestParamIndex(destParam, importData);
                var tableCollection = importData as Table2DInformation;
                if (destParamIndex >= 0 && tableCollection.TablesData != null)
                {
                    foreach (var table in tableCollection.TablesData)
                    {
                        table.TableData.ForEach(p =>
                        {
                            destParams.Add(p.ParamsData[destParamIndex]);
                        });
                    }
                }
            }

            return destParams;
        }

        /// <summary>
        /// 获取目标参数索引
        /// </summary>
        /// <param name="destParam">目标参数</param>
        /// <param name="importData">导入数据</param>
        /// <returns>目标参数位置索引</returns>
        protected int GetDestParamIndex(ParamInformation destParam, ImportDataBase importData)
        {
            // Finds destParam's column by exact Name in the column header, returning -1 when there
            // is no import table, no header, an empty header or no matching name; a
            // two-dimensional import uses the header of its first sub-table.
            if (importData == null || destParam == null)
            {
                return -1;
            }

            TableInformation table = null;
            if (importData is TableInformation)
            {
                table = importData as TableInformation;
            }
            else if (importData is Table2DInformation)
            {
                var table2D = importData as Table2DInformation;
                if (table2D.TablesData != null && table2D.TablesData.Any())
                {
                    table = table2D.TablesData.FirstOrDefault();
                }
            }

            if (table == null || table.TableColumnHeader == null || !table.TableColumnHeader.ParamsData.Any())
            {
                return -1;
            }

            int index = table.TableColumnHeader.ParamsData.FindIndex(p => p.Name == destParam.Name);
            return index;
        }

        /// <summary>
        /// Writes one value, from the value column of the chosen row, to every destination.
        /// </summary>
        private void MapSourceParamValueAsDefaultSourceIndex(TableData sourceTable, List<ParamInformation> destParams, int sourceParamIndex)
        {
            if (!sourceTable.Rows.Any())
            {
                return;
            }

            // Reads a null or out-of-range index as 0 for this table only; later calls still see
            // the configured value.
            int defaultIndex = this.DefaultSourceIndex.GetValueOrDefault();
            if (!this.DefaultSourceIndex.HasValue || this.DefaultSourceIndex < 0 || this.DefaultSourceIndex >= sourceTable.Rows.Count)
            {
                defaultIndex = 0;
            }

            // sourceParamIndex is non-negative here because SetDefaultValue returns before calling
            // when it is -1.
            string defaultValue = sourceTable.Rows[defaultIndex][sourceParamIndex].DisplayValue;
            destParams.ForEach(p =>
            {
                p.Value = defaultValue;
            });
        }

        private void MapSourceParamValueAsDefaultSourceIndex(TableData2D sourceTable2D, List<ParamInformation> destParams, int sourceParamIndex)
        {
            if (!sourceTable2D.Tables.Any())
            {
                return;
            }

            // With three sub-tables, DefaultSourceIndex 2 reads the third, while 3, -1 or null
            // read the first.
            int defaultIndex = this.DefaultSourceIndex.GetValueOrDefault();
            if (!this.DefaultSourceIndex.HasValue || this.DefaultSourceIndex < 0 || this.DefaultSourceIndex >= sourceTable2D.Tables.Count)
            {
                defaultIndex = 0;
            }

            string defaultValue = null;
            // -1 means no value column is configured or found, so the sub-table's Alias is used as
            // its value.
            if (sourceParamIndex < 0)
            {
                defaultValue = sourceTable2D.Tables[defaultIndex].Alias;
            }
            else
            {
                defaultValue = sourceTable2D.Tables[defaultIndex].Params[sourceParamIndex].DisplayValue;
            }

            destParams.ForEach(p =>
            {
                p.Value = defaultValue;
            });
        }

        /// <summary>
        /// Locates the value column in the first record (first row, or the first sub-table's
        /// Params), returning -1 if the language has no alias list, the list is empty, there is no
        /// record, or no parameter matches. Other records are read at the same position.
        /// </summary>
        protected int GetSourceParamIndex(DisplayBase sourceData, LanguageType languageType)
        {
            List<string> sourceParamAlias = null;
            if (languageType == LanguageType.SimpleChinese)
            {
                sourceParamAlias = this.SourceAliasCn;
            }
            else if (LanguageType.English == languageType)
            {
                sourceParamAlias = this.SourceAliasEn;
            }

            if (sourceParamAlias == null || !sourceParamAlias.Any())
            {
                return -1;
            }

            List<ParamData> sourceParams = null;
            if (TableDataType.OneDimensional == this.SourceTableType)
            {
                TableData sourceTable = sourceData as TableData;
                if (sourceTable.Rows != null && sourceTable.Rows.Any())
                {
                    sourceParams = sourceTable.Rows.FirstOrDefault();
                }
            }
            else if (TableDataType.TwoDimensional == this.SourceTableType)
            {
                TableData2D sourceTable = sourceData as TableData2D;
                if (sourceTable.Tables != null && sourceTable.Tables.Any())
                {
                    sourceParams = sourceTable.Tables.FirstOrDefault().Params;
                }
            }

            if (sourceParams == null || !sourceParams.Any())
            {
                return -1;
            }

            // Scans parameters in record order, so a later alias in the list can win over an
            // earlier one. Example: SourceAliasEn ["Temperature", "Temp"] against record aliases
            // Id, Temp, Temperature gives 1.
            var paramData = sourceParams.FirstOrDefault(p => sourceParamAlias.Contains(p.Alias));
            if (paramData == null)
            {
                return -1;
            }

            return sourceParams.IndexOf(paramData);
        }
    }
}
