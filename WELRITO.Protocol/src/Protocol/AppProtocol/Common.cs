namespace WELRITO.Protocol.AppProtocol
{
    //读写文件的ID
    internal enum CpsCommandOpcode : uint
    {
        /// <summary>
        /// Request opcodes. The command classes return these same values as literals, so a change
        /// here must be made there too.
        /// </summary>
        None = 0x00000000,
        EnterCpsMode = 0x01f00000,                  //进入CPS模式
        ExitCpsMode = 0x01F00001,                   //退出CPS模式
        SendCPSPassword = 0x01F00002,              //发送CPS密码
        ReadRcdbFileHead = 0x01F00006,             //读取RCDB文件头
        GetRadioCpsInfo = 0x01f00004,              //读取设备状态
        GetRadioInformation = 0x00030002,           //获取版本信息
        ReadRcdbFilePack = 0x41F80008,             //读取RCDB文件包
        WriteRcdbFileHead = 0x01F0000B,            //写入RCDB文件头
        WriteRcdbFilePack = 0x41F80005,            //写入RCDB文件Pack包
        GetRadioID = 0x0003001b,                    //获取RadioID
        RequestRandomValue = 0xE1000001,            //发送鉴权请求
        CheckRandomValue = 0xE1000003,              //发送鉴权验证请求
        WriteSecureFileHead = 0xE1000009,           //写安全RCDB文件头
        WriteSecureFile = 0xE100000B,               //写安全文件
        HRCPP_Set_UartBaudrate = 0x00030006,        //设置波特率    
        HRCPP_WriteFile = 0x01F80005,               //写安全文件
        HRCPP_Write_UpgradeHead = 0x01F80004,       //写升级文件
        GetRadioAlias = 0x00030007,                 //获取电台自定义ID(Alias)
        Reserve = 0x000000FF
    }

    //回复的操作码
    internal enum CpsCommandReplyOpcode : uint
    {
        None = 0x00000000,
        /// <summary>
        /// Most replies are the request with bit 28 set, e.g. 0x01F00000 gives 0x11F00000 and
        /// 0x41F80008 gives 0x51F80008.
        /// </summary>
        EnterCpsMode = 0x11F00000,                          //进入CPS模式
        ExitCpsMode =   0x11F00001,                         //退出CPS模式
        SendCPSPassword = 0x11F00002,                      //发送CPS密码
        ReadRcdbFileHead = 0x11F00006,                     //读取RCDB文件头
        GetRadioCpsInfo = 0x11f00004,                      //读取设备状态
        GetRadioInformation = 0x10030002,                   //获取版本信息
        ReadRcdbFilePack = 0x51F80008,                     //读取RCDB文件包
        WriteRcdbFileHead = 0x11F0000B,                    //写入RCDB文件头
        WriteRcdbFilePack = 0x51F80005,                     //写入RCDB文件Pack包
        GetRadioID = 0x1003001b,                            //获取RadioID
        /// <summary>
        /// The E1 family answers with the request plus one instead, so 0xE1000001 gives 0xE1000002.
        /// </summary>
        RequestRandomValue = 0xE1000002,                    //发送鉴权请求
        CheckRandomValue = 0xE1000004,                      //发送鉴权验证请求
        WriteSecureFileHead = 0xE100000A,                   //写安全RCDB文件头
        WriteSecureFile = 0xE100000C,                      //写安全文件
        HRCPP_Set_UartBaudrate_Reply = 0x10030006,          //设置波特率    
        HRCPP_WriteFile_Reply = 0x01F80005 | 0x10000000,   //写安全文件
        HRCPP_Write_UpgradeHead_Reply = 0x01F80004 | 0x10000000,  //写升级文件
        GetRadioAlias = 0x10030007,                         //获取电台自定义ID(Alias)
        Reserve = 0x000000FF
    }

    //命令执行结果
    public enum CommandResult
    {
        /// <summary>
        /// None and UnKnownException sit at int.MaxValue and one below it, above every other code.
        /// </summary>
        None = int.MaxValue,              //无效值
        /// <summary>
        /// Values up to 0xFFFF are result words from the radio, which CheckResonse returns
        /// unchanged. So 0x8001 to 0x8004 arrive as NeedPassword through LowBattery and cannot
        /// clash with the codes from 0x10000001 up.
        /// </summary>
        Success = 0,                      //命令执行成功
        Failure = 0x1,                    //命令执行失败
        NeedPassword=0x8001,              //需要读取密码
        NeedEncryption = 0x8002,          //功能未授权，需要简单的加密
        NeedPasswordEncryption = 0x8003,  //功能未授权，需要密钥加密
        LowBattery = 0x8004,              //电池电量过低
        /// <summary>
        /// Members without a value count on from the one above: NoResponse is 0x10000002 and
        /// ChageBaudrateError is 0x10000006.
        /// </summary>
        ConnectError = 0x10000001,        //连接读写器失败
        NoResponse,                       //执行命令没有响应
        Retry,                            //重试
        DataError,                        //数据错误
        PortNotExist,                     //读写器串口不存在
        ChageBaudrateError,               //设置波特率失败
        ReplyOpcodeError = 0x20000001,    //返回的数据的操作码错误
        ResponseDataError,                //响应数据错误
        ResponseDataLengthError,          //响应数据长度错误
        /// <summary>
        /// Inserting a member in this run shifts every later value. As it stands,
        /// CommandAuthorityRandomError is 0x60000015.
        /// </summary>
        CommandEnterReadModeError = 0x60000001,     //进入读模式失败
        CommandEnterWriteModeError,                 //进入写模式失败
        CommandReadFileError,                       //读取文件失败
        CommandWriteFileError,                      //写入文件失败
        CommandExitModeError,                       //退出模式失败
        CommandReadFileHeadError,                   //读取文件头失败
        CommandWriteFileHeadError,                  //写入文件头失败
        CommandReadRadioInfo_FirmwareError,         //读取固件版本号失败
        CommandReadRadioInfo_RcdbError,             //读取RCDB失败
        CommandReadRadioInfo_BootError,             //读取BOOT失败
        CommandReadRadioInfo_ModelNumberError,      //读取型号失败
        CommandReadRadioInfo_EsnOrTeiError,         //读取TEINum失败
        CommandReadRadioInfo_SnError,               //读取SN失败
        CommandReadRadioInfo_BoardTypeError,        //读取BoardType失败
        CommandReadRadioInfo_PT3Error,              // 读取PT3失败
        CommandSendCPSPWDError,                     //验证密码失败
        CommandResetDeviceError,                    //重置数据失败
        CommandReadRadioInfo_ModelNameError,        //读取ModelName失败
        CommandReadRadioInfo_ImageVersionError,     //读取ImageVersion失败
        CommandReadRadioInfo_RCDBBuildTimeError,    //读取RCDBBuildTime失败
        CommandAuthorityRandomError,     //鉴权失败
        CommandReadFileIdFilterEmpty,               //没有要读取的文件
        CommandInOutHeadError,                      //读写文件头失败
        CommandInOutDataIsNull,                     //没有要写入的数据
        CommandEnterConsoleModeError,               //进入控制台模式失败
        CpsChannelNotFound = 0x70000001,  //无法连接设备
        UnKnownException = int.MaxValue -1,  //未知异常
        // Names the channel (021) uses for the same results.
        HandshakeFailed = ConnectError,
        WaitResponseTimeOut = NoResponse,
        ErrorFlowControl = Retry,
        ErrorUnknown = UnKnownException,
        EventInfo = ReplyOpcodeError,
        ErrorAgvNack = Failure,
        NetworkSystemErrorReserved = ResponseDataError,
        // Names the device service (008) uses for the same results.
        C_SUCCESS = Success,
        SUCCESS = Success,
        CONNECT_FAIL = ConnectError,
        NO_ACK = NoResponse,
        PORT_NOT_FOUND = PortNotExist,
        ChangeBaudrate = ChageBaudrateError,
        DATA_LEN_ERROR = DataError,
        READ_STRING_CPS_FAIL = NeedPassword,
        ENTER_CONSOLE_MODE_FAIL = CommandEnterConsoleModeError,
        ENTER_READ_MODE_FAIL = CommandEnterReadModeError,
        ENTER_WRITE_MODE_FAIL = CommandEnterWriteModeError,
        READ_FILE_FAIL = CommandReadFileError,
        INOUT_DATA_FALL = CommandWriteFileError,
        EXIT_MODE_FAIL = CommandExitModeError,
        INOUT_HEAD_FAIL = CommandInOutHeadError,
        READ_FILE_ID_FILTER_EMPTY = CommandReadFileIdFilterEmpty,
        INOUT_DATA_IS_NULL = CommandInOutDataIsNull,
        DetailInformationRCDBVersion = CommandReadRadioInfo_RcdbError,
        DetailInformationModelNumber = CommandReadRadioInfo_ModelNumberError,
        CPS_PASSWORD_EMPTY = CommandSendCPSPWDError,
        CPS_RESET_DEV_FAIL = CommandResetDeviceError,
        AUTHORITY_RANDOM = CommandAuthorityRandomError,
        // The name 059 reads IsNeedPassword's "password first" answer under.
        EXTSvrMode = NeedPassword
    }

    /// <summary>
    /// Error codes (ResponseData.ErrorCode) that the device service tells apart when the radio
    /// refuses a mode: CPSData, the radio's result word asking for the CPS password first; NOACK,
    /// no answer from the radio.
    /// </summary>
    public enum CommandCode
    {
        CPSData = CommandResult.NeedPassword,
        NOACK = CommandResult.NoResponse
    }

    /// <summary>
    /// Result of ApplicationChannel.Connect (an Int32, 0 on success), as the device service names it.
    /// </summary>
    public static class AppProtocolDefine
    {
        public static class AP_ERROR
        {
            public const int AP_SUCCESS = (int)CommandResult.Success;
        }
    }

    /// <summary>
    /// 进入CPS模式结果
    /// </summary>
    public enum EnterModeResult
    {
        Success = 0,		        //成功
        Failure = 1,			    //失败
        PowerUpProcessing = 2,		//上电处理中
        PowerDownProcessing = 3,	//下电处理中
        CPSWriteProcessing = 4,		//写，升级处理中
        RadioDisable = 5,		    //不可用
        TuneMode = 6,	            //工程模式
        LowBattery = 7,             //电量过低
        Password = 8                  //密码
    }
}
