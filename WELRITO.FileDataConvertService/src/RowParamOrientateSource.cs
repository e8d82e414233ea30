/*
 * Fills a destination column row by row by looking up a source row (or, for a two-dimensional
 * source, a sub-table) whose key columns equal the destination row's own key columns. Each
 * RowOrientateItem pairs one source column, found by alias containment in the source's first row,
 * with one destination column, found by exact name in the import table's first row. Both lookups
 * yield position lists aligned with OrientateItems, so position i in one list is compared with
 * position i in the other. Every destination row in every import table is mapped independently,
 * and the first matching source row wins. Rows with no match get the default.
 */
using WELRITO.BusinessData;
using WELRITO.FileDataDefine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WELRITO.FileDataConvertService
{
    public class RowParamOrientateSource : SourceBase
    {
        # region 属性

        /// <summary>
        /// Each item links a source column to a destination column; the order sets the pairing
        /// between the two index lists.
        /// </summary>
        [XmlArrayItem(ElementName = "OrientateItem", Type = typeof(RowOrientateItem))]
        public List<RowOrientateItem> OrientateItems { get; set; }

        # endregion

        /// <summary>
        /// Resolves the destination column and the source value column, then hands off to the
        /// dispatcher that matches every destination row. Early failures default all destParams or,
        /// for null inputs, change nothing.
        /// </summary>
        public override void MapSourceParamData(FileData fileData, ParamInformation destParam, ImportDataBase importData = null)
        {
            if (fileData == null || destParam == null)
            {
                return;
            }

            // Position of destParam's column, reused across all destination rows.
            int destParamIndex = this.GetDestParamIndex(destParam, importData);
            if (destParamIndex < 0)
            {
                return;
            }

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

                // A negative index is allowed for two-dimensional sources and makes the row mapper
                // copy the sub-table's Alias.
                int sourceParamIndex = this.GetSourceParamIndex(sourceTable2D, fileData.LanguageType);

                this.MapSourceParamValue(sourceTable2D, sourceParamIndex, destParamIndex, destParams, importData, fileData.LanguageType);
            }
        }

        # region 私有方法

        public RowParamOrientateSource()
        {
            this.SourceTableType = TableDataType.OneDimensional;
        }

        /// <summary>
        /// Returns the positions of the destination key columns in the first row of destTable, one
        /// per OrientateItem and in the same order. It is all-or-nothing: one missing name clears
        /// the list.
        /// </summary>
        private List<int> GetDestOrientateParamIndexs(TableInformation destTable, LanguageType languageType)
        {
            List<int> orientateParamIndexs = new List<int>();
            List<ParamInformation> destParamsData = destTable.TableData.FirstOrDefault().ParamsData;
            if (languageType == LanguageType.Chinese)
            {
                foreach (RowOrientateItem orientateItem in this.OrientateItems)
                {
                    ParamInformation param = destParamsData.FirstOrDefault(p =>
                    {
                        // Destination columns match by exact Name equality. Source columns, by
                        // contrast, use the Contains check on the alias.
                        return orientateItem.DestOrientateParamAliasCn == p.Name;
                    });

                    if (param == null)
                    {
                        // The resulting empty list makes the dispatcher's count comparison fail,
                        // which forces defaults.
                        orientateParamIndexs.Clear();
                        break;
                    }
                    orientateParamIndexs.Add(destParamsData.IndexOf(param));
                }
            }
            else if (LanguageType.English == languageType)
            {
                foreach (RowOrientateItem orientateItem in this.OrientateItems)
                {
                    ParamInformation param = destParamsData.FirstOrDefault(p =>
                    {
                        return orientateItem.DestOrientateParamAliasEn == p.Name;
                    });

                    if (param == null)
                    {
                        orientateParamIndexs.Clear();
                        break;
                    }
                    orientateParamIndexs.Add(destParamsData.IndexOf(param));
                }
            }

            return orientateParamIndexs;
        }

        /// <summary>
        /// Key-column positions in the source, taken from the first row or the first sub-table and
        /// assumed for all rows. The list is empty if any item's column is missing or the language
        /// is unsupported.
        /// </summary>
        private List<int> GetSourceOrientateParamIndexs(DisplayBase sourceData, LanguageType languageType)
        {
            List<int> orientateParamIndexs = new List<int>();
            List<ParamData> sourceRow = null;
            if (TableDataType.OneDimensional == this.SourceTableType)
            {
                sourceRow = (sourceData as TableData).Rows.FirstOrDefault();
            }
            else if (TableDataType.TwoDimensional == this.SourceTableType)
            {
                TableData2D sourceData2D = sourceData as TableData2D;
                if (sourceData2D.Tables != null && sourceData2D.Tables.Any())
                {
                    sourceRow = sourceData2D.Tables.FirstOrDefault().Params;
                }
            }

            if (sourceRow == null || !sourceRow.Any())
            {
                return orientateParamIndexs;
            }

            if (languageType == LanguageType.Chinese)
            {
                foreach (RowOrientateItem orientateItem in this.OrientateItems)
                {
                    // Takes the first parameter whose Alias passes the item's Contains check.
                    ParamData param = sourceRow.FirstOrDefault(p =>
                    {
                        return orientateItem.SourceOrientateParamAliasCn.Contains(p.Alias);
                    });

                    if (param == null)
                    {
                        orientateParamIndexs.Clear();
                        break;
                    }

                    orientateParamIndexs.Add(sourceRow.IndexOf(param));
                }
            }
            else if (LanguageType.English == languageType)
            {
                foreach (RowOrientateItem orientateItem in this.OrientateItems)
                {
                    ParamData param = sourceRow.FirstOrDefault(p =>
                    {
                        return orientateItem.SourceOrientateParamAliasEn.Contains(p.Alias);
                    });

                    if (param == null)
                    {
                        orientateParamIndexs.Clear();
                        break;
                    }

                    orientateParamIndexs.Add(sourceRow.IndexOf(param));
                }
            }

            return orientateParamIndexs;
        }

        /// <summary>
        /// Resolves both key-column lists once, then maps each row of each destination table.
        /// Destination key positions come from the first table and are applied to every table in a
        /// Table2DInformation.
        /// </summary>
        private void MapSourceParamValue(DisplayBase sourceData, int sourceParamIndex, int destParamIndex, List<ParamInformation> destParams, ImportDataBase importData, LanguageType languageType)
        {
            List<int> sourceOrientateParamIndexs = this.GetSourceOrientateParamIndexs(sourceData, languageType);

            List<int> destOrientateParamIndexs = null;  
            List<TableInformation> destTables = new List<TableInformation>();
            if (importData is TableInformation)
            {
                TableInformation destTable = importData as TableInformation;
                destOrientateParamIndexs = this.GetDestOrientateParamIndexs(destTable, languageType);
                destTables.Add(destTable);
            }
            else if (importData is Table2DInformation)
            {
                Table2DInformation destTable2D = importData as Table2DInformation;
                destOrientateParamIndexs = GetDestOrientateParamIndexs(destTable2D.TablesData.FirstOrDefault(), languageType);
                destTables.AddRange(destTable2D.TablesData);
            }                 

            // Both lists must be non-empty and the same length; otherwise some pairing is missing
            // and every destParam gets its default.
            if (!sourceOrientateParamIndexs.Any() || sourceOrientateParamIndexs.Count != destOrientateParamIndexs.Count)
            {
                this.SetDefaultValue(sourceData, destParams, languageType);
                return;
            }

            // Each destination row is looked up on its own, so different rows can match different
            // source rows.
            foreach (var destTable in destTables)
            {
                foreach (var destRow in destTable.TableData)
                {
                    if (TableDataType.OneDimensional == SourceTableType)
                    {
                        TableData sourceTable = sourceData as TableData;
                        this.MapSourceParamValue(sourceTable, destRow, sourceParamIndex, destParamIndex, sourceOrientateParamIndexs, destOrientateParamIndexs, languageType);
                    }
                    else if (TableDataType.TwoDimensional == SourceTableType)
                    {
                        TableData2D sourceTable2D = sourceData as TableData2D;
                        this.MapSourceParamValue(sourceTable2D, destRow, sourceParamIndex, destParamIndex, sourceOrientateParamIndexs, destOrientateParamIndexs, languageType);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up one destination row. Its key values are compared pairwise with the source key
        /// columns, and the first fully matching source row supplies the value.
        /// </summary>
        private void MapSourceParamValue(TableData sourceTable, ParamGroupInformation destRow, int sourceParamIndex, int destParamIndex, 
            List<int> sourceOrientateParamIndexs, List<int> destOrientateParamIndexs, LanguageType languageType)
        {
            ParamInformation destParam = destRow.ParamsData[destParamIndex];

            // The key parameters are collected in OrientateItems order so destOrientateParams[i]
            // lines up with sourceOrientateParamIndexs[i].
            List<ParamInformation> destOrientateParams = new List<ParamInformation>();
            foreach (var index in destOrientateParamIndexs)
            {
                ParamInformation orientateParam = destRow.ParamsData[index];
                destOrientateParams.Add(orientateParam);
            }   

            // 按筛选参数匹配数据
            foreach (var sourceRow in sourceTable.Rows)
            {
                bool bMatch = true;
                for (int i = 0; i < sourceOrientateParamIndexs.Count; i++)
                {
                    int index = sourceOrientateParamIndexs[i];
                    // Example: if a destination row holds "X" and "Y" in its two key columns, only
                    // a source row showing exactly "X" and "Y" at the paired positions matches.
                    if (sourceRow[index].DisplayValue != destOrientateParams[i].Value)
                    {
                        bMatch = false;
                        break;
                    }
                }

                if (bMatch)
                {
                    // The first match wins; later source rows are ignored.
                    destParam.Value = sourceRow[sourceParamIndex].DisplayValue;
                    return;
                }
            }

            // 如果找不到则设置默认值
            this.SetDefaultValue(sourceTable, new List<ParamInformation> { destParam }, languageType);
        }

        /// <summary>
        /// Same lookup as the one-dimensional version, with each sub-table's Params acting as one
        /// source row.
        /// </summary>
        private void MapSourceParamValue(TableData2D sourceTable2D, ParamGroupInformation destRow, int sourceParamIndex, int destParamIndex,
            List<int> sourceOrientateParamIndexs, List<int> destOrientateParamIndexs, LanguageType languageType)
        {
            ParamInformation destParam = destRow.ParamsData[destParamIndex];

            List<ParamInformation> destOrientateParams = new List<ParamInformation>();
            foreach (var index in destOrientateParamIndexs)
            {
                ParamInformation orientateParam = destRow.ParamsData[index];
                destOrientateParams.Add(orientateParam);
            }

            // 按筛选参数匹配数据
            foreach (var table in sourceTable2D.Tables)
            {
                var sourceRow = table.Params;
                bool bMatch = true;
                for (int i = 0; i < sourceOrientateParamIndexs.Count; i++)
                {
                    int index = sourceOrientateParamIndexs[i];
                    if (sourceRow[index].DisplayValue != destOrientateParams[i].Value)
                    {
                        bMatch = false;
                        break;
                    }
                }

                if (bMatch)
                {
                    // With no resolved value column, the matching sub-table's Alias is written
                    // instead.
                    if (sourceParamIndex < 0)
                    {
                        destParam.Value = table.Alias;
                    }
                    else
                    {
                        destParam.Value = sourceRow[sourceParamIndex].DisplayValue;
                    }
                    return;
                }
            }

            // 如果找不到则设置默认值
            this.SetDefaultValue(sourceTable2D, new List<ParamInformation> { destParam }, languageType);
        }

        # endregion
    }
}
