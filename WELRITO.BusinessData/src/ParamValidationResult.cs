/*
 * Holds the set of error kinds found for one parameter and turns them into display text through
 * ValidationHelper. The SortedSet keeps each kind at most once and iterates in ascending enum
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.BusinessData
{
    /// <summary>
    /// 描述一个参数的业务验证结果集
    /// </summary>
    public class ParamValidationResult
    {
        /// <summary>
        /// 错误类型集合
        /// </summary>
        public SortedSet<DataValidationResultType> ValidationErrors
        {
            get
            {
                return _validationErrors;
            }
        }

        public ParamValidationResult()
        {
            _validationErrors = new SortedSet<DataValidationResultType>();
        }

        /// <summary>
        /// 添加某个错误
        /// </summary>
        public void AddValidationError(DataValidationResultType errorType)
        {
            // The Contains check mirrors SortedSet.Add, which already ignores an existing value,
            // so adding the same kind twice leaves one entry.
            if (!_validationErrors.Contains(errorType))
            {
                _validationErrors.Add(errorType);
            }
        }

        /// <summary>
        /// 移除某个错误
        /// </summary>
        public void RemoveValidationError(DataValidationResultType errorType)
        {
            if (_validationErrors.Contains(errorType))
            {
                _validationErrors.Remove(errorType);
            }
        }

        /// <summary>
        /// 返回当前所有是错误的错误描述集合
        /// </summary>
        public string GetErrorDescription()
        {
            string errorDescription = string.Empty;
            // Each non-Succeed kind adds a space and then its description in enum order, so
            // {OutRange, IsEmpty} gives a leading space, the empty-value text, a space, then the
            // range text; an empty set gives an empty string.
            foreach (DataValidationResultType error in this.ValidationErrors)
            {
                if (error == DataValidationResultType.Succeed)
                {
                    continue;
                }
                var desc = ValidationHelper.Instance.GetErrorDescription(error);
                errorDescription += " " + desc;
            }
            return errorDescription;
        }

        private SortedSet<DataValidationResultType> _validationErrors = null;
    }
}
