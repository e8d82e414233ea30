// Stand-in for the outside library DotNet.Language (not in this tree, not served by a registry):
// only the members the tree calls. Texts come from Language/<language>.xml beside the program,
// <Language><Item Key="..." Value="..."/></Language>; a key with no text is shown as the key itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace DotNet.Language
{
    public static class LanguagePackage
    {
        private static readonly Dictionary<string, string> texts = new Dictionary<string, string>();
        private static string currentLanguageType = "zh-CN";

        public static string CurrentLanguageType
        {
            get { return currentLanguageType; }
            set { SetLanguage(value); }
        }

        public static void SetLanguage(string languageType)
        {
            currentLanguageType = string.IsNullOrEmpty(languageType) ? "zh-CN" : languageType;
            lock (texts)
            {
                texts.Clear();
                var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language", currentLanguageType + ".xml");
                if (!File.Exists(file)) return;
                foreach (var item in XDocument.Load(file).Root.Elements("Item"))
                {
                    texts[(string)item.Attribute("Key")] = (string)item.Attribute("Value");
                }
            }
        }

        public static string FindKey(string key)
        {
            if (key == null) return string.Empty;
            lock (texts)
            {
                return texts.TryGetValue(key, out var text) ? text : key;
            }
        }
    }
}
