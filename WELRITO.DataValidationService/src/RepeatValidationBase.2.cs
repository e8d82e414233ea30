/*
 * Detects duplicate rows and duplicate sub-table names in table data and records them as
 * validation items on the table. ValidationDataRepeat dispatches on the runtime type of destData:
 * a plain table gets the row check, and a 2D table gets the name check and then the row check on
 * each of its sub tables. The row check first tests each unique group configured for the block in
 * the row-add config, then tests single parameters that the template flags IsDuplication and that
 * no group already covers. Duplicates are found by sorting the values and comparing neighbours,
 * since equal strings end up adjacent.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.TableAddHandle;
using WELRITO.Data.BusinessData;

namespace WELRITO.DataValidationService
{
    internal class RepeatValidationBase
    {
        /// <summary>
        /// Set by subclasses to the block they handle; the base methods here do not read it.
        /// </summary>
        public int? BlockId { get; set; }
        public virtual void ValidationDataRepeat(FileBusinessData businessData, TemplateBase template, object destData)
        {
            if (businessData == null || destData == null)
            {
                return;
            }

            if (destData is TableInformation)
            {
                TableRowRepeat_Validation(destData as TableInformation, template);
            }
            else if (destData is Table2DInformation)
            {
                var table2DInfo = destData as Table2DInformation;

                TableNameRepeat_Validation(table2DInfo);

                foreach (var tableInfo in table2DInfo.TablesData)
                {
                    TableRowRepeat_Validation(tableInfo, template);
                }
            }
        }
        protected void TableNameRepeat_Validation(Table2DInformation table2DInfo)
        {
            if (table2DInfo == null || table2DInfo.TablesData == null || !table2DInfo.TablesData.Any())
            {
                return;
            }

            List<string> paramValues = table2DInfo.TablesData.Select(p => p.Name).ToList();
            paramValues.Sort();

            // Sorting puts equal names side by side: names B, A, B sort to A, B, B, and the match
            // at positions 1 and 2 adds one TableNameRepeat item.
            for (int i = 0, count = paramValues.Count; i < count - 1; i++)
            {
                if (paramValues[i] == paramValues[i+1])
                {
                    var validationItem = new ValidationItem();
                    validationItem.Result = DataValidationResultType.TableNameRepeat;
                    table2DInfo.ValidationItems.Add(validationItem);
                    break;
                }
            }
        }

        private void TableRowRepeat_Validation(TableInformation tableInfo, TemplateBase template)
        {
            if (tableInfo == null || tableInfo.TableData == null || !tableInfo.TableData.Any())
            {
                return;
            }

            // 针对数据项组合去验证
            var config = SerializeRowAddHandleConfig.Instance.Config;
            // Only the first custom add item with this table's BlockId is used; without a config
            // or a match, only the template flag check below applies.
            var item = config == null || config.CustomAddItems == null ? null : config.CustomAddItems.FirstOrDefault(
                   i => i.BlockId == tableInfo.BlockId);
            if (item != null && item.UniqueGroups != null && item.UniqueGroups.Any())
            {
                foreach (var uniqueItem in item.UniqueGroups)
                {
                    if (uniqueItem != null && uniqueItem.UniqueGroup.Any())
                    {
                        List<int> needConsiderIds = uniqueItem.UniqueGroup.Select(p => p.Id).ToList();
                        // There is no break here, so each repeated group adds its own
                        // TableRowRepeat item.
                        if (RowsIsRepeated(tableInfo, needConsiderIds))
                        {
                            var validationItem = new ValidationItem();
                            validationItem.Result = DataValidationResultType.TableRowRepeat;
                            tableInfo.ValidationItems.Add(validationItem);
                        }
                    }
                }

            }

            // ParamBase的重复性Flag去验证
            var templateParams = template.FindParamBase(tableInfo.TableData[0].ParamsData.Select(x=>x.Id).ToList());
            List<int> itemIds =null;
            if (item != null && item.UniqueGroups != null && item.UniqueGroups.Any())
            {
                itemIds = item.UniqueGroups.SelectMany(p => p.UniqueGroup.Select(q => q.Id)).ToList();
            }
            // Template parameters are looked up by the ids of the first row only, so the other
            // rows are assumed to carry the same parameters.
            if (templateParams != null && templateParams.Any())
            {
                foreach (var paramBase in templateParams)
                {
                    if (paramBase.IsDuplication)
                    {
                        // 已经在TableAddhandle中判断过的，这里跳过
                        if (itemIds != null && itemIds.Contains(paramBase.Id))
                        {
                            continue;
                        }

                        if (RowsIsRepeated(tableInfo, paramBase.Id))
                        {
                            var validationItem = new ValidationItem();
                            validationItem.Result = DataValidationResultType.TableRowRepeat;
                            tableInfo.ValidationItems.Add(validationItem);
                            // Unlike the group loop, the first repeated single parameter adds one
                            // item and ends the check.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when the row-add config has a custom add item for this block id; false when the
        /// config or its item list is missing or empty, or when no item matches.
        /// </summary>
        public bool IsFileTable_Restricted(int blockId)
        {
            TableRowAddHandleConfig config = SerializeRowAddHandleConfig.Instance.Config;

            if (config == null
                || config.CustomAddItems == null
                || !config.CustomAddItems.Any())
            {
                return false;
            }

            if (config.CustomAddItems.Exists(i => i.BlockId == blockId))
            {
                return true;
            }

            return false;
        }

        private bool RowsIsRepeated(TableInformation tableInfo, int paramId)
        {
            // A parameter id of 0 is treated as no parameter and never reports a repeat.
            if (tableInfo == null || tableInfo.TableData == null || !tableInfo.TableData.Any() || paramId ==0)
            {
                return false;
            }

            // Only the first row is checked for the parameter; when the first row lacks it, the
            // table counts as having no repeat.
            if (!tableInfo.TableData[0].ParamsData.Exists(p => p.Id == paramId))
            {
                return false;
            }

            List<string> paramValues =
                tableInfo.TableData.Select(p => p.ParamsData.FirstOrDefault(q => q.Id == paramId)).Select(p => p.Value).ToList();
            paramValues.Sort();

            for (int i = 0, count = paramValues.Count; i < count - 1; i++)
            {
                if (paramValues[i] == paramValues[i + 1])
                {
                    return true;
                }
            }

            return false;
        }
        private bool RowsIsRepeated(TableInformation tableInfo, List<int> paramIds)
        {
            if (tableInfo == null || tableInfo.TableData == null || !tableInfo.TableData.Any() || paramIds == null || !paramIds.Any())
            {
                return false;
            }

            // If any group id is missing from the first row, the group is not compared at all and
            // reports no repeat.
            if (paramIds.Exists(p => !tableInfo.TableData[0].ParamsData.Exists(q => q.Id == p)))
            {
                return false;
            }

            List<string> paramValues = new List<string>();

            foreach (var groupInformation in tableInfo.TableData)
            {
                string tempStr = string.Empty;
                foreach (var paramId in paramIds)
                {
                    var param =
                        groupInformation.ParamsData.FirstOrDefault(p => p.Id == paramId);
                    // Each value is prefixed with '@#' and appended in group order, so for ids 5
                    // and 7 with values a and b the key is '@#a@#b'; two rows repeat only when
                    // every value in the group matches.
                    tempStr = tempStr + "@#" + param.Value;
                }
                paramValues.Add(tempStr);
            }

            paramValues.Sort();

            for (int i = 0, count = paramValues.Count; i < count - 1; i++)
            {
                if (paramValues[i] == paramValues[i + 1])
                {
                    return true;
                }
            }

            return false;
        }
    }
}
