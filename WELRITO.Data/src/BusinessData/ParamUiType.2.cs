namespace WELRITO.Data.BusinessData {
    /// <summary>
    /// Selects how a parameter is edited and validated on screen. VirtualParam treats
    /// UiUserDateTimerType as six linked date and time params.
    /// </summary>
    public enum ParamUiType
    {
        /// <summary>
        /// 未知
        /// </summary>
        UiUnknowType,
         /// <summary>
        /// 十六进制字符串
        /// </summary>
        UiHexStringType,
        /// <summary>
        /// 字符串
        /// </summary>
        UiStringType,
        /// <summary>
        /// 布尔值
        /// </summary>
        UiBoolType,
        /// <summary>
        /// 整数
        /// </summary>
        UiIntType,
        /// <summary>
        /// 无符号整数
        /// </summary>
        UiUIntType,
        /// <summary>
        /// 整数取值范围
        /// </summary>
        UiIntRangesType,
        /// <summary>
        /// 字符串取值范围
        /// </summary>
        UiStringRangesType,

        /// <summary>
        /// 混合整数，字符取值范围
        /// </summary>
        UiMixIntStringRanges,

        /// <summary>
        /// The members after this point carry no values of their own, so inserting a member above
        /// one shifts the numeric value of every member after it.
        /// </summary>
        UiFloatType,
        UiDoubleType,
        UiUnionType,
        /// <summary>
        /// 整数取值范围
        /// </summary>
        UiIntRangesComboxType,
        UiP3DialType,
        UiFlatDialType,
        UiRegexType,
        UiBinaryType,
        UiCheckBoxType,
        UiSpecialValidateType,
        UiTxContactType,
        UiOnlyCharOrNumType,
        UiFreqType,
        UiIPType,
        /// <summary>
        /// VirtualParam reads and writes this type through six real params.
        /// </summary>
        UiUserDateTimerType,
        UiDateRangerType,
        UiStringRangesCanEditType,
        PasswordType,
        UiPadLeftString0,
        IPBoxType,
        OneTouchCallId,
        /// <summary>
        /// 不需要在界面显示的参数
        /// </summary>
        NoneDisplayType,
        PhoneNumerType,
        /// <summary>
        /// 十六进制字符串，该类型value必须是0xffff样式
        /// </summary>
        UiFixedHexStringType,
        /// <summary>
        /// 支持离线配置工具导入导出数据
        /// </summary>
        UitoSamMixIntStringRanges,
        FullCallId,
        /// <summary>
        /// 支持正则表达式的字符串参数--可以包含未知类型参数
        /// </summary>
        UiRegexStarType,
        /// <summary>
        /// OTAR 设置时 支持文件选择按钮
        /// </summary>
        UiOTARBrowseBtnType
    }
}
