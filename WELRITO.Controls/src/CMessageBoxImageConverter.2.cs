/*
 * Turns a CMessageBoxImage value into the icon shown in the message box, using one PNG per image
 * kind and no image for None. It converts one way only.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;
using System.Windows.Media.Imaging;
using System.Windows.Ink;
namespace WELRITO.Controls
{
    public class CMessageBoxImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is parsed from its string form, so a CMessageBoxImage, its name or its
            // number all work. Aliases such as Waring parse to Warning's value. A null value or an
            // unknown name throws.
            CMessageBoxImage enumCMessageBoxImage = (CMessageBoxImage)Enum.Parse(typeof(CMessageBoxImage), value.ToString());
            ImageSource image = null;
            switch (enumCMessageBoxImage)
            {
                case CMessageBoxImage.OK:
                    // The pack URI resolves the image from this assembly's resources, so the
                    // images must be built as resources in WELRITO.Controls.
                    image = new BitmapImage(new Uri("pack://application:,,,/WELRITO.Controls;component/Images/ticon_ok.png", UriKind.Absolute));
                    break;
                case CMessageBoxImage.Error:
                    image = new BitmapImage(new Uri("pack://application:,,,/WELRITO.Controls;component/Images/ticon_error.png", UriKind.Absolute));
                    break;
                case CMessageBoxImage.Question:
                    image = new BitmapImage(new Uri("pack://application:,,,/WELRITO.Controls;component/Images/ticon_question.png", UriKind.Absolute));
                    break;
                case CMessageBoxImage.Warning:
                    image = new BitmapImage(new Uri("pack://application:,,,/WELRITO.Controls;component/Images/ticon_warn.png", UriKind.Absolute));
                    break;
                // Returning null leaves the bound image empty.
                case CMessageBoxImage.None:
                    image = null;
                    break;
            }
            return image;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so bindings that use this converter must be
            // one-way.
            throw new NotSupportedException();
        }
    }
}
