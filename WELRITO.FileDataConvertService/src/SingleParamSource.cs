/*
 * Checks destination parameter values against one column of a source table, or against the tables
 * of a two-dimensional source, and replaces a value when no match is found. MapSourceParamData
 * expands the destination through GetDestParams and locates the source table and column through
 * SourceBase. It then runs the matching MapSourceParamValue overload for each parameter. A value
 * found anywhere in the scanned range is left as it is. Otherwise SetDefaultValue writes either
 * the configured default or the value at DefaultSourceIndex.
 */
using WELRITO.BusinessData;
using WELRITO.FileDataDefine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 单一参数源(映射范围只有1行)
    /// </summary>
    public class SingleParamSource : SourceBase
    {
        /// <summary>
        /// 源表格最大数量, -1:无限制（映射范围只有表格类型为二维类型时生效）
        /// </summary>
        public int SourceTableMaxCount { get; set; }

        public override void MapSourceParamData(FileData fileData, ParamInformation destParam, ImportDataBase importData = null)
        {
            if (fileData == null || destParam == null) return;
            List<ParamInformation> destParams = GetDestParams(destParam, importData);
            // An empty destination list ends the call with nothing changed, for example when
            // destParam's name is not in the package header.
            if (destParams == null || !destParams.Any()) return;

            if (SourceTableType ==  TableDataType.OneDimensional)
            {
                TableData sourceTable = GetSourceTable(fileData);
                // A missing or empty source still goes through SetDefaultValue, which with no
                // source can apply only a configured default.
                if (sourceTable == null || !sourceTable.Rows.Any())
                {
                    SetDefaultValue(sourceTable, destParams, fileData.LanguageType);
                    return;
                }
                int SourceParamIndex = GetSourceParamIndex(sourceTable, fileData.LanguageType);
                // The flat case needs a column. The two-dimensional case below carries on with a
                // negative index, because it then compares table aliases instead.
                if (SourceParamIndex < 0)
                {
                    SetDefaultValue(sourceTable, destParams, fileData.LanguageType);
                    return;
                }
                foreach (var item in destParams)
                {
                    MapSourceParamValue(sourceTable, item, SourceParamIndex, fileData.LanguageType);
                }
            }
            else if (TableDataType.TwoDimensional == this.SourceTableType)
            {
                TableData2D sourceTable2D = GetSourceTable2D(fileData);
                if (sourceTable2D == null || !sourceTable2D.Tables.Any())
                {
                    SetDefaultValue(sourceTable2D, destParams, fileData.LanguageType);
                    return;
                }
                int sourceParamIndex = GetSourceParamIndex(sourceTable2D, fileData.LanguageType);
                foreach (var item in destParams)
                {
                    MapSourceParamValue(sourceTable2D, item, sourceParamIndex, fileData.LanguageType); 
                }
            }
        }

        /// <summary>
        /// XmlSerializer creates the object through this constructor, so a rule whose XML leaves
        /// these values out reads a flat source with no table limit.
        /// </summary>
        public SingleParamSource ()
        {
            SourceTableType = TableDataType.OneDimensional;
            SourceTableMaxCount = -1;
        }

        /// <summary>
        /// 映射一维表格中的参数值
        /// </summary>
        /// <param name="sourceTable"></param>
        /// <param name="destParam"></param>
        /// <param name="sourceParamIndex"></param>
        /// <param name="languageType"></param>
        private void MapSourceParamValue(TableData sourceTable, ParamInformation destParam, int sourceParamIndex, LanguageType languageType)
        {
            // The comparison is exact string equality on the displayed value, and the first
            // matching row ends the check without changing destParam.
            for(int rowIndex = 0; rowIndex < sourceTable.Rows.Count; rowIndex++)
            {
                if (sourceTable.Rows[rowIndex][sourceParamIndex].DisplayValue.Equals(destParam.Value)) return;
            }

            SetDefaultValue(sourceTable, new List<ParamInformation>() { destParam }, languageType);
        }

        /// <summary>
        /// 映射二维表格中的参数值
        /// </summary>
        /// <param name="sourceTable2D"></param>
        /// <param name="destParam"></param>
        /// <param name="sourceParamIndex"></param>
        /// <param name="languageType"></param>
        private void MapSourceParamValue(TableData2D sourceTable2D, ParamInformation destParam, int sourceParamIndex, LanguageType languageType)
        {
            // A SourceTableMaxCount of -1 means every table, and a limit above the table count
            // takes them all. Example: a limit of 2 over five tables ignores a match in the third
            // table, so the default is applied.
            int sourceTableCount = SourceTableMaxCount;
            if (-1 == sourceTableCount) sourceTableCount = sourceTable2D.Tables.Count;
            foreach (var table in sourceTable2D.Tables.Take(sourceTableCount))
            {
                // A negative column index means no column alias matched, so the table's own alias
                // is compared instead.
                if (sourceParamIndex < 0)
                {
                    if (!table.Alias.Equals(destParam.Value)) continue;
                    return;
                }
                if (table.Params[sourceParamIndex].DisplayValue.Equals(destParam.Value)) return;
            }

            SetDefaultValue(sourceTable2D, new List<ParamInformation>() { destParam }, languageType);
        }
    }
}
