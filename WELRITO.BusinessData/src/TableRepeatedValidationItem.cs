/*
 * A validation result for duplicate tables, carrying the table numbers and parameter Ids involved.
 */
using System.Collections.Generic;

namespace WELRITO.BusinessData
{
    /// <summary>
    /// 描述一个表格验证结果
    /// </summary>
    public class TableRepeatedValidationItem : ValidationItem
    {
        /// <summary>
        /// 重复的表格序号
        /// </summary>
        public List<int> RepeatedTableIndexs
        {
            get
            {
                return _repeatedTableIndexs;
            }
        }

        /// <summary>
        /// 重复的参数index
        /// </summary>
        public List<int> RepeatedParamIds
        {
            get
            {
                return _repeatedParamIds;
            }
        }

        public TableRepeatedValidationItem()
        {
            // Assigning a value other than the base's Succeed fires the Result setter, which fills
            // ErrorDescription with the table-repeat text.
            this.Result = DataValidationResultType.TableDataRepeated;
        }

        /// <summary>
        /// Both lists start empty and are filled in place by callers.
        /// </summary>
        private List<int> _repeatedTableIndexs = new List<int>();

        private List<int> _repeatedParamIds = new List<int>();
    }
}
