/*
 * Turns a CMessageBoxImage value, or any value whose ToString gives one of its names, into a
 * bitmap from a pack resource so the dialog can bind its icon. The conversion is one-way.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media;
namespace WELRITO.Controls
{
    public class CMessageBoxImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // Going through ToString accepts both the enum value and its name as a string. A null
            // value throws NullReferenceException, and a name that doesn't match a member throws
            // ArgumentException.
            CMessageBoxImage cMessageBoxImage = (CMessageBoxImage)Enum.Parse(typeof(CMessageBoxImage), value.ToString());
            ImageSource imageSource = null;
            // None, and any defined value not listed below, return null, so the bound image shows
            // nothing.
            switch (cMessageBoxImage)
            {
                case CMessageBoxImage.OK:
                    imageSource = new BitmapImage(new Uri("pack://application:,,,/G2CPS.Controls;component/Images/ticon_ok.png", UriKind.Absolute));
                    break;
                case CMessageBoxImage.Error:
                    imageSource = new BitmapImage(new Uri("pack://application:,,,/G2CPS.Controls;component/Images/ticon_error.png", UriKind.Absolute));
                    break;
                case CMessageBoxImage.Question:
                    imageSource = new BitmapImage(new Uri("pack://application:,,,/G2CPS.Controls;component/Images/ticon_question.png", UriKind.Absolute));
                    break;
                case CMessageBoxImage.Warning:
                    imageSource = new BitmapImage(new Uri("pack://application:,,,/G2CPS.Controls;component/Images/ticon_warn.png", UriKind.Absolute));
                    break;
                case CMessageBoxImage.None:
                    imageSource = null;
                    break;
            }
            return imageSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Bindings that use this converter must be one-way.
            throw new NotSupportedException();
        }
    }
}
