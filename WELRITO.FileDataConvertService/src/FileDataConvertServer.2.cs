/*
 * Builds a FileBusinessData from a FileData by running a chain of converters over it. The chain
 * starts with one MapConfigConverter per map config that FileDataMapConfigHelper returns for the
 * file's information. It then adds the converters found by reflection when this object is built,
 * filtered by generation type, data type and version range. The filtered list is cached per file
 * uid. Each converter writes into the same destination object in list order, so later converters
 * see what earlier ones wrote.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WELRITO.FileDataConvertService
{
    public class FileDataConvertServer : InstanceBase<FileDataConvertServer>
    {
        public string _destDataVersion = "V2.5.04.000";

        /// <summary>
        /// Every concrete FileDataConvertBase subclass with a public parameterless constructor and
        /// a non-empty StartVersion, filled once by LoadConverters.
        /// </summary>
        List<FileDataConvertBase> _converters = new List<FileDataConvertBase>();
        /// <summary>
        /// Cache from FileInformation uid to the converters that GetConverters selected for it;
        /// entries are never removed.
        /// </summary>
        Dictionary<string, List<FileDataConvertBase>> _converterDic = new Dictionary<string, List<FileDataConvertBase>>();

        public FileDataConvertServer()
        {
            LoadConverters();
        }

        public string DestDataVersion
        {
            get;
            private set;
        }


        #region public method
        /// <summary>
        /// Returns null when neither map configs nor reflected converters apply. Otherwise the
        /// result's terminal version, model number and language are preset before any converter
        /// runs.
        /// </summary>
        public FileBusinessData ConvertFileData(FileData fileData, TemplateBase template)
        {
            List<FileDataConvertBase> converters = new List<FileDataConvertBase>();
            List<FileDataMapConfig> configs = FileDataMapConfigHelper.Instance.GetFileDataMapConfig(fileData.FileInformation);
            if (configs != null && configs.Any())
            {
                foreach (var config in configs)
                {
                    var converter = new MapConfigConverter(config);
                    converters.Add(converter);
                }
            }
            // AddRange copies the cached list's items into the local list, so adding the map
            // converters never changes the cached entry.
            converters.AddRange(GetConverters(fileData.FileInformation));
            if (converters == null || !converters.Any())
            {
                return null;
            }

            FileBusinessData destFileData = new FileBusinessData();
            destFileData.TerminalData.FileVersion = _destDataVersion;
            destFileData.TerminalData.ModeNumber = fileData.ModelNumber;
            // Any language other than Chinese, including unknown values, becomes "en-US".
            destFileData.TerminalData.Language = (fileData.LanguageType == LanguageType.Chinese) ? "zh-CN" : "en-US";
            foreach (var converter in converters)
            {
                converter.ConvertFileData(fileData, destFileData, template);
            }

            return destFileData;
        }
        #endregion

        #region private method
        private void LoadConverters()
        {
            // GetCallingAssembly gives the assembly of the method that called this one, here the
            // constructor, so types are taken from that assembly only.
            var assembly = Assembly.GetCallingAssembly();
            var converterTypes = assembly.GetTypes().Where(x => x.IsSubclassOf(typeof(FileDataConvertBase)));
            foreach (var converterType in converterTypes)
            {
                if (converterType.IsAbstract)
                {
                    continue;
                }
                var consturctors = converterType.GetConstructors();
                // GetConstructors lists only public constructors, so a type whose only
                // parameterless constructor is non-public is skipped rather than failing in
                // CreateInstance.
                if (!consturctors.Any(p => !p.GetParameters().Any()))
                {
                    continue;
                }
                FileDataConvertBase converter = Activator.CreateInstance(converterType) as FileDataConvertBase;
                if (converter == null || string.IsNullOrEmpty(converter.StartVersion))
                {
                    continue;
                }
                _converters.Add(converter);
            }
        }

        private List<FileDataConvertBase> GetConverters(FileInformation fileInformation)
        {
            // The uid is the cache key, so two files with the same uid share one converter list.
            var uid = fileInformation.GetUid();
            if (_converterDic.ContainsKey(uid))
            {
                return _converterDic[uid];
            }
            List<FileDataConvertBase> converters = new List<FileDataConvertBase>();
            // The empty list is cached before it is filled; because the dictionary holds the same
            // reference, the entry ends up complete once the loop below finishes.
            _converterDic.Add(uid, converters);

            // Deferred query, re-evaluated for each data type below.
            var results = _converters.Where(p => p.GenerationType == fileInformation.GenerationType);
            foreach (var dataType in fileInformation.DataTypes)
            {
                // A converter needs a matching data type, a StartVersion that IsMatchedVersion
                // accepts, and CompareVersion(file version, StartVersion) of zero or more.
                var results1 = results.Where(p => p.DataType == dataType && fileInformation.IsMatchedVersion(p.StartVersion) && FileInformation.CompareVersion(fileInformation.Version, p.StartVersion) >= 0);
                // An empty EndVersion leaves the range open-ended; otherwise CompareVersion(file
                // version, EndVersion) must be zero or less.
                results1 = results1.Where(p => string.IsNullOrEmpty(p.EndVersion) || FileInformation.CompareVersion(fileInformation.Version, p.EndVersion) <= 0);
                if (results1.Any())
                {
                    converters.AddRange(results1);
                }
            }

            return converters;
        }
        #endregion
    }
}
