/*
 * Detects duplicate rows in tables and duplicate table names in 2-D blocks, recording each finding
 * as a validation item on the object checked. The virtual entry point dispatches on the target's
 * runtime type. A single table goes to the row check, and a 2-D block gets the name check first
 * and then a row check for each of its tables. The row check applies the unique parameter groups
 * that the row-add configuration lists for the table's block. It then applies each template
 * parameter marked for duplication checking that is not already in one of those groups. Both
 * comparisons sort the values and compare neighbours, so matching is exact and case-sensitive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.TableAddHandle;
using DotNet.Language;

namespace WELRITO.DataValidationService
{
    /// <summary>
    /// 重复性校验基础类
    /// </summary>
    internal class RepeatValidationBase
    {
        /// <summary>
        /// 重复性检验block的参数块Id
        /// </summary>
        public int? BlockId { get; set; }

        /// <summary>
        /// 检测表的行与行之间的重复性问题
        /// </summary>
        /// <param name="businessData">数据业务类</param>
        /// <param name="template">模板</param>
        /// <param name="destData">目标数据</param>
        public virtual void ValidationDataRepeat(FileBusinessData businessData, TemplateBase template, object destData)
        {
            // Nothing is checked without data or a target, and a target that is neither type is
            // ignored.
            if (businessData == null || destData == null)
                return;

            if (destData is TableInformation)
            {
                TableRowRepeat_Validation(destData as TableInformation, template);
                return;
            }
            if (destData is Table2DInformation)
            {
                var blockInfo = destData as Table2DInformation;
                TableNameRepeat_Validation(blockInfo);
                foreach (var tableInformation in blockInfo.TablesData)
                {
                    TableRowRepeat_Validation(tableInformation, template);
                }
            }
        }

        /// <summary>
        /// 检验表名重复
        /// </summary>
        protected void TableNameRepeat_Validation(Table2DInformation table2DInfo)
        {
            // A missing or empty list has no names to compare.
            if (table2DInfo == null || table2DInfo.TablesData == null || !table2DInfo.TablesData.Any())
            {
                return;
            }

            var tableNames = table2DInfo.TablesData.Select(p => p.Name).ToList();
            // Sorting puts equal names side by side, so comparing neighbours finds any duplicate.
            // Example: B, A, B sorts to A, B, B and matches at index 1.
            tableNames.Sort();
            for (int i = 0; i < tableNames.Count - 1; i++)
            {
                if (tableNames[i] == tableNames[i + 1])
                {
                    // Only one table-repeat item is added per call, however many names repeat, and
                    // items from earlier calls are not removed here.
                    var validationItem = new ValidationItem { Result = DataValidationResultType.TableDataRepeated };
                    table2DInfo.ValidationItems.Add(validationItem);
                    break; //找到一个重复项就不再继续寻找
                }
            }
        }

        /// <summary>
        /// 校验表的行与行之间是否存在重复 
        /// </summary>
        private void TableRowRepeat_Validation(TableInformation tableInfo, TemplateBase template)
        {
            if (tableInfo == null || tableInfo.TableData == null || !tableInfo.TableData.Any())
            {
                return;
            }

            // The custom add item for this table's block, if there is one, supplies groups of
            // parameters whose combined values must be unique per row.
            TableRowAddHandleConfig rowAddHandleConfig = SerializeRowAddHandleConfig.Instance.Config;
            CustomAddItem customAddItem = rowAddHandleConfig == null || rowAddHandleConfig.CustomAddItems == null
                ? null
                : rowAddHandleConfig.CustomAddItems.FirstOrDefault(i => i.BlockId == tableInfo.BlockId);
            if (customAddItem != null && customAddItem.UniqueGroups != null && customAddItem.UniqueGroups.Any())
            {
                foreach (var uniqueGroupItem in customAddItem.UniqueGroups)
                {
                    if (uniqueGroupItem != null && uniqueGroupItem.UniqueGroup.Any())
                    {
                        var paramIds = uniqueGroupItem.UniqueGroup.Select(p => p.Id).ToList();
                        // Every group that repeats adds its own row-repeat item, so two failing
                        // groups give two items, unlike the single-parameter loop below, which
                        // stops at the first.
                        if (RowsIsRepeated(tableInfo, paramIds))
                        {
                            var item = new ValidationItem();
                            item.Result = DataValidationResultType.RowDataRepeated;
                            tableInfo.ValidationItems.Add(item);
                        }
                    }
                }
            }

            // Definitions are looked up from the parameter ids of the first row only, and template
            // must not be null here.
            ICollection<ParamBase> paramBases =
                template.FindParamBase(tableInfo.TableData[0].ParamsData.Select(x => x.Id).ToList());
            if (paramBases == null || !paramBases.Any())
            {
                return;
            }
            List<int> uniqueParamIds = null;
            if (customAddItem != null && customAddItem.UniqueGroups != null && customAddItem.UniqueGroups.Any())
            {
                // Ids that belong to any unique group are skipped below, so a group member is not
                // judged alone. Example: with group {5, 6}, rows (a, x) and (a, y) differ as a
                // group, and the repeated a in parameter 5 is allowed.
                uniqueParamIds = customAddItem.UniqueGroups.SelectMany(p=>p.UniqueGroup.Select(q=>q.Id)).ToList();
            }
            foreach (var paramItem in paramBases)
            {
                // IsDuplication marks a parameter whose value must not repeat across rows.
                if (paramItem.IsDuplication)
                {
                    if (uniqueParamIds != null && uniqueParamIds.Contains(paramItem.Id))
                    {
                        continue;
                    }
                    if (RowsIsRepeated(tableInfo, paramItem.Id))
                    {
                        var item = new ValidationItem();
                        item.Result = DataValidationResultType.RowDataRepeated;
                        tableInfo.ValidationItems.Add(item);
                        break; //找到一个重复项就不再继续寻找
                    }
                }
            }
        }

        /// <summary>
        /// 是否是File Table在受限数据表中
        /// </summary>
        /// <param name="blockId"></param>
        /// <returns></returns>
        public bool IsFileTable_Restricted(int blockId)
        {
            // Returns true exactly when the row-add configuration holds a custom add item for this
            // block id. A missing configuration or an empty item list gives false.
            TableRowAddHandleConfig tableRowAddHandleConfig =
                SerializeRowAddHandleConfig.Instance.Config;
            if (tableRowAddHandleConfig == null || tableRowAddHandleConfig.CustomAddItems == null ||
                !tableRowAddHandleConfig.CustomAddItems.Any())
            {
                return false;
            }
            if (tableRowAddHandleConfig.CustomAddItems.Exists(i => i.BlockId == blockId))
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// 判断表的行与行之间是否存在重复
        /// </summary>
        /// <param name="tableInfo"></param>
        /// <param name="paramId"></param>
        /// <returns></returns>
        private bool RowsIsRepeated(TableInformation tableInfo, int paramId)
        {
            // An id of zero is treated as no parameter.
            if (tableInfo == null || tableInfo.TableData == null || !tableInfo.TableData.Any() || paramId == 0)
            {
                return false;
            }
            // Only the first row is tested for the parameter, so every later row must contain it
            // as well, because its value is read without a null check.
            if (!tableInfo.TableData[0].ParamsData.Exists(p => p.Id == paramId))
            {
                return false;
            }
            List<string> values = tableInfo.TableData.Select(p => p.ParamsData.FirstOrDefault(q => q.Id == paramId))
                .Select(p => p.Value).ToList();
            // After sorting, equal values are adjacent. Values that differ only in case are not
            // equal, so "Ab" and "ab" do not count as a repeat.
            values.Sort();
            for (int i = 0; i < values.Count - 1; i++)
            {
                //相关Bug1673 表中的名称区分大小写（TMO有区分，目前未确认其他项目是否有此特殊需要）
                if (values[i] == values[i + 1])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 判断表的行与行之间是否存在重复
        /// </summary>
        /// <param name="tableInfo"></param>
        /// <param name="paramIds"></param>
        /// <returns></returns>
        private bool RowsIsRepeated(TableInformation tableInfo, List<int> paramIds)
        {
            if (tableInfo == null || tableInfo.TableData == null || !tableInfo.TableData.Any() || paramIds == null ||
                !paramIds.Any())
            {
                return false;
            }

            // Every group id must appear in the first row; otherwise the whole group is not
            // checked.
            if (paramIds.Exists(p => !tableInfo.TableData[0].ParamsData.Exists(q => q.Id == p)))
            {
                return false;
            }
            var datas = new List<string>();
            foreach (var paramGroupInformation in tableInfo.TableData)
            {
                var itemValue = string.Empty;
                foreach (int paramId in paramIds)
                {
                    var paramInfomation = paramGroupInformation.ParamsData.FirstOrDefault(p => p.Id == paramId);
                    // Each row becomes one key built from every value, each prefixed by "@#", in
                    // group order. Example: values a and b give "@#a@#b".
                    itemValue = itemValue + "@#" + paramInfomation.Value;
                }
                datas.Add(itemValue);
            }

            // Sorting the keys and then comparing neighbours finds any two rows with equal keys.
            datas.Sort();
            for (int i = 0; i < datas.Count - 1; i++)
            {
                if (datas[i] == datas[i + 1])
                {
                    return true;
                }
            }
            return false;
        }
    }
}
