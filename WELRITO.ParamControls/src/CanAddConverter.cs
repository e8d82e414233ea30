/*
 * WPF value converters that connect ComboBox and text controls to a ParamBase. One gates an add
 * action on non-blank input. The others expose a ParamBase's value, display text or option list to
 * a ComboBox and, on the way back, map typed or picked text onto the ParamBase. Most of them hold
 * the ParamBase in a field, given either at construction or remembered from the last Convert call,
 * and their ConvertBack writes into that object. Where ConvertBack returns null, nothing in the
 * ParamBase is read or written on the way back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace WELRITO.ParamControls
{
    public class CanAddConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // True only for a non-null value whose text has a non-white-space character: null, ""
            // and "  " give false, "5" gives true.
            if (value == null)
            {
                return false;
            }
            return string.IsNullOrWhiteSpace(value.ToString())? false : true;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    public class EditeCbxConverter : IValueConverter
    {
        private WELRITO.Data.BusinessData.ParamBase _paramBase;
        /// <summary>
        /// The ParamBase passed here is the one every ConvertBack writes to, whatever value is
        /// bound.
        /// </summary>
        public EditeCbxConverter(WELRITO.Data.BusinessData.ParamBase paramBase)
        {
            this._paramBase = paramBase;
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Convert.ToString turns a null value into an empty string, so the lookup and the
            // empty-text test below never see null.
            string tempValue = System.Convert.ToString(value)?.Trim();
            // Looks up the option whose display text equals the trimmed input; a non-null Key
            // marks a match.
            var hasDicValue = this._paramBase.CollectionRange.Values.FirstOrDefault(x => x.Value == tempValue);
            // Example: with options "0"→"Off" and "1"→"On", typing " On " trims to "On" and stores
            // the key "1" rather than the text.
            if (hasDicValue.Key != null)
            {
                this._paramBase.Value = hasDicValue.Key;
            }
            else
            {
                // Unmatched text is stored as typed. An empty entry is accepted only when
                // IsAllowValueEmpty is set; otherwise the previous Value stays.
                if (this._paramBase.IsAllowValueEmpty)
                {
                    this._paramBase.Value = tempValue;
                }
                else
                {
                     if (tempValue != "")
                     {
                        this._paramBase.Value = tempValue;
                     }
                }
            }
            // Returns the stored Value, so the target receives the key, or the unchanged previous
            // value, not the typed text.
            return this._paramBase.Value;

        }
    }

    /// <summary>
    /// 为了给ComboBox.Value 赋值
    /// </summary>
    public class DisplayValueConverter : IValueConverter
    {
        private WELRITO.Data.BusinessData.ParamBase parambase = null;
        /// <summary>
        /// Remembers the ParamBase for the later ConvertBack on this instance, so ConvertBack needs
        /// at least one Convert with a ParamBase to have run first.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            parambase = value as WELRITO.Data.BusinessData.ParamBase;
            if (parambase != null)
            {
                return parambase.Value;
            }
            return null;
        }        

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string tempValue = System.Convert.ToString(value)?.Trim();
            // Matched display text is stored as its key and unmatched text as typed; both go
            // through SetUIValue with false as the second argument.
            var hasDicValue = parambase.CollectionRange.Values.FirstOrDefault(x => x.Value == tempValue);
            if (hasDicValue.Key != null)
            {
                parambase.SetUIValue(hasDicValue.Key, false);
            }
            else
            {
                //输入的值未关联列表值
                parambase.SetUIValue(tempValue, false);
            }

            // Returns the same ParamBase, so the source keeps its object reference while that
            // object's UI value has changed.
            return parambase;
        }
    }
    /// <summary>
    /// 为了给没有初始值的ComboBox.Value 赋值,并且把value值差变成key
    /// </summary>
    public class ComboBoxWithOutItemConverter : IValueConverter
    {
        private WELRITO.Data.BusinessData.ParamBase parambase = null;
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Once a ParamBase has been seen, later calls return its UiValue and ignore the value
            // passed in.
            if (parambase != null)
            {
                return parambase.UiValue;
            }
            parambase = value as WELRITO.Data.BusinessData.ParamBase;
            if (parambase != null)
            {
                return parambase.UiValue;
            }
            return null;
        }        

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string tempValue = System.Convert.ToString(value)?.Trim();
            // Only the localized "Analog" entry gives Value "1"; every other text, blank included,
            // gives "0".
            if (tempValue == DotNet.Language.LanguagePackage.FindKey("Analog"))
            {
                //模拟量
                parambase.Value = "1";
            }
            else 
            {
                parambase.Value = "0";
            }
            
            // A string target gets the trimmed text back; any other target gets the ParamBase.
            if (targetType == typeof(string))
            {
                return tempValue;
            }
            return parambase;
        }
    }

    /// <summary>
    /// 将参数转换成ComboBox成可接收的Item
    /// </summary>
    public class ParamToComboBoxDicItemConverter : IValueConverter
    {
        private WELRITO.Data.BusinessData.ParamBase parambase = null;
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Pairs the stored Value as key with the UiValue as display text.
            parambase = value as WELRITO.Data.BusinessData.ParamBase;
            if (parambase != null)
            {
                return new KeyValuePair<string, string>(parambase.Value, parambase.UiValue);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // value must be a boxed KeyValuePair<string, string>; null or another type makes the
            // cast throw. Only the display text is written back, and the Key is dropped.
            KeyValuePair<string, string> keyValue = (KeyValuePair<string, string>)value;
            parambase.UiValue = keyValue.Value;
            return parambase;
        }
    }

    /// <summary>
    /// 将参数转换成ComboBox成可接收的DateRange
    /// </summary>
    public class ParamToComboBoxDicRangeConverter : IValueConverter
    {
        private WELRITO.Data.BusinessData.ParamBase parambase = null;
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            parambase = value as WELRITO.Data.BusinessData.ParamBase;
            if (parambase != null)
            {
                // The option list itself becomes the items source.
                return parambase.CollectionRange.Values;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// 将参数转换成ComboBox成可接收的DateRange
    /// </summary>
    public class ParamToComboBoxEditRangeConverter<T> : IValueConverter where T : struct, IFormattable, IComparable<T>
    {
        private WELRITO.Data.BusinessData.ParamBase paramBase = null;
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            paramBase = value as WELRITO.Data.BusinessData.ParamBase;
            if (paramBase != null)
            {
                // The items are whatever ParamRangeHelper.GetIncreaseRange builds from this
                // ParamBase for the type argument T.
                return ParamRangeHelper.GetIncreaseRange<T>(paramBase);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
