/*
 * Maps one configured source table from a parsed file into the business data, either a plain table
 * or every sub-table of a two-dimensional table. The public MapTableData finds the source by its
 * English or Chinese alias, defaults the destination alias to the source alias, gets or creates
 * the destination entry, and hands each table to the private MapTableData. That method rebuilds
 * the column headers from RowParamItems and copies the source rows into a new table after the row
 * limit and the filters. It then passes that copy and the destination to every attach item and
 * then to every row item.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using WELRITO.BusinessData;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService
{
    public class CommonTableMap : TableMapBase
    {
        [XmlArrayItem("AttachParamItem", typeof(AttachParamMapBase))]
        public List<AttachParamMapBase> AttachParamItems { get; set; }

        /// <summary>
        /// Each item supplies one column header, in list order, and is later given the filtered
        /// table to map. Null or empty gives no headers and no row mapping.
        /// </summary>
        [XmlArrayItem("RowParamItem", typeof(RowParamMapBase))]
        public List<RowParamMapBase> RowParamItems { get; set; }

        /// <summary>
        /// A row is dropped when any one of these reports it as filtered. Null or empty keeps every
        /// row up to MaxMapRowCount.
        /// </summary>
        [XmlArrayItem("FilterRowParamItem", typeof(RowParamFilterBase))]
        public List<RowParamFilterBase> FilterRowParamItems { get; set; }

        /// <summary>
        /// Null means no limit. The limit counts source rows by index, filtered ones included: with
        /// 3 and five rows where the second is filtered, rows 0 to 2 are looked at and two are
        /// kept.
        /// </summary>
        public int? MaxMapRowCount { get; set; }

        public override void MapTableData(FileData fileData, FileBusinessData businessData,
            WELRITO.Data.BusinessData.TemplateBase template)
        {
            // Null file data or null business data makes the call do nothing.
            if (fileData == null || businessData == null)
            {
                return;
            }

            if (TableType == TableDataType.Common)
            {
                TableData sourceTable = FileDataHelper.Instance.GetTable(fileData, AliasEn, AliasCn);
                if (sourceTable == null)
                {
                    return;
                }
                // When no destination alias is set for the file's language, the source alias
                // becomes it. The value is stored on this mapper, so it also holds for later files
                // mapped by the same instance. Only the alias of the current language is filled.
                if (fileData.LanguageType == LanguageType.Chinese && DestAliasCn == null)
                {
                    DestAliasCn = sourceTable.Alias;
                }
                else if (LanguageType.English == fileData.LanguageType && DestAliasEn == null)
                {
                    DestAliasEn = sourceTable.Alias;
                }
                // Returns null when the destination alias for this language is still empty, for
                // example when the source alias itself was an empty string.
                TableInformation destTableInfo = GetOrCreatTableInformation(businessData, fileData.LanguageType, RowParamItems);
                if (destTableInfo == null)
                {
                    return;
                }
                destTableInfo.Display = sourceTable.Display;
                MapTableData(fileData, sourceTable, destTableInfo);
            }
            else if (TableType == TableDataType.TwoDimensional)
            {
                TableData2D table2D = FileDataHelper.Instance.GetTable2D(fileData, AliasEn, AliasCn);
                if (table2D == null)
                {
                    return;
                }
                if (fileData.LanguageType == LanguageType.Chinese && DestAliasCn == null)
                {
                    DestAliasCn = table2D.Alias;
                }
                else if (LanguageType.English == fileData.LanguageType && DestAliasEn == null)
                {
                    DestAliasEn = table2D.Alias;
                }
                Table2DInformation destTableInfo = GetOrCreatTable2DInformation(businessData, fileData.LanguageType);
                if (destTableInfo == null)
                {
                    return;
                }
                destTableInfo.Display = table2D.Display;
                // Sub-tables are rebuilt on each call. The list is cleared before the empty-source
                // check, so an empty source leaves an empty list rather than the sub-tables from
                // an earlier call.
                if (destTableInfo.TablesData == null)
                {
                    destTableInfo.TablesData = new List<TableInformation>();
                }
                else
                {
                    destTableInfo.TablesData.Clear();
                }
                if (table2D.Tables == null || !table2D.Tables.Any())
                {
                    return;
                }
                foreach (TableData sourceTable in table2D.Tables)
                {
                    // Each source sub-table gets a fresh destination named by the sub-table alias.
                    // It is added before mapping, so the positions in TablesData follow the source
                    // order.
                    TableInformation destSubTableInfo = new TableInformation();
                    destSubTableInfo.Name = sourceTable.Alias;
                    destTableInfo.TablesData.Add(destSubTableInfo);
                    MapTableData(fileData, sourceTable, destSubTableInfo);
                }
            }
        }

        #region Private Method

        private void MapTableData(FileData fileData, TableData table, TableInformation destTableInfo)
        {
            // Mapping needs a destination alias for the file's language. Without it the
            // destination is left untouched, attach params and rows included.
            if (fileData.LanguageType == LanguageType.Chinese && string.IsNullOrEmpty(DestAliasCn))
            {
                return;
            }
            if (LanguageType.English == fileData.LanguageType && string.IsNullOrEmpty(DestAliasEn))
            {
                return;
            }
            // Attach params and row data are emptied first, so a reused destination holds only the
            // results of this call.
            if (destTableInfo.AttachParams == null)
            {
                destTableInfo.AttachParams = new List<ParamGroupInformation>();
            }
            else
            {
                destTableInfo.AttachParams.Clear();
            }
            if (destTableInfo.TableData == null)
            {
                destTableInfo.TableData = new List<ParamGroupInformation>();
            }
            else
            {
                destTableInfo.TableData.Clear();
            }
            // Column headers come from the row items in their configured order, so a header
            // entry's position matches its item. Headers are rebuilt on every call, so a reused
            // table does not keep its earlier headers.
            destTableInfo.TableColumnHeader.ParamsData.Clear();
            foreach (RowParamMapBase item in RowParamItems ?? new List<RowParamMapBase>())
            {
                ParamInformation paramInfo = new ParamInformation();
                if (fileData.LanguageType == LanguageType.Chinese)
                {
                    paramInfo.Name = item.DestAliasCn;
                }
                else if (LanguageType.English == fileData.LanguageType)
                {
                    paramInfo.Name = item.DestAliasEn;
                }
                destTableInfo.TableColumnHeader.ParamsData.Add(paramInfo);
            }
            // Items receive this copy rather than the source table, so they see only the rows that
            // passed the limit and the filters. The params list is copied, but the ParamData
            // objects and the row lists are shared with the source.
            TableData newTable = new TableData();
            newTable.Rows = new List<List<ParamData>>();
            newTable.Alias = table.Alias;
            if (table.Params != null)
            {
                newTable.Params = new List<ParamData>(table.Params);
            }
            if (table.Rows != null && table.Rows.Any())
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    if (MaxMapRowCount != null)
                    {
                        if (i >= MaxMapRowCount)
                        {
                            break;
                        }
                    }
                    List<ParamData> row = table.Rows[i];

                    if (FilterRowParamItems == null || !FilterRowParamItems.Any())
                    {
                        newTable.Rows.Add(row);//不使用RowParamItems映射，而使用原始Row，是因为原始Row的AliasCn和AliasEn比较全，可以获取到Alias对应的另一种Alias。
                        // Each kept row adds the result of TableColumnHeader.DeepClone().
                        // TableData[i] therefore lines up with newTable.Rows[i] and starts out
                        // with the column names in RowParamItems order.
                        destTableInfo.TableData.Add(destTableInfo.TableColumnHeader.DeepClone());
                    }
                    else
                    {
                        bool rowBeFiltered = false;
                        
                        // Filters are checked in list order and the first match ends the loop, so
                        // later filters are not called for that row.
                        foreach (RowParamFilterBase filterParamItem in FilterRowParamItems)
                        {
                            if (filterParamItem.RowBeFiltered(fileData, table, row))
                            {
                                rowBeFiltered = true;
                                break;
                            }
                        }
                        //该行参数被任意一个过滤条件满足，则该行为需要过滤的行。
                        if (!rowBeFiltered)
                        {
                            newTable.Rows.Add(row);//不使用RowParamItems映射，而使用原始Row，是因为原始Row的AliasCn和AliasEn比较全，可以获取到Alias对应的另一种Alias。
                            destTableInfo.TableData.Add(destTableInfo.TableColumnHeader.DeepClone());
                        }
                    }
                }
            }
            // Attach items run before row items, each in list order. Every one gets the same
            // filtered table and the same destination.
            if (AttachParamItems != null && AttachParamItems.Any())
            {
                foreach (AttachParamMapBase attachParamItem in AttachParamItems)
                {
                    attachParamItem.MapAttachParamData(fileData, newTable, destTableInfo);
                }
            }
            if (RowParamItems != null && RowParamItems.Any())
            {
                foreach (RowParamMapBase rowParamItem in RowParamItems)
                {
                    rowParamItem.MapRowParamData(fileData, newTable, destTableInfo);
                }
            }
        }

        #endregion Private Method
    }
}
