/*
 * Base for table mappers. Each subclass implements MapTableData for a table type and shares two
 * helpers that find or add the destination table in the business data. Both helpers look up the
 * destination alias for the file's language, reuse the first entry whose Name equals it, and
 * otherwise append a new entry with that name. Repeated calls with the same alias therefore update
 * one entry instead of adding duplicates.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService
{
    public abstract class TableMapBase : MapBase
    {
        public TableDataType TableType { get; set; }

        public abstract void MapTableData(FileData fileData, FileBusinessData businessData,
            WELRITO.Data.BusinessData.TemplateBase template);

        #region Protected Method

        /// <summary>
        /// Returns null when the alias for the chosen language is null or empty, and callers treat
        /// that as nothing to map. Example: Chinese with DestAliasCn 'A' returns the existing table
        /// named 'A', or adds a new one with that name when there is none.
        /// </summary>
        protected TableInformation GetOrCreatTableInformation(FileBusinessData businessData, LanguageType LanguageType, List<RowParamMapBase> rowParamItems)
        {
            if (LanguageType == LanguageType.Chinese && string.IsNullOrEmpty(DestAliasCn))
            {
                return null;
            }
            if (LanguageType.English == LanguageType && string.IsNullOrEmpty(DestAliasEn))
            {
                return null;
            }
            TableInformation table = null;
            if (LanguageType == LanguageType.Chinese)
            {
                // Names are compared with ==, which is an exact, case-sensitive match.
                table = businessData.TablesData.FirstOrDefault(p => DestAliasCn == p.Name);
            }
            else if (LanguageType.English == LanguageType)
            {
                table = businessData.TablesData.FirstOrDefault(p => DestAliasEn == p.Name);
            }
            if (table != null)
            {
                return table;
            }
            string name = null;
            if (LanguageType == LanguageType.Chinese)
            {
                name = DestAliasCn;
            }
            else if (LanguageType.English == LanguageType)
            {
                name = DestAliasEn;
            }
            table = new TableInformation();
            table.Name = name;
            businessData.TablesData.Add(table);

            return table;
        }

        /// <summary>
        /// Follows the same rules as GetOrCreatTableInformation, applied to Table2DsData.
        /// </summary>
        protected Table2DInformation GetOrCreatTable2DInformation(FileBusinessData businessData, LanguageType LanguageType)
        {
            if (LanguageType == LanguageType.Chinese && string.IsNullOrEmpty(DestAliasCn))
            {
                return null;
            }
            if (LanguageType.English == LanguageType && string.IsNullOrEmpty(DestAliasEn))
            {
                return null;
            }
            Table2DInformation table = null;
            if (LanguageType == LanguageType.Chinese)
            {
                table = businessData.Table2DsData.FirstOrDefault(p => DestAliasCn == p.Name);
            }
            else if (LanguageType.English == LanguageType)
            {
                table = businessData.Table2DsData.FirstOrDefault(p => DestAliasEn == p.Name);
            }
            if (table != null)
            {
                return table;
            }
            string name = null;
            if (LanguageType == LanguageType.Chinese)
            {
                name = DestAliasCn;
            }
            else if (LanguageType.English == LanguageType)
            {
                name = DestAliasEn;
            }
            table = new Table2DInformation();
            table.Name = name;
            businessData.Table2DsData.Add(table);

            return table;
        }
        #endregion Protected Method
    }
}
