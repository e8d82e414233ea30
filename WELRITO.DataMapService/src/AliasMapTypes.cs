namespace WELRITO.DataMapService
{
    public enum TemplateType
    {
        None = 0,
        IXSANIX = 1,
        QEU = 2,
        Lorbeno = 3
    }

    /// <summary>
    /// These are the kinds a group or parameter name resolves to through GetTerminalDataType, per
    /// language.
    /// </summary>
    public enum TerminalDataAliasType
    {
        /// <summary>
        /// [终端信息] 分组
        /// </summary>
        TerminalInformation = 0,
        /// <summary>
        /// 设备型号
        /// </summary>
        DeviceType = 1,

        /// <summary>
        /// 型号编号
        /// </summary>
        ModelNumber = 2,

        /// <summary>
        /// RCDB 文档版本
        /// </summary>
        RcdbVersion = 3,
        /// <summary>
        /// 语言
        /// </summary>
        Language = 4
    }

    /// <summary>
    /// Chinese is used only when the language value is exactly "zh-CN".
    /// </summary>
    public enum LanguageType
    {
        English = 0,
        Chinese = 1
    }
}
