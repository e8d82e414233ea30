/*
 * Fills a destination parameter with the value of one source column, taken from the first source
 * record whose orientation columns all hold configured values, and falls back to the inherited
 * defaults when that fails. MapSourceParamData finds the source table by language alias, locates
 * the value column through GetSourceParamIndex and one column per OrientateItem through
 * GetSourceOrientateParamIndexs, then scans records with the MapSourceParamValue overload for the
 * table kind. Records are rows of a one-dimensional table or sub-tables of a two-dimensional one,
 * and column positions are read from the first record. Any early exit, or a scan with no match,
 * goes through SetDefaultValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using WELRITO.BusinessData;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService
{
    public class CommonOrientateSource : SourceBase
    {
        /// <summary>
        /// Each item pairs an orientation column, found by its Chinese or English alias, with the
        /// display value that column must hold; items are checked in list order and all of them
        /// must match.
        /// </summary>
        [XmlArrayItem(ElementName = "OrientateItem", Type = typeof(CommonOrientateItem))]
        public List<CommonOrientateItem> OrientateItems { get; set; }

        /// <summary>
        /// Each failure to find the table, a record, the value column (one-dimensional only) or
        /// every orientation column hands the whole destParams list to SetDefaultValue instead of
        /// scanning.
        /// </summary>
        public override void MapSourceParamData(FileData fileData, ParamInformation destParam, ImportDataBase importData = null)
        {
            if (fileData == null || destParam == null)
            {
                return;
            }

            // An empty list, for instance when importData is given but destParam's Name is not in
            // its column header, ends the call without writing any value, not even a default.
            var destParams = GetDestParams(destParam, importData);
            if (destParams == null || !destParams.Any())
            {
                return;
            }

            if (TableDataType.OneDimensional == this.SourceTableType)
            {
                TableData sourceTable = this.GetSourceTable(fileData);
                if (sourceTable == null || !sourceTable.Rows.Any())
                {
                    // sourceTable may be null here; SetDefaultValue then applies only a configured
                    // default string.
                    this.SetDefaultValue(sourceTable, destParams, fileData.LanguageType);
                    return;
                }

                int sourceParamIndex = this.GetSourceParamIndex(sourceTable, fileData.LanguageType);
                // A one-dimensional source needs a value column, so a missing source alias leads
                // to defaults.
                if (sourceParamIndex < 0)
                {
                    this.SetDefaultValue(sourceTable, destParams, fileData.LanguageType);
                    return;
                }

                List<int> sourceOrientateParamIndexs = GetSourceOrientateParamIndexs(sourceTable, fileData.LanguageType);
                if (sourceOrientateParamIndexs == null || !sourceOrientateParamIndexs.Any())
                {
                    this.SetDefaultValue(sourceTable, destParams, fileData.LanguageType);
                    return;
                }

                // map value
                MapSourceParamValue(sourceTable, destParam, sourceParamIndex, sourceOrientateParamIndexs, fileData.LanguageType);
            }
            else if (TableDataType.TwoDimensional == this.SourceTableType)
            {
                TableData2D sourceTable2D = this.GetSourceTable2D(fileData);
                if (sourceTable2D == null || !sourceTable2D.Tables.Any())
                {
                    this.SetDefaultValue(sourceTable2D, destParams, fileData.LanguageType);
                    return;
                }

                // No check for a negative index here: in a two-dimensional source -1 means the
                // matched sub-table's own Alias becomes the value.
                int sourceParamIndex = this.GetSourceParamIndex(sourceTable2D, fileData.LanguageType);

                List<int> sourceOrientateParamIndexs = GetSourceOrientateParamIndexs(sourceTable2D, fileData.LanguageType);
                if (sourceOrientateParamIndexs == null || !sourceOrientateParamIndexs.Any())
                {
                    this.SetDefaultValue(sourceTable2D, destParams, fileData.LanguageType);
                    return;
                }

                // map value
                MapSourceParamValue(sourceTable2D, destParam, sourceParamIndex, sourceOrientateParamIndexs, fileData.LanguageType);
            }
        }

        public CommonOrientateSource()
        {
            // Sources start as one-dimensional; setting SourceTableType afterwards, for example
            // through XML deserialization, changes which branch every method takes.
            this.SourceTableType = TableDataType.OneDimensional;
        }

        #region Private function

        /// <summary>
        /// Returns column positions aligned one-to-one with OrientateItems, or an empty list if any
        /// item's column is absent, so callers can index OrientateItems by position in this list.
        /// For items A and B found at columns 3 and 1 of the first record, the result is [3, 1].
        /// </summary>
        private List<int> GetSourceOrientateParamIndexs(DisplayBase sourceData, LanguageType languageType)
        {
            var sourceOrientateParamIndexs = new List<int>();
            List<ParamData> sourceParams = null;
            if (TableDataType.OneDimensional == this.SourceTableType)
            {
                TableData sourceTable = sourceData as TableData;
                sourceParams = sourceTable.Rows.FirstOrDefault();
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
                return sourceOrientateParamIndexs;
            }

            // Languages other than Chinese and English skip both loops and yield an empty list,
            // which sends the caller to defaults.
            if (languageType == LanguageType.SimpleChinese)
            {
                foreach (var orientateItem in OrientateItems)
                {
                    ParamData param = sourceParams.FirstOrDefault(p => orientateItem.SourceOrientateParamAliasCn.Contains(p.Alias));
                    if (param == null)
                    {
                        // Clearing instead of returning a partial list keeps positions aligned
                        // with OrientateItems; a partial list would compare later items against
                        // the wrong columns.
                        sourceOrientateParamIndexs.Clear();
                        break;
                    }
                    sourceOrientateParamIndexs.Add(sourceParams.IndexOf(param));
                }
            }
            else if (LanguageType.English == languageType)
            {
                foreach (var orientateItem in OrientateItems)
                {
                    var param = sourceParams.FirstOrDefault(p => orientateItem.SourceOrientateParamAliasEn.Contains(p.Alias));
                    if (param == null)
                    {
                        sourceOrientateParamIndexs.Clear();
                        break;
                    }
                    sourceOrientateParamIndexs.Add(sourceParams.IndexOf(param));
                }
            }

            return sourceOrientateParamIndexs;
        }

        /// <summary>
        /// Tests rows in order and takes the value column from the first row whose orientation
        /// cells all equal the expected values for the language; later matching rows are ignored.
        /// Example: with indexes [1, 2] expecting "A" and "X", the first row whose cells 1 and 2
        /// show "A" and "X" supplies row[sourceParamIndex].
        /// </summary>
        private void MapSourceParamValue(TableData sourceTable, ParamInformation destParam, int sourceParamIndex, List<int> sourceOrientateParamIndexs, LanguageType languageType)
        {
            foreach (var row in sourceTable.Rows)
            {
                bool matched = true;
                for (int i = 0; i < sourceOrientateParamIndexs.Count; i++)
                {
                    int sourceParamIndexTmp = sourceOrientateParamIndexs[i];
                    ParamData sourceParam = row[sourceParamIndexTmp];
                    // For a language other than Chinese or English neither condition could fail,
                    // but that case never gets here because the index list is then empty.
                    if ((languageType == LanguageType.SimpleChinese && sourceParam.DisplayValue != OrientateItems[i].OrientateValueCn)
                        || (LanguageType.English == languageType && sourceParam.DisplayValue != OrientateItems[i].OrientateValueEn))
                    {
                        matched = false;
                        break;
                    }
                }
                if (matched)
                {
                    destParam.Value = row[sourceParamIndex].DisplayValue;
                    return;
                }
            }

            // Reached only when no row matches; the default is written to destParam alone.
            this.SetDefaultValue(sourceTable, new List<ParamInformation> { destParam }, languageType);
        }

        /// <summary>
        /// Same scan over sub-tables, reading each sub-table's Params at the positions taken from
        /// the first sub-table.
        /// </summary>
        private void MapSourceParamValue(TableData2D sourceTable2D, ParamInformation destParam, int sourceParamIndex, List<int> sourceOrientateParamIndexs, LanguageType languageType)
        {
            foreach (var table in sourceTable2D.Tables)
            {
                bool matched = true;
                for (int i = 0; i < sourceOrientateParamIndexs.Count; i++)
                {
                    int sourceParamIndexTmp = sourceOrientateParamIndexs[i];
                    ParamData sourceParam = table.Params[sourceParamIndexTmp];
                    if ((languageType == LanguageType.SimpleChinese && sourceParam.DisplayValue != OrientateItems[i].OrientateValueCn)
                        || (LanguageType.English == languageType && sourceParam.DisplayValue != OrientateItems[i].OrientateValueEn))
                    {
                        matched = false;
                        break;
                    }
                }
                if (matched)
                {
                    // Without a value column the matching sub-table's Alias is the result.
                    if (sourceParamIndex < 0)
                    {
                        destParam.Value = table.Alias;
                    }
                    else
                    {
                        destParam.Value = table.Params[sourceParamIndex].DisplayValue;
                    }
                    return;
                }
            }

            this.SetDefaultValue(sourceTable2D, new List<ParamInformation> { destParam }, languageType);
        }

        #endregion

    }
}
