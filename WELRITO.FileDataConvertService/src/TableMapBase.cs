/*
 * Base for rules that map one source table of the parsed file into the business data package.
 * TableType chooses between the flat path and the two-dimensional path, and derived rules
 * implement MapTableData. The two helpers look up the destination entry in the package by its
 * language-specific alias, or append a new entry with that name. Repeated mapping with the same
 * alias therefore reuses one entry.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;
using System.Xml.Serialization;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 表格映射规则
    /// </summary>
    public abstract class TableMapBase:MapBase
    {
        /// <summary>
        /// 表格类型
        /// </summary>
        public TableDataType TableType { get; set; }

        /// <summary>
        /// 按特定规则将源文件中的数据映射到数据包中
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="businessData"></param>
        /// <param name="template"></param>
        public abstract void MapTableData(FileData fileData, FileBusinessData businessData, TemplateBase template);

        /// <summary>
        /// 根据目的数据名称查找数据包中是否存在相应的数据集，若不存在则创建相应的实例，最后返回数据包中相应的实例
        /// </summary>
        /// <param name="businessData"></param>
        /// <param name="LanguageType"></param>
        /// <param name="rowParamItems"></param>   
        /// <returns></returns>
        protected TableInformation GetOrCreatTableInformation(FileBusinessData businessData, LanguageType LanguageType, List<RowParamMapBase> rowParamItems)
        {
            // With no destination alias for the language, nothing is looked up or created, and
            // callers stop on the null result.
            if (LanguageType == LanguageType.Chinese && string.IsNullOrEmpty(DestAliasCn))
            {
                return null;
            }
            else if (LanguageType.English == LanguageType && string.IsNullOrEmpty(DestAliasEn))
            {
                return null;
            }
            TableInformation tableInfo = null;
            if (LanguageType.Chinese == LanguageType)
            {
                // Names are compared exactly, and the first entry with the same name is returned
                // and reused.
                tableInfo = businessData.TablesData.FirstOrDefault(p => DestAliasCn == p.Name);
            }
            else if (LanguageType.English == LanguageType)
            {
                tableInfo = businessData.TablesData.FirstOrDefault(p => DestAliasEn == p.Name);
            }
            if (tableInfo != null) return tableInfo;
            string header = null;
            if (LanguageType.Chinese == LanguageType)
            {
                header = DestAliasCn;
            }
            else if (LanguageType.English == LanguageType)
            {
                header = DestAliasEn;
            }
            // The new entry is appended to the package, so a later call with the same alias finds
            // it instead of adding another.
            tableInfo = new TableInformation();
            tableInfo.Name = header;
            businessData.TablesData.Add(tableInfo);
            return tableInfo;
        }

        /// <summary>
        /// 根据目的数据名称查找数据包中是否存在相应的数据集，若不存在则创建相应的实例，最后返回数据包中相应的实例
        /// </summary>
        /// <param name="businessData"></param>
        /// <param name="LanguageType"></param>
        /// <returns></returns>
        protected Table2DInformation GetOrCreatTable2DInformation(FileBusinessData businessData, LanguageType LanguageType)
        {
            // Follows the same find-or-append steps as GetOrCreatTableInformation, over the
            // two-dimensional entries.
            if (LanguageType == LanguageType.Chinese && string.IsNullOrEmpty(DestAliasCn))
            {
                return null;
            }
            else if (LanguageType.English == LanguageType && string.IsNullOrEmpty(DestAliasEn))
            {
                return null;
            }
            Table2DInformation tableInfo = null;
            if (LanguageType.Chinese == LanguageType)
            {
                tableInfo = businessData.Table2DsData.FirstOrDefault(p => DestAliasCn == p.Name);
            }
            else if (LanguageType.English == LanguageType)
            {
                tableInfo = businessData.Table2DsData.FirstOrDefault(p => DestAliasEn == p.Name);
            }
            if (tableInfo != null) return tableInfo;
            string header = null;
            if (LanguageType.Chinese == LanguageType)
            {
                header = DestAliasCn;
            }
            else if (LanguageType.English == LanguageType)
            {
                header = DestAliasEn;
            }
            tableInfo = new Table2DInformation();
            tableInfo.Name = header;
            businessData.Table2DsData.Add(tableInfo);
            return tableInfo;
        }
    }
}
