/*
 * Checks whether values in a file's business data point at something that exists in a linked
 * source block, and marks each one that does not with ParamDependency_Pending.
 * ValidationDataSource routes the work on the kind of dependency configuration. A
 * TableDependencyItem builds a set of composite source keys from the linked table or 2D table: a
 * table part, a row index and column values, joined with "-" after include/exclude filtering. It
 * then checks each destination row's own composite key against that set. A ParamDependencyItem
 * first clears any earlier pending error, then checks a single value against the source's table
 * names, its row-index range or one of its columns. Filter keys and extra values go through
 * LanguagePackage.FindKey before the exact string comparisons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;

namespace WELRITO.DataValidationService
{
    internal class DataSourceValidationBase
    {
        public int? ParamId { get; set; }
        public int? BlockId { get; set; }
        /// <summary>
        /// Routes the check on the runtime type of sourceConfig, and the callee then routes on the
        /// type of targetData; a config of any other type does nothing.
        /// </summary>
        public virtual void ValidationDataSource(FileBusinessData businessData, object targetData = null, object sourceConfig = null)
        {
            if (sourceConfig == null)
            {
                return;
            }
            if (sourceConfig is ParamDependencyItem)
            {
                ParamDependencyItem dependencyItem = sourceConfig as ParamDependencyItem;
                ParamValidation_DependencyItem(targetData, businessData, dependencyItem);
            }
            else if (sourceConfig is TableDependencyItem)
            {
                TableDependencyItem dependencyItem = sourceConfig as TableDependencyItem;
                Table_ValidationDependencyItem(targetData, businessData, dependencyItem);
            }
        }
        /// <summary>
        /// 进行Table>Table， TableStruct&Normal>Table的依赖检查
        /// </summary>
        /// <param name="destData"></param>
        /// <param name="businessData"></param>
        /// <param name="dependencyItem"></param>
        private void Table_ValidationDependencyItem(object destData, FileBusinessData businessData, TableDependencyItem dependencyItem)
        {
            // A plain table passes its rows directly; a destination of any other type is ignored.
            if (destData is TableInformation)
            {
                TableInformation dataTable = destData as TableInformation;
                ValidationTableSource(dataTable.TableData, businessData, dependencyItem);
            }
            else if (destData is Table2DInformation)
            {
                Table2DInformation dataTable = destData as Table2DInformation;
                // Rows of all sub-tables are merged into one list, so every row is checked against
                // one shared set of source keys; for example, sub-tables of 3 and 4 rows give 7
                // rows.
                List<ParamGroupInformation> destRows = dataTable.TablesData.SelectMany(p => p.TableData).ToList();
                ValidationTableSource(destRows, businessData, dependencyItem);
            }
        }

        /// <summary>
        /// 进行Table>Table，TableStruct&Normal>Table的依赖检查
        /// </summary>
        /// <param name="destRows"></param>
        /// <param name="businessData"></param>
        /// <param name="dependencyItem"></param>
        private void ValidationTableSource(List<ParamGroupInformation> destRows, FileBusinessData businessData, TableDependencyItem dependencyItem)
        {
            // With no rows or no business data nothing is marked.
            if (destRows == null || !destRows.Any() || businessData == null)
            {
                return;
            }
            // The source key set is built once, using the first destination row to decide which
            // dependency params (and so which link types and columns) form the keys, and that set
            // is reused for every row.
            var sourceDatasUidAfterFilter = GetSourceDatasUidAfterFilter(businessData, dependencyItem, destRows.FirstOrDefault());
            foreach (var row in destRows)
            {
                // A row whose key is not in the set gets a new pending ValidationItem; a matching
                // row gets nothing, and items already on a row are not removed here.
                if (!CanFindSourceData(row, dependencyItem, sourceDatasUidAfterFilter))
                {
                    var item = new ValidationItem();
                    item.Result = DataValidationResultType.ParamDependency_Pending;
                    row.ValidationItems.Add(item);
                }
            }
        }

        /// <summary>
        /// 获取指定的行是否可以为匹配到数据源中的任何一行
        /// </summary>
        /// <param name="destRow"></param>
        /// <param name="dependencyItem"></param>
        /// <param name="sourceDatasUid"></param>
        /// <returns></returns>
        private bool CanFindSourceData(ParamGroupInformation destRow, TableDependencyItem dependencyItem, List<string> sourceDatasUid)
        {
            // A row with no params counts as found, so it is never marked.
            if (destRow == null || destRow.ParamsData == null || !destRow.ParamsData.Any())
            {
                return true;
            }
            // An empty source key set means every row with params is marked.
            if (sourceDatasUid == null || !sourceDatasUid.Any())
            {
                return false;
            }
            if (dependencyItem == null || dependencyItem.DependencyParams == null || !dependencyItem.DependencyParams.Any())
            {
                return false;
            }
            //只有参数类型为Value的列，才参与Uid的组合，Table的相关属性列会自动排除
            var valueParams = dependencyItem.DependencyParams.Where(p => destRow.ParamsData.Exists(q => q.Id == p.ParamId)).ToList();
            // The key is built only from dependency params present in the row, in DependencyParams
            // order, joined with "-"; for example, values "3" and "X" give "3-X". It can match
            // only if that order lines up with the source-side order of table part, row index,
            // then row columns.
            var targetRowUid = string.Empty;
            for (var paramIndex = 0; paramIndex < valueParams.Count; paramIndex++)
            {
                var paramId = valueParams[paramIndex].ParamId;
                var paramUiTextValue = string.Empty;
                var paramInfo = destRow.ParamsData.FirstOrDefault(p => p.Id == paramId);
                if (paramInfo != null)
                {
                    paramUiTextValue = paramInfo.Value;
                }
                if (paramIndex != 0)
                {
                    targetRowUid += "-";
                }
                targetRowUid += paramUiTextValue;
            }
            // List.Contains here is an exact, case-sensitive string match against the collected
            // source keys.
            if (sourceDatasUid.Contains(targetRowUid))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 进行Row>Row，Row&Param>Row，Row&Attach>Row，Row&Group>Row的依赖项检查，
        ///无数据返回空
        /// </summary>
        /// <param name="businessData"></param>
        /// <param name="dependencyItem"></param>
        /// <param name="destRow"></param>
        /// <returns></returns>
        private List<string> GetSourceDatasUidAfterFilter(FileBusinessData businessData, TableDependencyItem dependencyItem, ParamGroupInformation destRow)
        {
            // Returns a list that is never null and holds the keys from every link source,
            // concatenated; an empty list makes every destination row with params fail.
            var targetDataUids = new List<string>();
            if (businessData == null || destRow == null || !destRow.ParamsData.Any())
            {
                return targetDataUids;
            }
            if (dependencyItem == null || dependencyItem.DependencyParams == null || !dependencyItem.DependencyParams.Any()
                || dependencyItem.LinkSources == null || !dependencyItem.LinkSources.Any())
            {
                return targetDataUids;
            }
            //获取dependencyType>PointValue的来源数据
            var valueDependencyParams = dependencyItem.DependencyParams.Where(p => destRow.ParamsData.Exists(q => q.Id == p.ParamId));
            // Only the first dependency param of each of the TableIndex, TableName and RowIndex
            // link types is used; the query is re-run for each FirstOrDefault.
            var linkIndexTableIndexDependency = valueDependencyParams.FirstOrDefault(p => p.LinkType == LinkType.TableIndex);
            var linkIndexTableNameDependency = valueDependencyParams.FirstOrDefault(p => p.LinkType == LinkType.TableName);
            var linkIndexRowIndexsDependency = valueDependencyParams.FirstOrDefault(p => p.LinkType == LinkType.RowIndex);

            // ParamValue dependency params are tied to a source's link params through a shared
            // LinkIndex, not through ParamId.
            var valueLinkIndexParamIds = valueDependencyParams.Where(p => p.LinkType == LinkType.ParamValue).ToList();
            foreach (var linkSource in dependencyItem.LinkSources)
            {
                var linkParamInfos = linkSource.LinkParams;
                // The link params of this source whose LinkIndex matches a ParamValue dependency
                // param; these supply the column values for both table-level and row-level key
                // parts.
                var cellValueLinkParams = linkParamInfos.Where(p => valueLinkIndexParamIds.Exists(q => q.LinkIndex == p.LinkIndex)).ToList();

                //获取分比块中被匹配的列的值
                var tableValuesDictionary = (Dictionary<int, string>)null;
                // Only one table-level part is built per source, with TableIndex taking precedence
                // over TableName, and TableName over attach-param values.
                if (linkIndexTableIndexDependency != null)//To_TableIndex
                {
                    tableValuesDictionary = GetTable2dTableIndexValues(businessData, linkSource, linkIndexTableIndexDependency);
                }
                else if (linkIndexTableNameDependency != null)//To_TableName
                {
                    tableValuesDictionary = GetTable2dTableNameValues(businessData, linkSource, linkIndexTableNameDependency);
                }
                else//To_TableParamValue
                {
                    // Only link params that ParamHelper reports as TableAttachParam feed the table
                    // part; when there are none, tableValuesDictionary stays null.
                    var cellTableValueLinkParamIds = cellValueLinkParams.Where(p => ParamHelper.Instance.GetParamType(p.ParamId) == ParamType.TableAttachParam).Select(p => p.ParamId).ToList();
                    if (cellTableValueLinkParamIds.Any())
                    {
                        tableValuesDictionary = GetTable2dParamValues(businessData, linkSource, cellTableValueLinkParamIds);
                    }
                }
                //获取Row被匹配列的值
                var rowValuesDictionary = (List<string>)null;//To_RowValue
                // Link params of type RowParam supply the row column values; their order follows
                // the source's LinkParams order.
                var rowLinkParams = cellValueLinkParams.Where(p => ParamHelper.Instance.GetParamType(p.ParamId) == ParamType.RowParam).ToList();
                var cellRowValueLinkParamIds = rowLinkParams.Select(p => p.ParamId).ToList();
                // Row keys are skipped only when a RowIndex dependency exists and no row-value
                // columns are linked; in every other case they are built.
                if (linkIndexRowIndexsDependency == null || cellRowValueLinkParamIds.Any())
                {
                    rowValuesDictionary = GetTableRowMixValues(businessData, linkSource, tableValuesDictionary, linkIndexRowIndexsDependency, cellRowValueLinkParamIds);
                }
                // GetTableRowMixValues never returns null, so whenever it ran its list wins, even
                // if empty; the table-level values are used only when the row step was skipped.
                if (rowValuesDictionary != null)
                {
                    targetDataUids.AddRange(rowValuesDictionary);//有Row的情况下，以Row的值为准
                }
                else if (tableValuesDictionary != null)
                {
                    targetDataUids.AddRange(tableValuesDictionary.Values);//无Row信息的情况下，以Table的值为准
                }
            }
            return targetDataUids;
        }

        /// <summary>
        /// 获取Table2D Table
        /// </summary>
        /// <param name="businessData"></param>
        /// <param name="linkSource"></param>
        /// <param name="dependencyParam"></param>
        /// <returns></returns>
        private Dictionary<int, string> GetTable2dTableIndexValues(FileBusinessData businessData, LinkSource linkSource, DependencyParam dependencyParam)
        {
            // Returns null when the source block is not a 2D table, and an empty dictionary when
            // nothing qualifies; keys are positions in TablesData and values are those positions
            // plus StartIndex.
            var table2dInfo = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == linkSource.BlockId);
            if (table2dInfo == null)
            {
                return null;
            }
            var valuesDictionary = new Dictionary<int, string>();
            if (!table2dInfo.TablesData.Any())
            {
                return valuesDictionary;
            }
            if (dependencyParam == null || dependencyParam.LinkType != LinkType.TableIndex)
            {
                return valuesDictionary;
            }
            //获取Table只有Normal的数据源Table
            var sourceTablesAfterFilter = GetSourceTablesAfterFilter(linkSource, businessData);
            // The filter returns the sub-tables that pass the link source's include/exclude
            // conditions.
            if (sourceTablesAfterFilter == null || !sourceTablesAfterFilter.Any())
            {
                return valuesDictionary;
            }
            // The position counts every sub-table, filtered or not; for example, with StartIndex 1
            // and only sub-tables 0 and 2 passing, the result is {0:"1", 2:"3"}.
            for (var curTableIndex = 0; curTableIndex < table2dInfo.TablesData.Count; curTableIndex++)
            {
                var curTable = table2dInfo.TablesData[curTableIndex];
                if (sourceTablesAfterFilter.Contains(curTable))
                {
                    valuesDictionary.Add(curTableIndex, (curTableIndex + dependencyParam.StartIndex).ToString());
                }
            }
            return valuesDictionary;
        }
        /// <summary>
        /// 获取指定Table2D中Table的Name集合
        /// </summary>
        /// <param name="businessData"></param>
        /// <param name="linkSource"></param>
        /// <param name="dependencyParam"></param>
        /// <returns></returns>
        private Dictionary<int, string> GetTable2dTableNameValues(FileBusinessData businessData, LinkSource linkSource, DependencyParam dependencyParam)
        {
            // Same lookup and filtering as the TableIndex variant; only the stored value differs.
            var table2dInfo = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == linkSource.BlockId);
            if (table2dInfo == null)
            {
                return null;
            }
            var valuesDictionary = new Dictionary<int, string>();
            if (!table2dInfo.TablesData.Any())
            {
                return valuesDictionary;
            }
            if (dependencyParam == null || LinkType.TableName != dependencyParam.LinkType)
            {
                return valuesDictionary;
            }
            //获取Table只有Normal的数据源Table
            var sourceTablesAfterFilter = GetSourceTablesAfterFilter(linkSource, businessData);
            if (sourceTablesAfterFilter == null || !sourceTablesAfterFilter.Any())
            {
                return valuesDictionary;
            }
            for (var curTableIndex = 0; curTableIndex < table2dInfo.TablesData.Count; curTableIndex++)
            {
                var curTable = table2dInfo.TablesData[curTableIndex];
                if (sourceTablesAfterFilter.Contains(curTable))
                {
                    // The sub-table's Name becomes the table-level key part, keyed by its position
                    // among all sub-tables.
                    valuesDictionary.Add(curTableIndex, curTable.Name);
                }
            }
            return valuesDictionary;
        }
        /// <summary>
        /// 获取指定Table2D中Table的值集合
        /// 过滤到无数据返回Null
        /// </summary>
        /// <param name="businessData"></param>
        /// <param name="linkSource"></param>
        /// <param name="paramIds"></param>
        /// <returns></returns>
        private Dictionary<int, string> GetTable2dParamValues(FileBusinessData businessData, LinkSource linkSource, List<int> paramIds)
        {
            // Returns null without a 2D source block; otherwise maps each surviving sub-table's
            // position to its attach-param values joined with "-".
            var table2dInfo = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == linkSource.BlockId);
            if (table2dInfo == null)
            {
                return null;
            }
            var valuesDictionary = new Dictionary<int, string>();
            if (!table2dInfo.TablesData.Any())
            {
                return valuesDictionary;
            }
            if (paramIds == null || !paramIds.Any())
            {
                return valuesDictionary;
            }
            //获取Table只有Normal的数据源Table
            var sourceTablesAfterFilter = GetSourceTablesAfterFilter(linkSource, businessData);
            if (sourceTablesAfterFilter == null || !sourceTablesAfterFilter.Any())
            {
                return valuesDictionary;
            }
            for (var defTableIndex = 0; defTableIndex < table2dInfo.TablesData.Count; defTableIndex++)
            {
                var curDataTableInfo = table2dInfo.TablesData[defTableIndex];
                if (sourceTablesAfterFilter.Contains(curDataTableInfo))
                {
                    var uiValue = string.Empty;
                    // Values follow paramIds order, and a missing attach param still adds an empty
                    // segment; for example, ids [5, 7] with 7 absent give "v5-".
                    for (var paramIndex = 0; paramIndex < paramIds.Count; paramIndex++)
                    {
                        var paramId = paramIds[paramIndex];
                        var paramUiTextValue = string.Empty;
                        if (curDataTableInfo.AttachParamInformations != null)
                        {
                            var paramInfo = curDataTableInfo.AttachParamInformations.FirstOrDefault(p => p.Id == paramId);
                            if (paramInfo != null)
                            {
                                paramUiTextValue = paramInfo.Value;
                            }
                        }
                        if (paramIndex != 0)
                        {
                            uiValue += "-";
                        }
                        uiValue += paramUiTextValue;
                    }
                    valuesDictionary.Add(defTableIndex, uiValue);
                }
            }
            return valuesDictionary;
        }

        /// <summary>
        /// tableDataValues==null返回空，rowIndexsDependencyParam==null && tableParamValues==null返回tableDataValues 的Values集合
        /// </summary>
        /// <param name="businessData"></param>
        /// <param name="linkSource"></param>
        /// <param name="tableDataValues"></param>
        /// <param name="rowIndexsDependencyParam"></param>
        /// <param name="valueLinkParamIds"></param>
        /// <returns></returns>
        private List<string> GetTableRowMixValues(FileBusinessData businessData, LinkSource linkSource, Dictionary<int, string> tableDataValues, DependencyParam rowIndexsDependencyParam, List<int> valueLinkParamIds)
        {
            // The two lists run in parallel: each source table is paired with the header text that
            // prefixes its row keys.
            var sourceTables = new List<TableInformation>();
            var sourceTablesHeaderTexts = new List<string>();
            var tableInfo = businessData.TablesData.FirstOrDefault(p => p.BlockId == linkSource.BlockId);//Table
            var tableInfo2d = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == linkSource.BlockId);//Table2D
            // A plain table with the BlockId is preferred over a 2D one and gets a null header, so
            // its keys start with the row part.
            if (tableInfo != null)
            {
                sourceTables.Add(tableInfo);
                sourceTablesHeaderTexts.Add(null);
            }
            else if (tableInfo2d != null)
            {
                for (var curTable2DIndex = 0; curTable2DIndex < tableInfo2d.TablesData.Count; curTable2DIndex++)
                {
                    // A sub-table is used only if the table-level step kept its position, and that
                    // value becomes its header; when tableDataValues is null, a 2D source
                    // contributes no rows.
                    if (tableDataValues != null && tableDataValues.ContainsKey(curTable2DIndex))//格式条件过滤
                    {
                        sourceTables.Add(tableInfo2d.TablesData[curTable2DIndex]);
                        sourceTablesHeaderTexts.Add(tableDataValues[curTable2DIndex]);
                    }
                }
            }
            var targetUids = new List<string>();
            for (var curTableIndex = 0; curTableIndex < sourceTables.Count; curTableIndex++)
            {
                var tableHeaderText = sourceTablesHeaderTexts[curTableIndex];
                // Keys from every selected table are appended in table order.
                var curTableUids = GetRowMixValues(sourceTables[curTableIndex], linkSource, rowIndexsDependencyParam, valueLinkParamIds, tableHeaderText);
                targetUids.AddRange(curTableUids);
            }
            return targetUids;
        }
        /// <summary>
        /// tableInformation==null或者无数据情况下返回空
        /// </summary>
        /// <param name="tableInfo"></param>
        /// <param name="linkSource"></param>
        /// <param name="rowIndexsDependencyParam"></param>
        /// <param name="valueLinkParamIds"></param>
        /// <param name="headerText"></param>
        /// <returns></returns>
        private List<string> GetRowMixValues(TableInformation tableInfo, LinkSource linkSource, DependencyParam rowIndexsDependencyParam, List<int> valueLinkParamIds, string headerText = null)
        {
            var targetValues = new List<string>();
            // A missing table, an empty table or no link source gives no keys.
            if (tableInfo == null || !tableInfo.TableData.Any() || linkSource == null)
            {
                return targetValues;
            }
            // Rows are filtered once, and both the row-index list and the cell-value list are
            // derived from this same filtered list in TableData order, so their entries line up by
            // position.
            var rowsAfterFilter = GetSourceRowsAfterFilter(linkSource, tableInfo);
            if (rowsAfterFilter == null || !rowsAfterFilter.Any())
            {
                return targetValues;
            }
            //获取Row被匹配列的值
            var rowIndexStrs = (List<string>)null;
            // The row-index part is computed only when a RowIndex dependency exists, and cell
            // values only when row columns are linked.
            if (rowIndexsDependencyParam != null)
            {
                rowIndexStrs = GetTableRowIndexValues(tableInfo, rowsAfterFilter, rowIndexsDependencyParam);
            }
            var cellValues = (List<string>)null;
            if (valueLinkParamIds != null && valueLinkParamIds.Any())
            {
                cellValues = GetTableParamValues(tableInfo, rowsAfterFilter, valueLinkParamIds);
            }
            for (var rowIndex = 0; rowIndex < rowsAfterFilter.Count; rowIndex++)
            {
                // The header starts the key, and later parts are prefixed with "-" only when the
                // key is non-null. For example, header "2", index "5" and cells "A-B" give
                // "2-5-A-B". With no header and no parts, a null entry is added.
                var uid = headerText;
                if (rowIndexStrs != null)
                {
                    uid += uid == null ? rowIndexStrs[rowIndex] : "-" + rowIndexStrs[rowIndex];
                }
                if (cellValues != null)
                {
                    uid += uid == null ? cellValues[rowIndex] : "-" + cellValues[rowIndex];
                }
                targetValues.Add(uid);
            }
            return targetValues;
        }

        /// <summary>
        /// 获取指定条件过滤后的Table中Row的Index/TableName/ParamValue集合
        /// </summary>
        /// <param name="tableInfo"></param>
        /// <param name="rowsAfterFilter"></param>
        /// <param name="dependencyParam"></param>
        /// <returns></returns>
        private List<string> GetTableRowIndexValues(TableInformation tableInfo, List<ParamGroupInformation> rowsAfterFilter, DependencyParam dependencyParam)
        {
            // Returns one string per filtered row, in TableData order; empty when the inputs are
            // empty or the param is not of type RowIndex.
            var valuesRet = new List<string>();
            if (tableInfo == null || !tableInfo.TableData.Any() || rowsAfterFilter == null || !rowsAfterFilter.Any())
            {
                return valuesRet;
            }
            if (dependencyParam == null || LinkType.RowIndex != dependencyParam.LinkType)
            {
                return valuesRet;
            }
            for (var rowIndex = 0; rowIndex < tableInfo.TableData.Count; rowIndex++)
            {
                if (rowsAfterFilter.Contains(tableInfo.TableData[rowIndex]))
                {
                    // The index is the row's position in the full table plus StartIndex, so
                    // filtered-out rows leave gaps: with row 1 of rows 0 to 2 removed and
                    // StartIndex 1, the values are "1" and "3".
                    valuesRet.Add((rowIndex + dependencyParam.StartIndex).ToString());
                }
            }
            return valuesRet;
        }
        /// <summary>
        /// 获取指定条件过滤后的Table中列的值集合
        /// </summary>
        /// <param name="tableInfo"></param>
        /// <param name="rowsAfterFilter"></param>
        /// <param name="paramIds"></param>
        /// <returns></returns>
        private List<string> GetTableParamValues(TableInformation tableInfo, List<ParamGroupInformation> rowsAfterFilter, List<int> paramIds)
        {
            // One joined string per filtered row, in TableData order, matching the row-index list
            // position by position.
            var valuesRet = new List<string>();
            if (tableInfo == null || !tableInfo.TableData.Any())
            {
                return valuesRet;
            }
            if (paramIds == null || !paramIds.Any())
            {
                return valuesRet;
            }
            foreach (var groupParamData in tableInfo.TableData)
            {
                if (rowsAfterFilter.Contains(groupParamData))
                {
                    // Values are joined with "-" in paramIds order; a missing param adds an empty
                    // segment.
                    var uiValue = string.Empty;
                    for (var paramIndex = 0; paramIndex < paramIds.Count; paramIndex++)
                    {
                        var paramId = paramIds[paramIndex];
                        var paramUiTextValue = string.Empty;
                        if (groupParamData.ParamsData != null)
                        {
                            var paramInfo = groupParamData.ParamsData.FirstOrDefault(p => p.Id == paramId);
                            if (paramInfo != null)
                            {
                                paramUiTextValue = paramInfo.Value;
                            }
                        }
                        if (paramIndex != 0)
                        {
                            uiValue += "-";
                        }
                        uiValue += paramUiTextValue;
                    }
                    valuesRet.Add(uiValue);
                }
            }
            return valuesRet;
        }

        /// <summary>
        /// tableInfo==null返回空，过滤到无数据返回空
        /// </summary>
        /// <param name="linkSource"></param>
        /// <param name="sourceTableInfo"></param>
        /// <returns></returns>
        private List<ParamGroupInformation> GetSourceRowsAfterFilter(LinkSource linkSource, TableInformation sourceTableInfo)
        {
            // Returns a new list, so filtering never changes the source table's own row list.
            var ret = new List<ParamGroupInformation>();
            if (linkSource == null || sourceTableInfo == null)
            {
                return ret;
            }
            ret.AddRange(sourceTableInfo.TableData);
            //进行条件过滤
            if (linkSource.LinkParams == null || !linkSource.LinkParams.Any())
            {
                return ret;
            }
            // Only link params with a FilterType and at least one filter key act as conditions.
            var conditionFilterParamItems = linkSource.LinkParams.Where(p => p.FilterType != null && p.FilterValueKeys != null && p.FilterValueKeys.Any());
            if (!conditionFilterParamItems.Any())
            {
                return ret;
            }
            foreach (var conditionParamItem in conditionFilterParamItems)
            {
                // A condition is skipped when no row in the table has its param; otherwise the
                // conditions are applied one after another, so a row must pass all of them.
                var allParams = sourceTableInfo.TableData.SelectMany(p => p.ParamsData).ToList();
                if (allParams == null || !allParams.Exists(p => conditionParamItem.ParamId == p.Id))
                {
                    continue;
                }
                FilterSourceRows(ret, conditionParamItem);
            }
            return ret;
        }

        /// <summary>
        /// 获取指定规则一步操作后的Table2D中Table集合
        /// </summary>
        /// <param name="linkSource"></param>
        /// <param name="businessData"></param>
        /// <returns></returns>
        private List<TableInformation> GetSourceTablesAfterFilter(LinkSource linkSource, FileBusinessData businessData)
        {
            // A 2D source gives its sub-tables after filtering; a plain table with the BlockId is
            // returned alone and unfiltered; no match gives an empty list.
            var ret = new List<TableInformation>();
            if (linkSource == null)
            {
                return ret;
            }
            var table2DInfo = businessData.Table2DsData.FirstOrDefault(x => x.BlockId == linkSource.BlockId);
            if (table2DInfo == null)
            {
                var table = businessData.TablesData.FirstOrDefault(x => x.BlockId == linkSource.BlockId);
                if (table == null)
                {
                    return ret;
                }
                ret.Add(table);
                return ret;
            }
            if (table2DInfo.TablesData == null)
            {
                return ret;
            }
            ret.AddRange(table2DInfo.TablesData);
            //进行条件过滤
            if (linkSource.LinkParams == null || !linkSource.LinkParams.Any())
            {
                return ret;
            }
            var conditionFilterParamItems = linkSource.LinkParams.Where(p => p.FilterType != null && p.FilterValueKeys != null && p.FilterValueKeys.Any());
            if (!conditionFilterParamItems.Any())
            {
                return ret;
            }
            foreach (var conditionParamItem in conditionFilterParamItems)
            {
                // Whether a condition applies is decided from the first sub-table's attach params
                // only.
                var allParams = table2DInfo.TablesData.FirstOrDefault().AttachParams.SelectMany(p => p.ParamsData).ToList();
                if (allParams == null || !allParams.Exists(p => conditionParamItem.ParamId == p.Id))
                {
                    continue;
                }
                FilterSourceTables(ret, conditionParamItem);
            }
            return ret;
        }
        private void FilterSourceRows(List<ParamGroupInformation> sourceRows, LinkParam filterParamItem)
        {
            // Removes rows in place; the index advances only when a row is kept, so no row is
            // skipped after a removal. Rows without the param are always kept.
            for (var i = 0; i < sourceRows.Count; )
            {
                var paramInfo = sourceRows[i].GetParamInformation(filterParamItem.ParamId);
                if (paramInfo == null)
                {
                    ++i;
                    continue;
                }
                // GetCollection keeps only rows whose value is in the set, OutCollection removes
                // them, and any other FilterType keeps every row.
                if (filterParamItem.FilterType == FilterType.GetCollection && filterParamItem.FilterType != null)
                {
                    if (!Is_InCollection(filterParamItem, paramInfo))
                    {
                        sourceRows.RemoveAt(i);
                        continue;
                    }
                }
                else if (FilterType.OutCollection == filterParamItem.FilterType && filterParamItem.FilterType != null)
                {
                    if (Is_InCollection(filterParamItem, paramInfo))
                    {
                        sourceRows.RemoveAt(i);
                        continue;
                    }
                }
                ++i;
            }
        }
        private void FilterSourceTables(List<TableInformation> sourceTables, LinkParam filterParamItem)
        {
            // Same in-place include/exclude rule as for rows, applied to a sub-table's flattened
            // attach params.
            for (var tableIndex = 0; tableIndex < sourceTables.Count; )
            {
                var attachParams = sourceTables[tableIndex].AttachParams.SelectMany(p => p.ParamsData).ToList();
                var attachParamInfo = attachParams.FirstOrDefault(p => p.Id == filterParamItem.ParamId);
                if (attachParamInfo == null)
                {
                    ++tableIndex;
                    continue;
                }
                if (filterParamItem.FilterType == FilterType.GetCollection && filterParamItem.FilterType != null)
                {
                    if (!Is_InCollection(filterParamItem, attachParamInfo))
                    {
                        sourceTables.RemoveAt(tableIndex);
                        continue;
                    }
                }
                else if (FilterType.OutCollection == filterParamItem.FilterType && filterParamItem.FilterType != null)
                {
                    if (Is_InCollection(filterParamItem, attachParamInfo))
                    {
                        sourceTables.RemoveAt(tableIndex);
                        continue;
                    }
                }
                ++tableIndex;
            }
        }
        private bool Is_InCollection(LinkParam filterParamItem, ParamInformation paramInfo)
        {
            List<string> uiValus = new List<string>();
            // Each filter key is translated through LanguagePackage before comparison, so the
            // filter compares against displayed text, not against the raw keys.
            filterParamItem.FilterValueKeys.ForEach(p =>
            {
                uiValus.Add(LanguagePackage.FindKey(p));
            });
            // Exact string match against the param's Value.
            if (uiValus.Contains(paramInfo.Value))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 进行Param>Param,Table>Param,Table2D>Param的依赖项检查
        /// </summary>
        /// <param name="destData">被依赖项，当前需要验证的项</param>
        /// <param name="businessData"></param>
        /// <param name="dependencyItem">依赖项</param>
        private void ParamValidation_DependencyItem(object destData, FileBusinessData businessData, ParamDependencyItem dependencyItem)
        {
            // Single params, plain tables and 2D tables are routed to their own checks; other
            // types are ignored.
            if (destData is ParamInformation)
            {
                var paramInfo = destData as ParamInformation;
                ValidationParamSource(paramInfo, businessData, dependencyItem);
            }
            else if (destData is TableInformation)//对于TableAttachParam和tableRowParam，会在此处进行主体分离
            {
                var tableInfo = destData as TableInformation;
                ValidationTableSource(tableInfo, businessData, dependencyItem);
            }
            else if (destData is Table2DInformation)
            {
                var table2dInfo = destData as Table2DInformation;
                ValidationTable2DSource(table2dInfo, businessData, dependencyItem);
            }
        }

        /// <summary>
        ///  Table主体的依赖检查
        /// </summary>
        /// <param name="table2D"></param>
        /// <param name="businessData"></param>
        /// <param name="dependencyItem"></param>
        private void ValidationTable2DSource(Table2DInformation table2D, FileBusinessData businessData, ParamDependencyItem dependencyItem)
        {
            if (dependencyItem == null)
            {
                return;
            }
            // Each sub-table is checked on its own against the same dependency item.
            foreach (var table in table2D.TablesData)
            {
                ValidationTableSource(table, businessData, dependencyItem);
            }

        }

        /// <summary>
        /// ParamInfo类型依赖数据源检查
        /// </summary>
        /// <param name="param"></param>
        /// <param name="businessData"></param>
        /// <param name="dependencyItem"></param>
        private void ValidationParamSource(ParamInformation param, FileBusinessData businessData, ParamDependencyItem dependencyItem)
        {
            // Earlier pending errors are cleared first, so the result reflects only the current
            // source data.
            param.ValidationResult.ValidationErrors.RemoveWhere(x => x == DataValidationResultType.ParamDependency_Pending);
            //获取数据源所在Block
            //检查依赖块
            var sourceBlock2D = businessData.Table2DsData.FirstOrDefault(x => x.BlockId == dependencyItem.LinkSource.BlockId);
            // A plain table with the BlockId is preferred; when neither kind exists, the checkout
            // returns early and the param is left without a pending error.
            var sourceBlockTable = businessData.TablesData.FirstOrDefault(x => x.BlockId == dependencyItem.LinkSource.BlockId);
            if (sourceBlockTable != null)
            {
                TableParam_Checkout(param, businessData, dependencyItem, sourceBlockTable);
            }
            else
            {
                TableParam_Checkout(param, businessData, dependencyItem, sourceBlock2D);
            }
        }
        /// <summary>
        /// TableInformation类型的依赖数据源检查
        /// </summary>
        /// <param name="table"></param>
        /// <param name="businessData"></param>
        /// <param name="dependencyItem"></param>
        private void ValidationTableSource(TableInformation table, FileBusinessData businessData, ParamDependencyItem dependencyItem)
        {
            if (dependencyItem == null)
            {
                return;
            }
            var sourceBlock2D = businessData.Table2DsData.FirstOrDefault(x => x.BlockId == dependencyItem.LinkSource.BlockId);
            var sourceBlockTable = businessData.TablesData.FirstOrDefault(x => x.BlockId == dependencyItem.LinkSource.BlockId);
            // If the dependency param is one of the table's attach params, only that value is
            // checked and the rows are skipped.
            var tableParamInfo = table.AttachParamInformations.FirstOrDefault(p => p.Id == dependencyItem.ParamId);
            if (tableParamInfo != null)//table 类型的依赖
            {
                // Only earlier dependency errors are removed before the check runs again. Other
                // error types are kept.
                tableParamInfo.ValidationResult.ValidationErrors.RemoveWhere(x => x == DataValidationResultType.ParamDependency_Pending);
                if (sourceBlockTable != null)
                {
                    TableParam_Checkout(tableParamInfo, businessData, dependencyItem, sourceBlockTable);
                }
                else
                {
                    TableParam_Checkout(tableParamInfo, businessData, dependencyItem, sourceBlock2D);
                }
                return;
            }
            // Otherwise every row holding the param is cleared and checked on its own.
            foreach (var row in table.TableData)
            {
                var paramInfo = row.GetParamInformation(dependencyItem.ParamId);
                if (paramInfo != null)
                {
                    paramInfo.ValidationResult.ValidationErrors.RemoveWhere(x => x == DataValidationResultType.ParamDependency_Pending);
                    if (sourceBlockTable != null)
                    {
                        TableParam_Checkout(paramInfo, businessData, dependencyItem, sourceBlockTable);
                    }
                    else
                    {
                        TableParam_Checkout(paramInfo, businessData, dependencyItem, sourceBlock2D);
                    }
                }
            }
            return;
        }
        /// <summary>
        /// 对于tbaleparam类型和rowparam类型不能进行依赖对象替换，被外部Table调用的依赖检查方法要调用该方法
        /// </summary>
        /// <param name="PendingPb"></param>
        private void TableParam_Checkout(ParamInformation PendingPb, FileBusinessData businessData, ParamDependencyItem dependencyItem, object Sourceblock)
        {
            if (Sourceblock == null)
            {
                return;
            }
            var table = (TableInformation)null;
            var table2D = (Table2DInformation)null;
            // Only one of table and table2D is set. TableName checks need a 2D source, while
            // RowIndex and ParamValue checks need a plain table, so a mismatched source makes the
            // check return without adding an error.
            if (Sourceblock is TableInformation)
            {
                table = Sourceblock as TableInformation;
            }
            else if (Sourceblock is Table2DInformation)
            {
                table2D = Sourceblock as Table2DInformation;
            }
            try
            {
                //进行值检查
                switch (dependencyItem.ShowData.ShowType)
                {
                    // Any other ShowType performs no check.
                    case ShowType.TableName:
                        {
                            CheckOut_tableName(PendingPb, businessData, dependencyItem, table2D);
                        }
                        break;
                    case ShowType.RowIndex:
                        {
                            CheckOut_RowIndex(PendingPb, businessData, dependencyItem, table);
                        }
                        break;
                    case ShowType.ParamValue:
                        {
                            CheckOut_paramValue(PendingPb, businessData, dependencyItem, table);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // A check that throws is only logged at debug level, so it adds no error and the
                // value stays unmarked.
                Logger.Debug(string.Format("[{0}]", ex.InnerException));

            }
        }

        private void CheckOut_RowIndex(ParamInformation PendingPb, FileBusinessData businessData, ParamDependencyItem dependencyItem, TableInformation SourceTable)
        {
            if (dependencyItem == null || dependencyItem.LinkSource == null || dependencyItem.OrientateData == null)
            {
                return;
            }
            if (SourceTable == null)
            {
                return;
            }
            var curIndex = 0;
            // A value that is not an integer is marked pending.
            if (!int.TryParse(PendingPb.Value, out curIndex))
            {
                PendingPb.ValidationResult.ValidationErrors.Add(DataValidationResultType.ParamDependency_Pending);
                return;
            }
            //  index是否超过最大行：排除Index<1的情况
            var maxRow = dependencyItem.OrientateData.StartIndex == 1 ? SourceTable.TableData.Count : SourceTable.TableData.Count - 1;
            // With StartIndex 1 and 5 rows the valid range is 1 to 5; with StartIndex 0 the
            // maximum is count - 1, so 0 to 4.
            if (curIndex < dependencyItem.OrientateData.StartIndex || curIndex > maxRow)
            {
                PendingPb.ValidationResult.ValidationErrors.Add(DataValidationResultType.ParamDependency_Pending);
                return;
            }
        }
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
            // Collects the linked column's value from every source row, without any filtering, and
            // adds the translated ExtendValues as further allowed values.
            var Values = new List<string>();
            foreach (var row in table.TableData)
            {
                // The source column is the link param whose LinkIndex equals ShowData.LinkIndex.
                var paramInfo = row.GetParamInformation(dependencyItem.LinkSource.LinkParams.FirstOrDefault(x => x.LinkIndex == dependencyItem.ShowData.LinkIndex).ParamId);
                if (paramInfo == null)
                {
                    continue;
                }
                Values.Add(paramInfo.Value);
            }
            if (dependencyItem.ExtendValues != null)
            {
                dependencyItem.ExtendValues.ForEach(x =>
                {
                    string Value = x.UIValueKey;
                    Values.Add(LanguagePackage.FindKey(Value));
                });
            }
            // The value must exactly equal one collected value, or it is marked pending.
            if (!Values.Exists(x => x == PendingPb.Value))
            {
                PendingPb.ValidationResult.ValidationErrors.Add(DataValidationResultType.ParamDependency_Pending);
            }
        }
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
            // The allowed values are the names of all sub-tables, without filtering, plus the
            // translated extra values.
            var Values = table2D.TablesData.Select(u => u.Name).ToList();
            // 配置的额外值需要调用翻译
            if (dependencyItem.ExtendValues != null)
            {
                foreach (var item in dependencyItem.ExtendValues)
                {
                    string Value = item.UIValueKey;
                    Values.Add(LanguagePackage.FindKey(Value));
                }
            }
            // An exact, case-sensitive match is required; an unmatched name is marked pending.
            if (!Values.Exists(x => x == PendingPb.Value))
            {
                PendingPb.ValidationResult.ValidationErrors.Add(DataValidationResultType.ParamDependency_Pending);
            }
        }
    }
}
