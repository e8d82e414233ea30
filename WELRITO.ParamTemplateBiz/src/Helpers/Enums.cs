/*
 * Enumerations for device read, write and reset results. ErrorType names the operation and
 * ErrorCode the outcome, which MessageResult derives from a command result and uses as a message
 * lookup key.
 */
using System.Windows;

namespace WELRITO.ParamTemplateBiz.Helpers
{
    /// <summary>
    /// 操作类型项
    /// </summary>
    public enum ErrorType
    {
        WriteFrequence,
        ReadFrequence,
        Resset
    }
    /// <summary>
    /// 对话框返回值
    /// </summary>
    public enum ErrorCode
    {
        Enter_Write_Mode_Fail,
        Write_Failed,
        Exit_Write_Mode_Fail,
        Password_Check_Fail,
        Write_File_Data_Fail,
        Enter_Read_Mode_Fail,
        Read_Failed,
        Exit_Read_Mode_Fail,
        Low_Voltage,
        Read_File_Data_Fail,
        Connect_Error,
        Reset_Failed,
        Read_Succeeded,
        Write_Succeeded,
        Reset_Succeeded,
        Unknown_Error
    };
}
