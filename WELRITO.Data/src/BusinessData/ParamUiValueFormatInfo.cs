/*
 * Describes how a parameter value is shown in the UI, as a format type, a format argument and a
 * character casing. SetUiFormat reads the type and the argument to pad a string. It either
 * left-pads an integer with zeros or appends zeros after the decimal point.
 */
using System;
using System.Windows.Controls;

namespace WELRITO.Data.BusinessData
{
    public class ParamUiValueFormatInfo
    {
        #region Public Properties

        public CharacterCasing CharacterCasing
        {
            get { return _characterCasing; }
            set { _characterCasing = value; }
        }


        /// <summary>
        /// Untyped, but both padding modes pass it through Convert.ToInt32 as a digit count.
        /// </summary>
        public object Format
        {
            get { return _format; }
            set { _format = value; }
        }

        public UiFormatType UiFormatType
        {
            get { return _uiFormatType; }
            set { _uiFormatType = value; }
        }

        #endregion

        #region  Constructors

        public ParamUiValueFormatInfo()
        {

        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="uiFormatType">值显示类型</param>
        /// <param name="format">值格式化类型</param>
        public ParamUiValueFormatInfo(UiFormatType uiFormatType, object format)
        {
            _uiFormatType = uiFormatType;
            _format = format;
        }

        #endregion
        /// <summary>
        /// 值显示格式化
        /// </summary>
        /// <param name="uiValue">值</param>
        /// <returns></returns>
        public string SetUiFormat(string uiValue)
        {
            string result = uiValue;
            switch (UiFormatType)
            {
                case UiFormatType.IntComplement:
                    // Format is the total width: "7" with Format 3 becomes "007", and a value
                    // already that long is unchanged.
                    result = result.PadLeft(Convert.ToInt32(Format), '0');
                    break;
                case UiFormatType.DecComplement:
                    {
                        int decTarget = result.IndexOf(".");//刷写数据包含小数点 例如：85.5
                        // With no dot, decTarget is -1 and this is the whole string's length; the
                        // value is only used in the dot branch.
                        int crtLength = result.Substring(decTarget + 1).Length; //当前数值小数部分的长度
                        int len = Convert.ToInt32(Format); // format 目标精度  进度 = 整数（int）+小数部分长度（crtLength）

                        if (decTarget != -1) // 数值如果存在小数点 则为小数  例如 Natural Freq
                        {

                            // Format is the wanted digit count after the dot. "85.5" with Format 3
                            // has one digit, so two zeros are added to give "85.500". Extra digits
                            // are never trimmed.
                            len -= crtLength;//小数部分长度为  （目标小数部分长度）=目标精度（Format）-整数部分长度
                            if (len > 0)
                            {
                                for (int i = 0; i < len; i++)
                                {
                                    result += "0";
                                }
                            }
                        }
                        else // 不存在
                        {
                            // Without a dot the value gets a dot and Format zeros, so "85" with
                            // Format 2 becomes "85.00", and Format 0 gives "85.".
                            string decStr = string.Empty;
                            for (int i = 0; i < len; i++)
                            {
                                decStr += "0";
                            }

                            result = result + "." + decStr;
                        }

                    }
                    break;
                case UiFormatType.None:
                default:
                    break;
            }
            return result;
        }

        private CharacterCasing _characterCasing;
        private object _format;
        private UiFormatType _uiFormatType;
    }
}
