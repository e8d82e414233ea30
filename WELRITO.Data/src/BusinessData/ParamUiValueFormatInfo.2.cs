/*
 * Holds display formatting settings for a parameter value: a format kind, a format argument and a
 * character casing. SetUiFormat reads only the kind and argument. It zero-pads a display string on
 * the left, or pads its fractional part with zeros on the right. Format is read through
 * Convert.ToInt32, so it must hold something convertible to a digit count. CharacterCasing is only
 * stored here.
 */
using System;

namespace WELRITO.Data.BusinessData
{
    public class ParamUiValueFormatInfo
    {
        private System.Windows.Controls.CharacterCasing _characterCasing;

        private object _format;
        private UiFormatType _uiFormatType;
        public System.Windows.Controls.CharacterCasing CharacterCasing { get { return _characterCasing; } set { _characterCasing = value; } }
        /// <summary>
        /// Stored as object and converted with Convert.ToInt32 when used; for both padding kinds it
        /// is the target digit count.
        /// </summary>
        public object Format { get { return _format; } set { _format = value; } }
        public UiFormatType UiFormatType { get { return _uiFormatType; } set { _uiFormatType = value; } }

        public ParamUiValueFormatInfo()
        { }
        public ParamUiValueFormatInfo(UiFormatType uiFormatType, object format)
        {
            _uiFormatType = uiFormatType;
            _format = format;
        }
        #region Methods
        /// <summary>
        /// 设置UI界面显示的格式
        /// </summary>
        /// <param name="uiValue"></param>
        /// <returns></returns>
        public string SetUiFormat(string uiValue)
        {
            // The input is returned unchanged for UiFormatType.None and for any kind the switch
            // does not handle.
            string result = uiValue;
            switch (this.UiFormatType)
            {
                case UiFormatType.IntComplement:
                    // PadLeft only lengthens: "7" with Format 3 becomes "007", while "1234" with
                    // Format 3 stays "1234".
                    result = result.PadLeft(Convert.ToInt32(Format), '0');
                    break;
                case UiFormatType.DecComplement:
                    //1.小数点的位置
                    int dotCount = result.IndexOf(".");
                    //2.小数点后的的位数
                    int decLen = result.Substring(dotCount + 1).Length;
                    //3.需要补的小数长度
                    int decCount = Convert.ToInt32(Format);
                    // With a dot, zeros are appended until the fraction reaches Format digits:
                    // "3.1" with Format 3 gets two zeros and becomes "3.100". A fraction already
                    // that long or longer is left as is.
                    if (dotCount != -1)
                    {
                        decCount -= decLen;
                        if (decCount > 0)
                        {
                            for (int i = 0; i < decCount; i++)
                            {
                                result += "0";
                            }
                        }
                    }
                    else
                    {
                        // Without a dot, decLen is not used; a dot and Format zeros are added, so
                        // "5" with Format 2 becomes "5.00".
                        string decStr = string.Empty;
                        for (int i = 0; i < decCount; i++)
                        {
                            decStr += "0";
                        }
                        result = result + "." + decStr;
                    }
                    break;
                case UiFormatType.None:
                    break;
            }
            return result;
        }
        #endregion
    }
    
}
