/*
 * Converts a value into a pack URI string for a PNG in this assembly's CateLog icon folder and
 * falls back to the NONE icon when that image cannot be loaded. Loading is tested by building a
 * BitmapImage from the URI, and any exception counts as missing. ConvertBack returns null, so the
 * conversion only runs one way.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace WELRITO.ParamTemplateBiz.Converters
{
    /// <summary>
    /// 将目录名称转换为图片路径，图片不存在时返回默认图片路径
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class StringToCateLogImageSource : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For example, the value "ABC" gives ".../Images/CateLogIcons/ABC.png", while a null
            // value formats as an empty name and gives ".../CateLogIcons/.png".
            string path = string.Format("pack://application:,,,/WELRITO.ParamTemplateBiz;component/Images/CateLogIcons/{0}.png", value);
            if (CheckImageExits(path))
            return path;
            else return "pack://application:,,,/WELRITO.ParamTemplateBiz;component/Images/CateLogIcons/NONE.png";
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        private bool CheckImageExits(string path)
        {
            bool result = true;
            try
            {
                // The image is created only to provoke a failure; any exception, whether from a
                // malformed URI or a missing resource, makes the path count as absent.
                BitmapImage bitmap = new BitmapImage(new Uri(path));
            }
            catch
            {
                result = false;
            }
            return result;
        }
    }
}
