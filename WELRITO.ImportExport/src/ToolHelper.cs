/*
 * Small helpers for the import and export code. They pick a parameter's display name by the
 * current UI language and build that parameter's error text from its validation result. They also
 * map a template's type name to a ModelType with the same rule as ExportHelper, and show an
 * information prompt on the UI thread.
 */
using System;
using System.Collections.Generic;
using WELRITO.Data.BusinessData;
using WELRITO.DataCheck;
using DotNet.Language;
using WELRITO.Config;
using System.Data;
using WELRITO.Controls;
using System.Windows;

namespace WELRITO.ImportExport
{
    internal class ToolHelper
    {
        public static string GetParamName(ParamBase pb)
        {
            string name=string.Empty;
            // The language code is lowercased first, so "en-US" matches; every other language, not
            // only Chinese, falls through to AliasCn.
            if (LanguagePackage.CurrentLanguageType.ToLower().Equals("en-us"))
            {
                name = pb.AliasEn;
            }
            else
            {
                name = pb.AliasCn;
            }
            return name;
        }
        public static string GetErrorText(ParamBase pb)
        {
            string text = string.Empty;
            // Returns an empty string when validation found no error.
            if(pb.ValidationResult.ErrorType!=ErrorTypeEnum.None)
            {
                // The alias and the error string are joined with no separator, e.g. a name
                // directly followed by its error message.
                text = GetParamName(pb) + pb.ValidationResult.ErrorTypeString;
            }
            return text;
        }
        public static CheckResult GetCheckResult(TemplateBase template,Dictionary<int,DataTable> tables)
        {
            return null;
        }
        public static ModelType GetModelType(TemplateBase template)
        {
            // A null template or an unlisted type name gives IXSANIX.
            ModelType modelType = ModelType.IXSANIX;
            // Returning early skips ToString on a null template.
            if(template==null)
            {
                return modelType;
            }
            switch(template.Type.ToString().ToUpper())
            {
                case "IXSANIX":
                    {
                        modelType = ModelType.IXSANIX;
                        break;
                    }
                case "QEU":
                    {
                        modelType = ModelType.QEU;
                        break;
                    }
                case "LORBENO":
                    {
                        modelType = ModelType.LORBENO;
                        break;
                    }
            }
            return modelType;

        }

        public static void OpenPromptMessageBox(string showText)
        {
            // Routing through the application dispatcher lets background threads show the box;
            // Invoke is synchronous, so the caller waits until the delegate has run on the UI
            // thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // The caption is looked up in the language package under the key "PromptMessage".
                CMessageBox.Show(showText, LanguagePackage.FindKey("PromptMessage"), CMessageBoxButton.OK, CMessageBoxImage.Information, false, false, null);
            }));
        }
    }
}
