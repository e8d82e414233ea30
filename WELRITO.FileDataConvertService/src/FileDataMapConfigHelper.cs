/*
 * Finds and loads the XML map configurations for a file. At construction it recursively scans the
 * config directory under the application base for .config files. From each file it reads only the
 * FileInformation header attributes and indexes valid headers by their paths. For each of the
 * file's data types, GetFileDataMapConfig picks the header with the highest start version not
 * later than the file version, then fully parses that file with XmlParseHelper. Parsed configs are
 * cached by path, and result lists are cached by file UID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DotNet.Log4Net.LogBuilder;
using WELRITO.ErrorService;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// Map配置的帮助类
    /// </summary>
    public class FileDataMapConfigHelper : InstanceBase<FileDataMapConfigHelper>
    {
        #region Fields

        // 配置文件存放的路径
        private const string _configFileDirectory = @"Config\ImportExport\DataUpgrade\FileDataMapConfig\";
        /// <summary>
        /// Header-only configs (generation, data type, start version) mapped to their file paths;
        /// these are the candidates for selection, not what callers receive.
        /// </summary>
        private Dictionary<FileDataMapConfig, string> _mapperInfos = new Dictionary<FileDataMapConfig, string>();
        /// <summary>
        /// 缓存的配置
        /// </summary>
        private Dictionary<string, List<FileDataMapConfig>> _mapperDic = new Dictionary<string, List<FileDataMapConfig>>();

        /// <summary>
        /// Fully parsed configs by path; a null entry records a file that could not be found or
        /// parsed, so that file is not read again.
        /// </summary>
        private Dictionary<string, FileDataMapConfig> _loadedMapper = new Dictionary<string, FileDataMapConfig>();

        #endregion

        #region Constructors

        public FileDataMapConfigHelper()
        {
            LoadMappers();
        }

        #endregion

        #region Methods

        /// <summary>
        /// 加载所有的Map定义文件
        /// </summary>
        private void LoadMappers()
        {
            // 配置文件目录
            string directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _configFileDirectory);
            //获取文件目录下的所有文件信息
            foreach (string filePath in GetAllConfigFilePath(directory))
            {
                // Files without a usable header are left out of selection.
                FileDataMapConfig fileDataMapConfig = GetFileDataMapConfigInfo(filePath);
                if (fileDataMapConfig != null)
                {
                    _mapperInfos.Add(fileDataMapConfig, filePath);
                }
            }
        }

        /// <summary>
        /// 获取指定目录下的所有.config路径，包括指定目录下的子文件夹内。
        /// </summary>
        /// <param name="directory">.config文件的存在目录</param>
        /// <returns>.config文件的全路径</returns>
        private List<string> GetAllConfigFilePath(string directory)
        {
            // Sub-directories are searched before the directory's own files; the directory must
            // exist, because DirectoryInfo.GetDirectories throws for a missing one.
            List<string> filesPath = new List<string>();

            DirectoryInfo dir = new DirectoryInfo(directory);
            DirectoryInfo[] dirs = dir.GetDirectories();
            if (dirs != null && dirs.Any())
            {
                foreach (DirectoryInfo subDir in dirs)
                {
                    filesPath.AddRange(GetAllConfigFilePath(subDir.FullName));
                }
            }

            FileInfo[] files = dir.GetFiles();
            if (files != null && files.Any())
            {
                foreach (FileInfo fi in files)
                {
                    // The extension is compared case-sensitively, so "a.CONFIG" is not picked up.
                    if (fi.Extension.Equals(".config"))
                    {
                        filesPath.Add(fi.FullName);
                    }
                }
            }

            return filesPath;
        }

        /// <summary>
        /// 获取指定路径下的Map定义数据装换为FileDataMapConfig对象
        /// </summary>
        /// <param name="configFilePath">Map定义文件完整路径</param>
        /// <returns>Map定义对象</returns>
        private FileDataMapConfig GetFileDataMapConfigInfo(string configFilePath)
        {
            XDocument xd = null;
            try
            {
                xd = XDocument.Load(configFilePath);
            }
            catch
            {
                // This is raised during the constructor's scan, so one unreadable file prevents
                // the helper from being created.
                throw new ErrorCodeException(1310720, "GetFileDataMapConfigInfo error!");
            }

            // Only a direct child of the root named FileInformation is read; a file without one is
            // ignored.
            XElement fileInfoElement = xd.Root.Elements().FirstOrDefault(p => p.Name == "FileInformation");
            if (fileInfoElement == null)
            {
                return null;
            }

            XAttribute genTypeAttr = fileInfoElement.Attributes().FirstOrDefault(p => p.Name == "GenerationType");
            XAttribute dataTypeAttr = fileInfoElement.Attributes().FirstOrDefault(p => p.Name == "DataType");
            XAttribute startVersionAttr = fileInfoElement.Attributes().FirstOrDefault(p => p.Name == "StartVersion");

            if (genTypeAttr == null || dataTypeAttr == null || startVersionAttr == null)
            {
                return null;
            }

            FileGenerationType generationType;
            // Enum.TryParse is case-sensitive here and also accepts numeric text; if either
            // attribute fails to parse, the file is dropped.
            bool isGenTypeMatch = Enum.TryParse(genTypeAttr.Value, out generationType);

            FileDataType dataType;
            bool isDataTypeMatch = Enum.TryParse(dataTypeAttr.Value, out dataType);

            if (!isGenTypeMatch || !isDataTypeMatch)
            {
                return null;
            }

            FileDataMapConfig fileDataMapConfig = new FileDataMapConfig();
            fileDataMapConfig.FileInformation = new ConvertFileInformation();
            fileDataMapConfig.FileInformation.GenerationType = generationType;
            fileDataMapConfig.FileInformation.DataType = dataType;
            fileDataMapConfig.FileInformation.StartVersion = startVersionAttr.Value;

            return fileDataMapConfig;
        }

        private FileDataMapConfig GetFileDataMapConfig(string configFilePath)
        {
            // The paths from the scan are already absolute, and Path.Combine returns an absolute
            // second argument unchanged.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, configFilePath);
            if (!File.Exists(path))
            {
                LogBuilder.Logger.Error(string.Format("Can not find the '{0}' file!", path));
                return null;
            }

            // 读取Xml配置文件，将其装换为FileMapperConfig对象
            FileDataMapConfig fileDataMapConfig = null;
            try
            {
                // Parse errors are logged and give null instead of an exception.
                fileDataMapConfig = 
                    XmlParseHelper.Instance.ParseXml<FileDataMapConfig>(path, new List<string> { "WELRITO.FileDataConvertService" });
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("FileDataMapConfigHelper error : " + ex.Message);
            }

            return fileDataMapConfig;
        }

        /// <summary>
        /// 获取一组Map定义
        /// </summary>
        /// <param name="fileInformation">文件信息</param>
        /// <returns>一组Map定义</returns>
        public List<FileDataMapConfig> GetFileDataMapConfig(FileInformation fileInformation)
        {
            // Results are cached per UID, and later calls get the same list instance back.
            string key = fileInformation.GetUid();

            // 获取缓存中数据
            if (_mapperDic.ContainsKey(key))
            {
                return _mapperDic[key];
            }

            List<FileDataMapConfig> fileDataMapConfigs = new List<FileDataMapConfig>();
            foreach (FileDataType dataType in fileInformation.DataTypes)
            {
                // 查找符合条件的配置项
                List<FileDataMapConfig> configList = _mapperInfos.Keys.Where(p =>
                                                                      p.FileInformation.GenerationType ==
                                                                      fileInformation.GenerationType
                                                                      && p.FileInformation.DataType == dataType)
                                                                .ToList();

                // 过滤数据版本起始号大于数据文件版本的号
                configList = configList.Where(p => fileInformation.IsMatchedVersion(p.FileInformation.StartVersion)).ToList();

                // 按数据版本由大道小排序
                if (configList.Any())
                {
                    // The comparer's arguments are swapped so that start versions sort from
                    // highest to lowest, which makes the first one not later than the file version
                    // the closest start. With starts A < B < C and a file version between B and C,
                    // the order is C, B, A, and B is picked.
                    configList.Sort((m,n)=> FileInformation.CompareVersion(n.FileInformation.StartVersion, m.FileInformation.StartVersion));

                    // 取数据处于哪个版本起始版本范围内
                    var maperconfig = configList.FirstOrDefault(p => FileInformation.CompareVersion(fileInformation.Version, p.FileInformation.StartVersion) >= 0);
                    // At most one config is taken per data type; a file older than every candidate
                    // start gets none for that type.
                    if (maperconfig != null)
                    {
                        fileDataMapConfigs.Add(maperconfig);
                    }
                }
            }

            List<FileDataMapConfig> finalConfigs = new List<FileDataMapConfig>();
            foreach (var mapper in fileDataMapConfigs)
            {
                // The selected header is a key of _mapperInfos, which leads back to its file path.
                var path = _mapperInfos[mapper];

                FileDataMapConfig loadCfg = null;
                if (_loadedMapper.ContainsKey(path))
                {
                    loadCfg = _loadedMapper[path];
                }
                else
                {
                    loadCfg = GetFileDataMapConfig(path);
                    _loadedMapper.Add(path, loadCfg);
                }

                if (loadCfg != null)
                {
                    finalConfigs.Add(loadCfg);
                }
            }

            // Even an empty list is cached, and because headers are read only at construction,
            // config files added later are not seen.
            _mapperDic.Add(key, finalConfigs);
            return finalConfigs;
        }
        #endregion
    }
}
