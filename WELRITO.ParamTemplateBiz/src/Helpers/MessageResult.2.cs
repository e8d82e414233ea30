/*
 * Holds the outcome of a read, write or reset operation by pairing the operation kind, ErrorType,
 * with an ErrorCode whose enum name serves as the key for a localized message. One constructor
 * derives the code from a device CommandResult, and where the same result means different things
 * per operation, the operation decides which code is used. The other constructor takes the code
 * directly and leaves CommandResult at its enum default. GetErrorMessage turns the stored code
 * into its name and looks that name up in the language package.
 */
using System;
using WELRITO.Protocol.AppProtocol;

namespace WELRITO.ParamTemplateBiz.Helpers
{
    /// <summary>
    /// 读写频率时返回信息
    /// </summary>
    internal class MessageResult
    {
        /// <summary>
        /// 错误类型
        /// </summary>
        public ErrorType ErrorType { get; private set; }

        /// <summary>
        /// CommandResult
        /// </summary>
        public CommandResult CommandResult { get;private set; }

        /// <summary>
        /// 错误代码
        /// </summary>
        public ErrorCode ErrorCode { get; private set; }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="type">返回结果的消息类型</param>
        /// <param name="commandResult">CommandResult</param>
        internal MessageResult(ErrorType type,CommandResult commandResult)
        {
            // ErrorType must be assigned before ToErrorCode runs, because the mapping reads
            // this.ErrorType for several results.
            this.ErrorType = type;
            this.CommandResult = commandResult;
            this.ErrorCode = ToErrorCode(commandResult);
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="type">返回结果的消息类型</param>
        /// <param name="code">ErrorCode</param>
        internal MessageResult(ErrorType type, ErrorCode code)
        { 
            this.ErrorType = type;
            this.ErrorCode = code;
        }

        /// <summary>
        /// 转换CommandResult为ErrorCode
        /// </summary>
        /// <param name="commandResult"></param>
        private ErrorCode ToErrorCode(CommandResult commandResult)
        {
            // The Unknown_Error start value survives only when an inner switch matches none of its
            // three operations, for example Success paired with an ErrorType outside
            // ReadFrequence, WriteFrequence and Resset.
            ErrorCode _errorCode = ErrorCode.Unknown_Error;

            switch (commandResult)
            {
                // Success splits by operation; for example, Success with WriteFrequence yields
                // Write_Succeeded.
                case CommandResult.Success:
                    switch (this.ErrorType)
                    { 
                        case ErrorType.ReadFrequence:
                            _errorCode = ErrorCode.Read_Succeeded;
                            break;
                        case ErrorType.WriteFrequence:
                            _errorCode = ErrorCode.Write_Succeeded;
                            break;
                        case ErrorType.Resset:
                            _errorCode = ErrorCode.Reset_Succeeded;
                            break;
                    }
                    break;
                case CommandResult.Connect_Error:
                    _errorCode = ErrorCode.Connect_Error;
                    break;
                case CommandResult.Low_Voltage:
                    _errorCode = ErrorCode.Low_Voltage;
                    break;
                case CommandResult.Read_Failed:
                    switch (this.ErrorType)
                    {
                        case ErrorType.ReadFrequence:
                            _errorCode = ErrorCode.Read_Failed;
                            break;
                        case ErrorType.WriteFrequence:
                            _errorCode = ErrorCode.Write_Failed;
                            break;
                        case ErrorType.Resset:
                            _errorCode = ErrorCode.Reset_Failed;
                            break;
                    }
                    break;
                // Either exit failure maps by the current operation rather than by which exit
                // failed: a read gives Exit_Read_Mode_Fail, and a write or reset gives
                // Exit_Write_Mode_Fail.
                case CommandResult.Exit_Write_Mode_Fail:
                case CommandResult.Exit_Read_Mode_Fail:
                    switch (this.ErrorType)
                    {
                        case ErrorType.ReadFrequence:
                            _errorCode = ErrorCode.Exit_Read_Mode_Fail;
                            break;
                        case ErrorType.WriteFrequence:
                        case ErrorType.Resset:
                            _errorCode = ErrorCode.Exit_Write_Mode_Fail;
                            break;
                    }
                    break;
                // Running out of read data is reported with the same code as a failed file read.
                case CommandResult.Read_File_Data_Fail:
                case CommandResult.Read_Data_OUT:
                    _errorCode = ErrorCode.Read_File_Data_Fail;
                    break;
                // A compare failure is reported as a failed file write.
                case CommandResult.Write_File_Data_Fail:
                case CommandResult.Compare_Fail:
                    _errorCode = ErrorCode.Write_File_Data_Fail;
                    break;
                case CommandResult.Enter_Read_Mode_Fail:
                    _errorCode = ErrorCode.Enter_Read_Mode_Fail;
                    break;
                case CommandResult.Enter_Write_Mode_Fail:
                    _errorCode = ErrorCode.Enter_Write_Mode_Fail;
                    break;
                case CommandResult.Pwd_Error:
                    _errorCode = ErrorCode.Password_Check_Fail;
                    break;
                // Erase_Retry and any result not listed fall back to the operation's generic
                // failure, the same codes Read_Failed produces.
                case CommandResult.Erase_Retry:
                default:
                    switch (this.ErrorType)
                    { 
                        case ErrorType.ReadFrequence:
                            _errorCode = ErrorCode.Read_Failed;
                            break;
                        case ErrorType.WriteFrequence:
                            _errorCode = ErrorCode.Write_Failed;
                            break;
                        case ErrorType.Resset:
                            _errorCode = ErrorCode.Reset_Failed;
                            break;
                    }
                    break;
            }

            return _errorCode;
        }

        /// <summary>
        /// 将枚举类转换为字符型
        /// </summary>
        private string ConvertEnumToString<T>(int itemValue)
        {
            // Enum.Parse also accepts a number with no named member, and ToString then returns the
            // digits, so such a code yields a numeric key.
            return Enum.Parse(typeof(T),itemValue.ToString()).ToString();
        }

        /// <summary>
        /// 显示读取、写入或重置的消息
        /// </summary>
        internal string GetErrorMessage()
        {
            string msg = ConvertEnumToString<ErrorCode>((int)this.ErrorCode);
            // The member name, for example "Write_Succeeded", is the lookup key, so renaming an
            // ErrorCode member changes which message is found.
            return DotNet.Language.LanguagePackage.FindKey(msg);
        }
    }
}
