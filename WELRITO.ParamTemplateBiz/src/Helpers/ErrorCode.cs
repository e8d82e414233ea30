namespace WELRITO.ParamTemplateBiz.Helpers
{
    /// <summary>
    /// Unknown_Error is 0, so default(ErrorCode) is Unknown_Error, not Success, which is 1. Members
    /// take consecutive values in declaration order, up to License_Match_Fail at 29. Inserting a
    /// member shifts every later value, so add new codes at the end if values are stored or passed
    /// as numbers. Read_Succeeded (23), Reset_Succeeded (25) and Write_Succeeded (27) are also
    /// success results besides Success.
    /// </summary>
    internal enum ErrorCode
    {
        /// <summary>
        /// 未知错误
        /// </summary>
        
        Unknown_Error = 0,
        /// <summary>
        /// 成功
        /// </summary>
        
         Success,
        /// <summary>
        /// 通用错误
        /// </summary>
        
         Error,
        /// <summary>
        /// 连接失败
        /// </summary>
        
         Connect_Error,
        /// <summary>
        /// 机型为空
        /// </summary>
        
         ModelNumber_Empty,
        /// <summary>
        /// 机型匹配失败
        /// </summary>
        
         Model_Match_Fail,
        /// <summary>
        /// rcdb匹配失败
        /// </summary>
        
         RCDB_Match_Fail,
        /// <summary>
        /// rcdb版本过高
        /// </summary>
        
         RCDB_Version_Too_High,
        /// <summary>
        /// 电压低
        /// </summary>
        
         Low_Voltage,
        /// <summary>
        /// 密码为空
        /// </summary>
        
         Password_Empty,
        /// <summary>
        /// 密码错误
        /// </summary>
        
         Password_Error,
        /// <summary>
        /// 密码校验失败
        /// </summary>
        
         Password_Check_Fail,
        /// <summary>
        /// 正在上电
        /// </summary>
        
         Powering_On,
        /// <summary>
        /// 正在掉电
        /// </summary>
        
         Powering_Off,
        /// <summary>
        /// 正在写入
        /// </summary>
        
         Writing,
        /// <summary>
        /// 调谐模式
        /// </summary>
        
         Tune_Mode,
        /// <summary>
        /// 远程拍摄
        /// </summary>
        
         Remote_Shoot,
        /// <summary>
        /// 读取文件数据失败
        /// </summary>
        
         Read_File_Data_Fail,
        /// <summary>
        /// 写入文件数据失败
        /// </summary>
        
         Write_File_Data_Fail,
        /// <summary>
        /// 进入读模式失败
        /// </summary>
        
         Enter_Read_Mode_Fail,
        /// <summary>
        /// 退出读模式失败
        /// </summary>
        
         Exit_Read_Mode_Fail,
        /// <summary>
        /// 进入写模式失败
        /// </summary>
        
         Enter_Write_Mode_Fail,
        /// <summary>
        /// 退出写模式失败
        /// </summary>
        
         Exit_Write_Mode_Fail,
        /// <summary>
        /// 读取成功
        /// </summary>
        
         Read_Succeeded,
        /// <summary>
        /// 读取失败
        /// </summary>
        
         Read_Failed,
        /// <summary>
        /// 重置成功
        /// </summary>
        
         Reset_Succeeded,
        /// <summary>
        /// 重置失败
        /// </summary>
        
         Reset_Failed,
        /// <summary>
        /// 写入成功
        /// </summary>
        
         Write_Succeeded,
        /// <summary>
        /// 写入失败
        /// </summary>
        
         Write_Failed,
        /// <summary>
        /// 解锁
        /// </summary>
         License_Match_Fail,
    }
}
