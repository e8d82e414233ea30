/*
 * One validation result: an error kind plus its display text, where setting the kind fills the
 * text from ValidationHelper.
 */
namespace WELRITO.BusinessData
{
    /// <summary>
    /// 描述一个数据的业务验证结果
    /// </summary>
    public class ValidationItem
    {
        /// <summary>
        /// 结果类型
        /// </summary>
        public DataValidationResultType Result
        {
            get
            {
                return _errorType;
            }
            set
            {
                // Assigning the current value returns early, so the constructor's Succeed, equal
                // to the field default 0, leaves ErrorDescription empty; setting OutRange instead
                // looks up the "OutRange" language key.
                if (_errorType == value)
                {
                    return;
                }
                _errorType = value;
                ErrorDescription = ValidationHelper.Instance.GetErrorDescription(_errorType);
            }
        }

        /// <summary>
        /// 结果描述
        /// </summary>
        public string ErrorDescription
        {
            get
            {
                return _errorDescription;
            }
            // A description set here is replaced the next time Result changes to a different kind.
            set
            {
                if (_errorDescription == value)
                {
                    return;
                }
                _errorDescription = value;
            }
        }

        public ValidationItem()
        {
            this.Result = DataValidationResultType.Succeed;
        }

        private DataValidationResultType _errorType;

        private string _errorDescription = string.Empty;
    }
}
