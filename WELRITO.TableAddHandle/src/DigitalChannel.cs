/*
 * Extends the base used-value lookup for block 1: the value of parameter 77 from every row of the
 * block's table is added under key 1, on top of whatever the base already collected for that key.
 */
using System.Collections.Generic;
using WELRITO.Data.BusinessData;

namespace WELRITO.TableAddHandle
{
    /// <summary>
    /// 数字通道处理类
    /// </summary>
    class DigitalChannel : TableRowAddHandleBase
    {
 
        public DigitalChannel()
        {
            this.BlockId = 1;
        }

        protected override Dictionary<int, List<string>> GetUsedValues(TemplateBase template, int blockId, HashSet<int> ids)
        {
            var usedValues = base.GetUsedValues(template, blockId, ids);
            var table = TemplateBaseHelper.GetTable(template, BlockId);
            int sameSectorModeID = 1;
            int sourceID = 77;

            // An empty list is created first when the base returned nothing under key 1.
            if (!usedValues.ContainsKey(sameSectorModeID))
            {
                usedValues.Add(sameSectorModeID, new List<string>());
            }

            foreach (var eachRow in table.RowParams)
            {
                var param = eachRow.GetParamByParamId(sourceID);
                if (null != param)
                {
                    usedValues[sameSectorModeID].Add(param.Value);
                }
            }
            return usedValues;
        }
    }
}
