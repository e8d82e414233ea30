/*
 * Language service contract: NrmHelper calls its ApplyTheme, and SetTheme takes a language type
 * string.
 */
using System.Windows;

namespace WELRITO.Framework.Interfaces
{
    public interface INrmLanguageService
    {
        ResourceDictionary GetTheme();
        bool SetTheme(string languageType);
        void ApplyTheme(FrameworkElement element);
        string GetLanguage();
    }
}
