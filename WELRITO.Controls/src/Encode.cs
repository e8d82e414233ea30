namespace WELRITO.Controls
{
    /// <summary>
    /// Text encoding a length limit is counted in (CommonEditComboBox, TextBoxUserControl,
    /// ParamLengthValidationRule). Written from its callers: the rule hands the member's name to
    /// Encoding.GetEncoding.
    /// </summary>
    public enum Encode
    {
        Default,
        ASCII,
        ASCII7,
        UTF8,
        utf,
        UTF32,
        UTF7,
        BigEndianUnicode,
        Unicode,
        GBK
    }
}
