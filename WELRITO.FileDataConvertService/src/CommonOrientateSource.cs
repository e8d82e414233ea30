/*
 * Fills one destination parameter from a tabular source by picking the first source row (or, for a
 * two-dimensional source, the first sub-table) whose condition columns show fixed configured
 * values. Each CommonOrientateItem names a source column by alias and gives the value it must hold
 * in Chinese and English. GetSourceOrientateParamIndexs turns the items into column positions, and
 * MapSourceParamValue then scans rows against them. Any missing table, column or match sends the
 * destination to its default through SetDefaultValue.
 */
using WELRITO.BusinessData;
using WELRITO.FileDataDefine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WELRITO.FileDataConvertService
{
    public class CommonOrientateSource : SourceBase
    {
        # region 属性

        /// <summary>
        /// One condition per item. Position matters: index i of the located column list is compared
        /// with OrientateItems[i] during matching. The list is iterated without a null check
        /// whenever the language is Chinese or English.
        /// </summary>
        [XmlArrayItem(ElementName = "OrientateItem", Type = typeof(CommonOrientateItem))]
        public List<CommonOrientateItem> OrientateItems { get; set; }

        # endregion

        /// <summary>
        /// Validates the inputs, loads the source according to SourceTableType, and resolves the
        /// value column and the condition columns. It then delegates the row scan to the matching
        /// MapSourceParamValue overload. Each early exit either leaves everything untouched, when
        /// an argument is null or there are no destination params, or applies defaults.
        /// </summary>
        public override void MapSourceParamData(FileData fileData, ParamInformation destParam, ImportDataBase importData = null)
        {
            if (fileData == null || destParam == null)
            {
                return;
            }

            // destParams is used only for blanket defaulting. A successful match writes to
            // destParam alone.
            List<ParamInformation> destParams = this.GetDestParams(destParam, importData);
            if (destParams == null || !destParams.Any())
            {
                return;
            }

            // A SourceTableType other than these two leaves the destination unchanged.
            if (TableDataType.OneDimensional == SourceTableType)
            {
                TableData sourceTable = this.GetSourceTable(fileData);
                if (null == sourceTable || !sourceTable.Rows.Any())
                {
                    // An absent or row-less source table defaults every destination parameter
                    // instead of attempting a match.
                    this.SetDefaultValue(sourceTable, destParams, fileData.LanguageType);
                    return;
                }

                // A negative index means the column whose value is copied could not be located for
                // this language.
                int sourceParamIndex = this.GetSourceParamIndex(sourceTable, fileData.LanguageType);
                if (sourceParamIndex < 0)
                {
                    this.SetDefaultValue(sourceTable, destParams, fileData.LanguageType);
                    return;
                }

                // An empty list means at least one condition column was not found, or the language
                // is neither Chinese nor English.
                List<int> sourceOrientateParamIndexs = this.GetSourceOrientateParamIndexs(sourceTable, fileData.LanguageType);
                if (sourceOrientateParamIndexs == null || !sourceOrientateParamIndexs.Any())
                {
                    this.SetDefaultValue(sourceTable, destParams, fileData.LanguageType);
                    return;
                }

                this.MapSourceParamValue(sourceTable, destParam, sourceParamIndex, sourceOrientateParamIndexs, fileData.LanguageType);
            }
            else if (TableDataType.TwoDimensional == SourceTableType)
            {
                TableData2D sourceTable2D = GetSourceTable2D(fileData);
                if (sourceTable2D == null || !sourceTable2D.Tables.Any())
                {
                    this.SetDefaultValue(sourceTable2D, destParams, fileData.LanguageType);
                    return;
                }

                // A negative index is not rejected here. For a two-dimensional source, the mapper
                // then copies the matching sub-table's Alias instead of a parameter value.
                int sourceParamIndex = this.GetSourceParamIndex(sourceTable2D, fileData.LanguageType);

                List<int> sourceOrientateParamIndexs = this.GetSourceOrientateParamIndexs(sourceTable2D, fileData.LanguageType);
                if (sourceOrientateParamIndexs == null || !sourceOrientateParamIndexs.Any())
                {
                    this.SetDefaultValue(sourceTable2D, destParams, fileData.LanguageType);
                    return;
                }

                this.MapSourceParamValue(sourceTable2D, destParam, sourceParamIndex, sourceOrientateParamIndexs, fileData.LanguageType);
            }
        }

        # region 私有方法

        public CommonOrientateSource()
        {
            this.SourceTableType = TableDataType.OneDimensional;
        }     

        /// <summary>
        /// Column positions are read from the first row only, or the first sub-table's Params, and
        /// are assumed to hold for every row. The result is all-or-nothing and aligned with
        /// OrientateItems: if any item finds no column, an empty list is returned.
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
                foreach (CommonOrientateItem orientateItem in this.OrientateItems)
                {
                    // Takes the first parameter whose Alias passes the item's Contains check.
                    // IndexOf then returns that same parameter's position.
                    ParamData param = sourceRow.FirstOrDefault(p =>
                    {
                        return orientateItem.SourceOrientateParamAliasCn.Contains(p.Alias);
                    });

                    if (param == null)
                    {
                        // Clearing the list signals failure to the caller, which then applies
                        // defaults.
                        orientateParamIndexs.Clear();
                        break;
                    }

                    orientateParamIndexs.Add(sourceRow.IndexOf(param));
                }
            }
            else if (LanguageType.English == languageType)
            {
                foreach (CommonOrientateItem orientateItem in this.OrientateItems)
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
        /// Example: with items expecting "A" and "B" at positions [2, 5], the first row where
        /// row[2] shows "A" and row[5] shows "B" supplies row[sourceParamIndex].DisplayValue.
        /// </summary>
        private void MapSourceParamValue(TableData sourceTable, ParamInformation destParam, int sourceParamIndex, List<int> sourceOrientateParamIndexs, LanguageType languageType)
        {
            foreach (var row in sourceTable.Rows)
            {
                bool bMatch = true;
                for (int i = 0; i < sourceOrientateParamIndexs.Count; i++)
                {
                    int index = sourceOrientateParamIndexs[i];
                    ParamData sourceOrientateParam = row[index];
                    // Each condition must equal the configured value for the active language
                    // exactly; a single mismatch rejects the row.
                    if ((languageType == LanguageType.Chinese && sourceOrientateParam.DisplayValue != OrientateItems[i].OrientateValueCn) ||
                        (LanguageType.English == languageType && sourceOrientateParam.DisplayValue != OrientateItems[i].OrientateValueEn))
                    {
                        bMatch = false;
                        break;
                    }
                }

                if (bMatch)
                {
                    // The first matching row wins, and later rows are never examined.
                    destParam.Value = row[sourceParamIndex].DisplayValue;
                    return;
                }
            }

            // No row satisfied all conditions, so only destParam falls back to its default.
            this.SetDefaultValue(sourceTable, new List<ParamInformation> { destParam }, languageType);
        }

        /// <summary>
        /// Same scan as the one-dimensional version, except that each sub-table's Params serves as
        /// one row.
        /// </summary>
        private void MapSourceParamValue(TableData2D sourceTable2D, ParamInformation destParam, int sourceParamIndex, List<int> sourceOrientateParamIndexs, LanguageType languageType)
        {
            foreach (var table in sourceTable2D.Tables)
            {
                var row = table.Params;
                bool bMatch = true;
                for (int i = 0; i < sourceOrientateParamIndexs.Count; i++)
                {
                    int index = sourceOrientateParamIndexs[i];
                    ParamData sourceOrientateParam = row[index];
                    if ((languageType == LanguageType.Chinese && sourceOrientateParam.DisplayValue != OrientateItems[i].OrientateValueCn) ||
                        (LanguageType.English == languageType && sourceOrientateParam.DisplayValue != OrientateItems[i].OrientateValueEn))
                    {
                        bMatch = false;
                        break;
                    }
                }              
                if (bMatch)
                {
                    // A negative sourceParamIndex means no value column was resolved, so the
                    // sub-table's Alias becomes the value.
                    if (sourceParamIndex < 0)
                    {
                        destParam.Value = table.Alias;
                    }
                    else
                    {
                        destParam.Value = row[sourceParamIndex].DisplayValue;
                    }
                    return;
                }
            }

            this.SetDefaultValue(sourceTable2D, new List<ParamInformation> { destParam }, languageType);
        }

        # endregion
    }
}
