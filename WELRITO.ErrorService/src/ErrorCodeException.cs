/*
 * An application exception that carries an integer error code beside its message.
 */
using System;

namespace WELRITO.ErrorService
{
    /// <summary>
    /// 错误代码异常类
    /// </summary>
    public class ErrorCodeException : ApplicationException
    {
        #region 构造函数

        /// <summary>
        /// The message defaults to empty, and the code is stored as given with no range check.
        /// </summary>
        public ErrorCodeException(int errorCode, string message = "")
            : base(message)
        {
            ErrorCode = errorCode;
        }

        #endregion

        #region 成员属性
        /// <summary>
        /// 错误代码
        /// </summary>
        public int ErrorCode { set; get; }

        #endregion

    }
}
