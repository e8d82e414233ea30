/*
 * Turns the outcome of a device read, write or reset into an ErrorCode and a localized message.
 * The constructor taking a CommandResult stores the operation type first and then calls
 * ToErrorCode, which reads that stored ErrorType for the exit-mode, success and fallback cases.
 * The other constructor takes an ErrorCode that is already known. GetErrorMessage uses the
 * ErrorCode member's name as the lookup key.
 */
using DotNet.Language;
using WELRITO.Protocol.AppProtocol;
using System;
using WELRITO.ParamTemplateBiz;
namespace WELRITO.ParamTemplateBiz.Helpers
{
    class MessageResult
    {
        public ErrorType ErrorType { get; private set; }
        public CommandResult CommandResult { get; private set; }
        public ErrorCode ErrorCode { get; private set; }

        //级联转换,ErrorType->CommandResult->ErrorType
        internal MessageResult(ErrorType type, CommandResult commandResult)
        {
            // Must be set before ToErrorCode runs, because the nested switches read it. Left
            // unset, it would be the enum default WriteFrequence, so Success during a reset would
            // give Write_Succeeded instead of Reset_Succeeded.
            ErrorType = type;
            CommandResult = commandResult;
            ErrorCode = ToErrorCode(commandResult);
        }

        /// <summary>
        /// CommandResult keeps its default value on this path.
        /// </summary>
        internal MessageResult(ErrorType type, ErrorCode code)
        {
            ErrorType = type;
            ErrorCode = code;
        }
        /// <summary>
        /// 命令返回值转换为模型错误码
        /// </summary>
        /// <param name="commandResult"></param>
        /// <returns></returns>
        private ErrorCode ToErrorCode(CommandResult commandResult)
        {
            // Stays Unknown_Error when the inner switch has no case for ErrorType, e.g.
            // CommandExitModeError during a reset.
            ErrorCode errorCode = ErrorCode.Unknown_Error;
            // Specific command failures map the same way for every operation, e.g. DataError
            // during a read still gives Write_File_Data_Fail. Only exit-mode errors, success and
            // the fallback depend on ErrorType.
            switch (commandResult)
            {
                case CommandResult.ConnectError:
                    errorCode = ErrorCode.Connect_Error;
                    break;
                case CommandResult.LowBattery:
                    errorCode = ErrorCode.Low_Voltage;
                    break;
                case CommandResult.CommandSendCPSPWDError:
                    errorCode = ErrorCode.Password_Check_Fail;
                    break;
                case CommandResult.CommandWriteFileError:
                case CommandResult.DataError:
                    errorCode = ErrorCode.Write_File_Data_Fail;
                    break;
                case CommandResult.CommandReadFileError:
                case CommandResult.ResponseDataError:
                    errorCode = ErrorCode.Read_File_Data_Fail;
                    break;
                case CommandResult.CommandEnterWriteModeError:
                    errorCode = ErrorCode.Enter_Write_Mode_Fail;
                    break;
                case CommandResult.CommandEnterReadModeError:
                    errorCode = ErrorCode.Enter_Read_Mode_Fail;
                    break;
                case CommandResult.CommandExitModeError:
                    switch (ErrorType)
                    {
                        case ErrorType.ReadFrequence:
                            errorCode = ErrorCode.Exit_Read_Mode_Fail;
                            break;
                        case ErrorType.WriteFrequence:
                            errorCode = ErrorCode.Exit_Write_Mode_Fail;
                            break;
                    }
                    break;
                // Example: Success with ReadFrequence gives Read_Succeeded.
                case CommandResult.Success:
                    switch (ErrorType)
                    {
                        case ErrorType.ReadFrequence:
                            errorCode = ErrorCode.Read_Succeeded;
                            break;
                        case ErrorType.WriteFrequence:
                            errorCode = ErrorCode.Write_Succeeded;
                            break;
                        case ErrorType.Resset:
                            errorCode = ErrorCode.Reset_Succeeded;
                            break;
                    }
                    break;
                // Any other CommandResult becomes the operation's generic failure, e.g. an
                // unlisted result during WriteFrequence gives Write_Failed.
                default:
                    switch (ErrorType)
                    {
                        case ErrorType.ReadFrequence:
                            errorCode = ErrorCode.Read_Failed;
                            break;
                        case ErrorType.WriteFrequence:
                            errorCode = ErrorCode.Write_Failed;
                            break;
                        case ErrorType.Resset:
                            errorCode = ErrorCode.Reset_Failed;
                            break;
                    }
                    break;
            }
            return errorCode;

        }
        /// <summary>
        /// Parses the number back into T and returns the member name. For a value with no named
        /// member, Enum.Parse still succeeds and the resulting name is just its digits.
        /// </summary>
        private string ConvertEnumToString<T>(int itemValue)
        {
            return Enum.Parse(typeof(T), itemValue.ToString()).ToString();
        }
        internal string GetErrorMessage()
        {
            // The key is the ErrorCode member name, e.g. "Low_Voltage", and it is passed unchanged
            // to LanguagePackage.FindKey.
            string key = ConvertEnumToString<ErrorCode>((int)ErrorCode);
            return LanguagePackage.FindKey(key);
        }
    }
}
