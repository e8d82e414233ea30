/*
 * Converts between a bool and the text paired with it in a Dictionary<bool, string> passed as the
 * binding parameter: Convert finds the key whose text equals the value's string form, and
 * ConvertBack looks up the text for a bool.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace WELRITO.ParamControls
{
    public class Int2BoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, 
            System.Globalization.CultureInfo culture)
        {
            // The first entry whose text matches wins, so with {true:"1", false:"0"} a value of 1
            // gives true.
            foreach (KeyValuePair<bool, string> item in
                parameter as Dictionary<bool, string>)
            {
                if (item.Value.Equals(value.ToString()))
                {
                    return item.Key;
                }
            }

            // A value that matches no text falls back to false.
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, 
            System.Globalization.CultureInfo culture)
        {
            Dictionary<bool, string> lookup = parameter as Dictionary<bool, string>;
            string result = string.Empty;
            // When the bool has no entry, TryGetValue sets result to null, so null is returned
            // rather than an empty string.
            lookup.TryGetValue((bool)value, out result);
            return result;
        }

      
    }
}
