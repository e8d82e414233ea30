using WELRITO.Protocal.Basic;

namespace WELRITO.Protocol.AppProtocol
{
    /// <summary>
    /// The numbers are sparse and set explicitly. A member added without a value takes the previous
    /// value plus one.
    /// </summary>
    public enum BaseInforItem
    {
        //客户软件需要实现的信息
        ModelNumber = 0,            // 型号
        FirmareVersion = 1,         // 固件版本
        RcdbVersion = 2,            // RCDB版本
        BootVersion = 3,            // BOOT版本
        TuningDataVersion = 6,      // Tuning Data版本
        FixedStringVersion = 7,     // 固定字符串版本
        FontVersion = 8,            // 字体文件版本
        ImageVersion = 9,           // 图片文件版本
        TEIorESN = 10,              // 电台的ID
        SN = 11,                    // SN
        ModelName = 17,             // 电台名

        //客户软件可能实现的信息
        AnimationVersion = 256, // 开机动画版本信息
        /// <summary>
        /// The block from 65520 to 65526 is 0xFFF0 to 0xFFF6, at the top of the 16-bit range.
        /// </summary>
        BoardType = 65520,        // 电台板类型，0-Main Board；1-Aux Board

        //自研固件需要实现的信息
        VoiceVersion = 65524,       // 电台语音版本
        RCDBBuildTime = 65526,      // RCDB文件编译时间

        //自研固件需要实现但已合入标准协议版本
        BluetoothVersion = 69,      //蓝牙版本
        //自研固件需支持，但标准协议未定 
        LicenseFeature = 512,	   // 支持的功能特性
        L2BootVersion = 101, //L2 BOOT 版本
        //标准协议中命令未定义7.1,7.2具体命令。
        HRCPP_GetRadioInfo_Operation_FixedString_LANG_NUM = 113, //获取当前使用的fixed语言数量
        FontLangNum = 120, //FONT语言数
        XmlVersion = 115, //XML版本
        NoiseReduction = 118, //降噪方式

        // Names the device service (008) uses for the same items.
        rcdbversion = RcdbVersion,
        FirmwareVersion = FirmareVersion,
        TEI = TEIorESN,
        CCU_SN = SN,
        HardwareVersions = BoardType,
        RcdbBuildTime = RCDBBuildTime,
        FixStringVersion = FixedStringVersion,
        URA_VERSION = BluetoothVersion,
        License = LicenseFeature,
        BootVersion2 = L2BootVersion,
        xmlVersion = XmlVersion,
        LanguagePackage = HRCPP_GetRadioInfo_Operation_FixedString_LANG_NUM,
        FontLangIds = FontLangNum,
    }

}
