/*
 * Builds business data from a device file by running a chain of converters. At construction,
 * reflection instantiates each non-abstract FileDataConvertBase subclass that has a public
 * parameterless constructor and a non-empty StartVersion. ConvertFileData first adds one
 * MapConfigConverter per map config supplied by FileDataMapConfigHelper. It then adds the coded
 * converters that match the file's generation, data types and version range, and runs them all in
 * that order against a fresh FileBusinessData. Coded converter lists are cached per file UID.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService
{
    public class FileDataConvertServer : InstanceBase<FileDataConvertServer>
    {
        #region Filelds

        /// <summary>
        /// Written as FileVersion into every business data object that ConvertFileData creates.
        /// </summary>
        public string _destDataVersion = "V2.5.04.000";

        List<FileDataConvertBase> _converters = new List<FileDataConvertBase>();
        /// <summary>
        /// Holds the coded converters per file UID; each list is stored before it is filled and is
        /// then reused for every later file with the same UID.
        /// </summary>
        Dictionary<string, List<FileDataConvertBase>> _converterDic = new Dictionary<string, List<FileDataConvertBase>>();

        #endregion

        #region Properties

        public string DestDataVersion
        {
            get;
            private set;
        }

        #endregion

        #region Constructors

        public FileDataConvertServer()
        {
            LoadConverters();
        }

        #endregion

        #region Methods

        private void LoadConverters()
        {
            var converterTyps = Assembly.GetCallingAssembly().GetTypes().Where(x => x.IsSubclassOf(typeof(FileDataConvertBase)));
            foreach (var converterType in converterTyps)
            {
                if (!converterType.IsAbstract)
                {
                    // Activator.CreateInstance(Type) needs a public parameterless constructor, so
                    // types without one are skipped.
                    if (converterType.GetConstructors().Any(p => !p.GetParameters().Any()))
                    {
                        var converter = System.Activator.CreateInstance(converterType) as FileDataConvertBase;
                        // A converter that leaves StartVersion empty is never registered.
                        if (converter != null && !string.IsNullOrEmpty(converter.StartVersion))
                        {
                            _converters.Add(converter);
                        }
                    }
                }
            }
        }

        private List<FileDataConvertBase> GetConverters(FileInformation fileInformation)
        {
            string key = fileInformation.GetUid();
            if (_converterDic.ContainsKey(key))
            {
                return _converterDic[key];
            }

            List<FileDataConvertBase> converters = new List<FileDataConvertBase>();
            _converterDic.Add(key, converters);

            var filterCollections = _converters.Where(p => p.GenerationType == fileInformation.GenerationType);
            foreach (FileDataType dataType in fileInformation.DataTypes)
            {
                // Keeps converters for this data type whose start version passes IsMatchedVersion
                // and is not later than the file version.
                var filteredConverter = filterCollections.Where(p => p.DataType == dataType 
                                                                     && fileInformation.IsMatchedVersion(p.StartVersion)
                                                                     && !(FileInformation.CompareVersion(fileInformation.Version, p.StartVersion) < 0));

                // An empty EndVersion means no upper bound; otherwise the file version must not be
                // later than it.
                filteredConverter = filteredConverter.Where(p =>string.IsNullOrEmpty(p.EndVersion) ||
                    !(FileInformation.CompareVersion(fileInformation.Version, p.EndVersion) > 0));


                if (filteredConverter.Any())
                {
                    converters.AddRange(filteredConverter);
                }
            }

            return converters;
        }

        /// <summary>
        /// 转换数据
        /// </summary>
        /// <param name="fileData">来自机器的数据文件</param>
        /// <param name="template">模板</param>
        public FileBusinessData ConvertFileData(FileData fileData, TemplateBase template)
        {
            // 获取Converter的各种方式
            List<FileDataConvertBase> converterList = new List<FileDataConvertBase>();

            // Map-config converters are added first, so they run before the coded converters,
            // which then see their output.
            var fileMapConfig = FileDataMapConfigHelper.Instance.GetFileDataMapConfig(fileData.FileInformation);
            if (fileMapConfig != null && fileMapConfig.Any())
            {
                foreach (var mapCfg in fileMapConfig)
                {
                    MapConfigConverter mapConfigConvert = new MapConfigConverter(mapCfg);
                    converterList.Add(mapConfigConvert);
                }
            }
           
            // AddRange copies the cached list into the local one, so the cache itself is not
            // changed.
            converterList.AddRange(GetConverters(fileData.FileInformation));

            // When no converter applies, null is returned instead of an empty result.
            if (converterList == null || !converterList.Any())
            {
                return null;
            }

            FileBusinessData businessData = new FileBusinessData();
            businessData.TerminalData.FileVersion = _destDataVersion;
            businessData.TerminalData.ModeNumber = fileData.ModelNumber;
            businessData.TerminalData.Language = fileData.LanguageType == LanguageType.Chinese ? "zh-CN" : "en-US";

            foreach (var convert in converterList)
            {
                // The bool result is ignored, so a converter that returns false does not stop the
                // rest.
                convert.ConvertFileData(fileData, businessData, template);
            }

            return businessData;
        }

        #endregion
    }
}
