/*
 * Checks that each target parameter's current value occurs in the source and resets the parameter
 * to its default when it does not, without ever copying a value across. MapSourceParamData
 * resolves the target parameters and the source column, then checks each parameter through an
 * overload chosen by SourceTableType. In a one-dimensional source, every row's value in the source
 * column is a candidate. In a two-dimensional source, each inner table contributes its parameter
 * at that column, or its Alias when the index is negative. SourceTableMaxCount limits how many
 * inner tables are checked, and -1 means all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;
using WELRITO.BusinessData;
using WELRITO.FileDataConvertService.InnerException;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 单组参数映射源(此映射源只能用于转换表组或者参数值为只有一个值的转换)
    /// </summary>
    public class SingleParamSource : SourceBase
    {
        #region Feilds/Propety
        /// <summary>
        /// 源表中表个数
        /// </summary>
        public int SourceTableMaxCount { get; set; }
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
            // Null input leaves the target values as they are.
            if (null == fileData || null == destParam)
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
                // An empty or absent source contains nothing to match, so every target parameter
                // is reset to its default.
                if (null == sourceTable || !sourceTable.Rows.Any())
                {
                    //返回空值或默认值
                    SetDefaultValue(sourceTable, destParams, fileData.LanguageType);
                    return;
                }

                //获取源参数索引
                int sourceParamIndex = GetSourceParamIndex(sourceTable, fileData.LanguageType);
                // A one-dimensional source needs a real column to compare against, so a negative
                // index resets all target parameters.
                if (sourceParamIndex < 0)
                {
                    //返回空值或默认值
                    SetDefaultValue(sourceTable, destParams, fileData.LanguageType);
                    return;
                }

                //循环目标参数
                foreach (var param in destParams)
                {
                    //映射源参数值
                    this.MapSourceParamValue(sourceTable, param, sourceParamIndex, fileData.LanguageType);
                }
            }
            //以2维数据表为源
            else if (TableDataType.TwoDimensional == SourceTableType)
            {
                //获取源2维表
                TableData2D sourceTable2D = GetSourceTable2D(fileData);
                // An absent or empty two-dimensional source resets all target parameters.
                if (null == sourceTable2D || !sourceTable2D.Tables.Any())
                {
                    //返回空值或默认值
                    SetDefaultValue(sourceTable2D, destParams, fileData.LanguageType);
                    return;
                }

                //获取源参数索引
                int sourceParamIndex = GetSourceParamIndex(sourceTable2D, fileData.LanguageType);

                //循环目标参数
                foreach (var param in destParams)
                {
                    //映射源参数值
                    this.MapSourceParamValue(sourceTable2D, param, sourceParamIndex, fileData.LanguageType);
                }
            }
        }

        /// <summary>
        /// -1 is the sentinel for "scan every inner table" in the two-dimensional overload.
        /// </summary>
        public SingleParamSource()
        {
            SourceTableType = TableDataType.OneDimensional;
            SourceTableMaxCount = -1;
        }
        /// <summary>
        /// 映射源参数值
        /// </summary>
        /// <param name="sourceTable">源1维数据表</param>
        /// <param name="destParam">目标参数</param>
        /// <param name="sourceParamIndex">原始参数索引</param>
        /// <param name="languageType">语言类型</param>
        private void MapSourceParamValue(TableData sourceTable, ParamInformation destParam, int sourceParamIndex, LanguageType languageType)
        {
            // Finding a match returns at once and leaves the value as it is. Only a value found in
            // no source row gets reset.
            foreach (var sourceRow in sourceTable.Rows)
            {
                // The comparison is case-sensitive ordinal string equality, so "abc" does not
                // match "ABC".
                if (sourceRow[sourceParamIndex].DisplayValue.Equals(destParam.Value))
                {
                    return;
                }
            }

            //返回空值或默认值
            SetDefaultValue(sourceTable, new List<ParamInformation>() { destParam }, languageType);
        }
        /// <summary>
        /// 映射源参数值
        /// </summary>
        /// <param name="sourceTable2D">源2维数据表</param>
        /// <param name="destParam">目标参数</param>
        /// <param name="sourceParamIndex">原始参数索引</param>
        /// <param name="languageType">语言类型</param>
        private void MapSourceParamValue(TableData2D sourceTable2D, ParamInformation destParam, int sourceParamIndex, LanguageType languageType)
        {
            int maxTableCount = SourceTableMaxCount;
            // With SourceTableMaxCount = -1 and 5 inner tables, all 5 are checked. A setting of 2
            // checks only the first two, so a value that exists only in the third table is reset
            // to the default.
            if (-1 == maxTableCount)
            {
                maxTableCount = sourceTable2D.Tables.Count;
            }
            //以目标表为主, 除非限定表数目
            foreach (var sourceTable in sourceTable2D.Tables.Take(maxTableCount))
            {
                // A negative source index validates against inner table names, so the value must
                // equal some table's Alias.
                if (sourceParamIndex < 0)
                {
                    //表明
                    if (!sourceTable.Alias.Equals(destParam.Value))
                    {
                        continue;
                    }
                    return;
                }

                // Otherwise the value must equal the display text at the source column of one of
                // the scanned tables.
                if (sourceTable.Params[sourceParamIndex].DisplayValue.Equals(destParam.Value))
                {
                    return;
                }
            }

            //返回空值或默认值
            SetDefaultValue(sourceTable2D, new List<ParamInformation>() { destParam }, languageType);
        }
        #endregion
    }
}
