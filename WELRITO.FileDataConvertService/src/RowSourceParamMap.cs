/*
 * Fills one destination column in every row of a destination table with a value looked up in a
 * source table of the parsed file, using the Chinese or English aliases that match the file's
 * language. MapRowParamData first finds the destination column. TableType then picks either a
 * one-dimensional source (a list of rows) or a two-dimensional source (a set of sub-tables). It
 * resolves the source value column and the paired orientation columns on both sides, and for each
 * destination row copies the value from the first source record whose orientation values equal
 * that row's. If any lookup fails, or no record matches, the language's default value is written
 * instead. All column indexes are found on the first row or sub-table and then used for every row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using WELRITO.BusinessData;
using WELRITO.FileDataDefine;
using WELRITO.ErrorService;

namespace WELRITO.FileDataConvertService
{
    public class RowSourceParamMap: RowParamMapBase
    {
        /// <summary>
        /// Matched by exact equality against the Alias of the tables in FileData.Tables or
        /// FileData.Table2Ds, depending on TableType.
        /// </summary>
        public string SourceTableAliasCn { get; set; }
        public string SourceTableAliasEn { get; set; }
        /// <summary>
        /// Each item pairs a source orientation alias with a destination orientation name. The
        /// source and destination index lists are built in this order and compared position by
        /// position, so item order decides which columns are compared.
        /// </summary>
        [XmlArrayItem("OrientateItem", Type = typeof(RowOrientateItem))]
        public List<RowOrientateItem> OrientateItems { get; set; }
        /// <summary>
        /// Written to the destination column when the source cannot be resolved or no source record
        /// matches. The file language picks which one is used; for any other language nothing is
        /// written.
        /// </summary>
        public string DefaultValueCn { get; set; }
        public string DefaultValueEn { get; set; }
        /// <summary>
        /// Selects the one- or two-dimensional branch of MapRowParamData; any other value leaves
        /// the destination untouched.
        /// </summary>
        public TableDataType TableType { get; set; }

        /// <summary>
        /// Destination rows must share one column layout, because indexes found on the first row
        /// are used for all of them.
        /// </summary>
        public override void MapRowParamData(FileData fileData, TableData tableData, TableInformation destTableInfo)
        {
            if (tableData == null || destTableInfo == null || !destTableInfo.TableData.Any()) { return; }
            // Returns -1 when no destination column is named DestAliasCn/DestAliasEn. In that case
            // the method returns before writing anything, including the default values.
            int destParamIndex = this.GetDestParamIndex(destTableInfo, fileData.LanguageType);
            if (destParamIndex < 0) { return; }

            if (TableDataType.OneDimensional == this.TableType)
            {
                TableData sourceTable = this.GetSourceTable(fileData);
                //源表不存在
                if (sourceTable == null || !sourceTable.Rows.Any())
                {
                    // A missing or empty source table still gives every destination row the
                    // default value, rather than leaving old values in place.
                    this.SetAllRowDefaultValue(destTableInfo, destParamIndex, fileData.LanguageType);
                    return;
                }
                int sourceParamIndex = this.GetSourceParamIndex(sourceTable, fileData.LanguageType);
                List<int> sourceOrientateParamIndexs = this.GetSourceOrientateParamIndexs(sourceTable, fileData.LanguageType);
                List<int> destOrientateParamIndexs = this.GetDestOrientateParamIndexs(destTableInfo, fileData.LanguageType);
                ///源参数没有定位
                if (sourceParamIndex < 0 || !sourceOrientateParamIndexs.Any() || sourceOrientateParamIndexs.Count != destOrientateParamIndexs.Count)
                {
                    this.SetAllRowDefaultValue(destTableInfo, destParamIndex, fileData.LanguageType);
                    return;
                }

                // Each destination row is resolved on its own against the whole source table; rows
                // do not affect one another.
                foreach (ParamGroupInformation destRow in destTableInfo.TableData)
                {
                    this.MapSourceParamValue(sourceTable, destRow, sourceParamIndex, destParamIndex, sourceOrientateParamIndexs, destOrientateParamIndexs, fileData.LanguageType);
                }
            }
            else if (TableDataType.TwoDimensional == this.TableType)
            {
                // In this branch each sub-table of the two-dimensional source acts as one record
                // to match against.
                TableData2D sourceTable2D = this.GetSourceTable2D(fileData);
                //源表不存在
                if (sourceTable2D == null || !sourceTable2D.Tables.Any())
                {
                    this.SetAllRowDefaultValue(destTableInfo, destParamIndex, fileData.LanguageType);
                    return;
                }
                int sourceParamIndex = this.GetSourceParamIndex(sourceTable2D, fileData.LanguageType);
                List<int> sourceOrientateParamIndexs = this.GetSourceOrientateParamIndexs(sourceTable2D, fileData.LanguageType);
                List<int> destOrientateParamIndexs = this.GetDestOrientateParamIndexs(destTableInfo, fileData.LanguageType);
                ///源参数没有定位
                if (!sourceOrientateParamIndexs.Any() || sourceOrientateParamIndexs.Count != destOrientateParamIndexs.Count)
                {
                    this.SetAllRowDefaultValue(destTableInfo, destParamIndex, fileData.LanguageType);
                    return;
                }

                foreach (ParamGroupInformation destRow in destTableInfo.TableData)
                {
                    this.MapSourceParamValue(sourceTable2D, destRow, sourceParamIndex, destParamIndex, sourceOrientateParamIndexs, destOrientateParamIndexs, fileData.LanguageType);
                }
            }
        }

        /// <summary>
        /// One-dimensional is the mode used when TableType is not set, including when an XML input
        /// has no such element.
        /// </summary>
        public RowSourceParamMap()
        {
            this.TableType = TableDataType.OneDimensional;
        }

        /// <summary>
        /// Overwrites the destination column in every row with the language's default. The index is
        /// used unchecked, so every row must have at least destParamIndex + 1 params.
        /// </summary>
        private void SetAllRowDefaultValue(TableInformation tableInfo, int destParamIndex, LanguageType languageType)
        {
            if (tableInfo == null || !tableInfo.TableData.Any()) { return; }

            foreach (ParamGroupInformation row in tableInfo.TableData)
            {
                ParamInformation destParam = row.ParamsData[destParamIndex];
                if (languageType == LanguageType.Chinese)
                {
                    destParam.Value = this.DefaultValueCn;
                }
                else if (LanguageType.English == languageType)
                {
                    destParam.Value = this.DefaultValueEn;
                }
            }
        }

        /// <summary>
        /// Returns the first table whose Alias equals the alias for the file's language. It returns
        /// null when none matches or when the language is neither Chinese nor English.
        /// </summary>
        private TableData GetSourceTable(FileData fileData)
        {
            TableData sourceTable = null;
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                sourceTable = fileData.Tables.FirstOrDefault(P => P.Alias == this.SourceTableAliasCn);
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                sourceTable = fileData.Tables.FirstOrDefault(P => P.Alias == this.SourceTableAliasEn);
            }
            return sourceTable;
        }

        private TableData2D GetSourceTable2D(FileData fileData)
        {
            TableData2D sourceTable2D = null;
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                sourceTable2D = fileData.Table2Ds.FirstOrDefault(P => P.Alias == this.SourceTableAliasCn);
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                sourceTable2D = fileData.Table2Ds.FirstOrDefault(P => P.Alias == this.SourceTableAliasEn);
            }
            return sourceTable2D;
        }

        /// <summary>
        /// Searches only the first source row and returns the position of the first param whose
        /// Alias is contained in AliasCn or AliasEn. For example, if only the third param matches,
        /// 2 is returned and used as the value column of every row. The result is -1 when nothing
        /// matches.
        /// </summary>
        private int GetSourceParamIndex(TableData sourceTable, LanguageType languageType)
        {
            ParamData sourceParam = null;
            List<ParamData> sourceParams = sourceTable.Rows.FirstOrDefault();
            if (languageType == LanguageType.Chinese)
            {
                sourceParam = sourceParams.FirstOrDefault(p => this.AliasCn.Contains(p.Alias));
            }
            else if (LanguageType.English == languageType)
            {
                sourceParam = sourceParams.FirstOrDefault(p => this.AliasEn.Contains(p.Alias));
            }
            if (sourceParam == null) { return -1; }
            return sourceParams.IndexOf(sourceParam);
        }

        /// <summary>
        /// Returns one source column index per OrientateItem, in item order. The first item whose
        /// alias matches no param in the first row empties the list and stops the loop. Callers
        /// therefore see either a full list or an empty one.
        /// </summary>
        private List<int> GetSourceOrientateParamIndexs(TableData sourceTable, LanguageType languageType)
        {
            List<int> orientateParamIndexs = new List<int>();
            List<ParamData> sourceParams = sourceTable.Rows.FirstOrDefault();
            if (languageType == LanguageType.Chinese)
            {
                foreach (RowOrientateItem orientateItem in this.OrientateItems)
                {
                    ParamData tempParam = sourceParams.FirstOrDefault(p => orientateItem.SourceOrientateParamAliasCn.Contains(p.Alias));
                    if (tempParam == null) { orientateParamIndexs.Clear(); break; }
                    orientateParamIndexs.Add(sourceParams.IndexOf(tempParam));
                }
            }
            else if (LanguageType.English == languageType)
            {
                foreach (RowOrientateItem orientateItem in this.OrientateItems)
                {
                    ParamData tempParam = sourceParams.FirstOrDefault(p => orientateItem.SourceOrientateParamAliasEn.Contains(p.Alias));
                    if (tempParam == null) { orientateParamIndexs.Clear(); break; }
                    orientateParamIndexs.Add(sourceParams.IndexOf(tempParam));
                }
            }
            return orientateParamIndexs;
        }

        /// <summary>
        /// Destination columns are matched by exact equality with the param Name, not by
        /// containment as on the source side. The caller has already ensured TableData has at least
        /// one row.
        /// </summary>
        private int GetDestParamIndex(TableInformation destTable, LanguageType languageType)
        {
            ParamInformation destParam = null;
            List<ParamInformation> destParams = destTable.TableData.FirstOrDefault().ParamsData;
            if (languageType == LanguageType.Chinese)
            {
                destParam = destParams.FirstOrDefault(p => this.DestAliasCn == p.Name);
            }
            else if (LanguageType.English == languageType)
            {
                destParam = destParams.FirstOrDefault(p => this.DestAliasEn == p.Name);
            }
            if (destParam == null) { return -1; }
            return destParams.IndexOf(destParam);
        }

        /// <summary>
        /// Same all-or-nothing rule as the source version: one unmatched DestOrientateParamAlias
        /// empties the list, which MapRowParamData treats as a failed lookup.
        /// </summary>
        private List<int> GetDestOrientateParamIndexs(TableInformation destTable, LanguageType languageType)
        {
            List<int> orientateParamIndexs = new List<int>();
            List<ParamInformation> destParams = destTable.TableData.FirstOrDefault().ParamsData;
            if (languageType == LanguageType.Chinese)
            {
                foreach (RowOrientateItem orientateItem in this.OrientateItems)
                {
                    ParamInformation tempParam = destParams.FirstOrDefault(p => orientateItem.DestOrientateParamAliasCn == p.Name);
                    if (tempParam == null) { orientateParamIndexs.Clear(); break; }
                    orientateParamIndexs.Add(destParams.IndexOf(tempParam));
                }
            }
            else if (LanguageType.English == languageType)
            {
                foreach (RowOrientateItem orientateItem in this.OrientateItems)
                {
                    ParamInformation tempParam = destParams.FirstOrDefault(p => orientateItem.DestOrientateParamAliasEn == p.Name);
                    if (tempParam == null) { orientateParamIndexs.Clear(); break; }
                    orientateParamIndexs.Add(destParams.IndexOf(tempParam));
                }
            }
            return orientateParamIndexs;
        }

        /// <summary>
        /// The operator &amp;&amp; binds tighter than ||, so the early -1 happens only when the
        /// alias for the current language is null or empty. The caller reads that -1 as "copy the
        /// sub-table Alias".
        /// </summary>
        private int GetSourceParamIndex(TableData2D sourceTable2D, LanguageType languageType)
        {
            if ((languageType == LanguageType.Chinese)
                && (this.AliasCn == null || !this.AliasCn.Any())
                || ((LanguageType.English == languageType)
                    && (this.AliasEn == null || !this.AliasEn.Any())))
            {
                return -1;
            }

            ParamData sourceParam = null;
            // Indexes come from the first sub-table's Params. The caller has already checked that
            // Tables is not empty.
            List<ParamData> sourceParams = sourceTable2D.Tables.FirstOrDefault().Params;
            if (languageType == LanguageType.Chinese)
            {
                sourceParam = sourceParams.FirstOrDefault(p => this.AliasCn.Contains(p.Alias));
            }
            else if (LanguageType.English == languageType)
            {
                sourceParam = sourceParams.FirstOrDefault(p => this.AliasEn.Contains(p.Alias));
            }
            if (sourceParam == null) { return -1; }
            return sourceParams.IndexOf(sourceParam);
        }

        /// <summary>
        /// Same as the one-dimensional version, except that positions are read from the first
        /// sub-table's Params instead of the first row.
        /// </summary>
        private List<int> GetSourceOrientateParamIndexs(TableData2D sourceTable2D, LanguageType languageType)
        {
            List<int> orientateParamIndexs = new List<int>();
            List<ParamData> sourceParams = sourceTable2D.Tables.FirstOrDefault().Params;
            if (languageType == LanguageType.Chinese)
            {
                foreach (RowOrientateItem orientateItem in this.OrientateItems)
                {
                    ParamData tempParam = sourceParams.FirstOrDefault(p => orientateItem.SourceOrientateParamAliasCn.Contains(p.Alias));
                    if (tempParam == null) { orientateParamIndexs.Clear(); break; }
                    orientateParamIndexs.Add(sourceParams.IndexOf(tempParam));
                }
            }
            else if (LanguageType.English == languageType)
            {
                foreach (RowOrientateItem orientateItem in this.OrientateItems)
                {
                    ParamData tempParam = sourceParams.FirstOrDefault(p => orientateItem.SourceOrientateParamAliasEn.Contains(p.Alias));
                    if (tempParam == null) { orientateParamIndexs.Clear(); break; }
                    orientateParamIndexs.Add(sourceParams.IndexOf(tempParam));
                }
            }
            return orientateParamIndexs;
        }

        /// <summary>
        /// Collects the destination row's orientation params in list order, so entry i is compared
        /// with source column sourceOrientateParamIndexs[i]. For example, with source indexes [0,
        /// 2], destination indexes [3, 4] and destination values "A" and "B", a source row matches
        /// when row[0].DisplayValue is "A" and row[2].DisplayValue is "B".
        /// </summary>
        private void MapSourceParamValue(TableData sourceTable, ParamGroupInformation destRow, int sourceParamIndex, int destParamIndex, List<int> sourceOrientateParamIndexs, List<int> destOrientateParamIndexs, LanguageType languageType)
        {
            ParamInformation destParam = destRow.ParamsData[destParamIndex];

            List<ParamInformation> destOrientateParams = new List<ParamInformation>();
            foreach (int destOrientateParamIndex in destOrientateParamIndexs)
            {
                ParamInformation destOrientateParam = destRow.ParamsData[destOrientateParamIndex];
                destOrientateParams.Add(destOrientateParam);
            }

            // Source rows are scanned in order, and the first matching row wins. Later rows with
            // the same orientation values are never read.
            foreach (List<ParamData> sourceRow in sourceTable.Rows)
            {
                bool isMatched = true;
                for (int i = 0; i < sourceOrientateParamIndexs.Count; i++)
                {
                    int sourceOrientateParamIndex = sourceOrientateParamIndexs[i];
                    if (sourceRow[sourceOrientateParamIndex].DisplayValue != destOrientateParams[i].Value)
                    {
                        isMatched = false;
                        break;
                    }
                }
                if (isMatched)
                {
                    // Returning right away after a match skips the default assignment below.
                    destParam.Value = sourceRow[sourceParamIndex].DisplayValue;
                    return;
                }
            }
            // Reached only when no source row matched all orientation values.
            if (languageType == LanguageType.Chinese)
            {
                destParam.Value = this.DefaultValueCn;
            }
            else if (LanguageType.English == languageType)
            {
                destParam.Value = this.DefaultValueEn;
            }
        }

        /// <summary>
        /// Works like the one-dimensional overload, but each sub-table is one record, and its
        /// Params are indexed with the positions found on the first sub-table.
        /// </summary>
        private void MapSourceParamValue(TableData2D sourceTable2D, ParamGroupInformation destRow, int sourceParamIndex, int destParamIndex, List<int> sourceOrientateParamIndexs, List<int> destOrientateParamIndexs, LanguageType languageType)
        {
            ParamInformation destParam = destRow.ParamsData[destParamIndex];

            List<ParamInformation> destOrientateParams = new List<ParamInformation>();
            foreach (int destOrientateParamIndex in destOrientateParamIndexs)
            {
                ParamInformation destOrientateParam = destRow.ParamsData[destOrientateParamIndex];
                destOrientateParams.Add(destOrientateParam);
            }

            foreach (TableData sourceTable in sourceTable2D.Tables)
            {
                bool isMatched = true;
                for (int i = 0; i < sourceOrientateParamIndexs.Count; i++)
                {
                    int sourceOrientateParamIndex = sourceOrientateParamIndexs[i];
                    if (sourceTable.Params[sourceOrientateParamIndex].DisplayValue != destOrientateParams[i].Value)
                    {
                        isMatched = false;
                        break;
                    }
                }
                if (isMatched)
                {
                    // Without a value column, the sub-table's own Alias becomes the value. A
                    // destination row can thus get the name of the sub-table its orientation
                    // values point to.
                    if (sourceParamIndex < 0)
                    {
                        destParam.Value = sourceTable.Alias;
                        return;
                    }
                    destParam.Value = sourceTable.Params[sourceParamIndex].DisplayValue;
                    return;
                }
            }
            // Reached when no sub-table matched. A destination row whose orientation values are
            // absent from the source gets the default.
            if (languageType == LanguageType.Chinese)
            {
                destParam.Value = this.DefaultValueCn;
            }
            else if (LanguageType.English == languageType)
            {
                destParam.Value = this.DefaultValueEn;
            }
        }

        /// <summary>
        /// Validates rather than copies. If the destination's current value appears in the given
        /// source column of any row, it is left as is; otherwise it is replaced with the language's
        /// default.
        /// </summary>
        private void MapSourceParamValue(TableData sourceTable, ParamGroupInformation destRow, int sourceParamIndex, int destParamIndex, LanguageType languageType)
        {
            ParamInformation destParam = destRow.ParamsData[destParamIndex];
            foreach (List<ParamData> sourceRow in sourceTable.Rows)
            {
                // Equals is called on the source DisplayValue, so the source value must not be
                // null here.
                if (sourceRow[sourceParamIndex].DisplayValue.Equals(destParam.Value))
                {
                    return;
                }
            }
            if (languageType == LanguageType.Chinese)
            {
                destParam.Value = this.DefaultValueCn;
            }
            else if (LanguageType.English == languageType)
            {
                destParam.Value = this.DefaultValueEn;
            }
        }
    }
}
