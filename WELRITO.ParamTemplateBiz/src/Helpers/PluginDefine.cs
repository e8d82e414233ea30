/*
 * Defines the error categories and the numbered result codes used by the plugin helpers.
 */
namespace WELRITO.ParamTemplateBiz.Helpers
{
    /// <summary>
    /// Unknown is 0, so an unset ErrorType reads as Unknown. The other members count up from 1 in
    /// declaration order, so inserting a member shifts the values of those after it.
    /// </summary>
    internal enum ErrorType
    { 
        Unknown = 0, 
        ReadFrequence,
        WriteFrequence,
        Resset,
        ReadDeviceInfo
    }

    /// <summary>
    /// Every value is set explicitly. Success is 1, not 0, so default(ErrorCode) is Unknown_Error
    /// rather than Success.
    /// </summary>
    internal enum ErrorCode
    {
        Unknown_Error = 0,
        Success = 1,
        Error = 2,
        Connect_Error = 3,
        ModelNumber_Empty = 4,
        Model_Match_Fail = 5,
        RCDB_Match_Fail = 6,
        RCDB_Version_Too_High = 7,
        Low_Voltage = 8,
        Password_Empty = 9,
        Password_Error = 10,
        Password_Check_Fail = 11,
        Powering_On = 12,
        Powering_Off = 13,
        Writing = 14,
        Tune_Mode = 15,
        Remote_Shoot = 16,
        Read_File_Data_Fail = 17,
        Write_File_Data_Fail = 18,
        Enter_Read_Mode_Fail = 19,
        Exit_Read_Mode_Fail = 20,
        Enter_Write_Mode_Fail = 21,
        Exit_Write_Mode_Fail = 22,
        Read_Succeeded = 23,
        Read_Failed = 24,
        Reset_Succeeded = 25,
        Reset_Failed = 26,
        Write_Succeeded = 27,
        Write_Failed = 28,
        License_Match_Fail = 29,
        PluginLoadFailed = 30,
        RadioPlugNotFound = 31
    }

}
