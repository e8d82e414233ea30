/*
 * Checks block 724 for duplicate rows using only group call id parameter 2974. It falls back to
 * the base comparison when no unique-item group contains that id.
 */
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.TableAddHandle
{
    class MPTGroupCallRowRepeat : RowRepeatDataBase
    {
        private readonly int _groupCallIDParamId = 2974;
        public MPTGroupCallRowRepeat()
            : base()
        {
            BlockId = 724;
        }

        public override List<int> GetRepeatRowDataIds(TableParam table,
            RowItemParam row, List<List<int>> uniqueItems,
            ref string msg, ref bool IsContinue)
        {
            List<int> items = null;
            // Only the presence of 2974 in some group matters. On this path the other ids of that
            // group are not compared, and no block or empty-table check is made.
            items = uniqueItems.FirstOrDefault(p => p.Contains(_groupCallIDParamId));
            if (items == null)
            {
                return base.GetRepeatRowDataIds(table, row, uniqueItems,
                    ref msg, ref IsContinue);
            }
            return GetRepeatRowIds(table, row, uniqueItems);
        }

        /// <summary>
        /// Returns a list holding 2974 when any table row has the same UiValue for parameter 2974
        /// as the candidate row; otherwise it returns an empty list.
        /// </summary>
        public List<int> GetRepeatRowIds(TableParam table,
            RowItemParam DataTemplateRow, List<List<int>> uniqueItems)
        {
            List<int> repeatIds = new List<int>();
            ParamBase templateParam = DataTemplateRow.GetParamByParamId(_groupCallIDParamId);
            // Rows are compared on UiValue rather than Value, unlike the base class comparison.
            IEnumerable<RowItemParam> sameRows = table.RowParams.ToList()
                .Where(x => x.GetParamByParamId(_groupCallIDParamId).UiValue.Equals(templateParam.UiValue));
            if (sameRows == null || !sameRows.Any())
            {
                return repeatIds;
            }
            repeatIds.Add(_groupCallIDParamId);
            return repeatIds;
        }
    }
}
