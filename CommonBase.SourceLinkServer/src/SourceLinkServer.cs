/*
 * Builds the list of rows that may be added to a target table block whose row linkage to source
 * blocks is configured. GetAllCanAddRows looks up the block's link config and then collects
 * candidate rows in two ways. The first reads each configured source block, which may be
 * one-dimension rows, two-dimension tables or rows inside two-dimension subtables. It yields a
 * dictionary of per-parameter value lists plus a parallel list of source data codes, all indexed
 * by candidate row. The second reads the row extension collection. In both paths, candidates whose
 * orientation parameter values equal those of a row already in the target table are dropped, and
 * the survivors become new rows that carry a SourceDataCode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using CommonBase.CommonLib;
using CommonBase.LinkBase;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// Holds no fields of its own; every method works from its arguments and from config and
    /// template data fetched through InstanceBase&lt;...&gt;.Instance helpers.
    /// </summary>
    public class SourceLinkServer : InstanceBase<SourceLinkServer>
    {
        #region --- 按行联动获取可增加行 ---

        /// <summary>
        /// 按行联动获取可增加行
        /// </summary>
        /// <param name="template"></param>
        /// <param name="targetTable">增加数据前的数据</param>
        /// <returns></returns>
        public List<RowItemParam> GetAllCanAddRows(TemplateBase template, TableParam targetTable)
        {
            // Both arguments are needed: the template supplies the default row and the source
            // data, and the target table supplies the block id and the rows used for duplicate
            // checks.
            if (template == null || targetTable == null)
            {
                throw new ArgumentNullException("GetAllCanAddRows Argument null!");
            }

            // 配置模板，并获取当前BlockId对应的联动项
            var linkItem = InstanceBase<SourceLinkConfigHelper>.Instance.GetRowLinkItem(targetTable.BlockID);

            // A block with no row link config cannot produce rows, so it is reported as error
            // 1180162 rather than as an empty list.
            if (linkItem == null)
            {
                throw new ErrorCodeException(1180162, "GetAllCanAddRows NotFindLinkConfig ： " + targetTable.BlockID);
            }

            // 获取根据定为与映射配置，目标参数的值
            var paramValues = GetTargetParamValuesFromSource(template, linkItem, targetTable);

            // 根据行拓展，设置拓展行的行内容
            var extenRowsList = GetExtenRowsAfterFilterTagertTableRows(template, linkItem, targetTable);

            // Rows built from source blocks come first in the result and extension rows follow.
            // The extension path returns null when there is nothing to add, hence the null check.
            if (extenRowsList != null && extenRowsList.Any())
            {
                paramValues.AddRange(extenRowsList);
            }

            return paramValues;
        }

        /// <summary>
        /// 判断当前可块是否为源可联动
        /// </summary>
        /// <param name="blockId"></param>
        /// <returns></returns>
        public bool BlockIsSourceLink(int blockId)
        {
            // Uses the same config lookup as GetAllCanAddRows, so true means GetAllCanAddRows gets
            // past its config check for this block.
            var linkItem = InstanceBase<SourceLinkConfigHelper>.Instance.GetRowLinkItem(blockId);

            if (linkItem == null)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region --- 按行联动 ---

        /// <summary>
        /// 按行联动
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <param name="targetTable"></param>
        /// <returns></returns>
        private List<RowItemParam> GetTargetParamValuesFromSource(TemplateBase template, SourceLinkItem linkItem, TableParam targetTable)
        {
            // Orientation ids are the target parameters compared to detect duplicate rows; map ids
            // are the target parameters that receive copied values.
            var targetRowOrientateParamIds = InstanceBase<RowLinkItemHelper>.Instance.GetOrientateParamIdInTargetRow(template, linkItem);

            var targetRowMapParamIds = InstanceBase<RowLinkItemHelper>.Instance.GetMapParamIdInTargetRow(template, linkItem);

            // The link config is rejected when either id set is empty or when any id appears in
            // both sets.
            if (!targetRowOrientateParamIds.Any() || !targetRowMapParamIds.Any() || targetRowOrientateParamIds.Intersect(targetRowMapParamIds).ToList().Count > 0)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetAllCanAddRows");
            }

            // Rows from all source blocks accumulate here in source-block order.
            var returnList = new List<RowItemParam>();

            // 默认值行
            SourceRowItemParam defaultRowParam = InstanceBase<TemplateHelper>.Instance.GetTableDataTemplate(template, linkItem.BlockId.Value) as SourceRowItemParam;

            // A fresh code list for each source block keeps its indices aligned with the value
            // lists built for that block alone.
            foreach (var sourceBlock in linkItem.SourceBlocks)
            {
                var sourceDataCodeList = new List<long?>();

                // KEY：ParamID  VALUE： ParamValueList
                var paramValues = GetTargetParamValuesFromSource(template, linkItem, sourceBlock.BlockId, targetTable, ref sourceDataCodeList);

                // The inner overload returns null when the block type and orientation pair is not
                // one of its three handled combinations, so such a block adds no rows.
                if (paramValues != null && paramValues.Any())
                {
                    // 此处添加过滤目标参数表格已经配置的目标参数
                    // 过滤行定位期望的参数
                    paramValues = paramValues.Where(p => targetRowOrientateParamIds.Contains(p.Key) || targetRowMapParamIds.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value);

                    // The length of the first value list is used as the candidate row count; every
                    // list in the dictionary is expected to have that length.
                    if (paramValues.FirstOrDefault().Value.Any())
                    {
                        // 首先查看是否目标行块定位的只是包含那个块，如果是的需要根据当前增加的行向下平铺数据
                        InsertBlockOrientateValues(template, linkItem, sourceBlock.BlockId, paramValues, targetRowOrientateParamIds);

                        // 过滤源表格行内容，规则表格中已经存在的行值将被过滤
                        FilterRowInTagertTable(targetTable, paramValues, targetRowOrientateParamIds, sourceDataCodeList);

                        // Checked again because the duplicate filter may have removed every
                        // candidate.
                        if (paramValues.FirstOrDefault().Value.Any())
                        {
                            // 计算已有的行个数
                            var origCount = returnList.Count;

                            // Example: with 2 rows already returned for an earlier source block
                            // and 3 candidates here, rows 2, 3 and 4 are appended and filled from
                            // value indices 0, 1 and 2.
                            var addRowCount = paramValues.FirstOrDefault().Value.Count;

                            // 添加对应行数
                            for (int i = 0; i < addRowCount; i++)
                            {
                                // Each new row is built from the block's default row. Its Params
                                // follow defaultRowParam.Params, so one index found below
                                // addresses the same parameter in every new row.
                                returnList.Add(new SourceRowItemParam(defaultRowParam));
                            }

                            foreach (var item in paramValues)
                            {
                                // A parameter id with no match in the default row gives index -1,
                                // and its values are not written.
                                int sourceParamIndex = defaultRowParam.Params.IndexOf(defaultRowParam.Params.FirstOrDefault(p => p.Id == item.Key));

                                if (sourceParamIndex >= 0)
                                {
                                    for (int i = 0; i < addRowCount; i++)
                                    {
                                        var addRow = returnList[i + origCount] as SourceRowItemParam;

                                        // Value i and code i both belong to candidate i.
                                        // SourceDataCode is rewritten with the same code on each
                                        // pass of the parameter loop.
                                        addRow.Params[sourceParamIndex].SetRamValue(item.Value[i], false);

                                        addRow.SourceDataCode = sourceDataCodeList[i];
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return returnList;
        }

        /// <summary>
        /// 按行联动时，获取数据存放到行参数中
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <param name="sourceBlockId"></param>
        /// <param name="targetTable"></param>
        /// <returns></returns>
        private Dictionary<int, List<string>> GetTargetParamValuesFromSource(TemplateBase template, SourceLinkItem linkItem, int sourceBlockId, TableParam targetTable, ref List<long?> sourceDataCodes)
        {
            // Each source block must have an orientation type configured; it decides whether data
            // is read per row or per subtable.
            var orientateDataType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);

            if (!orientateDataType.HasValue)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetTargetParamValuesFromSource");
            }

            Dictionary<int, List<string>> returnDict = null;

            // The block type together with the orientation type selects one of three readers; all
            // of them append to sourceDataCodes in candidate order.
            var sourceBlockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(sourceBlockId);

            // 源为一维取数行
            if (BlockType.OneDimen == sourceBlockType && orientateDataType.Value == SourceOrientateDataType.Row)
            {
                var table = InstanceBase<TemplateHelper>.Instance.GetTable(template, sourceBlockId);

                if (table == null)
                {
                    throw new ErrorCodeException(1180161, "GetTargetParamValuesFromSource NotFindData! Source Block Id : " + sourceBlockId);
                }

                // A one-dimension block read by row: each valid row becomes one candidate.
                returnDict = GetTargetParamValuesFromOneDimenSourceRow(template, linkItem, table, targetTable, ref sourceDataCodes);
            }
            else if (BlockType.TwoDimen == sourceBlockType && orientateDataType.Value == SourceOrientateDataType.Table)   // 源为二维取数表格
            {
                var table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlockId);

                if (table2d == null)
                {
                    throw new ErrorCodeException(1180161, "GetTargetParamValuesFromSource NotFindData! Source Block Id : " + sourceBlockId);
                }

                // A two-dimension block read by table: each valid subtable becomes one candidate.
                returnDict = GetTargetParamValuesFromTwoDimenSourceTable(template, linkItem, table2d, targetTable, ref sourceDataCodes);
            }
            else if (BlockType.TwoDimen == sourceBlockType && orientateDataType.Value == SourceOrientateDataType.Row)    // 源为二维取数行
            {
                // A two-dimension block read by row: each row of each valid subtable becomes one
                // candidate, and no table null check is made on this path.
                returnDict = GetTargetParamValuesFromTwoDimenSourceRow(template, linkItem, sourceBlockId, targetTable, ref sourceDataCodes);
            }

            // Stays null when no branch matched, for example a one-dimension block configured with
            // Table orientation.
            return returnDict;
        }

        /// <summary>
        /// 按行联动时，处理源为一维取数行
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <param name="sourceTable">源：一维取数行</param>
        /// <param name="targetTable">目标：取数行</param>
        /// <returns></returns>
        private Dictionary<int, List<string>> GetTargetParamValuesFromOneDimenSourceRow(TemplateBase template, SourceLinkItem linkItem, TableParam sourceTable, TableParam targetTable, ref List<long?> sourceDataCodes)
        {
            // Takes the first row orientation item and all data map items that reference this
            // source block.
            var sourceOrientateItem = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceTable.BlockID));

            var sourceMapItem = linkItem.DataMapItems.Where(p => p.GetMapBlockItems().Exists(q => q.BlockId == sourceTable.BlockID));

            // Missing orientation or an empty map item sequence is a configuration error.
            if (sourceOrientateItem == null || sourceMapItem == null || !sourceMapItem.Any())
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetTargetParamValuesFromOneDimenSourceRow");
            }

            // 存放 目标参数ID 对应 目标参数值列表
            var paramValueDict = new Dictionary<int, List<string>>();

            // 获取一维取数行源中满足过滤规则的行
            var validRows = InstanceBase<SourceLinkItemHelper>.Instance.GetOneDimenSourceRowsAfterFilter(template, linkItem, sourceTable, targetTable);

            #region --- 企业联动时，可能需要用于匹配条件的表格中行内容 ---

            // Wraps the table with only its filtered rows, so orientation and map items read
            // values from those rows alone.
            var sourceRowCollect = new RowCollection(sourceTable, validRows);

            #endregion

            // Merges orientation values by target parameter id. A repeated id concatenates its
            // lists.
            foreach (var orientateParamValue in sourceOrientateItem.GetAllOrientateParamValues(sourceRowCollect))
            {
                if (paramValueDict.ContainsKey(orientateParamValue.Key))
                {
                    paramValueDict[orientateParamValue.Key].AddRange(orientateParamValue.Value);
                }
                else
                {
                    paramValueDict.Add(orientateParamValue.Key, orientateParamValue.Value);
                }
            }

            // Several map items that write the same target id have their values concatenated in
            // map item order.
            foreach (var mapItem in sourceMapItem)
            {
                foreach (var mapParamValue in mapItem.GetAllMapParamValues(sourceRowCollect))
                {
                    if (paramValueDict.ContainsKey(mapParamValue.Key))
                    {
                        paramValueDict[mapParamValue.Key].AddRange(mapParamValue.Value);
                    }
                    else
                    {
                        paramValueDict.Add(mapParamValue.Key, mapParamValue.Value);
                    }
                }
            }

            // Adds one code per valid row in validRows order. The row index is the row's position
            // in the full sourceTable.RowParams, and the table index is null.
            foreach (var item in validRows)
            {
                var rowIndex = sourceTable.RowParams.IndexOf(item);

                sourceDataCodes.Add(InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(sourceTable.BlockID, null, rowIndex, true));
            }

            return paramValueDict;
        }

        /// <summary>
        /// 按行联动时，处理源为二维取数表格
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <param name="sourceTable2d"></param>
        /// <param name="targetTable"></param>
        /// <returns></returns>
        private Dictionary<int, List<string>> GetTargetParamValuesFromTwoDimenSourceTable(TemplateBase template, SourceLinkItem linkItem, Table2dParam sourceTable2d, TableParam targetTable, ref List<long?> sourceDataCodes)
        {
            // Same steps as the one-dimension reader, but matched through TableOrientateItems,
            // since the candidates here are whole subtables.
            var sourceOrientateItem = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceTable2d.BlockID));

            var sourceMapItem = linkItem.DataMapItems.Where(p => p.GetMapBlockItems().Exists(q => q.BlockId == sourceTable2d.BlockID));

            if (sourceOrientateItem == null || sourceMapItem == null || !sourceMapItem.Any())
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetTargetParamValuesFromTwoDimenSourceTable");
            }

            // 存放 目标参数ID 对应 目标参数值列表
            var paramValueDict = new Dictionary<int, List<string>>();

            // 获取二维取数表源中满足过滤规则的表格
            var validTable = InstanceBase<SourceLinkItemHelper>.Instance.GetTwoDimenSourceTablesAfterFilter(template, linkItem, sourceTable2d, targetTable);

            #region --- 企业联动时，可能需要用于匹配条件的表格中行内容 ---

            // Wraps the two-dimension block with only its filtered subtables.
            var sourceTableCollect = new TableCollection(sourceTable2d, validTable);

            #endregion

            foreach (var orientateParamValue in sourceOrientateItem.GetAllOrientateParamValues(sourceTableCollect))
            {
                if (paramValueDict.ContainsKey(orientateParamValue.Key))
                {
                    paramValueDict[orientateParamValue.Key].AddRange(orientateParamValue.Value);
                }
                else
                {
                    paramValueDict.Add(orientateParamValue.Key, orientateParamValue.Value);
                }
            }

            foreach (var mapItem in sourceMapItem)
            {
                foreach (var mapParamValue in mapItem.GetAllMapParamValues(sourceTableCollect))
                {
                    if (paramValueDict.ContainsKey(mapParamValue.Key))
                    {
                        paramValueDict[mapParamValue.Key].AddRange(mapParamValue.Value);
                    }
                    else
                    {
                        paramValueDict.Add(mapParamValue.Key, mapParamValue.Value);
                    }
                }
            }

            // Adds one code per valid subtable. The table index is its position in the full
            // TableParams, and the row index is null.
            foreach (var item in validTable)
            {
                var tableIndex = sourceTable2d.TableParams.IndexOf(item);

                sourceDataCodes.Add(InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(sourceTable2d.BlockID, tableIndex, null, true));
            }

            return paramValueDict;
        }

        /// <summary>
        /// Reads the rows of every filtered subtable through the one-dimension reader. Each row
        /// also receives the table orientation values of the subtable it came from, and its code is
        /// stamped with that subtable's index.
        /// </summary>
        private Dictionary<int, List<string>> GetTargetParamValuesFromTwoDimenSourceRow(TemplateBase template, SourceLinkItem linkItem, int sourceBlockId, TableParam targetTable, ref List<long?> sourceDataCodes)
        {
            var sourceOrientateItem = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));

            var sourceMapItem = linkItem.DataMapItems.Where(p => p.GetMapBlockItems().Exists(q => q.BlockId == sourceBlockId));

            if (sourceOrientateItem == null || sourceMapItem == null || !sourceMapItem.Any())
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetTargetParamValuesFromTwoDimenSourceRow");
            }

            // 存放 目标参数ID 对应 目标参数值列表
            var paramValueDict = new Dictionary<int, List<string>>();

            var table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlockId);

            // 获取二维取数行源中子表，满足过滤规则的子表
            var validTable = InstanceBase<SourceLinkItemHelper>.Instance.GetTwoDimenSourceTablesAfterFilter(template, linkItem, table2d, targetTable);

            #region --- 企业联动时，可能需要用于匹配条件的表格中行内容 ---

            var sourceTableCollect = new TableCollection(table2d, validTable);

            #endregion

            // Table orientation values are read once for all filtered subtables. The value at
            // position tableIndex is taken as the one for subtable tableIndex.
            var orientateParamValueDict = sourceOrientateItem.GetAllOrientateParamValues(sourceTableCollect);

            for (int tableIndex = 0; tableIndex < validTable.Count; tableIndex++)
            {
                // 每个子表需要记录索引
                var item = validTable[tableIndex];

                // Marks where this subtable's codes start, so only they are stamped with
                // tableIndex below.
                var codeStart = sourceDataCodes.Count;

                // Appends one code per valid row of this subtable and returns that subtable's row
                // values.
                var tempParamValueDict = GetTargetParamValuesFromOneDimenSourceRow(template, linkItem, item, targetTable, ref sourceDataCodes);

                foreach (var orientateParamValue in orientateParamValueDict)
                {
                    // tempCount is the number of rows this subtable produced.
                    var tempCount = tempParamValueDict.FirstOrDefault().Value.Count;

                    var tempParamValue = orientateParamValue.Value.ElementAtOrDefault(tableIndex);

                    var tempValues = new List<string>();

                    // Example: a subtable that yields 2 rows, with table orientation value X,
                    // gives [X, X], so both rows carry their subtable's value.
                    int index = tempCount;

                    while (index-- > 0)
                    {
                        tempValues.Add(tempParamValue);
                    }

                    if (paramValueDict.ContainsKey(orientateParamValue.Key))
                    {
                        paramValueDict[orientateParamValue.Key].AddRange(tempValues);
                    }
                    else
                    {
                        paramValueDict.Add(orientateParamValue.Key, tempValues);
                    }
                }

                // The row values are appended after the table values for this subtable. Both keep
                // the same row order across subtables.
                foreach (var orientateParamValue in tempParamValueDict)
                {
                    if (paramValueDict.ContainsKey(orientateParamValue.Key))
                    {
                        paramValueDict[orientateParamValue.Key].AddRange(orientateParamValue.Value);
                    }
                    else
                    {
                        paramValueDict.Add(orientateParamValue.Key, orientateParamValue.Value);
                    }
                }

                // SetTableIndex returns the new code, so it is written back in place.
                for (var codeIndex = codeStart; codeIndex < sourceDataCodes.Count; codeIndex++)
                {
                    // Only codes appended for this subtable are rewritten, and null codes are left
                    // as they are.
                    if (sourceDataCodes[codeIndex].HasValue)
                    {
                        sourceDataCodes[codeIndex] = InstanceBase<SourceDataCodeHelper>.Instance.SetTableIndex(sourceDataCodes[codeIndex].Value, tableIndex);
                    }
                }
            }

            return paramValueDict;
        }

        /// <summary>
        /// 根据源数据，向下铺满行定位
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <param name="blockId"></param>
        /// <param name="paramValues"></param>
        /// <param name="targetRowOrientateParamIds"></param>
        private void InsertBlockOrientateValues(TemplateBase template, SourceLinkItem linkItem, int blockId, IDictionary<int, List<string>> paramValues, IList<int> targetRowOrientateParamIds)
        {
            // Fills target orientation ids that the source block does not supply with block-level
            // orientation values, repeated for every candidate row.
            if (linkItem.BlockOrientate == null)
            {
                return;
            }

            // Only target orientation ids that the block orientation also covers are considered.
            var paramIds = targetRowOrientateParamIds.Intersect(linkItem.BlockOrientate.GetOrientateParamIds()).ToList();

            if (paramIds == null || !paramIds.Any())
            {
                return;
            }

            // 过滤排序：继续去除源中已有的参数
            paramIds = paramIds.Where(p => !paramValues.ContainsKey(p)).ToList();

            // Nothing is left to fill when the source data already supplies every such id.
            if (!paramIds.Any())
            {
                return;
            }

            // Every filled list must match the candidate row count taken from the first list.
            int rowCount = paramValues.FirstOrDefault().Value.Count;

            // Block orientation values are requested for this one block only.
            var blockOrientateParamValues = linkItem.BlockOrientate.GetAllOrientateParamValues(new List<int> { blockId });

            // 过滤出需要的参数
            blockOrientateParamValues = blockOrientateParamValues.Where(p => paramIds.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value);

            // 重置数据
            foreach (var item in blockOrientateParamValues)
            {
                int count = rowCount;

                var headerValue = item.Value.FirstOrDefault();

                // (count -= 1) > 0 runs rowCount - 1 times, so one block value becomes rowCount
                // copies: rowCount 3 and [A] give [A, A, A].
                while ((count -= 1) > 0)
                {
                    item.Value.Add(headerValue);
                }
            }

            // 添加进paramValues
            foreach (var item in blockOrientateParamValues)
            {
                // Each key here was limited above to ids not yet in paramValues.
                if (paramValues.ContainsKey(item.Key))
                {
                    paramValues[item.Key].AddRange(item.Value);
                }
                else
                {
                    paramValues.Add(item.Key, item.Value);
                }
            }
        }

        /// <summary>
        /// 根据配置，从目标表格中过滤已增加的行
        /// </summary>
        /// <param name="table">目标表格</param>
        /// <param name="paramValues"></param>
        /// <param name="targetRowOrientateParamIds"></param>
        private void FilterRowInTagertTable(TableParam table, IDictionary<int, List<string>> paramValues, IList<int> targetRowOrientateParamIds, List<long?> sourceDataCodes)
        {
            // 首先判断是否有正常的行
            if (!table.RowParams.Any())
            {
                // With no existing rows there is nothing to compare against, and every candidate
                // is kept.
                return;
            }

            // Distinct ids avoid a duplicate-key exception from rowParamValueDict.Add below.
            targetRowOrientateParamIds = targetRowOrientateParamIds.Distinct().ToList();

            // 找出在增加的行中存在的定位参数
            var mapParams = targetRowOrientateParamIds.Where(p => paramValues.ContainsKey(p));

            // Each existing row is checked against all remaining candidates, so a candidate is
            // removed if it matches any existing row.
            foreach (var row in table.RowParams)
            {
                var rowParamValueDict = new Dictionary<int, string>();

                foreach (var p in mapParams)
                {
                    var param = row.GetParamByParamId(p);

                    if (param == null)
                    {
                        // An existing row that lacks an orientation parameter is reported as error
                        // 1180161.
                        throw new ErrorCodeException(1180161, "FilterTagertTableRows NotFindData! Param ID : " + p);
                    }

                    rowParamValueDict.Add(p, param.Value);
                }

                // Candidate count comes from the first value list. It shrinks as candidates are
                // removed.
                var addingDict = paramValues.FirstOrDefault();

                List<string> stringValues = addingDict.Value;

                int i = 0;

                while (i < stringValues.Count)
                {
                    // The flag becomes true at the first orientation value that differs, and
                    // candidate i is kept. When every compared value matches, the flag stays false
                    // and candidate i is removed.
                    bool isSame = false;

                    foreach (var p in rowParamValueDict)
                    {
                        if (p.Value != paramValues[p.Key][i])
                        {
                            isSame = true;
                            break;
                        }
                    }

                    if (isSame)
                    {
                        i++;
                    }
                    else
                    {
                        // Index i is removed from every list and from the codes, which keeps them
                        // aligned. i does not advance, because the next candidate shifts into i.
                        // Example: an existing row (A,1) and candidates [(A,1),(B,2)] leave
                        // [(B,2)].
                        foreach (var item in paramValues)
                        {
                            item.Value.RemoveAt(i);
                        }

                        sourceDataCodes.RemoveAt(i);
                    }
                }
            }
        }

        #endregion

        #region --- 新增行 限制联动处理 ---

        /// <summary>
        /// 利用行拓展新增行进行联动时，获取行拓展数据
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <param name="targetTable"></param>
        /// <returns></returns>
        private List<RowItemParam> GetExtenRowsAfterFilterTagertTableRows(TemplateBase template, SourceLinkItem linkItem, TableParam targetTable)
        {
            // Orientation ids are needed to compare extension rows with existing rows, so an empty
            // set is a configuration error.
            var targetRowOrientateParamIds = InstanceBase<RowLinkItemHelper>.Instance.GetOrientateParamIdInTargetRow(template, linkItem);

            if (!targetRowOrientateParamIds.Any())
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetAllCanAddRows");
            }

            // 获取行拓展数据
            var collection = InstanceBase<SourceLinkItemHelper>.Instance.GetExtendDataCollection(template, linkItem, true, targetTable);

            // A null collection means no extension rows, and the caller then adds nothing.
            if (collection == null)
            {
                return null;
            }

            // Only a row-typed collection can supply rows for this table.
            if (collection.DataType != CollectionDataType.Row)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetExtenRowsAfterFilterTagertTableRows");
            }

            var rowCollection = collection as RowCollection;

            if (rowCollection == null || !rowCollection.Rows.Any())
            {
                return null;
            }

            // 原表格没有数据，则不做比对
            if (!targetTable.RowParams.Any())
            {
                // An empty target table cannot hold duplicates, so the rows are returned as they
                // are. This skips both the filter and the code assignment below.
                return rowCollection.Rows;
            }

            // Removes duplicates in place, so rowCollection.Rows now holds only new rows.
            FilterExtendRowInTagertTable(targetTable, rowCollection.Rows, targetRowOrientateParamIds);

            // 设置数据检索条件
            foreach (var row in rowCollection.Rows)
            {
                var param = (row as SourceRowItemParam).SourceDataCode;

                // A code is computed only for rows that do not already carry one.
                if (param == null)
                {
                    (row as SourceRowItemParam).SourceDataCode = param = InstanceBase<RowLinkItemHelper>.Instance.GetSourceDataCode(template, linkItem, targetTable, row);
                }
            }

            return rowCollection.Rows;
        }

        /// <summary>
        /// 从行拓展产生的数据中，过滤表格中已有的数据
        /// </summary>
        /// <param name="targetTable"></param>
        /// <param name="extenRows"></param>
        /// <param name="targetRowOrientateParamIds"></param>
        private void FilterExtendRowInTagertTable(TableParam targetTable, List<RowItemParam> extenRows, IList<int> targetRowOrientateParamIds)
        {
            // Removes, in place, every extension row whose orientation values all equal those of
            // some existing target row.
            int i = 0;

            while (i < extenRows.Count)
            {
                var row = extenRows[i];

                var rowParamValueDict = new Dictionary<int, string>();

                foreach (var p in targetRowOrientateParamIds)
                {
                    var param = row.GetParamByParamId(p);

                    if (param == null)
                    {
                        // An extension row missing an orientation parameter is reported as error
                        // 1180161.
                        throw new ErrorCodeException(1180161, "FilterTagertTableRows NotFindData! Param ID : " + p);
                    }

                    rowParamValueDict.Add(p, param.Value);
                }

                var isSame = false;

                foreach (var tmpRow in targetTable.RowParams)
                {
                    // Assumes the existing row matches until one orientation value differs, using
                    // ordinal string comparison.
                    isSame = true;

                    foreach (var p in targetRowOrientateParamIds)
                    {
                        if (tmpRow.GetParamByParamId(p).Value != rowParamValueDict[p])
                        {
                            isSame = false;

                            break;
                        }
                    }

                    if (isSame)
                    {
                        // One matching existing row is enough to mark the extension row as a
                        // duplicate.
                        break;
                    }
                }

                // 如果已经存在，则表明需要去掉此行
                if (isSame)
                {
                    // i does not advance after a removal, because the next row shifts into
                    // position i.
                    extenRows.RemoveAt(i);
                }
                else    // 不存在，则查看下一行
                {
                    i++;
                }
            }
        }

        #endregion
    }
}
