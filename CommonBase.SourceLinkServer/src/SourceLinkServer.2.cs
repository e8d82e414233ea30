/*
 * Builds the rows that can be added to a linked target table block. For each source block in the
 * block's link configuration, it reads orientation and mapped parameter values as column-wise
 * lists keyed by parameter id, along with a parallel list of source data codes. It then drops
 * candidates whose orientation values already appear in a target row and turns the rest into new
 * rows from the target's row template. Extra rows from the extended data collection are checked
 * against the target table the same way and appended after them. Configuration lookups and error
 * reporting go through helpers reached via InstanceBase<T>.Instance.
 */
using CommonBase.CommonLib;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;
using System.Collections.Generic;
using System.Linq;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 联动管理器
    /// </summary>
    public class SourceLinkServer : InstanceBase<SourceLinkServer>
    {
        #region 对外接口

        /// <summary>
        /// 对外接口 获取所有可以新增的行 包括表中原有可以按条件添加的行
        /// </summary>
        /// <param name="template"></param>
        /// <param name="targetTable"></param>
        /// <returns></returns>
        public List<RowItemParam> GetAllCanAddRows(TemplateBase template, TableParam targetTable)
        {
            if (template == null ||
                targetTable == null)
            {
                throw new System.ArgumentNullException("GetAllCanAddRows Argument null!");
            }

            // The target table's BlockID selects its link configuration. A block with no
            // configuration cannot be linked, so the call fails with an ErrorCodeException.
            var ptsjlj = InstanceBase<SourceLinkConfigHelper>.Instance.GetRowLinkItem(targetTable.BlockID);
            if (ptsjlj == null)
            {
                throw new ErrorCodeException(1180162, "GetAllCanAddRows NotFindLinkConfig ： " + targetTable.BlockID);
            }

            //获取根据定位关系对应的值
            var rtn = GetTargetParamValuesFromSource(template, ptsjlj, targetTable);

            //获取表中原有可以拷贝的值
            var rows = GetExtenRowsAfterFilterTagertTableRows(template, ptsjlj, targetTable);
            // The extend-row step returns null when it has nothing to add, so null and empty are
            // both skipped. Extend rows always go after every row built from source blocks.
            if (rows != null && rows.Any())
            {
                rtn.AddRange(rows);
            }

            return rtn;
        }

        /// <summary>
        /// 对外接口 判断对应的表块是否需要使用联动管理器
        /// </summary>
        /// <param name="blockId"></param>
        /// <returns></returns>
        public bool BlockIsSourceLink(int blockId)
        {
            // Only the presence of a link configuration for the block decides the answer; its
            // content is not examined here.
            var ptsjlj = InstanceBase<SourceLinkConfigHelper>.Instance.GetRowLinkItem(blockId);
            if (ptsjlj == null)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 获取定位关系对应的值
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <param name="targetTable"></param>
        /// <returns></returns>
        private List<RowItemParam> GetTargetParamValuesFromSource(TemplateBase template, SourceLinkItem linkItem, TableParam targetTable)
        {
            //获取目标表块中参数对应的定位参数列表
            var orientateIds = InstanceBase<RowLinkItemHelper>.Instance.GetOrientateParamIdInTargetRow(template, linkItem);

            //获取目标表块中参数对应的关联参数列表
            var mapIds = InstanceBase<RowLinkItemHelper>.Instance.GetMapParamIdInTargetRow(template, linkItem);

            //验证定位与关联参数ID 不能有交集 也不能为空
            if (!orientateIds.Any() ||
                !mapIds.Any() ||
                orientateIds.Intersect(mapIds).ToList().Count > 0)
            {
                // Rows need at least one orientation id to match on and at least one mapped id to
                // carry data, and no id may play both roles; otherwise the link configuration is
                // reported as an error.
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetAllCanAddRows");
            }

            var rtn = new List<RowItemParam>();
            // This is the target block's row template. Every new row is built from it, and each
            // value column is placed by finding its parameter id's position in Params.
            var myTemplate = InstanceBase<CommonBase.LinkBase.TemplateHelper>.Instance.GetTableDataTemplate(template, linkItem.BlockId.Value) as SourceRowItemParam;
            // Each source block is handled on its own: its values, codes and filtering do not
            // touch other blocks, and its rows are appended after those of earlier blocks.
            foreach (var block in linkItem.SourceBlocks)
            {
                // The value readers fill this with one code per candidate, in the same order as
                // the value lists. The target-table filter trims it in step with them, so position
                // i always pairs a code with the i-th value of every column.
                var sourceDataCodes = new List<long?>();

                //获取定位关系对应的值
                var values = GetTargetParamValuesFromSource(template, linkItem, block.BlockId, targetTable, ref sourceDataCodes);
                // A null or empty result, as for an unsupported axis and orientation combination,
                // skips the block without creating rows.
                if (values == null || !values.Any())
                {
                    continue;
                }

                // Columns other than the target row's orientation and mapped ids are dropped. The
                // first remaining column then serves as the row count, so all columns are expected
                // to have the same length.
                values = values.Where(p => orientateIds.Contains(p.Key) || mapIds.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value);

                //判断所有值的个数都为0 就直接退出 不操作
                if (!Enumerable.FirstOrDefault(values).Value.Any())
                {
                    continue;
                }

                // 插入表块方式对应的定位参数的值 定位参数不能包含在目标编程行内
                InsertBlockOrientateValues(template, linkItem, block.BlockId, values, orientateIds);

                //根据目标表块的行区域过虑
                FilterRowInTagertTable(targetTable, values, orientateIds, sourceDataCodes);

                //判断所有值的个数都为0 就直接退出 不操作
                if (!Enumerable.FirstOrDefault(values).Value.Any())
                {
                    // Filtering against the target table can remove every candidate, so the first
                    // column is checked again before any row is created for this block.
                    continue;
                }

                // Example: with 3 rows already in rtn and two candidates left, firstIndex is 3 and
                // rows 3 and 4 are created; candidate i is written to rtn[firstIndex + i].
                var firstIndex = rtn.Count;
                var newParamCount = Enumerable.FirstOrDefault(values).Value.Count;
                for (var i = 0; i < newParamCount; i++)
                {
                    rtn.Add(new SourceRowItemParam(myTemplate));
                }

                //赋值
                foreach (var param in values)
                {
                    // A parameter id the template lacks makes FirstOrDefault return null and
                    // IndexOf return -1, so that column is skipped.
                    var id = myTemplate.Params.IndexOf(myTemplate.Params.Where(p => p.Id == param.Key).FirstOrDefault());
                    if (id < 0)
                    {
                        continue;
                    }

                    for (var i = 0; i < newParamCount; i++)
                    {
                        var row = rtn[i + firstIndex] as SourceRowItemParam;
                        row.Params[id].SetRamValue(param.Value[i], false);
                        // The same code is written once for each matched column. A row therefore
                        // gets its SourceDataCode only when at least one column matched the
                        // template.
                        row.SourceDataCode = sourceDataCodes[i];
                    }
                }
            }

            return rtn;
        }

        /// <summary>
        /// 获取定位/关联参数对应的值
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <param name="sourceBlockId"></param>
        /// <param name="targetTable"></param>
        /// <param name="sourceDataCodes"></param>
        /// <returns></returns>
        private Dictionary<int, List<string>> GetTargetParamValuesFromSource(TemplateBase template, SourceLinkItem linkItem, int sourceBlockId, TableParam targetTable, ref List<long?> sourceDataCodes)
        {
            // The orientation type configured for this source block, together with the block's
            // axis type, picks one of three readers. A missing type is a configuration error.
            var orientatetype = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
            if (!orientatetype.HasValue)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetTargetParamValuesFromSource");
            }

            //轴类型
            var blockType = InstanceBase<CommonBase.LinkBase.TemplateHelper>.Instance.GetBlockType(sourceBlockId);

            Dictionary<int, List<string>> rtn = null;

            //一维轴 行形式存储
            if (blockType == CommonBase.LinkBase.BlockType.OneDimensionAxis && orientatetype.Value == SourceOrientateDataType.Param)
            {
                var sourceBlock = InstanceBase<CommonBase.LinkBase.TemplateHelper>.Instance.GetTable(template, sourceBlockId);
                if (sourceBlock == null)
                {
                    throw new ErrorCodeException(1180161, "GetTargetParamValuesFromSource NotFindData! Source Block Id : " + sourceBlockId);
                }

                rtn = GetTargetParamValuesFromOneDimenSourceRow(template, linkItem, sourceBlock, targetTable, ref sourceDataCodes);
            }
            //二维轴 表形式存储
            else if (blockType == CommonBase.LinkBase.BlockType.TwoDimensionAxis && orientatetype.Value == SourceOrientateDataType.Table)
            {
                var sourceBlock2d = InstanceBase<CommonBase.LinkBase.TemplateHelper>.Instance.GetTable2d(template, sourceBlockId);
                if (sourceBlock2d == null)
                {
                    throw new ErrorCodeException(1180161, "GetTargetParamValuesFromSource NotFindData! Source Block Id : " + sourceBlockId);
                }

                rtn = GetTargetParamValuesFromTwoDimenSourceTable(template, linkItem, sourceBlock2d, targetTable, ref sourceDataCodes);
            }
            //二维轴 行列形式存储
            else if (blockType == CommonBase.LinkBase.BlockType.TwoDimensionAxis && orientatetype.Value == SourceOrientateDataType.Param)
            {
                rtn = GetTargetParamValuesFromTwoDimenSourceRow(template, linkItem, sourceBlockId, targetTable, ref sourceDataCodes);
            }

            // Any other combination of axis type and orientation type leaves rtn null, which the
            // caller treats as a block with nothing to add.
            return rtn;
        }

        /// <summary>
        /// 通过一维轴作为定位轴时 获取定位/关联参数对应的值
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <param name="sourceTable"></param>
        /// <param name="targetTable"></param>
        /// <param name="sourceDataCodes"></param>
        /// <returns></returns>
        private Dictionary<int, List<string>> GetTargetParamValuesFromOneDimenSourceRow(TemplateBase template, SourceLinkItem linkItem, TableParam sourceTable, TableParam targetTable, ref List<long?> sourceDataCodes)
        {
            // Only the first row-orientation item naming this source block is used, while every
            // data-map item naming it contributes columns.
            var orientate = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceTable.BlockID));
            var maps = linkItem.DataMapItems.Where(p => p.GetMapBlockItems().Exists(q => q.BlockId == sourceTable.BlockID));
            if (orientate == null || maps == null || !maps.Any())
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetTargetParamValuesFromOneDimenSourceRow");
            }

            var rtn = new Dictionary<int, List<string>>();
            //获取一维轴作为定位轴时编程行数据集
            var datas = InstanceBase<SourceLinkItemHelper>.Instance.GetOneDimenSourceRowsAfterFilter(template, linkItem, sourceTable, targetTable, null);
            // Orientation and map items read their values from the filtered rows wrapped together
            // with their table.
            var rows = new RowCollection(sourceTable, datas);

            //根据定位轴的定位方式获取根据定位轴得到的值
            var orientateValues = orientate.GetAllOrientateParamValues(rows);
            // Results are merged by parameter id; an id returned again has its values appended to
            // the existing list.
            foreach (var values in orientateValues)
            {
                if (rtn.ContainsKey(values.Key))
                {
                    rtn[values.Key].AddRange(values.Value);
                }
                else
                {
                    rtn.Add(values.Key, values.Value);
                }
            }

            //根据定位轴的关联方式获取根据定位轴得到的值
            foreach (var map in maps)
            {
                var mapValues = map.GetAllMapParamValues(rows);
                foreach (var values in mapValues)
                {
                    if (rtn.ContainsKey(values.Key))
                    {
                        rtn[values.Key].AddRange(values.Value);
                    }
                    else
                    {
                        rtn.Add(values.Key, values.Value);
                    }
                }
            }

            foreach (var row in datas)
            {
                // The row's position in the full, unfiltered RowParams list is used, so the code
                // points at the actual source row rather than at its place among the filtered
                // rows. The table-index argument stays null; the two-dimension row reader sets it
                // when it calls this method for one of its tables.
                var orientatessss = sourceTable.RowParams.IndexOf(row);
                sourceDataCodes.Add(InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(sourceTable.BlockID, null, orientatessss, true));
            }

            return rtn;
        }

        /// <summary>
        /// 通过二维轴作为定位轴时 获取定位/关联参数对应的值
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <param name="sourceTable2d"></param>
        /// <param name="targetTable"></param>
        /// <param name="sourceDataCodes"></param>
        /// <returns></returns>
        private Dictionary<int, List<string>> GetTargetParamValuesFromTwoDimenSourceTable(TemplateBase template, SourceLinkItem linkItem, Table2dParam sourceTable2d, TableParam targetTable, ref List<long?> sourceDataCodes)
        {
            // The flow matches the row reader, but runs over the filtered tables of a
            // two-dimension block using its table-orientation items, with one code per filtered
            // table.
            var orientate = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceTable2d.BlockID));
            var maps = linkItem.DataMapItems.Where(p => p.GetMapBlockItems().Exists(q => q.BlockId == sourceTable2d.BlockID));
            if (orientate == null || maps == null || !maps.Any())
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetTargetParamValuesFromTwoDimenSourceTable");
            }

            var rtn = new Dictionary<int, List<string>>();
            //获取二维轴作为定位轴时编程表集合
            var datas = InstanceBase<SourceLinkItemHelper>.Instance.GetTwoDimenSourceTablesAfterFilter(template, linkItem, sourceTable2d, targetTable, null);
            var tables = new TableCollection(sourceTable2d, datas);

            //根据定位轴的定位方式获取根据定位轴得到的值
            var orientateValues = orientate.GetAllOrientateParamValues(tables);
            foreach (var values in orientateValues)
            {
                if (rtn.ContainsKey(values.Key))
                {
                    rtn[values.Key].AddRange(values.Value);
                }
                else
                {
                    rtn.Add(values.Key, values.Value);
                }
            }

            //根据定位轴的关联方式获取根据定位轴得到的值
            foreach (var map in maps)
            {
                var mapValues = map.GetAllMapParamValues(tables);
                foreach (var values in mapValues)
                {
                    if (rtn.ContainsKey(values.Key))
                    {
                        rtn[values.Key].AddRange(values.Value);
                    }
                    else
                    {
                        rtn.Add(values.Key, values.Value);
                    }
                }
            }

            foreach (var table in datas)
            {
                // Each code records the table's position in the full TableParams list, with the
                // row index left null.
                var orientatessss = sourceTable2d.TableParams.IndexOf(table);
                sourceDataCodes.Add(InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(sourceTable2d.BlockID, orientatessss, null, true));
            }

            return rtn;
        }

        /// <summary>
        /// 通过二维轴作为非定位轴时 获取定位/关联参数对应的值
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <param name="sourceBlockId"></param>
        /// <param name="targetTable"></param>
        /// <param name="sourceDataCodes"></param>
        /// <returns></returns>
        private Dictionary<int, List<string>> GetTargetParamValuesFromTwoDimenSourceRow(TemplateBase template, SourceLinkItem linkItem, int sourceBlockId, TableParam targetTable, ref List<long?> sourceDataCodes)
        {
            // Orientation values come from the table-orientation item over the filtered tables and
            // are taken by table index i. Mapped values come from the rows inside each table via
            // the one-dimension reader.
            var orientate = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            var maps = linkItem.DataMapItems.Where(p => p.GetMapBlockItems().Exists(q => q.BlockId == sourceBlockId));
            if (orientate == null || maps == null || !maps.Any())
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetTargetParamValuesFromTwoDimenSourceRow");
            }

            var rtn = new Dictionary<int, List<string>>();
            //获取二维轴作为定位轴时编程表集合
            var sourceTable = InstanceBase<CommonBase.LinkBase.TemplateHelper>.Instance.GetTable2d(template, sourceBlockId);
            var datas = InstanceBase<SourceLinkItemHelper>.Instance.GetTwoDimenSourceTablesAfterFilter(template, linkItem, sourceTable, targetTable, null);
            var tables = new TableCollection(sourceTable, datas);

            //根据定位轴的定位方式获取根据定位轴得到的值
            var orientateValues = orientate.GetAllOrientateParamValues(tables);

            // Example: two filtered tables with 3 and 2 rows and orientation column 5 holding [A,
            // B] give rtn[5] = [A, A, A, B, B]. The map columns of both tables are concatenated,
            // codes 0 to 2 get table index 0, and codes 3 to 4 get table index 1.
            for (var i = 0; i < datas.Count; i++)
            {
                var table = datas[i];
                var codeStart = sourceDataCodes.Count;
                // Passing the sub-table to the row reader makes it append this table's row codes
                // to sourceDataCodes, starting at codeStart.
                var maprtn = GetTargetParamValuesFromOneDimenSourceRow(template, linkItem, table, targetTable, ref sourceDataCodes);

                foreach (var orientateValue in orientateValues)
                {
                    // count is the row count of this sub-table; maprtn must be non-empty or
                    // FirstOrDefault yields a default pair and .Value is null.
                    var count = Enumerable.FirstOrDefault(maprtn).Value.Count;
                    // If the orientation list has fewer than i + 1 entries, the default null is
                    // repeated for this table's rows.
                    var newValue = Enumerable.ElementAtOrDefault(orientateValue.Value, i);
                    // For the i-th source table its own orientation value is repeated once per
                    // row of that table, in a new list so the shared list is not changed.
                    var repeated = Enumerable.Repeat(newValue as string, count).ToList();

                    if (rtn.ContainsKey(orientateValue.Key))
                    {
                        rtn[orientateValue.Key].AddRange(repeated);
                    }
                    else
                    {
                        rtn.Add(orientateValue.Key, repeated);
                    }
                }

                foreach (var values in maprtn)
                {
                    if (rtn.ContainsKey(values.Key))
                    {
                        rtn[values.Key].AddRange(values.Value);
                    }
                    else
                    {
                        rtn.Add(values.Key, values.Value);
                    }
                }

                // Only the codes added for this table are given table index i; SetTableIndex
                // returns the new code, so it is written back in place.
                for (var j = codeStart; j < sourceDataCodes.Count; j++)
                {
                    // Null codes are left as they are; only codes with a value receive the table
                    // index.
                    if (sourceDataCodes[j].HasValue)
                    {
                        sourceDataCodes[j] = InstanceBase<SourceDataCodeHelper>.Instance.SetTableIndex(sourceDataCodes[j].Value, i);
                    }
                }
            }

            return rtn;
        }

        /// <summary>
        /// 插入表块方式对应的定位参数的值 定位参数不能包含在目标编程行内
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <param name="blockId"></param>
        /// <param name="paramValues"></param>
        /// <param name="targetRowOrientateParamIds"></param>
        private void InsertBlockOrientateValues(TemplateBase template, SourceLinkItem linkItem, int blockId, IDictionary<int, List<string>> paramValues, IList<int> targetRowOrientateParamIds)
        {
            // Block-level orientation is optional; without it the columns are left unchanged.
            if (linkItem.BlockOrientate == null)
            {
                return;
            }

            //定位参数集合 去除已经添加的定位参数
            var paramIds = targetRowOrientateParamIds.Intersect(linkItem.BlockOrientate.GetOrientateParamIds())
                                                     .ToList().Where(p => !paramValues.ContainsKey(p))
                                                     .ToList();
            // Only target-row orientation ids that the block orientation supplies and that have no
            // column yet are filled. When every such id already has a column, nothing is added.
            if (paramIds == null ||
                !paramIds.Any())
            {
                return;
            }

            //得到新增的参数值的行数
            var blockLineCount = Enumerable.FirstOrDefault(paramValues).Value.Count;

            //得到表块方式定位块要额外添加的参数值
            var values = linkItem.BlockOrientate.GetAllOrientateParamValues(new List<int> { blockId });
            // Block orientation values are read for this single block and narrowed to the ids
            // still missing.
            values = values.Where(p => paramIds.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value);

            foreach (var value in values)
            {
                // The loop appends blockLineCount - 1 copies of the first value, so a list that
                // starts with one entry ends as long as the other columns. Example: blockLineCount
                // 3 and [X] give [X, X, X]; a count of 1 appends nothing.
                var currentBlockLineCount = blockLineCount;
                var newValue = Enumerable.FirstOrDefault(value.Value);
                while ((currentBlockLineCount = (currentBlockLineCount - 1)) > 0)
                {
                    value.Value.Add(newValue as string);
                }
            }

            //将定位块要额外添加的参数值添加至结果集
            foreach (var value in values)
            {
                // Because paramIds excludes ids already present, these values arrive as new
                // columns aligned with the existing ones.
                if (paramValues.ContainsKey(value.Key))
                {
                    paramValues[value.Key].AddRange(value.Value);
                }
                else
                {
                    paramValues.Add(value.Key, value.Value);
                }
            }
        }

        /// <summary>
        /// 根据目标表块的行区域过虑 去处已经设计过但是不符合行区域的参数值
        /// </summary>
        /// <param name="table"></param>
        /// <param name="paramValues"></param>
        /// <param name="targetRowOrientateParamIds"></param>
        /// <param name="sourceDataCodes"></param>
        private void FilterRowInTagertTable(TableParam table, IDictionary<int, List<string>> paramValues, IList<int> targetRowOrientateParamIds, List<long?> sourceDataCodes)
        {
            //目标编程块中不存在任何数据
            if (!table.RowParams.Any())
            {
                // With no target rows there is nothing to compare, so all candidates and their
                // codes are kept.
                return;
            }

            //因为参数可能会相同 但数据轴及轴点不同 这种情况需要剔除 所以需要进行监测
            targetRowOrientateParamIds = targetRowOrientateParamIds.Distinct().ToList();

            //目标编程块中不存在的参数
            var notExitsRowParamIds = targetRowOrientateParamIds.Where(p => paramValues.ContainsKey(p));

            //对目标编程块中的每一行 进行其定位参数的数据验证 查找其是否已经存在于
            foreach (var row in table.RowParams)
            {
                // For each existing target row, its value for every orientation id that has a
                // candidate column is collected. A target row lacking such a parameter raises an
                // ErrorCodeException.
                var rowOrientateValues = new Dictionary<int, string>();
                foreach (var id in notExitsRowParamIds)
                {
                    var param = row.GetParamByParamId(id);
                    if (param == null)
                    {
                        throw new ErrorCodeException(1180161, "FilterTagertTableRows NotFindData! Param ID : " + id);
                    }

                    rowOrientateValues.Add(id, param.Value);
                }

                //检测 如果设计数据存在于目标表 则需要剔除
                var paramValuesRowCount = Enumerable.FirstOrDefault(paramValues).Value;
                // paramValuesRowCount is the first column's list itself, so its Count shrinks as
                // positions are removed and the loop bound follows. i advances only when a
                // position is kept.
                for (var i = 0; i < paramValuesRowCount.Count;)
                {
                    var isFind = false;
                    foreach (var rowOrientate in rowOrientateValues)
                    {
                        // isFind turns true on the first differing value. A candidate is therefore
                        // removed only when all its compared orientation values equal this target
                        // row's values, compared as strings.
                        if (rowOrientate.Value != paramValues[rowOrientate.Key][i])
                        {
                            isFind = true;
                            break;
                        }
                    }

                    if (isFind)
                    {
                        i++;
                    }
                    else
                    {
                        // Removing position i from every column and from sourceDataCodes keeps
                        // them aligned. Example: column 10 = [a, b, c] and a target row with 10 =
                        // b leaves [a, c] and drops the second code.
                        foreach (var values in paramValues)
                        {
                            values.Value.RemoveAt(i);
                        }
                        sourceDataCodes.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// 获取TagertTable中可以补充拷贝的行集合
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <param name="targetTable"></param>
        /// <returns></returns>
        private List<RowItemParam> GetExtenRowsAfterFilterTagertTableRows(TemplateBase template, SourceLinkItem linkItem, TableParam targetTable)
        {
            var orientateIds = InstanceBase<RowLinkItemHelper>.Instance.GetOrientateParamIdInTargetRow(template, linkItem);
            // Extend rows are compared with the target table by these orientation ids, so an empty
            // list is a configuration error.
            if (!orientateIds.Any())
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetAllCanAddRows");
            }

            //获取目标轴 无复制项目时 可补充差值行 类型行存储
            var data = InstanceBase<SourceLinkItemHelper>.Instance.GetExtendDataCollection(template, linkItem, true, targetTable, null);
            // Null means there is no extend data; GetAllCanAddRows accepts null and adds nothing.
            if (data == null)
            {
                return null;
            }

            // Only row-shaped extend data can become target rows; any other collection type is
            // reported as a configuration error.
            if (data.DataType != CollectionDataType.Row)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetExtenRowsAfterFilterTagertTableRows");
            }

            var rows = data as RowCollection;
            if (rows == null || !rows.Rows.Any())
            {
                return null;
            }

            if (!targetTable.RowParams.Any())
            {
                // With an empty target table there is nothing to compare against, so every extend
                // row is offered.
                return rows.Rows;
            }

            // Rows already present in the target table are removed in place from rows.Rows, which
            // is also the list returned.
            FilterExtendRowInTagertTable(targetTable, rows.Rows, orientateIds);

            //!!!关键注释 这块很绕 没办法直接在这联动设计中进行存储 只能等到后面的表格存储阶段进行添加
            foreach (var row in rows.Rows)
            {
                var rowDataCode = (row as SourceRowItemParam).SourceDataCode;
                if (!rowDataCode.HasValue)
                    rowDataCode = InstanceBase<RowLinkItemHelper>.Instance.GetSourceDataCode(template, linkItem, targetTable, row);
            }
            return rows.Rows;
        }

        /// <summary>
        /// 属性描述:获取TagertTable中指定列参数的值
        /// </summary>
        /// <param name="targetTable">目标表格</param>
        /// <param name="extendRows">扩展行</param>
        /// <param name="targetRowOrientateParamIds">根据车辆抽取行的参数集合</param>
        private void FilterExtendRowInTagertTable(TableParam targetTable, List<RowItemParam> extendRows, IList<int> targetRowOrientateParamIds)
        {
            //对目标编程块中的每一行 进行其定位参数的数据验证 查找其是否已经存在于
            for (var j = 0; j < extendRows.Count;)
            {
                // j advances only when the row is kept, because RemoveAt shifts the next row into
                // slot j.
                var sourceRow = extendRows[j];
                //根据车辆抽取行的参数的值
                var rowSourceValues = new Dictionary<int, string>();
                // An extend row must carry every orientation id; a missing one raises an
                // ErrorCodeException.
                foreach (var id in targetRowOrientateParamIds)
                {
                    var param = sourceRow.GetParamByParamId(id);
                    if (param == null)
                    {
                        throw new ErrorCodeException(1180161, "FilterTagertTableRows NotFindData! Param ID : " + id);
                    }

                    rowSourceValues.Add(id, param.Value);
                }

                //检查目标表格行集合 看是否已经存在了
                var isExit = false;
                // isExit is reset for each target row and ends true only if some target row
                // matches all orientation values. The scan stops at the first such row.
                foreach (var row in targetTable.RowParams)
                {
                    isExit = true;
                    foreach (var id in targetRowOrientateParamIds)
                    {
                        var param = row.GetParamByParamId(id);
                        //如果在目标表格中有参数的值 跟源数据的某行不相等，则不剔除
                        if (param.Value != rowSourceValues[id])
                        {
                            isExit = false;
                            break;
                        }
                    }

                    if (isExit)
                    {
                        break;
                    }
                }

                // Example: with ids {10, 20}, an extend row (a, x) is removed when a target row
                // holds (a, x), while an extend row (a, y) is kept. With no target rows, isExit
                // stays false and every row is kept.
                if (isExit)
                {
                    extendRows.RemoveAt(j);
                }
                else
                {
                    j++;
                }
            }
        }
        #endregion
    }
}
