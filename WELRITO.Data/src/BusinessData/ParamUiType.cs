/*
 * Enumerates the UI kinds a parameter can be shown and edited as. The first block takes the
 * numbers 0 to 38 from declaration order, and the many aliases reuse those numbers. Further kinds
 * start fresh at 100, 200, 300 and 400, so the blocks stay clear of each other.
 */
namespace WELRITO.Data.BusinessData
{ 
    /// <summary>
    /// 枚举 - UI显示类型枚举
    /// </summary>
    public enum ParamUiType
    {
        /// <summary>
        /// Inserting or reordering names here shifts every later number in this block, including
        /// any value already stored as a number.
        /// </summary>
        UiUnknowType = 0,//未知类型
        UiHexStringType,//16 进制字符串
        UiStringType, //字符串
        UiBoolType,//布尔类型
        UiIntType,//整数类型
        UiUIntType,//正整数类型
        UiIntRangesType,//整数范围类型
        UiStringRangesType,//字符串范围类型
        UiMixIntStringRanges,//混合类型
        UiFloatType, //浮点类型  
        UiDoubleType,//对应数据库中的精度
        UiUnionType,//联合
        UiIntRangesComboxType,//整数范围类型
        UiP3DialType,//P3 拨号
        UiFlatDialType,//Flat 拨号
        UiRegexType,//通用正则表达式
        UiBinaryType, //二进制
        UiCheckBoxType,
        UiSpecialValidateType,
        UiTxContactType,
        UiOnlyCharOrNumType,
        UiFreqType,//频率
        UiIPType,
        UiUserDateTimerType,
        UiDateRangerType,
        UiStringRangesCanEditType,
        PasswordType,
        UiPadLeftString0,   //带位补0的字符型
        IPBoxType,
        OneTouchCallId,
        NoneDisplayType,//不显示
        PhoneNumerType,//PhoneNumber输入类型
        UiFixedHexStringType,//16 进制字符串且长度固定
        UitoSamMixIntStringRanges,
        FullCallId,
        UiRegexStarType,    //专门用于表格中的通用正则表达式，其中的*号为通配符
        UiOTARBrowseBtnType,    //用于PA表里的Browse按钮
        UiHexType,          //数字和十六进制混合输入方式。15进制输入
        UiStringRangesEditType,//字符串范围选择类型可以选择也可以编辑,  实时短信的text编辑框,UIPathBox
        // the names the parameter editor (045) uses
        Text = UiStringType, TextBox = UiStringType, Bool = UiBoolType, IntUpDown = UiIntType, Ip = UiIPType, BinaryBit = UiBinaryType, TextSpecial = UiSpecialValidateType,
        /// <summary>
        /// An alias shares its target's number, so Enum.ToString on such a value may return any of
        /// its names; compare values, not names.
        /// </summary>
        SingleRangeUpDown = UiFloatType, DoubleRangeUpDown = UiDoubleType, RangeComboBox = UiIntRangesType, ComboBox = UiStringRangesType, COMBOBOX = UiStringRangesType,
        CommonEditCombo = UiStringRangesCanEditType, EditCombo = UiStringRangesEditType, EditableComboBox = UiStringRangesEditType, Regex = UiRegexType, RegexStar = UiRegexStarType,
        HexType = UiHexType, Tooggle = UiCheckBoxType, DateRangeSelectInput = UiDateRangerType, TimeInput = UiUserDateTimerType, DoublePWDInput = PasswordType,
        ConnBandTypeInput = IPBoxType, NoneDisplay = NoneDisplayType, FullDialInput = FullCallId, OtarParameterFile = UiOTARBrowseBtnType, TxContactCtl = UiTxContactType,
        // the editor's types with no counterpart above
        TextNoLength = 100, IntLogicChannel, IntTuple, DoubleRangeUpDownNoButton, LimitedEditableComboBox, EditUnSelectCombo, Block, DiaInputComboBox, BinaryNoLenLimit,
        DGCEditCombox, HttpRegexUpdateOptionalInput, EditableString, Spinner, Percent, CELLTABLE, DynamicSetMultiFilter, PhoneLockSetting, Coordinate, CoordinateGroup,
        /// <summary>
        /// Value and Dictionary end this block at 120 and 121, well short of 200.
        /// </summary>
        ImportTrunkAirKeyButton, Value, Dictionary,
        HexPageAutoComplete = 200, FourBitDivision, // the data check's (037) UI types with no counterpart above
        // members the 056 rules use
        Combobox = UiStringRangesType, NaturaParam = 300,
        BinaryControl = UiBinaryType, CString_input = UiStringType, ComboEditBoxList = UiStringRangesEditType,
        Combox = UiStringRangesType, CompoBox = UiStringRangesType, CurrentCombobox = UiStringRangesType,
        GeneralNumber = UiIntType, HexEdit = UiHexStringType, HexString = UiHexStringType, InputText = UiStringType,
        Int = UiIntType, NormalTextBox = UiStringType, Num = UiIntType, Number = UiIntType, NumberEdit = UiIntType,
        Password = PasswordType, StandardCombox = UiStringRangesType, String = UiStringType, Textbox = UiStringType,
        /// <summary>
        /// GroupDial is declared further down and counts to 316, so this alias is 316; C# allows
        /// the forward reference.
        /// </summary>
        GroupCall = GroupDial,
        AirId = 301, BinaryRule, CString_choiceReadable, ComboBoxContactId, ContactIdCall, CurrentNumberValue, Custom,
        DRANONOFixedChannelFrequency, DcsCodeInput, Default, Digital, DtmfTextBox, Dynamic, Edit,
        EditControlWithLegalCheck, GroupDial, IXSANIXZoneType, IntAndLetter, Label, ListEditAndSearch, NUMBEREX,
        NormalParam, P3_CenterPhoneID, PT_NUMBER_ZONE, PT_Number, PassivityDropDownList, PhoneNumForFullDial, REInput,
        /// <summary>
        /// This line ends the 300 block at 333 with EmergencyCallNumPatten.
        /// </summary>
        SPINEDIT, TextBoxWithLimitedChars, 无线局域网络名称, StaticGroupCall, EmergencyCallNumPatten,
        /// <summary>
        /// None is a second name for 0, and the block from 400 runs to RangeOrMinus at 404.
        /// </summary>
        None = UiUnknowType, IncreaseRange = 400, IncreaseRangeId_NextNumRng, NoneOrAll, NoneUintDropListEdit, RangeOrMinus, // and 060's
    }
}
