/*
 * Extends the base used-value lookup for block 4: besides what the base collects, key 77 also
 * lists the value of parameter 1 from every row of the block's table, so each row contributes one
 * entry whenever it has that parameter.
 */
using System.Collections.Generic;
using WELRITO.Data.BusinessData;
using static DBService.Common.EnumsDefine;
namespace WELRITO.TableAddHandle
{
    /// <summary>
    /// 模拟通道
    /// </summary>
    class AnalogChannel : TableRowAddHandleBase
    {
        public AnalogChannel()
        {
            this.BlockId = 4;
        }

        protected override Dictionary<int, List<string>> GetUsedValues(TemplateBase template, int blockId, HashSet<int> ids)
        {
            Dictionary<int, List<string>> usedValues = base.GetUsedValues(template, blockId, ids);
            var table = TemplateBaseHelper.GetTable(template, BlockId);
            int sourceID = 77;
            int sameSourceModeID = 1;
            // Key 77 may be missing from the base result, so an empty list is created before rows
            // append to it.
            if (!usedValues.ContainsKey(sourceID))
            {
                usedValues.Add(sourceID, new List<string>());
            }

            foreach (var eachRow in table.RowParams)
            {
                var param = eachRow.GetParamByParamId(sameSourceModeID);
                if (null!=param)
                {
                    usedValues[sourceID].Add(param.Value);
                }
            }
            return usedValues;
        }

    }
}
