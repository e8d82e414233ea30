/*
 * A validation result for duplicate rows, carrying the row numbers and parameter Ids involved.
 */
using System.Collections.Generic;

namespace WELRITO.BusinessData
{
    /// <summary>
    /// 描述一个行业务验证结果
    /// </summary>
    public class RowRepeatedValidationItem : ValidationItem
    {
        /// <summary>
        /// 重复的行序号
        /// </summary>
        public List<int> RepeatedRowIndexs
        {
            get
            {
                return _repeatedRowIndexs;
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

        public RowRepeatedValidationItem()
        {
            // The base constructor first sets Succeed; this assignment then changes Result, which
            // also fills ErrorDescription with the row-repeat text.
            this.Result = DataValidationResultType.RowDataRepeated;
        }

        private List<int> _repeatedRowIndexs = new List<int>();

        private List<int> _repeatedParamIds = new List<int>();
    }
}
