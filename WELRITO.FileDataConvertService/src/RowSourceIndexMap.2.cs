/*
 * Fills one destination parameter in every row of a business table by looking a value up in
 * another table of the file by position, where the position is read from an index parameter in the
 * same destination row. The lookup table is chosen by SourceTableAliasCn or SourceTableAliasEn,
 * among the file's one-dimensional tables, whose rows are indexed, or among its two-dimensional
 * tables, whose subtables are indexed, as TableType selects. Each destination row first gets
 * DefaultValueCn or DefaultValueEn, then the looked-up DisplayValue or subtable alias when its
 * index parses and lies in range after subtracting StartIndex. A missing source table, column or
 * index parameter makes every row take the default; a missing destination parameter writes
 * nothing.
 */
using System;
using System.Linq;
using WELRITO.FileDataDefine;
using WELRITO.BusinessData;
using WELRITO.Data;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 行参数数据值按索引映射
    /// </summary>
    public class RowSourceIndexMap : RowParamMapBase
    {
        #region 属性、字段
        /// <summary>
        /// 映射数据文件源表名 - 简体中文
        /// </summary>
        public string SourceTableAliasCn { get; set; }

        /// <summary>
        /// 映射源表名 - 英文
        /// </summary>
        public string SourceTableAliasEn { get; set; }

        /// <summary>
        /// 映射业务数据目标表中的索引参数名(中文)
        /// </summary>
        public string DestIndexParamAliasCn { get; set; }

        /// <summary>
        /// 映射业务数据目标表中的索引参数名(英文)
        /// </summary>
        public string DestIndexParamAliasEn { get; set; }

        /// <summary>
        /// 对应行的默认参数值(中文)
        /// </summary>
        public string DefaultValueCn { get; set; }

        /// <summary>
        /// 对应行的默认参数值(英文)
        /// </summary>
        public string DefaultValueEn { get; set; }

        /// <summary>
        /// 数据文件数据起始索引
        /// </summary>
        public int StartIndex { get; set; }

        /// <summary>
        /// 数据表的类型(默认：一维)
        /// </summary>
        public TableDataType TableType { get; set; }
        #endregion

        #region 函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public RowSourceIndexMap()
        {
            // One-dimensional is the default, so unless TableType is changed the lookup indexes
            // rows of a one-dimensional table.
            TableType = TableDataType.OneDimensional;
        }

        /// <summary>
        /// 映射行参数和值
        /// </summary>
        /// <param name="fileData">来源数据文件</param>
        /// <param name="tableData">数据文件的数据表</param>
        /// <param name="destTableInfo">目标业务数据表</param>
        public override void MapRowParamData(FileData fileData, TableData tableData, TableInformation destTableInfo)
        {
            #region   数据合法性检验
            // tableData is not read for values here; the one-dimensional branch only checks that
            // it has rows, and values come from the table found by alias.
            if (tableData == null ||
                destTableInfo == null ||        //目标数据检验
                !destTableInfo.TableData.Any()) //目标数据检验）
            {
                //没有就不设置
                return;
            }
            #endregion

            // TableType picks where the lookup happens: rows of a TableData for OneDimensional,
            // subtables of a TableData2D for TwoDimensional; any other value writes nothing.
            if (TableDataType.OneDimensional == TableType)   //分组类型：一维
            {
                #region   一维数据表填充

                //获取来源备用数据表
                var sourceTable = GetSourceTable(fileData);
                // This checks the rows of both tableData and the looked-up source table, so an
                // empty source table falls back to defaults.
                if (sourceTable == null ||                  //来源表检验
                !sourceTable.Rows.Any() ||
                !tableData.Rows.Any())                      //数据检验）
                {
                    //没有就设置为默认值
                    SetAllRowDefaultValue(destTableInfo, fileData.LanguageType);
                    return;
                }
                //获取来源数据表参数索引
                var sourceParamIndex = GetSourceParamIndex(sourceTable, fileData.LanguageType);
                //目标数据表的参数索引
                var destParamIndex = GetDestParamIndex(destTableInfo, fileData.LanguageType);
                //目标数据表的索引参数索引
                var destIndexParamIndexs = GetDestIndexParamIndexs(destTableInfo, fileData.LanguageType);
                // Without the destination parameter there is nowhere to write, so even defaults
                // are skipped.
                if (destParamIndex < 0)
                {
                    //获取目标参数失败
                    return;
                }
                // Without a source column or an index parameter no row can be looked up, so every
                // row gets the default instead.
                if (sourceParamIndex < 0 || destIndexParamIndexs < 0)
                {
                    //没有就设置为默认值
                    SetAllRowDefaultValue(destTableInfo, fileData.LanguageType);
                    return;
                }
                foreach (var row in destTableInfo.TableData)
                {
                    MapSourceParamValue(sourceTable, row, sourceParamIndex, destParamIndex, destIndexParamIndexs, fileData.LanguageType);
                }
                #endregion
            }
            else if (TableDataType.TwoDimensional == TableType)    //分组类型：二维
            {
                #region   二维数据表填充
                //获取来源备用数据表
                var sourceTable2D = GetSourceTable2D(fileData);
                // An absent table, or one with no subtables, leaves nothing to index, so all rows
                // take the default.
                if (sourceTable2D == null ||                  //来源表检验
                !sourceTable2D.Tables.Any())                    //来源表检验）
                {
                    //没有就设置为默认值
                    SetAllRowDefaultValue(destTableInfo, fileData.LanguageType);
                    return;
                }
                //获取来源数据表参数索引
                var sourceParamIndex = GetSourceParamIndex(sourceTable2D, fileData.LanguageType);
                //目标数据表的参数索引
                var destParamIndex = GetDestParamIndex(destTableInfo, fileData.LanguageType);
                //目标数据表的索引参数索引
                var destIndexParamIndexs = GetDestIndexParamIndexs(destTableInfo, fileData.LanguageType);
                if (destParamIndex < 0)
                {
                    //获取目标参数失败
                    return;
                }
                // Only the index parameter is required in this branch; a negative source index is
                // handled per row instead.
                if (destIndexParamIndexs < 0)
                {
                    //没有就设置为默认值
                    SetAllRowDefaultValue(destTableInfo, fileData.LanguageType);
                    return;
                }
                foreach (var row in destTableInfo.TableData)
                {
                    MapSourceParamValue(sourceTable2D, row, sourceParamIndex, destParamIndex, destIndexParamIndexs, fileData.LanguageType);
                }

                #endregion
            }
        }
        #region 内部私有处理函数
        /// <summary>
        /// 设置目标表的所有参数值为默认值
        /// </summary>
        /// <param name="tableInfo">业务数据目标表</param>
        /// <param name="languageType">语言类型</param>
        private void SetAllRowDefaultValue(TableInformation tableInfo, LanguageType languageType)
        {
            if (tableInfo == null ||
                !tableInfo.TableData.Any())
            {
                return;
            }
            ParamInformation destParam = null;
            // The destination parameter is found by name in the first row; for a language other
            // than Chinese or English none is found and nothing changes.
            if (languageType == LanguageType.Chinese && !String.IsNullOrEmpty(DestAliasCn))
            {
                destParam = tableInfo.TableData.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Name == DestAliasCn);
            }
            else if (LanguageType.English == languageType && !String.IsNullOrEmpty(DestAliasEn))
            {
                destParam = tableInfo.TableData.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Name == DestAliasEn);
            }
            if (destParam == null)
            {
                return;
            }
            // The position from the first row is reused for every row, so all rows must list their
            // parameters in the same order.
            var destParamIndex = tableInfo.TableData.FirstOrDefault().ParamsData.IndexOf(destParam);
            foreach (var destRow in tableInfo.TableData)
            {
                destParam = destRow.ParamsData[destParamIndex];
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
        /// 设置目标行参数与默认值
        /// </summary>
        /// <param name="rowInfo">业务数据的行</param>
        /// <param name="languageType">语言类型</param>
        private void SetRowDefaultValue(ParamGroupInformation rowInfo, LanguageType languageType)
        {
            if (rowInfo == null ||
                !rowInfo.ParamsData.Any())
            {
                return;
            }
            ParamInformation destParam = null;
            // Unlike SetAllRowDefaultValue, the parameter is found by name within this row itself,
            // so the position need not match other rows.
            if (languageType == LanguageType.Chinese && !String.IsNullOrEmpty(DestAliasCn))
            {
                destParam = rowInfo.ParamsData.FirstOrDefault(p => p.Name == DestAliasCn);
            }
            else if (LanguageType.English == languageType && !String.IsNullOrEmpty(DestAliasEn))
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
        /// 获取对应的数据表
        /// </summary>
        /// <param name="fileData">数据文件</param>
        /// <returns>返回查询到的数据表，失败返回null</returns>
        private TableData GetSourceTable(FileData fileData)
        {
            TableData sourceTable = null;
            // Searches only the one-dimensional tables; the first alias match wins, and a language
            // other than Chinese or English returns null.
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

        /// <summary>
        /// 获取对应的二维数据表
        /// </summary>
        /// <param name="fileData">数据文件</param>
        /// <returns>返回查询到的数据表，失败返回null</returns>
        private TableData2D GetSourceTable2D(FileData fileData)
        {
            TableData2D sourceTable = null;
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                // Same lookup as GetSourceTable, but over the file's two-dimensional tables.
                sourceTable = fileData.Table2Ds.FirstOrDefault(P => P.Alias == SourceTableAliasCn);
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                sourceTable = fileData.Table2Ds.FirstOrDefault(P => P.Alias == SourceTableAliasEn);
            }
            return sourceTable;
        }

        /// <summary>
        /// 获取数据表的参数索引
        /// </summary>
        /// <param name="sourceTable">目标值表</param>
        /// <param name="languageType">语言类型</param>
        /// <returns>成功返回参数起始索引，失败返回-1</returns>
        private int GetSourceParamIndex(TableData sourceTable, LanguageType languageType)
        {
            ParamData param = null;
            // The column is taken from the first row only, as the first parameter whose alias is
            // in the alias list, and its position is assumed to hold for every row.
            var sourceFirstRow = sourceTable.Rows.FirstOrDefault();
            if (languageType == LanguageType.Chinese)
            {
                param = sourceFirstRow.FirstOrDefault(p => AliasCn.Contains(p.Alias));
            }
            else if (LanguageType.English == languageType)
            {
                param = sourceFirstRow.FirstOrDefault(p => AliasEn.Contains(p.Alias));
            }
            if (param == null)
            {
                return -1;
            }
            return sourceFirstRow.IndexOf(param);
        }

        /// <summary>
        /// 获取目标表的参数索引
        /// </summary>
        /// <param name="destTable">目标业务数据表</param>
        /// <param name="languageType">语言类型</param>
        /// <returns>成功返回参数索引，失败返回-1</returns>
        private int GetDestParamIndex(TableInformation destTable, LanguageType languageType)
        {
            ParamInformation param = null;
            var destParamList = destTable.TableData.FirstOrDefault().ParamsData;
            if (languageType == LanguageType.Chinese)
            {
                param = destParamList.FirstOrDefault(p => DestAliasCn == p.Name);
            }
            else if (LanguageType.English == languageType)
            {
                param = destParamList.FirstOrDefault(p => DestAliasEn == p.Name);
            }
            if (param == null)
            {
                return -1;
            }
            return destParamList.IndexOf(param);
        }

        /// <summary>
        /// 获取目标表的索引参数索引
        /// </summary>
        /// <param name="destTable">目标业务数据表</param>
        /// <param name="languageType">语言类型</param>
        /// <returns>成功返回参数索引，失败返回-1</returns>
        private int GetDestIndexParamIndexs(TableInformation destTable, LanguageType languageType)
        {
            var destParamList = destTable.TableData.FirstOrDefault().ParamsData;
            string destIndexParamAlias = null;
            // Any language other than Chinese uses the English index alias, unlike the other
            // lookups, which match English explicitly.
            if (languageType == LanguageType.Chinese)
            {
                destIndexParamAlias = DestIndexParamAliasCn;
            }
            else
            {
                destIndexParamAlias = DestIndexParamAliasEn;
            }
            var param = destParamList.FirstOrDefault(p => destIndexParamAlias == p.Name);
            if (param == null)
            {
                return -1;
            }
            return destParamList.IndexOf(param);
        }

        /// <summary>
        /// 获取二维数据表的参数索引
        /// </summary>
        /// <param name="sourceTable2D">目标二维数据表</param>
        /// <param name="languageType">语言类型</param>
        /// <returns>成功返回参数起始索引，失败返回-1</returns>
        private int GetSourceParamIndex(TableData2D sourceTable2D, LanguageType languageType)
        {
            // A null or empty alias list for the language means no column is wanted; -1 then tells
            // the fill step to store the subtable alias instead.
            if ((languageType == LanguageType.Chinese && (AliasCn == null || !AliasCn.Any())) ||
            ((LanguageType.English == languageType && (AliasEn == null || !AliasEn.Any()))))
            {
                //不需要进行参数索引检索则返回-1
                return -1;
            }
            ParamData param = null;
            // Parameters are searched in the first subtable only, and the position found is reused
            // for every subtable.
            var sourceParams = sourceTable2D.Tables.FirstOrDefault().Params;
            if (languageType == LanguageType.Chinese)
            {
                param = sourceParams.FirstOrDefault(p => AliasCn.Contains(p.Alias));
            }
            else if (LanguageType.English == languageType)
            {
                param = sourceParams.FirstOrDefault(p => AliasEn.Contains(p.Alias));
            }
            if (param == null)
            {
                return -1;
            }
            return sourceParams.IndexOf(param);
        }

        /// <summary>
        /// 数据填充
        /// </summary>
        /// <param name="sourceTable">数据文件的数据源表</param>
        /// <param name="destRow">业务数据目标表行</param>
        /// <param name="sourceParamIndex">源数据表的参数索引</param>
        /// <param name="destParamIndex">目标数据表的参数索引</param>
        /// <param name="destIndexParamIndex">目标业务数据表的索引参数索引</param>
        /// <param name="languageType">语言类型</param>
        private void MapSourceParamValue(TableData sourceTable, ParamGroupInformation destRow,int sourceParamIndex,int destParamIndex, int destIndexParamIndex, LanguageType languageType)
        {
            // The default is written first so that a row whose index cannot be used keeps the
            // default rather than an earlier value.
            var destParam = destRow.ParamsData[destParamIndex];
            if (languageType == LanguageType.Chinese)
            {
                destParam.Value = DefaultValueCn;
            }
            else if (LanguageType.English == languageType)
            {
                destParam.Value = DefaultValueEn;
            }
            int destIndex = 0;
            var destIndexParam = destRow.ParamsData[destIndexParamIndex];
            // The index parameter's text must parse as an integer; a value such as "abc", or an
            // empty one, leaves the default in place.
            if (!Int32.TryParse(destIndexParam.Value, out destIndex))
            {
                return;
            }
            // StartIndex turns the stored index into a zero-based row: with StartIndex 1 and index
            // 3, row 2 (the third row) is read, while index 0 becomes -1 and is rejected below.
            destIndex -= StartIndex;
            if (destIndex < 0 ||
                destIndex >= sourceTable.Rows.Count)
            {
                return;
            }
            // The value comes from the column position found earlier in the source table's first
            // row.
            var sourceParam = sourceTable.Rows[destIndex][sourceParamIndex];
            destParam.Value = sourceParam.DisplayValue;
        }

        /// <summary>
        /// 数据填充
        /// </summary>
        /// <param name="sourceTable2D">数据文件的数据源表</param>
        /// <param name="destRow">业务数据目标表行</param>
        /// <param name="sourceParamIndex">源数据表的参数索引(小于0则不用索引，直接填表名)</param>
        /// <param name="destParamIndex">目标数据表的参数索引</param>
        /// <param name="destIndexParamIndex">目标业务数据表的索引参数索引</param>
        /// <param name="languageType">语言类型</param>
        private void MapSourceParamValue(TableData2D sourceTable2D, ParamGroupInformation destRow, int sourceParamIndex, int destParamIndex, int destIndexParamIndex, LanguageType languageType)
        {
            var destParam = destRow.ParamsData[destParamIndex];
            if (languageType == LanguageType.Chinese)
            {
                destParam.Value = DefaultValueCn;
            }
            else if (LanguageType.English == languageType)
            {
                destParam.Value = DefaultValueEn;
            }
            int destIndex = 0;
            var destIndexParam = destRow.ParamsData[destIndexParamIndex];
            // Same parse and offset as the one-dimensional fill, but the result selects a
            // subtable: with StartIndex 1, index 1 selects the first subtable.
            if (!Int32.TryParse(destIndexParam.Value, out destIndex))
            {
                return;
            }
            destIndex -= StartIndex;
            if (destIndex < 0 ||
                destIndex >= sourceTable2D.Tables.Count)
            {
                return;
            }
            if (sourceParamIndex < 0)
            {
                //索引参数小于0直接存放二维数据表名
                destParam.Value = sourceTable2D.Tables[destIndex].Alias;
                return;
            }
            // Otherwise the value is read from the same parameter position in the selected
            // subtable.
            var sourceParam = sourceTable2D.Tables[destIndex].Params[sourceParamIndex];
            destParam.Value = sourceParam.DisplayValue;
        }
        #endregion
        #endregion
    }
}
