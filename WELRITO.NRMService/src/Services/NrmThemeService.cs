/*
 * Holds one theme resource dictionary and applies it to elements. Applying overwrites an element's
 * same-keyed local resources and then merges the whole dictionary. SetTheme stores the dictionary
 * and publishes the service globally; ApplyTheme does nothing until a theme is set.
 */
using System;
using System.Linq;
using System.Windows;
using WELRITO.Framework.Common;
using WELRITO.Framework.Interfaces;

namespace WELRITO.NRMService.Services
{
    public class NrmThemeService : INrmThemeService
    {
        ResourceDictionary nrmThemes = null;

        public void ApplyTheme(FrameworkElement element)
        {
            if (this.nrmThemes == null)
            {
                return;

            }

            this.ReplaceResourcesStyle(element, this.nrmThemes);
        }

        public System.Windows.ResourceDictionary GetTheme()
        {
            return this.nrmThemes;
        }

        public void SetTheme(ResourceDictionary themes)
        {
            this.nrmThemes = themes;

            GlobalVraiable.nrmThemes = this;
        }

        private void ReplaceResourcesStyle(FrameworkElement control, ResourceDictionary dic)
        {
            if (dic == null)
            {
                return;
            }

            foreach (object key in dic.Keys)
            {
                string styleKey = key.ToString();
                // Keys are compared by their string form. A theme key that the element does not
                // already have is not copied here; it is still reachable through the merge at the
                // end.
                if (!control.Resources.Contains(styleKey))
                {
                    continue;
                }

                if (control.Resources[styleKey] is DataTemplate && dic[styleKey] != null)
                {
                    DataTemplate data = dic[styleKey] as DataTemplate;
                    // While still unsealed, the replacement template takes the DataType of the one
                    // it replaces, so implicit template lookup keeps working; this changes the theme
                    // dictionary's own template object.
                    if (!data.IsSealed)
                    {
                        data.DataType = (control.Resources[styleKey] as DataTemplate).DataType;
                    }
                    control.Resources[styleKey] = dic[styleKey];
                }
                else
                {
                    control.Resources[styleKey] = dic[styleKey];
                }
            }
            // Local entries take precedence over merged ones, which is why matching keys are
            // overwritten above; the merge supplies the rest, and each call adds the dictionary
            // again.
            control.Resources.MergedDictionaries.Add(dic);
        }

    }


}
