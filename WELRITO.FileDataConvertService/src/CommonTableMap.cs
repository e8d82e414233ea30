/*
 * Maps one configured source table from the parsed file into the business data package, either as
 * a flat table or as a two-dimensional set of tables. The public MapTableData finds the source by
 * alias and fills a missing destination alias from it. It then gets or creates the destination
 * entry through the TableMapBase helpers and hands each flat table to the private MapTableData.
 * That overload builds the column header from RowParamItems and keeps the source rows that pass
 * the filters, adding one header clone per kept row. It then runs the attach-parameter rules and
 * finally the row-parameter rules against the filtered rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;
using System.Xml.Serialization;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 标准表格映射规则
    /// </summary>
    public class CommonTableMap : TableMapBase
    {
        /// <summary>
        /// 表格附加参数映射规则集(可以为空)
        /// </summary>
        [XmlArrayItem(ElementName = "AttachParamItem", Type = typeof(AttachParamMapBase))]
        public List<AttachParamMapBase> AttachParamItems { get; set; }

        /// <summary>
        /// 表格行参数映射规则集
        /// </summary>
        [XmlArrayItem(ElementName = "RowParamItem", Type = typeof(RowParamMapBase))]
        public List<RowParamMapBase> RowParamItems { get; set; }

        /// <summary>
        /// 表格行过滤规则集(无该节点时不过滤任何行)
        /// </summary>
        [XmlArrayItem(ElementName = "FilterRowParamItem", Type = typeof(RowParamFilterBase))]
        public List<RowParamFilterBase> FilterRowParamItems { get; set; }

        /// <summary>
        /// 最大映射行数，若大于表格行数时表格的所有行进行映射，由于不区分中英文映射方式，所以只能使用一个值
        /// </summary>
        public int? MaxMapRowCount { get; set; }

        /// <summary>
        /// Does nothing when either input is null or when the named source table is not found in
        /// the file.
        /// </summary>
        public override void MapTableData(FileData fileData, FileBusinessData businessData, TemplateBase template)
        {
            if (fileData == null || businessData == null) return;
            if (TableDataType.OneDimensional == TableType)
            {
                TableData table = FileDataHelper.Instance.GetTable(fileData, AliasEn, AliasCn);
                if (table == null) return;
                // Only a null destination alias for the file's language is filled in from the
                // source table's alias. It is written back onto this rule object, so later files
                // mapped with the same instance reuse it.
                if (LanguageType.Chinese == fileData.LanguageType && DestAliasCn == null)
                {
                    DestAliasCn = table.Alias;
                }
                else if (LanguageType.English == fileData.LanguageType && DestAliasEn == null)
                {
                    DestAliasEn = table.Alias;
                }
                // A null result means no destination alias exists for this language, and mapping
                // ends here without touching the package.
                TableInformation tableInfo = GetOrCreatTableInformation(businessData, fileData.LanguageType, RowParamItems);
                if (tableInfo == null) return;
                //从文件标签赋值给前端标签
                tableInfo.Display = table.Display;
                MapTableData(fileData, table, tableInfo);
            }
            else if (TableDataType.TwoDimensional == TableType)
            {
                TableData2D table2D = FileDataHelper.Instance.GetTable2D(fileData, AliasEn, AliasCn);
                if (table2D == null) return;
                if (LanguageType.Chinese == fileData.LanguageType && DestAliasCn == null)
                {
                    DestAliasCn = table2D.Alias;
                }
                else if (LanguageType.English == fileData.LanguageType && DestAliasEn == null)
                {
                    DestAliasEn = table2D.Alias;
                }
                Table2DInformation table2DInfo = GetOrCreatTable2DInformation(businessData, fileData.LanguageType);
                if (table2DInfo == null) return;
                //从文件标签赋值给前端标签
                table2DInfo.Display = table2D.Display;
                // The inner tables are rebuilt on every call, and an existing list is cleared, so
                // a reused entry holds only this file's tables.
                if (table2DInfo.TablesData == null) table2DInfo.TablesData = new List<TableInformation>();
                else table2DInfo.TablesData.Clear();
                // With no inner source tables the entry is left with an empty TablesData list.
                if (table2D.Tables == null || !table2D.Tables.Any()) return;
                foreach (var table in table2D.Tables)
                {
                    // Each inner table gets a fresh TableInformation named by its own alias and is
                    // appended before it is mapped, so TablesData keeps the source table order.
                    TableInformation tableInfo = new TableInformation();
                    tableInfo.Name = table.Alias;
                    table2DInfo.TablesData.Add(tableInfo);
                    MapTableData(fileData, table, tableInfo);
                }
            }
        }

        /// <summary>
        /// 循环参数项，进行具体的映射
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="table"></param>
        /// <param name="destTableInfo"></param>
        private void MapTableData(FileData fileData, TableData table, TableInformation destTableInfo)
        {
            // Stops without touching destTableInfo when no destination alias is set for the file's
            // language; this check also covers each inner table of a two-dimensional source.
            if(LanguageType.Chinese == fileData.LanguageType && string.IsNullOrEmpty(DestAliasCn))
            {
                return;
            }
            else if(LanguageType.English == fileData.LanguageType && string.IsNullOrEmpty(DestAliasEn))
            {
                return;
            }
            // Both lists are reset so that mapping again into the same entry does not append to
            // earlier results.
            if (destTableInfo.AttachParams == null) destTableInfo.AttachParams = new List<ParamGroupInformation>(); else destTableInfo.AttachParams.Clear();
            if (destTableInfo.TableData == null) destTableInfo.TableData = new List<ParamGroupInformation>(); else destTableInfo.TableData.Clear();

            // The header must be complete before any row is cloned from it. Each row in TableData
            // is a deep clone, so its params line up with the header positions that
            // GetDestParamIndex uses. It is rebuilt on every call, so a reused table does not keep
            // its earlier headers.
            destTableInfo.TableColumnHeader.ParamsData.Clear();
            foreach (var param in RowParamItems ?? new List<RowParamMapBase>())
            {
                ParamInformation pi = new ParamInformation();
                // Header names come from each row rule's destination alias for the file's
                // language, and for any other language the name stays unset. GetDestParamIndex
                // later finds columns by these names, so header positions follow the order of
                // RowParamItems.
                if (LanguageType.Chinese == fileData.LanguageType)
                {
                    pi.Name = param.DestAliasCn;
                }
                else if (LanguageType.English == fileData.LanguageType)
                {
                    pi.Name = param.DestAliasEn;
                }
                destTableInfo.TableColumnHeader.ParamsData.Add(pi);
            }
            // filterTable is a working table that holds only the kept rows and reuses the source
            // row lists. Its row i lines up with destTableInfo.TableData[i] because the two are
            // always appended together.
            TableData filterTable = new TableData();
            filterTable.Rows = new List<List<ParamData>>();
            filterTable.Alias = table.Alias;
            if (table.Params != null)
            {
                filterTable.Params = new List<ParamData>(table.Params);
            }
            if (table.Rows != null && table.Rows.Any())
            {
                // The limit counts scanned source rows, not kept rows. Example: with
                // MaxMapRowCount 2 over five rows and the first row filtered out, only one row is
                // kept.
                for (int index = 0; index < table.Rows.Count; index++)
                {
                    //映射数据包中的数据的最大数量
                    if (MaxMapRowCount != null && index >= MaxMapRowCount) break;
                    List<ParamData> rowParam = table.Rows[index];
                    // With no filter rules, every scanned row is kept.
                    if (FilterRowParamItems == null || !FilterRowParamItems.Any())
                    {
                        filterTable.Rows.Add(rowParam);
                        destTableInfo.TableData.Add(destTableInfo.TableColumnHeader.DeepClone());
                    }
                    else
                    {
                        bool rowBeFiltered = false;
                        // A row is dropped as soon as any single filter rule reports it, so the
                        // filters combine as an OR.
                        foreach (var rowFilter in FilterRowParamItems)
                        {
                            if (rowFilter.RowBeFiltered(fileData, table, rowParam))
                            {
                                rowBeFiltered = true;
                                break;
                            }
                        }
                        if (!rowBeFiltered)
                        {
                            filterTable.Rows.Add(rowParam);
                            destTableInfo.TableData.Add(destTableInfo.TableColumnHeader.DeepClone());
                        }
                    }
                }
            }

            // Attach-parameter rules run first and see only the filtered rows. The row-parameter
            // rules then fill the cloned rows, relying on the header built above.
            if (AttachParamItems != null && AttachParamItems.Any())
            {
                foreach (var ap in AttachParamItems)
                {
                    ap.MapAttachParamData(fileData, filterTable, destTableInfo);
                }
            }

            foreach (var rp in RowParamItems ?? new List<RowParamMapBase>())
            {
                rp.MapRowParamData(fileData, filterTable, destTableInfo);
            }
        }
    }
}
