/*
 * Passes an element to the language service's ApplyTheme and then to the theme service's, skipping
 * whichever service GlobalVraiable holds as null.
 */
using System.Windows;
using WELRITO.Framework.Common;

namespace WELRITO.Framework.Helpers
{
    public class NrmHelper
    {
        public static void ReplaceStyle(FrameworkElement element)
        {
            if (GlobalVraiable.nrmLanguages != null)
            {
                GlobalVraiable.nrmLanguages.ApplyTheme(element);
            }
            if(GlobalVraiable.nrmThemes!=null)
            {
                GlobalVraiable.nrmThemes.ApplyTheme(element);
            }
        }
    }
}
