/*
 * Checks new rows of block 897. The base uniqueness rule runs first, and any repeats it finds are
 * returned as they are. Otherwise the row's parameter 6132 is compared with the same parameter in
 * every existing row. A near match only sets a warning message and IsContinue; it is not reported
 * as a repeat.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Data.DialService;
using DotNet.Language;

namespace WELRITO.TableAddHandle
{
    /// <summary>
    /// PDC1200Key 重复性规则 
    /// </summary>
    class PDCKeyValueRowRepeat :RowRepeatDataBase
    {
        /// <summary>
        /// 特定参数Id,KeyValue值
        /// </summary>
        private readonly int _keyValueParamId = 6132;
        /// <summary>
        /// 构造函数
        /// </summary>
        public PDCKeyValueRowRepeat()
        {
            BlockId = 897;
        }

        /// <summary>
        /// 重写重复性规则，实现判断特定规则
        /// </summary>
        /// <param name="table"></param>
        /// <param name="row"></param>
        /// <param name="uniqueItems"></param>
        /// <param name="msg"></param>
        /// <param name="IsContinue"></param>
        /// <returns></returns>
        public override List<int> GetRepeatRowDataIds(TableParam table, RowItemParam row, List<List<int>> uniqueItems, ref string msg, ref bool IsContinue)
        {
            var baseRepeatList = new List<int>();
            baseRepeatList = base.GetRepeatRowDataIds(table, row, uniqueItems, ref msg, ref IsContinue);//基类的唯一性规则
            if (baseRepeatList.Any()) return baseRepeatList;
            var newItem = row.GetParamByParamId(_keyValueParamId);
            // Rows without the key parameter skip the similarity check.
            if (newItem == null)
            {
                return baseRepeatList;
            }

            foreach (var tableParamRowParam in table.RowParams)
            {
                var oldItem = tableParamRowParam.GetParamByParamId(_keyValueParamId);
                var sameCount = 0;
                // Only values of equal length are compared, position by position, and more than
                // five equal positions count as too similar. For example, "1234567" against
                // "1234560" matches six positions and triggers the tip, while "123456" against
                // "123457" matches five and does not.
                if (newItem.Value.Count() == oldItem.Value.Count())
                {
                    for (int i = 0; i < newItem.Value.Count(); i++)
                    {
                        if (newItem.Value[i] == oldItem.Value[i])
                        {
                            sameCount++;
                        }
                    }
                    if (sameCount > 5)
                    {
                        msg = LanguagePackage.FindKey("WeakKeyTip");
                        IsContinue = true;
                        // One similar row is enough, so the loop stops at the first one.
                        break;
                    }
                }
            }
            return null;
        }
    }
}
