/*
 * Turns a catalogue key into a pack URI string for a PNG under Images/CateLogIcons in the
 * WELRITO.ParamTemplateBiz assembly. When that image cannot be loaded, it returns the NONE.png URI
 * instead. The result is the URI string, not an image object.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace WELRITO.ParamTemplateBiz.Converters
{
    [ValueConversion(typeof(string), typeof(string))]
    public class StringToCateLogImageSource : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For example, the value "Audio" gives ".../CateLogIcons/Audio.png"; a null value
            // formats as empty and gives ".../CateLogIcons/.png".
            string retUri = string.Format("pack://application:,,,/WELRITO.ParamTemplateBiz;component/Images/CateLogIcons/{0}.png", value);
            if (CheckImageExits(retUri)) return retUri;
            else
                return "pack://application:,,,/WELRITO.ParamTemplateBiz;component/Images/CateLogIcons/NONE.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// Probes by constructing a BitmapImage from the URI and counts any exception as absent.
        /// The probe image is discarded, so the binding target loads the icon again.
        /// </summary>
        private bool CheckImageExits(string path)
        {
            bool ret = true;
            try
            {
                BitmapImage bitmap = new BitmapImage(new Uri(path));
            }
            catch
            {
                ret = false;
            }

            return ret;
        }
    }
}
