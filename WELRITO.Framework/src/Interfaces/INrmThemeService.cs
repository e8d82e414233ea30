/*
 * Theme service contract built on ResourceDictionary; NrmHelper calls its ApplyTheme after the
 * language service's.
 */
using System.Windows;

namespace WELRITO.Framework.Interfaces
{
    public interface INrmThemeService
    {
        ResourceDictionary GetTheme();
        void SetTheme(ResourceDictionary themes);
        void ApplyTheme(FrameworkElement element);
    }
}
