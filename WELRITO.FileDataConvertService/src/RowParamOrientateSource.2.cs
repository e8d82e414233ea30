/*
 * Fills one target parameter in each imported row by matching the whole set of locating parameter
 * pairs in OrientateItems against the source, like a multi-column key lookup. For each item, one
 * list gathers the target column index, matched by exact Name, and another gathers the source
 * column index, matched by alias containment; both keep the items' order, so the i-th entries
 * belong together. If any item fails to resolve, its whole list is emptied, and if the lists are
 * empty or differ in length, every target parameter falls back to its default. Otherwise each
 * imported row is compared with each source row, or with each inner table of a two-dimensional
 * source. The first source row whose locating DisplayValues all equal the row's locating values
 * supplies the result, and if no source row matches, that one parameter is reset to its default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;
using WELRITO.BusinessData;
using WELRITO.FileDataConvertService.InnerException;
using System.Xml.Serialization;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// Row Param Orientate Source
    /// </summary>
    public class RowParamOrientateSource : SourceBase
    {
        #region Feilds/Propety
        /// <summary>
        /// 定位项集合
        /// </summary>
        [XmlArrayItem(ElementName = "OrientateItem", Type = typeof(RowOrientateItem))]
        public List<RowOrientateItem> OrientateItems { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// 映射源参数数据
        /// </summary>
        /// <param name="fileData">源文件数据</param>
        /// <param name="destParam">目标参数</param>
        /// <param name="importData">导入数据</param>
        public override void MapSourceParamData(FileData fileData, ParamInformation destParam, ImportDataBase importData = null)
        {
            // Null input leaves every target value unchanged, since there is nothing to match
            // against.
            if (null == fileData || null == destParam)
            {
                return;
            }

            //获取目标参数索引
            int destParamIndex = GetDestParamIndex(destParam, importData);
            // An unresolved target column means no row's parameter can be addressed, so the method
            // returns without writing defaults.
            if (destParamIndex < 0)
            {
                return;
            }

            //获取目标参数集合
            List<ParamInformation> destParams = GetDestParams(destParam, importData);
            if (null == destParams || !destParams.Any())
            {
                return;
            }

            //以1维数据表为源
            if (TableDataType.OneDimensional == SourceTableType)
            {
                //获取源1维表
                TableData sourceTable = GetSourceTable(fileData);
                // An empty or absent source means no key can match, so all target parameters are
                // reset to defaults up front.
                if (null == sourceTable || !sourceTable.Rows.Any())
                {
                    //返回空值或默认值
                    SetDefaultValue(sourceTable, destParams, fileData.LanguageType);
                    return;
                }

                //获取源参数索引
                int sourceParamIndex = GetSourceParamIndex(sourceTable, fileData.LanguageType);
                // A one-dimensional source must supply the value from a real column, so a negative
                // index goes straight to defaults.
                if (sourceParamIndex < 0)
                {
                    //返回空值或默认值
                    SetDefaultValue(sourceTable, destParams, fileData.LanguageType);
                    return;
                }

                //映射源参数值
                MapSourceParamValue(sourceTable, sourceParamIndex, destParamIndex, destParams, importData, fileData.LanguageType);
            }
            //以2维数据表为源
            else if (TableDataType.TwoDimensional == SourceTableType)
            {
                //获取源2维表
                TableData2D sourceTable2D = GetSourceTable2D(fileData);
                // In the two-dimensional case a negative source index is allowed through. The
                // per-row overload then copies the matched inner table's Alias.
                if (null == sourceTable2D || !sourceTable2D.Tables.Any())
                {
                    //返回空值或默认值
                    SetDefaultValue(sourceTable2D, destParams, fileData.LanguageType);
                    return;
                }

                //获取源参数索引
                int sourceParamIndex = GetSourceParamIndex(sourceTable2D, fileData.LanguageType);

                //映射源参数值
                MapSourceParamValue(sourceTable2D, sourceParamIndex, destParamIndex, destParams, importData, fileData.LanguageType);
            }
        }

        /// <summary>
        /// SourceTableType defaults to one-dimensional, which affects both how source columns are
        /// located and which per-row overload runs.
        /// </summary>
        public RowParamOrientateSource()
        {
            SourceTableType = TableDataType.OneDimensional;
        }
        /// <summary>
        /// 获取目标定位参数在参数集合中的索引值
        /// </summary>
        /// <param name="destTable">目标数据表</param>
        /// <param name="languageType">语言类型</param>
        /// <returns></returns>
        private List<int> GetDestOrientateParamIndexs(TableInformation destTable, LanguageType languageType)
        {
            //定位参数索引值集合
            List<int> orientateParamIndexs = new List<int>();

            //获取原始参数集合
            List<ParamInformation> paramsOld = destTable.TableData.FirstOrDefault().ParamsData;

            //获取目标定位参数
            ParamInformation destOrientateParam = null;
            // Any language other than ZhCn or En falls through both branches and returns an empty
            // list, which the caller treats as a failed lookup.
            if (languageType == LanguageType.ZhCn)
            {
                foreach (var orientateItem in this.OrientateItems)
                {
                    // Target locating parameters need an exact Name match with the configured
                    // alias.
                    destOrientateParam = paramsOld.FirstOrDefault(p => orientateItem.DestOrientateParamAliasCn == p.Name);
                    if (null == destOrientateParam)
                    {
                        // A single missing locator invalidates the whole key, so partial index
                        // lists are never returned. An empty list signals failure.
                        orientateParamIndexs.Clear();
                        break;
                    }
                    // Indexes are appended in OrientateItems order so that position i lines up
                    // with position i of the source index list.
                    orientateParamIndexs.Add(paramsOld.IndexOf(destOrientateParam));
                }
            }
            else if (languageType == LanguageType.En)
            {
                foreach (var orientateItem in this.OrientateItems)
                {
                    destOrientateParam = paramsOld.FirstOrDefault(p => orientateItem.DestOrientateParamAliasEn == p.Name);
                    if (null == destOrientateParam)
                    {
                        orientateParamIndexs.Clear();
                        break;
                    }
                    orientateParamIndexs.Add(paramsOld.IndexOf(destOrientateParam));
                }
            }

            // The list holds either one index per OrientateItem or none at all.
            return orientateParamIndexs;
        }
        /// <summary>
        /// 获取源定位参数在参数集合中的索引值
        /// </summary>
        /// <param name="sourceData">源数据</param>
        /// <param name="languageType">语言类型</param>
        /// <returns></returns>
        private List<int> GetSourceOrientateParamIndexs(DisplayBase sourceData, LanguageType languageType)
        {
            //定位参数索引值集合
            List<int> orientateParamIndexs = new List<int>();

            //获取原始参数集合
            List<ParamData> sourceTableParams = null;
            // The source column layout is taken from the first row of a one-dimensional table, or
            // from the first inner table's Params of a two-dimensional one.
            if (TableDataType.OneDimensional == SourceTableType)
            {
                TableData sourceTable = sourceData as TableData;
                sourceTableParams = sourceTable.Rows.FirstOrDefault();
            }
            else if (TableDataType.TwoDimensional == SourceTableType)
            {
                TableData2D sourceTable2D = sourceData as TableData2D;
                if(sourceTable2D.Tables != null && sourceTable2D.Tables.Any())
                {
                    sourceTableParams = sourceTable2D.Tables.FirstOrDefault().Params;
                }
            }

            // With no layout to search, an empty list is returned, and the caller then writes
            // defaults.
            if (sourceTableParams == null || sourceTableParams.Count <= 0)
            {
                return orientateParamIndexs;
            }


            //获取目标定位参数
            ParamData sourceOrientateParam = null;
            if (languageType == LanguageType.ZhCn)
            {
                foreach (var orientateItem in this.OrientateItems)
                {
                    // Unlike the target side, a source parameter qualifies when the item's
                    // SourceOrientateParamAliasCn contains its Alias. The first qualifying
                    // parameter in column order wins.
                    sourceOrientateParam = sourceTableParams.FirstOrDefault(p => orientateItem.SourceOrientateParamAliasCn.Contains(p.Alias));
                    if (null == sourceOrientateParam)
                    {
                        // As on the target side, one unresolved item empties the list so that a
                        // partial key is never used.
                        orientateParamIndexs.Clear();
                        break;
                    }
                    orientateParamIndexs.Add(sourceTableParams.IndexOf(sourceOrientateParam));
                }
            }
            else if (languageType == LanguageType.En)
            {
                foreach (var orientateItem in this.OrientateItems)
                {
                    // The English lookup uses the same containment rule, applied to
                    // SourceOrientateParamAliasEn.
                    sourceOrientateParam = sourceTableParams.FirstOrDefault(p => orientateItem.SourceOrientateParamAliasEn.Contains(p.Alias));
                    if (null == sourceOrientateParam)
                    {
                        orientateParamIndexs.Clear();
                        break;
                    }
                    orientateParamIndexs.Add(sourceTableParams.IndexOf(sourceOrientateParam));
                }
            }

            return orientateParamIndexs;
        }

        /// <summary>
        /// 映射源参数值
        /// </summary>
        /// <param name="sourceData">源数据</param>
        /// <param name="sourceParamIndex">原始参数索引</param>
        /// <param name="destParamIndex">目标参数索引</param>
        /// <param name="destParams">目标参数集合</param>
        /// <param name="importData">导入数据</param>
        /// <param name="languageType">语言类型</param>
        private void MapSourceParamValue(DisplayBase sourceData, int sourceParamIndex, int destParamIndex,
            List<ParamInformation> destParams, ImportDataBase importData, LanguageType languageType)
        {
            //获取源定位参数索引
            List<int> sourceOrientateParamIndexs = GetSourceOrientateParamIndexs(sourceData, languageType);

            //获取导入数据目标定位参数索引
            List<int> destOrientateParamIndexs = null;
            // Every table in this list is filled using the locator indexes found in the first
            // table, so the tables must share a column layout.
            List<TableInformation> destTables = new List<TableInformation>();

            //如果导入数据存在且导入1维数据表,则获取定位参数索引
            if (importData is TableInformation)
            {
                TableInformation destTable = importData as TableInformation;
                destOrientateParamIndexs = GetDestOrientateParamIndexs(destTable, languageType);
                destTables.Add(destTable);
            }
            //如果导入数据存在且导入2维数据表,则获取定位参数索引
            else if (importData is Table2DInformation)
            {
                Table2DInformation destTable2D = importData as Table2DInformation;
                destOrientateParamIndexs = GetDestOrientateParamIndexs(destTable2D.TablesData.FirstOrDefault(), languageType);
                destTables.AddRange(destTable2D.TablesData);
            }

            // Matching needs at least one locator and the same count on both sides, because
            // comparisons pair entries by position. An empty list or a count mismatch sends every
            // target parameter to its default.
            if (!sourceOrientateParamIndexs.Any() || sourceOrientateParamIndexs.Count != destOrientateParamIndexs.Count)
            {
                //返回空值或默认值
                SetDefaultValue(sourceData, destParams, languageType);
                return;
            }

            //循环数据表集合
            foreach (TableInformation destTable in destTables)
            {
                //循环目标数据行集合
                foreach (var destRow in destTable.TableData)
                {
                    //源数据1维数据表
                    if (TableDataType.OneDimensional == SourceTableType)
                    {
                        TableData sourceTable = sourceData as TableData;
                        this.MapSourceParamValue(sourceTable, destRow, sourceParamIndex, destParamIndex, sourceOrientateParamIndexs, destOrientateParamIndexs, languageType);
                    }
                    //源数据2维数据表
                    else if (TableDataType.TwoDimensional == SourceTableType)
                    {
                        TableData2D sourceTable2D = sourceData as TableData2D;
                        this.MapSourceParamValue(sourceTable2D, destRow, sourceParamIndex, destParamIndex, sourceOrientateParamIndexs, destOrientateParamIndexs, languageType);
                    }
                }
            }
        }
        /// <summary>
        /// 映射源参数值
        /// </summary>
        /// <param name="sourceTable">源1维数据表</param>
        /// <param name="destRow">目标数据行</param>
        /// <param name="sourceParamIndex">原始参数索引</param>
        /// <param name="destParamIndex">目标参数索引</param>
        /// <param name="sourceOrientateParamIndexs">源定位参数索引集合</param>
        /// <param name="destOrientateParamIndexs">目标定位参数索引集合</param>
        /// <param name="languageType">语言类型</param>
        private void MapSourceParamValue(TableData sourceTable, ParamGroupInformation destRow,
            int sourceParamIndex, int destParamIndex, List<int> sourceOrientateParamIndexs, List<int> destOrientateParamIndexs, LanguageType languageType)
        {
            //获取目标参数
            ParamInformation destParam = destRow.ParamsData[destParamIndex];

            //构造目标定位参数集合
            List<ParamInformation> destOrientateParams = new List<ParamInformation>();
            // The row's locating parameters are collected once so that each source-row comparison
            // below can read them by position.
            ParamInformation destOrientateParam = null;
            foreach (var destOrientateParamIndex in destOrientateParamIndexs)
            {
                destOrientateParam = destRow.ParamsData[destOrientateParamIndex];
                destOrientateParams.Add(destOrientateParam);
            }

            // Source rows are scanned in order and the first match wins, so later rows with the
            // same key are never used.
            foreach (var sourceRow in sourceTable.Rows)
            {
                bool equal = true;

                // Every locator pair must match, which acts as an AND over all OrientateItems. For
                // example, with items for column A and column B, a source row with A = "1" and B =
                // "x" matches only an imported row whose locators are "1" and "x".
                for (int i = 0; i < sourceOrientateParamIndexs.Count; i++)
                {
                    int sourceOrientateParamIndex = sourceOrientateParamIndexs[i];
                    ParamData sourceOrientateParam = sourceRow[sourceOrientateParamIndex];

                    // The comparison is exact string equality on display text, so "1" and "1.0",
                    // or values that differ in case or spacing, do not match.
                    if (sourceOrientateParam.DisplayValue != destOrientateParams[i].Value)
                    {
                        equal = false;
                        break;
                    }
                }

                if (equal)
                {
                    // On a match the value is copied from the same source row at the source
                    // parameter's column.
                    destParam.Value = sourceRow[sourceParamIndex].DisplayValue;

                    return;
                }
            }

            // Only this row's target parameter is reset when no source row matches, and other rows
            // keep what they were given.
            SetDefaultValue(sourceTable, new List<ParamInformation>() { destParam }, languageType);
        }
        /// <summary>
        /// 映射源参数值
        /// </summary>
        /// <param name="sourceTable2D">源2维数据表</param>
        /// <param name="destRow">目标数据行</param>
        /// <param name="sourceParamIndex">原始参数索引</param>
        /// <param name="destParamIndex">目标参数索引</param>
        /// <param name="sourceOrientateParamIndexs">源定位参数索引集合</param>
        /// <param name="destOrientateParamIndexs">目标定位参数索引集合</param>
        /// <param name="languageType">语言类型</param>
        private void MapSourceParamValue(TableData2D sourceTable2D, ParamGroupInformation destRow,
            int sourceParamIndex, int destParamIndex, List<int> sourceOrientateParamIndexs, List<int> destOrientateParamIndexs, LanguageType languageType)
        {
            //获取目标参数
            ParamInformation destParam = destRow.ParamsData[destParamIndex];

            //构造目标定位参数集合
            List<ParamInformation> destOrientateParams = new List<ParamInformation>();
            ParamInformation destOrientateParam = null;
            foreach (var destOrientateParamIndex in destOrientateParamIndexs)
            {
                destOrientateParam = destRow.ParamsData[destOrientateParamIndex];
                destOrientateParams.Add(destOrientateParam);
            }

            // In a two-dimensional source each inner table is a candidate row, and its Params hold
            // the locating values.
            foreach (var sourceRow in sourceTable2D.Tables)
            {
                bool equal = true;

                for (int i = 0; i < sourceOrientateParamIndexs.Count; i++)
                {
                    int sourceOrientateParamIndex = sourceOrientateParamIndexs[i];
                    ParamData sourceOrientateParam = sourceRow.Params[sourceOrientateParamIndex];

                    if (sourceOrientateParam.DisplayValue != destOrientateParams[i].Value)
                    {
                        equal = false;
                        break;
                    }
                }

                if (equal)
                {
                    // A negative source index means the matched inner table's Alias is the value
                    // to copy.
                    if (sourceParamIndex < 0)
                    {
                        destParam.Value = sourceRow.Alias;
                    }
                    else
                    {
                        destParam.Value = sourceRow.Params[sourceParamIndex].DisplayValue;
                    }
                    return;
                }
            }
            // If no inner table matches, only this row's target parameter falls back to its
            // default.
            SetDefaultValue(sourceTable2D, new List<ParamInformation>() { destParam }, languageType);
        }
        #endregion
    }
}
