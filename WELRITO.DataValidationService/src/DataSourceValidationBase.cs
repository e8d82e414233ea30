/*
 * Checks that values in a file's business data point at source data that really exists, and marks
 * those that do not with NotFindSourceData. ValidationDataSource is the single entry point and
 * branches on the configuration type. A TableDependencyItem compares whole destination rows
 * against '-'-joined key strings built from a source table or 2D table, after that source has been
 * narrowed by the link params' In/Out collection filters. A ParamDependencyItem checks single
 * values against a source table's names, row indexes or column values, and clears earlier
 * NotFindSourceData errors before each check. Results are written into the objects passed in;
 * nothing is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using DotNet.Log4Net.LogBuilder;
using DotNet.Language;
using WELRITO.DataManager;



namespace WELRITO.DataValidationService
{
    /// <summary>
    /// ValidationDataSource is the only overridable member; every helper below is private and
    /// reached from it.
    /// </summary>
    class DataSourceValidationBase
    {
        public DataSourceValidationBase()
        {
            this.ParamId = null;
            this.BlockId = null;
        }

        public int? ParamId { get; set; }
        public int? BlockId { get; set; }

        /// <summary>
        /// sourceConfig picks the rule family and targetData the object to mark, while businessData
        /// supplies the source blocks looked up by BlockId. A null sourceConfig, or one of any
        /// other type, leaves everything untouched.
        /// </summary>
        public virtual void ValidationDataSource(FileBusinessData businessData, object targetData = null, object sourceConfig = null)
        {
            if (sourceConfig == null)
            {
                return;
            }

            if (sourceConfig is ParamDependencyItem)
            {
                ParamDependencyItem currentPendingPbdependencyItem = sourceConfig as ParamDependencyItem;
                this.ParamValidation_DependencyItem(targetData, businessData, currentPendingPbdependencyItem);
            }
            else if (sourceConfig is TableDependencyItem)
            {
                TableDependencyItem dependencyItem = sourceConfig as TableDependencyItem;
                this.Table_ValidationDependencyItem(targetData, businessData, dependencyItem);
            }
        }


        /// <summary>
        /// Table dependencies are checked row by row, so a 2D target is flattened: the rows of all
        /// its sub-tables are merged into one list and checked against a single set of source keys.
        /// Any other target type is ignored.
        /// </summary>
        private void Table_ValidationDependencyItem(object destData, FileBusinessData businessData, TableDependencyItem dependencyItem)
        {
            if (destData is TableInformation)
            {
                TableInformation destTable = destData as TableInformation;
                this.ValidationTableSource(destTable.TableData, businessData,  dependencyItem);
            }
            else if (destData is Table2DInformation)
            {
                Table2DInformation dest2DTable = destData as Table2DInformation;
                List<ParamGroupInformation> destRows = dest2DTable.TablesData.SelectMany(p => p.TableData).ToList();
                this.ValidationTableSource(destRows, businessData, dependencyItem);
            }
        }

        private void ValidationTableSource(List<ParamGroupInformation> destRows, FileBusinessData businessData, TableDependencyItem dependencyItem)
        {
            // With no destination rows or no business data there is nothing to compare, so no row
            // is marked.
            if (destRows == null || destRows.Any() == false || businessData == null)
            {
                return;
            }

            // Source keys are built once for the whole list, and the first row decides which
            // dependency params take part, so a row whose param ids differ from the first row's is
            // still compared against keys shaped by the first row.
            List<string> sourceDatasUid = this.GetSourceDatasUidAfterFilter(businessData, dependencyItem, destRows.FirstOrDefault());
            foreach (ParamGroupInformation destRow in destRows)
            {
                if (!this.CanFindSourceData(destRow, dependencyItem, sourceDatasUid))
                {
                    // Each row without a matching source key gets a new NotFindSourceData item
                    // appended; matched rows are left as they are.
                    ValidationItem validationItem = new ValidationItem
                    {
                        Result = DataValidationResultType.NotFindSourceData
                    };

                    destRow.ValidationItems.Add(validationItem);

                }
            }
        }

        /// <summary>
        /// Builds this row's key and tests it against the source keys. An empty row counts as
        /// found, while no source keys or no dependency params count as not found.
        /// </summary>
        private bool CanFindSourceData(ParamGroupInformation destRow, TableDependencyItem dependencyItem, List<string> sourceDatasUid)
        {
            if (destRow == null || destRow.ParamsData == null || destRow.ParamsData.Any() == false)
            {
                return true;
            }

            if (sourceDatasUid == null || sourceDatasUid.Any() == false)
            {
                return false;
            }

            if (dependencyItem == null || dependencyItem.DependencyParams == null || dependencyItem.DependencyParams.Any() == false)
            {
                return false;
            }

            // Only dependency params present in the row contribute, in DependencyParams order and
            // whatever their LinkType. Example: params 5 and 7 with values "A" and "3" give "A-3";
            // a null value for param 5 adds an empty segment and gives "-3".
            List<DependencyParam> valueDependencyParams = dependencyItem.DependencyParams.Where(p => destRow.ParamsData.Exists(q => q.Id == p.ParamId)).ToList();
            string colValuesUid = string.Empty;
            for (int i = 0; i < valueDependencyParams.Count; i++)
            {
                int paramId = valueDependencyParams[i].ParamId;
                string colValue = string.Empty;
                ParamInformation paramInfo = destRow.ParamsData.FirstOrDefault(p => p.Id == paramId);
                if (paramInfo != null)
                {
                    colValue = paramInfo.Value;
                }

                if (i != 0)
                {
                    colValuesUid += "-";
                }
                colValuesUid += colValue;
            }

            // Plain string membership, so the match is exact and case-sensitive: "A-3" does not
            // match "A-03" or "a-3".
            if (sourceDatasUid.Contains(colValuesUid))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Collects every key the link sources can offer, each shaped as table part, then row
        /// index, then row values, joined by '-', so CanFindSourceData can test rows by simple
        /// membership.
        /// </summary>
        private List<string> GetSourceDatasUidAfterFilter(FileBusinessData businessData, TableDependencyItem dependencyItem, ParamGroupInformation destRow)
        {
            List<string> sourceDatasUidAfterFilter = new List<string>();
            // The first destination row decides which dependency params apply; with no row or an
            // empty one there is nothing to build.
            if (businessData == null || destRow == null || destRow.ParamsData.Any() == false)
            {
                return sourceDatasUidAfterFilter;
            }

            if (dependencyItem == null || dependencyItem.DependencyParams == null || dependencyItem.DependencyParams.Any() == false ||
                dependencyItem.LinkSources == null || dependencyItem.LinkSources.Any() == false)
            {
                return sourceDatasUidAfterFilter;
            }

            // Uses the same predicate CanFindSourceData applies to each row, so both sides start
            // from the dependency params the row actually carries.
            IEnumerable<DependencyParam> ValueDependencyParams = dependencyItem.DependencyParams.Where(p => destRow.ParamsData.Exists(q => q.Id == p.ParamId));
            // Only the first param of each positional LinkType is used; all ParamValue params are
            // kept and paired with link params through LinkIndex.
            DependencyParam tableIndexDependencyParam = ValueDependencyParams.FirstOrDefault(p => p.LinkType == LinkType.TableIndex);
            DependencyParam tableNameDependencyParam = ValueDependencyParams.FirstOrDefault(p => p.LinkType == LinkType.TableName);
            DependencyParam rowIndexDependencyParam = ValueDependencyParams.FirstOrDefault(p => p.LinkType == LinkType.RowIndex);
            List<DependencyParam> valueDependencyParams = ValueDependencyParams.Where(p => p.LinkType == LinkType.ParamValue).ToList();

            foreach (LinkSource linkSource in dependencyItem.LinkSources)
            {
                // Link params of this source that feed a ParamValue dependency, found by shared
                // LinkIndex; ParamHelper splits them below into table attach params and row
                // params.
                List<LinkParam> valueLinkParams = linkSource.LinkParams.Where(p => valueDependencyParams.Exists(q => q.LinkIndex == p.LinkIndex)).ToList();

                /////////////////////////////////////////////////////////////////////////////////////////
                ///Step 1
                Dictionary<int, string> tableDataValues = null;                     
                // Table-level part keyed by sub-table position: a table-index dependency wins over
                // a table-name one, which wins over attach-param values. Each helper returns null
                // when the block has no 2D table, leaving tableDataValues null.
                if (tableIndexDependencyParam != null)
                {
                    tableDataValues = this.GetTable2dTableIndexValues(businessData, linkSource, tableIndexDependencyParam);
                }
                else if (tableNameDependencyParam != null)
                {
                    tableDataValues = this.GetTable2dTableNameValues(businessData, linkSource, tableNameDependencyParam);
                }
                else
                {
                    // With no positional table link, the link's table attach params become the
                    // table-level part, if there are any.
                    List<int> paramIds = valueLinkParams.Where(p => ParamType.TableAttachParam == ParamHelper.Instance.GetParamType(p.ParamId)).Select(p => p.ParamId).ToList();
                    if (paramIds.Any())
                    {
                        tableDataValues = this.GetTable2dParamValues(businessData, linkSource, paramIds);
                    }
                }

                /////////////////////////////////////////////////////////////////////////////////////////
                ///Step 2
                List<string> tableRowMixValues = null;
                // Row-level value links are the link params that ParamHelper reports as RowParam.
                List<int> valueLinkParamIds = valueLinkParams.Where(p => ParamType.RowParam == ParamHelper.Instance.GetParamType(p.ParamId)).Select(p => p.ParamId).ToList();
                // Row keys are built unless there is a row-index dependency with no row value
                // links; in that case step 2 is skipped and only the table-level strings are
                // offered.
                if (rowIndexDependencyParam == null || valueLinkParamIds.Any())
                {
                    tableRowMixValues = this.GetTableRowMixValues(businessData, linkSource, tableDataValues, rowIndexDependencyParam, valueLinkParamIds);
                }

                // GetTableRowMixValues never returns null, so once step 2 runs the table-level
                // strings appear only as the header of its row keys and are never added on their
                // own.
                if (tableRowMixValues != null)
                {
                    sourceDatasUidAfterFilter.AddRange(tableRowMixValues);
                }
                else if (tableDataValues != null)
                {
                    // Reached only when step 2 was skipped: each table-level string is then a
                    // complete key.
                    sourceDatasUidAfterFilter.AddRange(tableDataValues.Values);
                }
            }

            return sourceDatasUidAfterFilter;
        }

        /// <summary>
        /// Maps each surviving sub-table's position to that position plus StartIndex as text.
        /// Example: StartIndex 1 with sub-tables 0 and 2 kept gives {0: "1", 2: "3"}. Null means
        /// the block has no 2D table; an empty dictionary means nothing qualified.
        /// </summary>
        private Dictionary<int, string> GetTable2dTableIndexValues(FileBusinessData businessData, LinkSource linkSource, DependencyParam dependencyParam)
        {
            Table2DInformation table2DInfo = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == linkSource.BlockId);
            if (table2DInfo == null)
            {
                return null;
            }

            Dictionary<int, string> datasUidAfterFilter = new Dictionary<int, string>();
            if (table2DInfo.TablesData.Any() == false)
            {
                return datasUidAfterFilter;
            }

            if (dependencyParam == null || dependencyParam.LinkType != LinkType.TableIndex)
            {
                return datasUidAfterFilter;
            }

            // Positions below are taken from the unfiltered TablesData, so a kept sub-table keeps
            // its number after others are filtered out.
            List<TableInformation> sourceTablesAfterFilter = this.GetSourceTablesAfterFilter(linkSource, businessData);

            if (sourceTablesAfterFilter == null || sourceTablesAfterFilter.Any() == false)
            {
                return datasUidAfterFilter;
            }

            for (int tableIndex = 0; tableIndex < table2DInfo.TablesData.Count; tableIndex++)
            {
                var currentTable = table2DInfo.TablesData[tableIndex];
                if (sourceTablesAfterFilter.Contains(currentTable))
                {
                    datasUidAfterFilter.Add(tableIndex, (tableIndex + dependencyParam.StartIndex).ToString());
                }
            }

            return datasUidAfterFilter;
        }

        /// <summary>
        /// Same shape as the table-index variant, but the value is the sub-table's Name, so a
        /// destination value must equal the name exactly.
        /// </summary>
        private Dictionary<int, string> GetTable2dTableNameValues(FileBusinessData businessData, LinkSource linkSource, DependencyParam dependencyParam)
        {
            Table2DInformation table2DInfo = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == linkSource.BlockId);
            if (table2DInfo == null)
            {
                return null;
            }

            Dictionary<int, string> datasUidAfterFilter = new Dictionary<int, string>();
            if (table2DInfo.TablesData.Any() == false)
            {
                return datasUidAfterFilter;
            }

            if (dependencyParam == null || LinkType.TableName!=dependencyParam.LinkType)
            {
                return datasUidAfterFilter;
            }

            List<TableInformation> sourceTablesAfterFilter = this.GetSourceTablesAfterFilter(linkSource, businessData);
            if (sourceTablesAfterFilter == null || sourceTablesAfterFilter.Any() == false)
            {
                return datasUidAfterFilter;
            }

            for (int tableIndex = 0; tableIndex < table2DInfo.TablesData.Count; tableIndex++)
            {
                var currentTable = table2DInfo.TablesData[tableIndex];
                if (sourceTablesAfterFilter.Contains(currentTable))
                {
                    datasUidAfterFilter.Add(tableIndex, currentTable.Name);
                }
            }

            return datasUidAfterFilter;
        }

        /// <summary>
        /// For each kept sub-table the value is its attach-param values in paramIds order, joined
        /// with '-'; a missing param or a table without attach params adds an empty segment.
        /// Example: ids [11, 12] with only 11 set to "X" give "X-".
        /// </summary>
        private Dictionary<int, string> GetTable2dParamValues(FileBusinessData businessData, LinkSource linkSource, List<int> paramIds)
        {
            Table2DInformation table2DInfo = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == linkSource.BlockId);
            if (table2DInfo == null)
            {
                return null;
            }

            Dictionary<int, string> datasUidAfterFilter = new Dictionary<int, string>();
            if (table2DInfo.TablesData.Any() == false)
            {
                return datasUidAfterFilter;
            }

            if (paramIds == null || paramIds.Any() == false)
            {
                return datasUidAfterFilter;
            }

            List<TableInformation> sourceTablesAfterFilter = this.GetSourceTablesAfterFilter(linkSource, businessData);

            if (sourceTablesAfterFilter == null || sourceTablesAfterFilter.Any() == false)
            {
                return datasUidAfterFilter;
            }

            for (int tableIndex = 0; tableIndex < table2DInfo.TablesData.Count; tableIndex++)
            {
                var currentTable = table2DInfo.TablesData[tableIndex];
                if (sourceTablesAfterFilter.Contains(currentTable))
                {
                    string paramValuesUid = string.Empty;
                    for (int i = 0; i < paramIds.Count; i++)
                    {
                        int paramId = paramIds[i];
                        string paramValue = string.Empty;
                        if (currentTable.AttachParamInformations != null)
                        {
                            ParamInformation paramInfo = currentTable.AttachParamInformations.FirstOrDefault(p => p.Id == paramId);
                            if (paramInfo != null)
                            {
                                paramValue = paramInfo.Value;
                            }
                        }

                        if (i != 0)
                        {
                            paramValuesUid += "-";
                        }
                        paramValuesUid += paramValue;
                    }

                    datasUidAfterFilter.Add(tableIndex, paramValuesUid);
                }
            }

            return datasUidAfterFilter;
        }

        /// <summary>
        /// Gathers row keys from the link source's block. A plain table is used alone with no
        /// header; for a 2D block only sub-tables whose positions are keys of tableDataValues are
        /// used, each with that entry as header, so a 2D block with null tableDataValues yields an
        /// empty list.
        /// </summary>
        private List<string> GetTableRowMixValues(FileBusinessData businessData, LinkSource linkSource, Dictionary<int, string> tableDataValues, DependencyParam rowIndexsDependencyParam, List<int> valueLinkParamIds)
        {
            List<TableInformation> tableInfos = new List<TableInformation>();
            List<string> tableDataAfterFilters = new List<string>();

            // A plain table with this BlockId takes precedence over a 2D table with the same
            // BlockId.
            TableInformation tableInfo = businessData.TablesData.FirstOrDefault(p => p.BlockId == linkSource.BlockId);
            Table2DInformation table2DInfo = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == linkSource.BlockId);
            if (tableInfo != null)
            {
                tableInfos.Add(tableInfo);
                // A null header keeps the plain table's keys free of a table segment; tableInfos
                // and tableDataAfterFilters stay index-aligned.
                tableDataAfterFilters.Add(null);
            }
            else if (table2DInfo != null)
            {
                for (int i = 0; i < table2DInfo.TablesData.Count; i++)
                {
                    if (tableDataValues != null && tableDataValues.ContainsKey(i))
                    {
                        tableInfos.Add(table2DInfo.TablesData[i]);
                        tableDataAfterFilters.Add(tableDataValues[i]);
                    }
                }
            }

            List<string> totalRowMixValues = new List<string>();
            for (int i = 0; i < tableInfos.Count; i++)
            {
                var tmpTableInfo = tableInfos[i];
                var tmpTableDataAfterFilter = tableDataAfterFilters[i];

                List<string> tmpRowMixValues = this.GetRowMixValues(tmpTableInfo, linkSource, rowIndexsDependencyParam, valueLinkParamIds, tmpTableDataAfterFilter);
                totalRowMixValues.AddRange(tmpRowMixValues);
            }

            return totalRowMixValues;
        }

        /// <summary>
        /// Builds one key per filtered row: header, then row index, then row param values, joined
        /// by '-'. Example: header "2", row index "4" and values "A-B" give "2-4-A-B"; with no
        /// header it is "4-A-B". If no part applies, the entry stays null.
        /// </summary>
        private List<string> GetRowMixValues(TableInformation tableInfo, LinkSource linkSource, DependencyParam rowIndexsDependencyParam, List<int> valueLinkParamIds, string headerText = null)
        {
            List<string> rowMixValues = new List<string>();
            if (tableInfo == null || tableInfo.TableData.Any() == false || linkSource == null)
            {
                return rowMixValues;
            }

            List<ParamGroupInformation> sourceRowsAfterFilter = this.GetSourceRowsAfterFilter(linkSource, tableInfo);
            if (sourceRowsAfterFilter == null || sourceRowsAfterFilter.Any() == false)
            {
                return rowMixValues;
            }

            List<string> rowIndexValues = null;
            if (rowIndexsDependencyParam != null)
            {
                rowIndexValues = this.GetTableRowIndexValues(tableInfo, sourceRowsAfterFilter, rowIndexsDependencyParam);
            }
           
            List<string> paramValues = null;
            if (valueLinkParamIds != null && valueLinkParamIds.Any())
            {
                paramValues = this.GetTableParamValues(tableInfo, sourceRowsAfterFilter, valueLinkParamIds);
            }

            // The filtered rows keep the table's order, and both helper lists walk the table in
            // that same order, so index i refers to the same row in all three lists.
            for (int i = 0; i < sourceRowsAfterFilter.Count; i++)
            {
                string rowMixId = headerText;
                if (rowIndexValues != null)
                {
                    rowMixId += rowMixId == null ? rowIndexValues[i] : ("-" + rowIndexValues[i]);
                }

                if (paramValues != null)
                {
                    rowMixId += rowMixId == null ? paramValues[i] : ("-" + paramValues[i]);
                }

                rowMixValues.Add(rowMixId);
            }

            return rowMixValues;
        }

        /// <summary>
        /// The row index text is the row's position in the full, unfiltered table plus StartIndex,
        /// so filtering removes rows without renumbering the rest. Example: StartIndex 1 with rows
        /// 0 and 3 kept gives "1" and "4".
        /// </summary>
        private List<string> GetTableRowIndexValues(TableInformation tableInfo, List<ParamGroupInformation> rowsAfterFilter, DependencyParam dependencyParam)
        {
            List<string> rowIndexValues = new List<string>();
            if (tableInfo == null || tableInfo.TableData.Any() == false || rowsAfterFilter == null || rowsAfterFilter.Any() == false)
            {
                return rowIndexValues;
            }

            if (dependencyParam == null || LinkType.RowIndex != dependencyParam.LinkType)
            {
                return rowIndexValues;
            }

            for (int rowIndex = 0; rowIndex < tableInfo.TableData.Count;rowIndex++)
            {
                var currentRow = tableInfo.TableData[rowIndex];
                if (rowsAfterFilter.Contains(currentRow))
                {
                    rowIndexValues.Add((rowIndex + dependencyParam.StartIndex).ToString());
                }
            }

            return rowIndexValues;
        }

        /// <summary>
        /// For each kept row, joins the listed params' values with '-' in paramIds order; a missing
        /// param gives an empty segment, so every kept row yields exactly one string.
        /// </summary>
        private List<string> GetTableParamValues(TableInformation tableInfo, List<ParamGroupInformation> rowsAfterFilter, List<int> paramIds)
        {
            List<string> paramValues = new List<string>();
            if (tableInfo == null || tableInfo.TableData.Any() == false)
            {
                return paramValues;
            }
            if (paramIds == null || paramIds.Any() == false)
            {
                return paramValues;
            }

            foreach (var currentRow in tableInfo.TableData)
            {
                if (rowsAfterFilter.Contains(currentRow))
                {
                    string paramValuesUid = string.Empty;
                    for (int i = 0; i < paramIds.Count; i++)
                    {
                        int paramId = paramIds[i];
                        string paramValue = string.Empty;
                        if (currentRow.ParamsData != null)
                        {
                            ParamInformation paramInfo = currentRow.ParamsData.FirstOrDefault(p => p.Id == paramId);
                            if (paramInfo != null)
                            {
                                paramValue = paramInfo.Value;
                            }
                        }

                        if (i != 0)
                        {
                            paramValuesUid += "-";
                        }
                        paramValuesUid += paramValue;
                    }
                    
                    paramValues.Add(paramValuesUid);
                }
            }

            return paramValues;
        }

        /// <summary>
        /// Starts from a copy of every row, then narrows it with each link param that has a
        /// FilterType and at least one filter key. Filters stack, so a row must pass all of them.
        /// </summary>
        private List<ParamGroupInformation> GetSourceRowsAfterFilter(LinkSource linkSource, TableInformation sourceTableInfo)
        {
            List<ParamGroupInformation> filteredRows = new List<ParamGroupInformation>();
            if (linkSource == null || sourceTableInfo == null)
            {
                return filteredRows;
            }

            filteredRows.AddRange(sourceTableInfo.TableData);
            if (linkSource.LinkParams == null || linkSource.LinkParams.Any() == false)
            {
                return filteredRows;
            }

            var linkParamsForFilter = linkSource.LinkParams.Where(p => p.FilterType != null && p.FilterValueKeys != null && p.FilterValueKeys.Any());
            if (!linkParamsForFilter.Any())
            {
                return filteredRows;
            }

            foreach (var filterParamItem in linkParamsForFilter)
            {
                // A filter is applied only when some row of this table has that param id, so
                // filters on params this table lacks are skipped.
                List<ParamInformation> sourceParams = sourceTableInfo.TableData.SelectMany(p => p.ParamsData).ToList();
                if (sourceParams != null && sourceParams.Exists(p => filterParamItem.ParamId == p.Id))
                {
                    this.FilterSourceRows(filteredRows, filterParamItem);
                }
            }

            return filteredRows;
        }

        /// <summary>
        /// Returns the sub-tables of the block's 2D table after link-param filtering or, when the
        /// block has no 2D table, its plain table as a single unfiltered entry; an unknown block
        /// gives an empty list.
        /// </summary>
        private List<TableInformation> GetSourceTablesAfterFilter(LinkSource linkSource, FileBusinessData businessData)
        {
            List<TableInformation> sourceTablesAfterFilter = new List<TableInformation>();
            if (linkSource == null)
            {
                return sourceTablesAfterFilter;
            }

            var sourceTable2dInfo = businessData.Table2DsData.FirstOrDefault(x => x.BlockId == linkSource.BlockId);
            if (sourceTable2dInfo == null)
            {
                var sourceTableInfo = businessData.TablesData.FirstOrDefault(x => x.BlockId == linkSource.BlockId);
                if (sourceTableInfo == null)
                {
                    return sourceTablesAfterFilter;
                }
                sourceTablesAfterFilter.Add(sourceTableInfo);
                return sourceTablesAfterFilter;
            }
            if (sourceTable2dInfo.TablesData == null)
            {
                return sourceTablesAfterFilter;
            }
            sourceTablesAfterFilter.AddRange(sourceTable2dInfo.TablesData);
            if (linkSource.LinkParams == null || linkSource.LinkParams.Any() == false)
            {
                return sourceTablesAfterFilter;
            }

            var linkParamsForFilter = linkSource.LinkParams.Where(p => p.FilterType != null && p.FilterValueKeys != null && p.FilterValueKeys.Any());
            if (!linkParamsForFilter.Any())
            {
                return sourceTablesAfterFilter;
            }

            foreach (var filterParamItem in linkParamsForFilter)
            {
                // Whether a filter applies is judged from the first sub-table's attach params
                // only.
                List<ParamInformation> sourceParams = sourceTable2dInfo.TablesData.FirstOrDefault().AttachParams.SelectMany(p => p.ParamsData).ToList();
                if (sourceParams != null && sourceParams.Exists(p => filterParamItem.ParamId == p.Id))
                {
                    this.FilterSourceTables(sourceTablesAfterFilter, filterParamItem);
                }
            }

            return sourceTablesAfterFilter;
        }

        /// <summary>
        /// Removes rows in place; i advances only when the row stays, because RemoveAt shifts the
        /// next row into slot i. Rows lacking the param are always kept, and filter types other
        /// than InCollection and OutCollection remove nothing.
        /// </summary>
        private void FilterSourceRows(List<ParamGroupInformation> sourceRows, LinkParam filterParamItem)
        {
            for (int i = 0; i < sourceRows.Count; )
            {
                var paramInfo = sourceRows[i].GetParamInformation(filterParamItem.ParamId);
                if (paramInfo == null)
                {
                    i++;
                    continue;
                }

                // InCollection keeps a row only when its value is among the filter values;
                // OutCollection drops it when it is.
                if ((int)FilterType.InCollection == (int?)filterParamItem.FilterType)
                {
                    if (this.Is_InCollection(filterParamItem, paramInfo))
                    {
                        i++;
                        continue;
                    }
                    else
                    {
                        sourceRows.RemoveAt(i);
                        continue;
                    }
                }
                else if ((int)FilterType.OutCollection == (int?)filterParamItem.FilterType)
                {
                    if (this.Is_InCollection(filterParamItem, paramInfo))
                    {
                        sourceRows.RemoveAt(i);
                        continue;
                    }
                }

                i++;
            }
        }

        /// <summary>
        /// Same in-place rules as FilterSourceRows, applied to sub-tables and judged by the first
        /// attach param carrying the filter's id.
        /// </summary>
        private void FilterSourceTables(List<TableInformation> sourceTables, LinkParam filterParamItem)
        {
            for (int i = 0; i < sourceTables.Count;)
            {
                var paramInfo = sourceTables[i].AttachParams.SelectMany(p => p.ParamsData).ToList().FirstOrDefault(p => p.Id == filterParamItem.ParamId);
                if (paramInfo == null)
                {
                    i++;
                    continue;
                }

                if ((int)FilterType.InCollection == (int?)filterParamItem.FilterType)
                {
                    if (this.Is_InCollection(filterParamItem, paramInfo))
                    {
                        i++;
                        continue;
                    }
                    else
                    {
                        sourceTables.RemoveAt(i);
                        continue;
                    }
                }
                else if ((int)FilterType.OutCollection == (int?)filterParamItem.FilterType)
                {
                    if (this.Is_InCollection(filterParamItem, paramInfo))
                    {
                        sourceTables.RemoveAt(i);
                        continue;
                    }
                }

                i++;
            }
        }

        /// <summary>
        /// Each filter key is resolved through LanguagePackage.FindKey, and the param value must
        /// equal one of the resolved strings exactly, so stored values are compared as resolved
        /// text rather than as keys.
        /// </summary>
        private bool Is_InCollection(LinkParam filterParamItem, ParamInformation paramInfo)
        {
            List<string> uiValus = new List<string>();
            filterParamItem.FilterValueKeys.ForEach(p => uiValus.Add(LanguagePackage.FindKey(p)));
            if (uiValus.Contains(paramInfo.Value))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Param dependencies are checked value by value: a single param directly, a table through
        /// its attach param or its column, and a 2D table one sub-table at a time. Other target
        /// types are ignored.
        /// </summary>
        private void ParamValidation_DependencyItem(object destData, FileBusinessData businessData, ParamDependencyItem dependencyItem)
        {
            if (destData is ParamInformation)
            {
                ParamInformation destParam = destData as ParamInformation;
                this.ValidationParamSource(destParam, businessData, dependencyItem);
            }
            else if (destData is TableInformation)
            {
                TableInformation destTable = destData as TableInformation;
                this.ValidationTableSource(destTable, businessData, dependencyItem);
            }
            else if (destData is Table2DInformation)
            {
                Table2DInformation destTable2D = destData as Table2DInformation;
                this.ValidationTable2DSource(destTable2D, businessData, dependencyItem);
            }
        }

        private void ValidationTable2DSource(Table2DInformation table2D, FileBusinessData businessData, ParamDependencyItem dependencyItem)
        {
            if (dependencyItem == null)
                return;
            foreach (var tmpTableInfo in table2D.TablesData)
            {
                this.ValidationTableSource(tmpTableInfo, businessData, dependencyItem);
            }
        }

        /// <summary>
        /// Earlier NotFindSourceData errors are dropped first so only this run's result remains.
        /// The source is the plain table with the dependency's BlockId if there is one, otherwise
        /// the 2D table; if that is null too, no check runs and the param stays clear.
        /// </summary>
        private void ValidationParamSource(ParamInformation param, FileBusinessData businessData, ParamDependencyItem dependencyItem)
        {
            param.ValidationResult.ValidationErrors.RemoveWhere(x => x == DataValidationResultType.NotFindSourceData);
            Table2DInformation table2D = businessData.Table2DsData.FirstOrDefault(x => x.BlockId == dependencyItem.LinkSource.BlockId);
            TableInformation table = businessData.TablesData.FirstOrDefault(x => x.BlockId == dependencyItem.LinkSource.BlockId);
            if (table != null)
            {
                this.TableParam_Checkout(param, businessData, dependencyItem, table);
            }
            else
                this.TableParam_Checkout(param, businessData, dependencyItem, table2D);
        }

        /// <summary>
        /// If the dependency's ParamId is one of the table's attach params, only that value is
        /// checked; otherwise the param with that id is checked in every row.
        /// </summary>
        private void ValidationTableSource(TableInformation table, FileBusinessData businessData, ParamDependencyItem dependencyItem)
        {
            if (dependencyItem == null)
                return;

            Table2DInformation table2D = businessData.Table2DsData.FirstOrDefault(x => x.BlockId == dependencyItem.LinkSource.BlockId);
            TableInformation sourceTable = businessData.TablesData.FirstOrDefault(x => x.BlockId == dependencyItem.LinkSource.BlockId);
            // Attach params take precedence over row params with the same id.
            ParamInformation tableParam = table.AttachParamInformations.FirstOrDefault(p => p.Id == dependencyItem.ParamId);
            if (tableParam != null)
            {
                // Only earlier source-dependency errors are removed. Other error types are kept.
                tableParam.ValidationResult.ValidationErrors.RemoveWhere(x => x == DataValidationResultType.NotFindSourceData);
                if (sourceTable != null)
                {
                    this.TableParam_Checkout(tableParam, businessData, dependencyItem, sourceTable);
                }
                else
                    this.TableParam_Checkout(tableParam, businessData, dependencyItem, table2D);
            }
            else
            {
                foreach (var tmpTableGroupInfo in table.TableData)
                {
                    // Rows for which GetParamInformation returns null are skipped.
                    ParamInformation pb = tmpTableGroupInfo.GetParamInformation(dependencyItem.ParamId);
                    if (pb != null)
                    {
                        pb.ValidationResult.ValidationErrors.RemoveWhere(x => x == DataValidationResultType.NotFindSourceData);
                        if (sourceTable != null)
                        {
                            this.TableParam_Checkout(pb, businessData, dependencyItem, sourceTable);
                        }
                        else
                            this.TableParam_Checkout(pb, businessData, dependencyItem, table2D);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the check by ShowType: TableName needs a 2D source, while RowIndex and
        /// ParamValue need a plain table, so a source of the other kind reaches the check as null
        /// and no error is added. Other ShowType values do nothing.
        /// </summary>
        private void TableParam_Checkout(ParamInformation PendingPb, FileBusinessData businessData, ParamDependencyItem dependencyItem, object Sourceblock)
        {
            if (Sourceblock == null)
                return;

            TableInformation SourceTable = null;
            Table2DInformation Source2dTable = null;

            if (Sourceblock is TableInformation)
            {
                SourceTable = Sourceblock as TableInformation;
            }
            else if (Sourceblock is Table2DInformation)
            {
                Source2dTable = Sourceblock as Table2DInformation;
            }

            try
            {
                switch (dependencyItem.ShowData.ShowType)
                {
                    case ShowType.TableName:
                        this.CheckOut_tableName(PendingPb, businessData, dependencyItem, Source2dTable);
                        break;

                    case ShowType.RowIndex:
                        this.CheckOut_RowIndex(PendingPb, businessData, dependencyItem, SourceTable);
                        break;

                    case ShowType.ParamValue:
                        this.CheckOut_paramValue(PendingPb, businessData, dependencyItem, SourceTable);
                        break;
                }

            }
            catch (Exception ex)
            {
                // Any exception from a check is caught and only logged at debug level, so that
                // value gets no error from this run.
                Logger.Debug(string.Format("[{0}]", ex.InnerException));
            }
        }

        private void CheckOut_RowIndex(ParamInformation PendingPb, FileBusinessData businessData, ParamDependencyItem dependencyItem, TableInformation SourceTable)
        {
            if (dependencyItem == null || dependencyItem.LinkSource == null||dependencyItem.OrientateData==null)
            {
                return;
            }
            if (SourceTable == null)
            {
                return;
            }

            int rowIndex = 0;
            // A value that is not an integer cannot point at a row, so it is marked at once.
            if (!int.TryParse(PendingPb.Value, out rowIndex))
            {
                PendingPb.ValidationResult.ValidationErrors.Add(DataValidationResultType.NotFindSourceData);
                return;
            }

            // Valid range is StartIndex up to the row count when StartIndex is 1, otherwise up to
            // count minus 1. Example: 5 rows with StartIndex 1 allow 1 to 5; with StartIndex 0
            // they allow 0 to 4.
            int maxRowIndex = dependencyItem.OrientateData.StartIndex == 1 ? SourceTable.TableData.Count : SourceTable.TableData.Count - 1;
            if (rowIndex < dependencyItem.OrientateData.StartIndex || rowIndex > maxRowIndex)
            {
                PendingPb.ValidationResult.ValidationErrors.Add(DataValidationResultType.NotFindSourceData);
            }
        }

        /// <summary>
        /// Allowed values are each source row's value of the link param whose LinkIndex equals
        /// ShowData.LinkIndex, plus every extend value resolved through LanguagePackage.FindKey;
        /// any other value is marked.
        /// </summary>
        private void CheckOut_paramValue(ParamInformation PendingPb, FileBusinessData businessData, ParamDependencyItem dependencyItem, TableInformation table)
        {
            if (dependencyItem == null || dependencyItem.LinkSource == null || dependencyItem.LinkSource.LinkParams == null)
            {
                return;
            }
            if (table == null)
            {
                return;
            }

            List<string> Values = new List<string>();
            foreach (var tmpTableColInfo in table.TableData)
            {
                ParamInformation linkParam = tmpTableColInfo.GetParamInformation(dependencyItem.LinkSource.LinkParams.FirstOrDefault(x => x.LinkIndex == dependencyItem.ShowData.LinkIndex).ParamId);
                if (linkParam != null)
                {
                    Values.Add(linkParam.Value);
                }
            }

            if (dependencyItem.ExtendValues != null)
            {
                dependencyItem.ExtendValues.ForEach(x =>
                {
                    string UiValueKey = x.UIValueKey;
                    Values.Add(LanguagePackage.FindKey(UiValueKey));
                });
            }

            // Exact string comparison, so a source table with no rows and no extend values marks
            // every value.
            if (Values.Exists(x => x == PendingPb.Value) == false)
            {
                PendingPb.ValidationResult.ValidationErrors.Add(DataValidationResultType.NotFindSourceData);
            }
        }

        /// <summary>
        /// Allowed values are the names of all sub-tables, unfiltered, plus the resolved extend
        /// values; any other value is marked.
        /// </summary>
        private void CheckOut_tableName(ParamInformation PendingPb, FileBusinessData businessData, ParamDependencyItem dependencyItem, Table2DInformation table2D)
        {
            if (dependencyItem == null || dependencyItem.LinkSource == null)
            {
                return;
            }
            if (table2D == null)
            {
                return;
            }

            List<string> Values = new List<string>(table2D.TablesData.Select(u => u.Name));
            if (dependencyItem.ExtendValues != null)
            {
                foreach (var extendValue in dependencyItem.ExtendValues)
                {
                    string UiValueKey = extendValue.UIValueKey;
                    Values.Add(LanguagePackage.FindKey(UiValueKey));
                }
            }
            if (Values.Exists(x => x == PendingPb.Value) == false)
            {
                PendingPb.ValidationResult.ValidationErrors.Add(DataValidationResultType.NotFindSourceData);
            }
        }
    }
}
