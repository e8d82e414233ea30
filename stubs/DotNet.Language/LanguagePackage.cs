// Stand-in for the outside library DotNet.Language (not in this tree, not served by a registry):
// only the members the tree calls. The program looks its texts up by key in code (FindKey) and in
// XAML and Application.TryFindResource (DynamicResource Add, TryFindResource("Chinese")), so the
// texts of a language are one WPF resource dictionary of strings: Language/<language>.xaml beside
// the program, <sys:String x:Key="...">text</sys:String>. SetLanguage reads it and, in a running
// WPF application, swaps it into Application.Current.Resources. A key with no text is shown as the
// key itself. 058 ships the language files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace DotNet.Language
{
    public static class LanguagePackage
    {
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly Dictionary<string, string> texts = new Dictionary<string, string>();
        private static string currentLanguageType = "zh-CN";
        private static bool loaded;
        private static object appDictionary;

        public static string CurrentLanguageType => currentLanguageType;

        public static void SetLanguage(string languageType)
        {
            lock (texts)
            {
                currentLanguageType = string.IsNullOrEmpty(languageType) ? "zh-CN" : languageType;
                texts.Clear();
                loaded = true;
                var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language", currentLanguageType + ".xaml");
                if (File.Exists(file))
                {
                    foreach (var item in XDocument.Load(file).Root.Elements())
                    {
                        var key = (string)item.Attribute(XName.Get("Key", XamlNamespace));
                        if (key != null) texts[key] = item.Value;
                    }
                }
            }
            // Only where WPF is loaded: the stand-in also runs in hosts and tests without it.
            if (AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == "PresentationFramework"))
            {
                SwapApplicationResources();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SwapApplicationResources()
        {
            var app = System.Windows.Application.Current;
            if (app == null) return;
            Action swap = () =>
            {
                var dictionary = new System.Windows.ResourceDictionary();
                lock (texts)
                {
                    foreach (var text in texts) dictionary[text.Key] = text.Value;
                }
                if (appDictionary != null) app.Resources.MergedDictionaries.Remove((System.Windows.ResourceDictionary)appDictionary);
                app.Resources.MergedDictionaries.Add(dictionary);
                appDictionary = dictionary;
            };
            if (app.Dispatcher.CheckAccess()) swap();
            else app.Dispatcher.BeginInvoke(swap);
        }

        public static string FindKey(string key)
        {
            if (key == null) return string.Empty;
            if (!loaded) SetLanguage(currentLanguageType);
            lock (texts)
            {
                return texts.TryGetValue(key, out var text) ? text : key;
            }
        }
    }

    /// <summary>The form "Key".FindKey() that the starters and controls use.</summary>
    public static class LanguageExtensions
    {
        public static string FindKey(this string key) => LanguagePackage.FindKey(key);
    }
}
