/*
 * Fills one target parameter in each row of imported table data by treating another parameter of
 * that row, the locator, as a row number into the source. MapSourceParamData checks its inputs,
 * resolves the target and source column indexes, and picks a one-dimensional or two-dimensional
 * source by SourceTableType. The shared MapSourceParamValue finds the locator column and then
 * visits every row of every imported table. For each row, a per-row overload writes the language
 * default, parses the locator as an integer, subtracts StartIndex and, if the result is in range,
 * copies the source value. In a two-dimensional source, each inner table acts as a row, and a
 * negative source index copies that table's Alias instead of a parameter value.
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
    /// Row Index Orientate Source
    /// </summary>
    public class RowIndexOrientateSource : SourceBase
    {
        #region Feilds/Propety
        /// <summary>
        /// 映射起始索引值
        /// </summary>
        public int StartIndex { get; set; }
        /// <summary>
        /// 定位关键参数名称(中文)
        /// </summary>
        public string DestIndexParamAliasCn { get; set; }
        /// <summary>
        /// 定位关键参数名称(英文)
        /// </summary>
        public string DestIndexParamAliasEn { get; set; }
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
            // Nothing is written for a null file or target parameter, not even defaults, because
            // there is no table to resolve against.
            if (null == fileData || null == destParam)
            {
                return;
            }

            //获取目标参数索引
            int destParamIndex = GetDestParamIndex(destParam, importData);
            // A negative index means the target column could not be resolved in the imported data,
            // so no row can be addressed and the method leaves all values untouched.
            if (destParamIndex < 0)
            {
                return;
            }

            //获取目标参数集合
            List<ParamInformation> destParams = GetDestParams(destParam, importData);
            // With no target parameters there is nothing to fill, and SetDefaultValue would have
            // nothing to act on either.
            if (null == destParams || !destParams.Any())
            {
                return;
            }

            //以1维数据表为源
            if (TableDataType.OneDimensional == SourceTableType)
            {
                //获取源1维表
                TableData sourceTable = GetSourceTable(fileData);
                // An absent or empty source table cannot supply any row, so every target parameter
                // falls back to its empty or default value instead of keeping stale data.
                if (null == sourceTable || !sourceTable.Rows.Any())
                {
                    //返回空值或默认值
                    SetDefaultValue(sourceTable, destParams, fileData.LanguageType);
                    return;
                }

                //获取源参数索引
                int sourceParamIndex = GetSourceParamIndex(sourceTable, fileData.LanguageType);
                // Only the one-dimensional branch rejects a negative source index, because here
                // the value must come from a column and no alias alternative exists.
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
                // An inner table plays the role of a row here, so an absent or empty Tables list
                // means no row can be located.
                if (null == sourceTable2D || !sourceTable2D.Tables.Any())
                {
                    //返回空值或默认值
                    SetDefaultValue(sourceTable2D, destParams, fileData.LanguageType);
                    // No negative check follows on purpose, since the per-row two-dimensional
                    // overload reads a negative index as "copy the table's Alias".
                    return;
                }

                //获取源参数索引
                int sourceParamIndex = GetSourceParamIndex(sourceTable2D, fileData.LanguageType);

                //映射源参数值
                MapSourceParamValue(sourceTable2D, sourceParamIndex, destParamIndex, destParams, importData, fileData.LanguageType);
            }
        }

        /// <summary>
        /// A new instance reads one-dimensional source tables unless SourceTableType is set
        /// afterwards.
        /// </summary>
        public RowIndexOrientateSource()
        {
            SourceTableType = TableDataType.OneDimensional;
        }
        /// <summary>
        /// 获取定位参数在参数集合中的索引值
        /// </summary>
        /// <param name="destTable">目标数据表</param>
        /// <param name="languageType">语言类型</param>
        /// <returns></returns>
        private int GetDestIndexParamIndexs(TableInformation destTable, LanguageType languageType)
        {
            //获取原始参数集合
            List<ParamInformation> paramsOld = destTable.TableData.FirstOrDefault().ParamsData;

            //获取定位参数名称
            string destIndexParamAlias = null;
            // Only ZhCn selects the Chinese alias. Every other language, not only En, looks up the
            // English alias.
            if (languageType == LanguageType.ZhCn)
            {
                destIndexParamAlias = DestIndexParamAliasCn;
            }
            else
            {
                destIndexParamAlias = DestIndexParamAliasEn;
            }

            //获取定位关键参数
            ParamInformation destIndexParam = paramsOld.FirstOrDefault(p => destIndexParamAlias == p.Name);
            // -1 tells MapSourceParamValue that the locator column does not exist, and it then
            // writes defaults for all target parameters.
            if (null == destIndexParam)
            {
                return -1;
            }

            //获取目标参数在集合中的索引值
            return paramsOld.IndexOf(destIndexParam);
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
        private void MapSourceParamValue(FileDataDefine.DisplayBase sourceData, int sourceParamIndex, int destParamIndex,
            List<ParamInformation> destParams, ImportDataBase importData, LanguageType languageType)
        {
            // The index stays -1 when importData is null or is neither imported table type, which
            // sends the method down the default-value path.
            int destIndexParamIndex = -1;
            List<TableInformation> destTables = new List<TableInformation>();

            //如果导入数据存在且导入1维数据表,则获取定位参数索引
            if (importData is TableInformation)
            {
                TableInformation destTable = importData as TableInformation;
                destIndexParamIndex = GetDestIndexParamIndexs(destTable, languageType);
                destTables.Add(destTable);
            }
            //如果导入数据存在且导入2维数据表,则获取定位参数索引
            else if (importData is Table2DInformation)
            {
                Table2DInformation destTable2D = importData as Table2DInformation;
                // The locator column is looked up only in the first imported table and then used
                // for all of them, so every table in the set must share that column layout.
                destIndexParamIndex = GetDestIndexParamIndexs(destTable2D.TablesData.FirstOrDefault(), languageType);
                destTables.AddRange(destTable2D.TablesData);
            }

            // Without a locator column no source row can be chosen, so every target parameter gets
            // its default and the row loop is skipped.
            if (-1 == destIndexParamIndex)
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
                        this.MapSourceParamValue(sourceTable, destRow, sourceParamIndex, destParamIndex, destIndexParamIndex, languageType);
                    }
                    //源数据2维数据表
                    else if (TableDataType.TwoDimensional == SourceTableType)
                    {
                        TableData2D sourceTable2D = sourceData as TableData2D;
                        this.MapSourceParamValue(sourceTable2D, destRow, sourceParamIndex, destParamIndex, destIndexParamIndex, languageType);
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
        /// <param name="destIndexParamIndex">目标定位参数索引</param>
        /// <param name="languageType">语言类型</param>
        private void MapSourceParamValue(TableData sourceTable, ParamGroupInformation destRow,
            int sourceParamIndex, int destParamIndex, int destIndexParamIndex, LanguageType languageType)
        {
            //获取目标参数
            ParamInformation destParam = destRow.ParamsData[destParamIndex];

            //赋默认值
            if (LanguageType.ZhCn == languageType)
            {
                // The default is written before any lookup, so every early return below leaves the
                // default rather than an older value. For languages other than ZhCn and En, the
                // previous value stays in place.
                destParam.Value = DefaultValueCn;
            }
            else if (LanguageType.En == languageType)
            {
                destParam.Value = DefaultValueEn;
            }

            //获取目标定位参数,如果转换不成功,默认值已赋,直接返回
            int destIndexParamValue = 0;
            ParamInformation destIndexParam = destRow.ParamsData[destIndexParamIndex];
            // A locator value that is not an integer, such as an empty string or "A1", keeps the
            // default that was just assigned.
            if (!int.TryParse(destIndexParam.Value, out destIndexParamValue))
            {
                return;
            }

            // StartIndex turns the locator into a zero-based row. With StartIndex = 1 and a
            // locator of "3", the row index is 2, which is the third source row. With StartIndex =
            // 0, the same "3" would select the fourth row.
            destIndexParamValue = destIndexParamValue - StartIndex;

            //转换后的值不在范围内,默认值已赋,直接返回
            if (destIndexParamValue < 0 || destIndexParamValue >= sourceTable.Rows.Count)
            {
                // Out-of-range rows, for example a locator of "0" with StartIndex = 1 (giving -1)
                // or a value at or above Rows.Count, keep the default instead of throwing.
                return;
            }

            //赋予真实值
            destParam.Value = sourceTable.Rows[destIndexParamValue][sourceParamIndex].DisplayValue;
        }
        /// <summary>
        /// 映射源参数值
        /// </summary>
        /// <param name="sourceTable2D">源2维数据表</param>
        /// <param name="destRow">目标数据行</param>
        /// <param name="sourceParamIndex">原始参数索引</param>
        /// <param name="destParamIndex">目标参数索引</param>
        /// <param name="destIndexParamIndex">目标定位参数索引</param>
        /// <param name="languageType">语言类型</param>
        private void MapSourceParamValue(TableData2D sourceTable2D, ParamGroupInformation destRow,
            int sourceParamIndex, int destParamIndex, int destIndexParamIndex, LanguageType languageType)
        {
            //获取目标参数
            ParamInformation destParam = destRow.ParamsData[destParamIndex];

            //赋默认值
            if (LanguageType.ZhCn == languageType)
            {
                // The default is set first, exactly as in the one-dimensional overload, so that
                // unparsable or out-of-range locators leave it in place.
                destParam.Value = DefaultValueCn;
            }
            else if (LanguageType.En == languageType)
            {
                destParam.Value = DefaultValueEn;
            }

            //获取目标定位参数,如果转换不成功,默认值已赋,直接返回
            int destIndexParamValue = 0;
            ParamInformation destIndexParam = destRow.ParamsData[destIndexParamIndex];
            if (!int.TryParse(destIndexParam.Value, out destIndexParamValue))
            {
                return;
            }

            // The adjusted value indexes the inner tables here, not rows. With StartIndex = 1, a
            // locator of "2" selects Tables[1].
            destIndexParamValue = destIndexParamValue - StartIndex;

            //转换后的值不在范围内,默认值已赋,直接返回
            if (destIndexParamValue < 0 || destIndexParamValue >= sourceTable2D.Tables.Count)
            {
                return;
            }

            // A negative source index means no source parameter column was matched. The inner
            // table's own Alias then becomes the value, which supports mapping table names.
            if (sourceParamIndex < 0)
            {
                destParam.Value = sourceTable2D.Tables[destIndexParamValue].Alias;
            }
            else
            {
                //赋予真实值
                destParam.Value = sourceTable2D.Tables[destIndexParamValue].Params[sourceParamIndex].DisplayValue;
            }
        }
        #endregion
    }
}
