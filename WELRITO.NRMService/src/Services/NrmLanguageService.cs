/*
 * Loads a language pack XAML file from the LanguagePackages folder beside the application and
 * merges it into the application's resources, replacing the pack loaded before. Any merged
 * dictionary whose source path starts with that folder counts as a pack, both for the application
 * and, in ApplyTheme, for a single element. GetLanguage reads the language code back from the
 * loaded file's name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Framework.Common;
using WELRITO.Framework.Interfaces;

namespace WELRITO.NRMService.Services
{
    public class NrmLanguageService : INrmLanguageService
    {
        string baseDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LanguagePackages");

        ResourceDictionary nrmlanguage = null;


        public void ApplyTheme(FrameworkElement element)
        {
            Collection<ResourceDictionary> _ProjectMergedDictionaries = element.Resources.MergedDictionaries;
            // Only the first pack found is removed; any second pack already merged here would
            // stay.
            if (_ProjectMergedDictionaries.Where(p => p != null ? p.Source == null ? false : p.Source.OriginalString.StartsWith(baseDir) : false).Count() > 0)
            {
                ResourceDictionary _arItem = _ProjectMergedDictionaries.Where(p => p != null ? p.Source == null ? false : p.Source.OriginalString.StartsWith(baseDir) : false).FirstOrDefault();
                if (_arItem != null)
                {
                    element.Resources.MergedDictionaries.Remove(_arItem);
                }
            }
            // Adds the current pack; if SetTheme never succeeded nothing is added.
            if (nrmlanguage != null)
                element.Resources.MergedDictionaries.Add(nrmlanguage);
        }

        public ResourceDictionary GetTheme()
        {
            return this.nrmlanguage;
        }

        public bool SetTheme(string languageType)
        {
            // For example, "en-US" gives <base>\LanguagePackages\en-US.xaml.
            string filename = Path.Combine(baseDir, string.Format("{0}.xaml", languageType));

            // A missing file returns false and keeps the pack loaded before.
            if (!File.Exists(filename))
            {
                return false;
            }

            nrmlanguage = new ResourceDictionary() { Source = new Uri(filename) };

            // The service is published globally as soon as the file loads, whether or not the
            // application merge below succeeds.
            GlobalVraiable.nrmLanguages = this;

            try
            {
                Collection<ResourceDictionary> _ProjectMergedDictionaries = Application.Current.Resources.MergedDictionaries;
                // The lock only excludes other code that locks this same collection.
                lock (_ProjectMergedDictionaries)
                {
                    if (_ProjectMergedDictionaries.Where(p => p != null ? p.Source == null ? false : p.Source.OriginalString.StartsWith(baseDir) : false).Count() > 0)
                    {
                        ResourceDictionary _arItem = _ProjectMergedDictionaries.Where(p => p != null ? p.Source == null ? false : p.Source.OriginalString.StartsWith(baseDir) : false).FirstOrDefault();
                        if (_arItem != null)
                        {
                            Application.Current.Resources.MergedDictionaries.Remove(_arItem);
                        }
                    }

                    // The new pack is added after the old one is removed, so resource lookups find
                    // the new pack's keys.
                    Application.Current.Resources.MergedDictionaries.Add(nrmlanguage);
                }

                return true;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("SetTheme error :" + ex.ToString());
                return false;
            }
        }


        public string GetLanguage()
        {
            // Before any pack is set, the language comes from LanguagePackage.
            if (this.nrmlanguage == null)
            {
                return LanguagePackage.CurrentLanguageType;
            }
            else
            {
                string filename = this.GetTheme().Source.OriginalString;
                if (filename.Contains("zh-CN"))
                {
                    return "zh-CN";
                }
                else if (filename.Contains("en-US"))
                {
                    return "en-US";
                }
                else
                {
                    return LanguagePackage.CurrentLanguageType;
                }
            }

        }


    }
}
