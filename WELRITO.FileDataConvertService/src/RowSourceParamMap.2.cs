/*
 * Fills one destination column in every row of a converted table with a value looked up in a
 * source table of the file data. MapRowParamData picks the source table by the alias for the
 * file's language. It resolves column positions once, from the first source row and the first
 * destination row, then calls MapSourceParamValue for each destination row. A destination row
 * takes its value from the first source row whose orientation columns hold the same values as its
 * own, with columns paired by their position in OrientateItems. When a table, column or match is
 * missing, the default value for the language is written instead; in two-dimensional mode each
 * sub-table of a TableData2D counts as one source row.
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
    /// 行参数
    /// 数据来源
    /// 1) 特定值、(所有转换规则条目，表格类型无关)
    /// 2) 表格参数值
    ///     2.1) 表格(一个,查找表格)
    ///         2.1.1) 源参数(一个,查找源参数参数值)
    ///         2.1.2) 定位条件(集合,查找定位条件下的目的参数对应参数值)
    /// </summary>
    public class RowSourceParamMap : RowParamMapBase
    {
        /// <summary>
        /// 源表格中文别名
        /// </summary>
        public string SourceTableAliasCn { get; set; }

        /// <summary>
        /// 源表格英文别名
        /// </summary>
        public string SourceTableAliasEn { get; set; }

        /// <summary>
        /// 定位数据项集合
        /// </summary>
        [XmlArrayItem(ElementName = "OrientateItem", Type = typeof(RowOrientateItem))]
        public List<RowOrientateItem> OrientateItems { get; set; }

        /// <summary>
        /// 么有找到对应值的时候的默认值
        /// </summary>
        public string DefaultValueCn { get; set; }
        /// <summary>
        /// English default, written instead of DefaultValueCn whenever the file's LanguageType is
        /// English. Both defaults are written as they stand, so a null default makes the cell null.
        /// </summary>
        public string DefaultValueEn { get; set; }

        /// <summary>
        /// 参数所在表格类型
        ///     1) 值列表   一维  OneDimensional
        ///     2) 曲线图   二维  TwoDimensional
        /// </summary>
        public TableDataType TableType { get; set; }

        /// <summary>
        /// 根据Map配置 + 源文件数据 ，此方法完成对 行类型基础数据的Map
        /// </summary>
        /// <param name="fileData">源中间数据</param>
        /// <param name="tableData">要填入的文件表格数据(特定)</param>
        /// 1) tableData == null  不生成排序数据，直接返回
        /// 2) tableData.Rows == null OR tableData.Rows.Count == 0     空表  不生成排序数据，直接返回
        /// <param name="destTableInfo">数据中间转换类型表格</param>
        /// 1) destTableInfo == null    不生成排序数据，直接返回
        public override void MapRowParamData(FileData fileData, TableData tableData, TableInformation destTableInfo)
        {
            // destTableInfo.TableData must have a row because the index helpers read column
            // positions from its first row. With no rows or no destination info, nothing is
            // written at all, not even defaults.
            if (tableData == null || destTableInfo == null || !destTableInfo.TableData.Any())
                return;

            //错误处理
            int destParamIndex = this.GetDestParamIndex(destTableInfo, fileData.LanguageType);
            // If the destination column is absent, no row is touched, because writing defaults
            // also needs this index.
            if (destParamIndex < 0)
                return;

            //一维表格值数据
            if (this.TableType == TableDataType.OneDimensional)
            {
                // Looked up by alias in fileData.Tables; null when no alias matches or the
                // language is neither Chinese nor English.
                TableData sourceTable = this.GetSourceTable(fileData);
                // This test reads the rows of both sourceTable and tableData. A missing or empty
                // source table or an empty tableData fills every destination row with the default.
                if (sourceTable == null || !sourceTable.Rows.Any() || !tableData.Rows.Any())
                {
                    //填充目的表格所有行的默认值
                    this.SetAllRowDefaultValue(destTableInfo, destParamIndex, fileData.LanguageType);
                    return;
                }

                // Source column positions come from the first source row, which serves as the
                // header; the matching loop later scans that row as well.
                int sourceParamIndex = this.GetSourceParamIndex(sourceTable, fileData.LanguageType);
                List<int> sourceOrientateParamIndexs = this.GetSourceOrientateParamIndexs(sourceTable, fileData.LanguageType);
                List<int> destOrientateParamIndexs = this.GetDestOrientateParamIndexs(destTableInfo, fileData.LanguageType);
                // Each orientation helper returns an empty list if any item fails to resolve, so
                // Count <= 0 catches both a missing column and an empty OrientateItems. Equal
                // counts let entry i of the source list pair with entry i of the destination list;
                // e.g. items [Depth, Type] found at source columns 3 and 1 and destination columns
                // 0 and 2 give lists [3,1] and [0,2].
                if (sourceParamIndex < 0 || sourceOrientateParamIndexs.Count <= 0 || sourceOrientateParamIndexs.Count != destOrientateParamIndexs.Count)
                {
                    //填充目的表格所有行的默认值
                    this.SetAllRowDefaultValue(destTableInfo, destParamIndex, fileData.LanguageType);
                    return;
                }

                // Each destination row is matched on its own against the whole source table, and
                // the value is written into that row's cell in place.
                foreach (ParamGroupInformation row in destTableInfo.TableData)
                {
                    this.MapSourceParamValue(sourceTable, row, sourceParamIndex, destParamIndex
                        , sourceOrientateParamIndexs, destOrientateParamIndexs
                        , fileData.LanguageType);
                }
            }
            else if (TableDataType.TwoDimensional == this.TableType)
            {
                // Found by the same alias rule as GetSourceTable but in fileData.Table2Ds. If
                // TableType is neither of the two handled values, the method ends without writing
                // anything.
                TableData2D sourceTable2D = this.GetSourceTable2D(fileData);
                if (sourceTable2D == null || sourceTable2D.Tables.Count <= 0)
                {
                    //填充目的表格所有行的默认值
                    this.SetAllRowDefaultValue(destTableInfo, destParamIndex, fileData.LanguageType);
                    return;
                }

                // Unlike the one-dimensional path, a negative result is accepted here: a matched
                // sub-table then supplies its own Alias as the value.
                int sourceParamIndex = this.GetSourceParamIndex(sourceTable2D, fileData.LanguageType);
                List<int> sourceOrientateParamIndexs = this.GetSourceOrientateParamIndexs(sourceTable2D, fileData.LanguageType);
                List<int> destOrientateParamIndexs = this.GetDestOrientateParamIndexs(destTableInfo, fileData.LanguageType);
                // Only the orientation lists decide whether this path falls back to defaults; the
                // pairing rule is the same as in the one-dimensional branch.
                if (sourceOrientateParamIndexs.Count <= 0 || sourceOrientateParamIndexs.Count != destOrientateParamIndexs.Count)
                {
                    //填充目的表格所有行的默认值
                    this.SetAllRowDefaultValue(destTableInfo, destParamIndex, fileData.LanguageType);
                    return;
                }

                foreach (ParamGroupInformation row in destTableInfo.TableData)
                {
                    this.MapSourceParamValue(sourceTable2D, row, sourceParamIndex, destParamIndex
                        , sourceOrientateParamIndexs, destOrientateParamIndexs
                        , fileData.LanguageType);
                }
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RowSourceParamMap()
        {
            // XmlSerializer creates instances through this parameterless constructor, so a
            // configuration without a TableType element stays one-dimensional.
            this.TableType = TableDataType.OneDimensional;
        }

        #region 辅助函数
        
        /// <summary>
        /// 填充目的表格所有行的默认值
        /// </summary>
        /// <param name="destParamIndex">目的参数Index</param>
        private void SetAllRowDefaultValue(TableInformation tableInfo, int destParamIndex, LanguageType languageType)
        {
            // Every row is written at the same destParamIndex, which MapRowParamData resolved from
            // the first row.
            if (tableInfo == null || !tableInfo.TableData.Any())
                return;

            ParamInformation paramInformation;
            foreach (ParamGroupInformation paramGroupInformation in tableInfo.TableData)
            {
                paramInformation = paramGroupInformation.ParamsData[destParamIndex];

                // For a language other than Chinese or English the cells keep their current
                // values.
                if (languageType == LanguageType.Chinese)
                {
                    paramInformation.Value = this.DefaultValueCn;
                }
                else if (LanguageType.English == languageType)
                {
                    paramInformation.Value = this.DefaultValueEn;
                }
            }
        }

        /// <summary>
        /// 获取源表格(根据表格别名)
        /// </summary>
        private TableData GetSourceTable(FileData fileData)
        {
            TableData sourceTable = null;

            // The alias must match exactly, and when several tables share it the first one in
            // fileData.Tables is used.
            if(fileData.LanguageType == LanguageType.Chinese)
            {
                sourceTable = fileData.Tables
                .FirstOrDefault(P => P.Alias == this.SourceTableAliasCn);
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                sourceTable = fileData.Tables
                .FirstOrDefault(P => P.Alias == this.SourceTableAliasEn);
            }
            return sourceTable;
        }
        /// <summary>
        /// 获取源表格(根据表格别名)
        /// </summary>
        private TableData2D GetSourceTable2D(FileData fileData)
        {
            TableData2D sourceTable = null;

            // Mirrors GetSourceTable over the two-dimensional collection and returns null for any
            // other language.
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                sourceTable = fileData.Table2Ds
                .FirstOrDefault(P => P.Alias == this.SourceTableAliasCn);
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                sourceTable = fileData.Table2Ds
                .FirstOrDefault(P => P.Alias == this.SourceTableAliasEn);
            }
            return sourceTable;
        }
        /// <summary>
        /// 获取源参数所在索引
        /// </summary>
        /// <returns>索引</returns>
        private int GetSourceParamIndex(TableData sourceTable, LanguageType languageType)
        {
            ParamData sourceParam = null;
            // The first source row is read as the header holding the column aliases;
            // MapRowParamData calls this only after checking that Rows is not empty.
            List<ParamData> header = sourceTable.Rows.FirstOrDefault();

            if (languageType == LanguageType.Chinese)
            {
                // Header columns are scanned in order, so the leftmost column whose Alias is in
                // AliasCn wins, whatever the order of the aliases; e.g. header [Temp, Depth] with
                // AliasCn [Depth, Temp] yields 0.
                sourceParam = header.FirstOrDefault(p => this.AliasCn.Contains(p.Alias));
            }
            else if (LanguageType.English == languageType)
            {
                sourceParam = header.FirstOrDefault(p => this.AliasEn.Contains(p.Alias));
            }

            if (sourceParam == null)
                return -1;

            // IndexOf gives the position of the cell just found in this same header list.
            return header.IndexOf(sourceParam);
        }
        /// <summary>
        /// 获取源定位参数所在索引
        /// </summary>
        /// <returns>索引集合</returns>
        private List<int> GetSourceOrientateParamIndexs(TableData sourceTable, LanguageType languageType)
        {
            // The result lines up with OrientateItems: entry i is the header column for item i.
            List<int> sourceOrientateParamIndexs = new List<int>();

            ParamData sourceOrientateParam = null;
            List<ParamData> header = sourceTable.Rows.FirstOrDefault();
            if (languageType == LanguageType.Chinese)
            {
                foreach (RowOrientateItem orientateItem in this.OrientateItems)
                {
                    // Any column whose Alias is among the item's Chinese source aliases counts,
                    // and the leftmost such column is taken.
                    sourceOrientateParam = header.FirstOrDefault(p => orientateItem.SourceOrientateParamAliasCn.Contains(p.Alias));
                    if (sourceOrientateParam == null)
                    {
                        // One unresolved item empties the list, so callers see a count of zero and
                        // fall back to defaults instead of pairing indexes that have shifted.
                        sourceOrientateParamIndexs.Clear();
                        break;
                    }

                    sourceOrientateParamIndexs.Add(header.IndexOf(sourceOrientateParam));
                }
            }
            else if (LanguageType.English == languageType)
            {
                foreach (RowOrientateItem orientateItem in this.OrientateItems)
                {
                    sourceOrientateParam = header.FirstOrDefault(p => orientateItem.SourceOrientateParamAliasEn.Contains(p.Alias));
                    if (sourceOrientateParam == null)
                    {
                        sourceOrientateParamIndexs.Clear();
                        break;
                    }

                    sourceOrientateParamIndexs.Add(header.IndexOf(sourceOrientateParam));
                }
            }
            // Also empty when the language is neither Chinese nor English.
            return sourceOrientateParamIndexs;
        }

        /// <summary>
        /// 获取目的参数所在索引
        /// </summary>
        /// <returns>索引</returns>
        private int GetDestParamIndex(TableInformation destTable, LanguageType languageType)
        {
            ParamInformation destParam = null;
            // Destination columns are matched on Name, not Alias, and only in the first
            // destination row.
            List<ParamInformation> info = destTable.TableData.FirstOrDefault().ParamsData;

            if (languageType == LanguageType.Chinese)
            {
                // DestAliasCn must equal the Name exactly; only one name is accepted per language,
                // while the source side accepts a set of aliases.
                destParam = info.FirstOrDefault(p => this.DestAliasCn == p.Name);
            }
            else if (LanguageType.English == languageType)
            {
                destParam = info.FirstOrDefault(p => this.DestAliasEn == p.Name);
            }

            if (destParam == null)
                return -1;
            return info.IndexOf(destParam);
        }
        /// <summary>
        /// 获取目定位参数所在索引
        /// </summary>
        /// <returns>索引集合</returns>
        private List<int> GetDestOrientateParamIndexs(TableInformation destTable, LanguageType languageType)
        {
            // Built in OrientateItems order, like the source list, so the two lists can be paired
            // by position.
            List<int> destOrientateParamIndexs = new List<int>();

            ParamInformation destOrientateParam = null;
            List<ParamInformation> info = destTable.TableData.FirstOrDefault().ParamsData;
            if (languageType == LanguageType.Chinese)
            {
                foreach (RowOrientateItem orientateItem in this.OrientateItems)
                {
                    // Each item names exactly one destination column per language.
                    destOrientateParam = info.FirstOrDefault(p => orientateItem.DestOrientateParamAliasCn == p.Name);
                    if (destOrientateParam == null)
                    {
                        // Emptied on a miss so that the count check in MapRowParamData fails and
                        // defaults are written.
                        destOrientateParamIndexs.Clear();
                        break;
                    }

                    destOrientateParamIndexs.Add(info.IndexOf(destOrientateParam));
                }
            }
            else if (LanguageType.English == languageType)
            {
                foreach (RowOrientateItem orientateItem in this.OrientateItems)
                {
                    destOrientateParam = info.FirstOrDefault(p => orientateItem.DestOrientateParamAliasEn == p.Name);
                    if (destOrientateParam == null)
                    {
                        destOrientateParamIndexs.Clear();
                        break;
                    }

                    destOrientateParamIndexs.Add(info.IndexOf(destOrientateParam));
                }
            }
            return destOrientateParamIndexs;
        }

        /// <summary>
        /// 获取源参数所在索引(二维)
        /// </summary>
        private int GetSourceParamIndex(TableData2D sourceTable2D, LanguageType languageType)
        {
            // Returns -1 early when the alias list for the active language is null or empty. In
            // two-dimensional mode -1 is a valid outcome, meaning the alias of the matched
            // sub-table becomes the value.
            if ((languageType == LanguageType.Chinese && (this.AliasCn == null || !this.AliasCn.Any()))
                || (LanguageType.English == languageType && (this.AliasEn == null || !this.AliasEn.Any())))
            {
                return -1;
            }

            ParamData sourceParam = null;
            // Column positions come from the Params of the first sub-table, after MapRowParamData
            // has checked that Tables is not empty. Every sub-table is then read at these same
            // positions.
            List<ParamData> header = sourceTable2D.Tables.FirstOrDefault().Params;

            if (languageType == LanguageType.Chinese)
            {
                sourceParam = header.FirstOrDefault(p => this.AliasCn.Contains(p.Alias));
            }
            else if (LanguageType.English == languageType)
            {
                sourceParam = header.FirstOrDefault(p => this.AliasEn.Contains(p.Alias));
            }

            if (sourceParam == null)
                return -1;

            return header.IndexOf(sourceParam);
        }
        /// <summary>
        /// 源定位参数所在索引(二维)
        /// </summary>
        private List<int> GetSourceOrientateParamIndexs(TableData2D sourceTable2D, LanguageType languageType)
        {
            // Same contract as the one-dimensional version: entry i belongs to OrientateItems[i],
            // and any miss returns an empty list.
            List<int> sourceOrientateParamIndexs = new List<int>();

            ParamData sourceOrientateParam = null;
            List<ParamData> header = sourceTable2D.Tables.FirstOrDefault().Params;

            if (languageType == LanguageType.Chinese)
            {
                foreach (RowOrientateItem orientateItem in this.OrientateItems)
                {
                    sourceOrientateParam = header.FirstOrDefault(p => orientateItem.SourceOrientateParamAliasCn.Contains(p.Alias));
                    if (sourceOrientateParam == null)
                    {
                        sourceOrientateParamIndexs.Clear();
                        break;
                    }

                    sourceOrientateParamIndexs.Add(header.IndexOf(sourceOrientateParam));
                }
            }
            else if (LanguageType.English == languageType)
            {
                foreach (RowOrientateItem orientateItem in this.OrientateItems)
                {
                    sourceOrientateParam = header.FirstOrDefault(p => orientateItem.SourceOrientateParamAliasEn.Contains(p.Alias));
                    if (sourceOrientateParam == null)
                    {
                        sourceOrientateParamIndexs.Clear();
                        break;
                    }

                    sourceOrientateParamIndexs.Add(header.IndexOf(sourceOrientateParam));
                }
            }

            return sourceOrientateParamIndexs;
        }

        /// <summary>
        /// 找到源参数对应的目的参数(整个表格特定参数列都需要转换)
        /// </summary>
        /// <param name="sourceTable">源表格</param>
        /// <param name="destRow">目的行数据</param>
        /// <param name="sourceParamIndex">源参数索引</param>
        /// <param name="destParamIndex">目的参数索引</param>
        /// <param name="sourceOrientateParamIndexs">源定位参数所在索引集合</param>
        /// <param name="destOrientateParamIndexs">目的定位参数所在索引集合</param>
        private void MapSourceParamValue(TableData sourceTable, ParamGroupInformation destRow, int sourceParamIndex, int destParamIndex
            , List<int> sourceOrientateParamIndexs, List<int> destOrientateParamIndexs
            , LanguageType languageType)
        {
            // The target cell and the row's own orientation values are fetched once, before the
            // scan over the source rows.
            ParamInformation destParamInformation = destRow.ParamsData[destParamIndex];

            // orientateParamInformations[k] holds this row's value for orientation item k, pairing
            // with sourceOrientateParamIndexs[k].
            List<ParamInformation> orientateParamInformations = new List<ParamInformation>();
            ParamInformation orientateParamInformation;
            foreach (int orientateIndex in destOrientateParamIndexs)
            {
                orientateParamInformation = destRow.ParamsData[orientateIndex];
                orientateParamInformations.Add(orientateParamInformation);
            }

            bool allTrue;
            // Source rows are scanned from top to bottom and the first full match wins; later
            // matching rows are ignored.
            for (int i = 0; i < sourceTable.Rows.Count; i++)
            {
                List<ParamData> sourceRow = sourceTable.Rows[i];

                allTrue = true;
                for (int index = 0; index < sourceOrientateParamIndexs.Count; index++)
                {
                    int sourceOrientateParamIndex = sourceOrientateParamIndexs[index];
                    ParamData orientateParamData = sourceRow[sourceOrientateParamIndex];

                    // A row matches only if every orientation pair is equal, and the first
                    // mismatch stops checking that row. Example: items [Depth, Type], destination
                    // row Depth 10 and Type A, source rows (10, B) then (10, A): the first row
                    // fails on Type, the second matches, and its source column value is copied.
                    if (orientateParamData.DisplayValue != orientateParamInformations[index].Value )
                    {
                        allTrue = false;
                        break;
                    }
                }
                if (allTrue)
                {
                    //给目的参数赋值
                    destParamInformation.Value = sourceRow[sourceParamIndex].DisplayValue;
                    // Returning here skips the default assignment below.
                    return;
                }
            }
            // Reached only when no source row matched. The default follows the file language, and
            // any other language leaves the cell's earlier value.
            if (languageType == LanguageType.Chinese)
            {
                destParamInformation.Value = this.DefaultValueCn;
                return;
            }

            if (languageType == LanguageType.English)
            {
                destParamInformation.Value = this.DefaultValueEn;
            }
        }

        /// <summary>
        /// 找到源参数对应的目的参数
        /// </summary>
        /// <param name="sourceTable2D">源表格</param>
        /// <param name="destRow">目的行数据</param>
        /// <param name="sourceParamIndex">源参数索引</param>
        /// <param name="destParamIndex">目的参数索引</param>
        /// <param name="sourceOrientateParamIndexs">源定位参数所在索引集合</param>
        /// <param name="destOrientateParamIndexs">目的定位参数所在索引集合</param>
        private void MapSourceParamValue(TableData2D sourceTable2D, ParamGroupInformation destRow, int sourceParamIndex, int destParamIndex
            , List<int> sourceOrientateParamIndexs, List<int> destOrientateParamIndexs
            , LanguageType languageType)
        {
            // Same flow as the one-dimensional overload, but each sub-table of sourceTable2D is
            // one candidate row.
            ParamInformation destParamInformation = destRow.ParamsData[destParamIndex];

            List<ParamInformation> orientateParamInformations = new List<ParamInformation>();
            ParamInformation orientateParamInformation;
            foreach (int orientateIndex in destOrientateParamIndexs)
            {
                orientateParamInformation = destRow.ParamsData[orientateIndex];
                orientateParamInformations.Add(orientateParamInformation);
            }

            bool allTrue;
            for (int i = 0; i < sourceTable2D.Tables.Count; i++)
            {
                // A sub-table plays the role of a row: its Params are the cells, and its Alias can
                // serve as the value.
                TableData sourceRow = sourceTable2D.Tables[i];

                allTrue = true;
                for (int index = 0; index < sourceOrientateParamIndexs.Count; index++)
                {
                    int sourceOrientateParamIndex = sourceOrientateParamIndexs[index];
                    // The indexes were taken from the first sub-table, so each sub-table is read
                    // at those same positions.
                    ParamData orientateParamData = sourceRow.Params[sourceOrientateParamIndex];

                    if (orientateParamData.DisplayValue != orientateParamInformations[index].Value )
                    {
                        allTrue = false;
                        break;
                    }
                }
                if (allTrue)
                {
                    //给目的参数赋值
                    if (sourceParamIndex < 0)
                    {
                        //曲线类型 与源无对应值,取表格别名
                        destParamInformation.Value = sourceRow.Alias;
                    }
                    else
                    {
                        destParamInformation.Value = sourceRow.Params[sourceParamIndex].DisplayValue;
                    }
                    return;
                }
            }

            // No sub-table matched, so the default for the language is written; any other language
            // keeps the cell's earlier value.
            if (languageType == LanguageType.Chinese)
            {
                destParamInformation.Value = this.DefaultValueCn;
                return;
            }

            if (languageType == LanguageType.English)
            {
                destParamInformation.Value = this.DefaultValueEn;
            }
        }

        /// <summary>
        /// 找到源参数对应的目的参数(找不到，写入默认值：DefaultValue)
        /// </summary>
        /// <param name="sourceTable">源表格</param>
        /// <param name="destRow">目的行数据</param>
        /// <param name="sourceParamIndex">源参数索引</param>
        /// <param name="destParamIndex">目的参数索引</param>
        private void MapSourceParamValue(TableData sourceTable, ParamGroupInformation destRow, int sourceParamIndex, int destParamIndex
            , LanguageType languageType)
        {
            ParamInformation destParamInformation = destRow.ParamsData[destParamIndex];
            foreach (List<ParamData> sourceRow in sourceTable.Rows)
            {
                    if (sourceRow[sourceParamIndex].DisplayValue.Equals(destParamInformation.Value))
                    {
                        return;
                    }
            }
            if (languageType == LanguageType.Chinese)
            {
                destParamInformation.Value = this.DefaultValueCn;
                return;
            }

            if (languageType == LanguageType.English)
            {
                destParamInformation.Value = this.DefaultValueEn;
            }
        }
        #endregion
    }
}
