/*
 * Maps file information to XML mapping configs stored as ".config" files under
 * Config\ImportExport\DataUpgrade\FileDataMapConfig below the application base directory. At
 * construction it reads only each file's FileInformation header and records it against that file's
 * path. On a lookup it picks, for each data type of the file, the header with the highest
 * qualifying start version. It then fully parses that header's file once per path. Three
 * dictionaries hold this state: header to path, path to parsed config, and file uid to the final
 * list.
 */
using LogBuilder = DotNet.Log4Net.LogBuilder;
using WELRITO.FileDataDefine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace WELRITO.FileDataConvertService
{
    public class FileDataMapConfigHelper : InstanceBase<FileDataMapConfigHelper>
    {
        const string _configFileDirectory = @"Config\ImportExport\DataUpgrade\FileDataMapConfig\";

        /// <summary>
        /// Header config (generation type, data type, start version only) to the full path of the
        /// file it was read from.
        /// </summary>
        Dictionary<FileDataMapConfig, string> _mapperInfos = new Dictionary<FileDataMapConfig, string>();
        /// <summary>
        /// Per-uid cache of finished lookups, empty lists included.
        /// </summary>
        Dictionary<string, List<FileDataMapConfig>> _mapperDic = new Dictionary<string, List<FileDataMapConfig>>();
        /// <summary>
        /// Fully parsed configs by path. A null parse result is also stored, so a failing file is
        /// not read again.
        /// </summary>
        Dictionary<string, FileDataMapConfig> _loadedMapper = new Dictionary<string, FileDataMapConfig>();

        public FileDataMapConfigHelper()
        {
            LoadMappers();
        }
        #region public method
        public List<FileDataMapConfig> GetFileDataMapConfig(FileInformation fileInformation)
        {
            string key = fileInformation.GetUid();
            if (_mapperDic.ContainsKey(key))
            {
                return _mapperDic[key];
            }
            List<FileDataMapConfig> results = new List<FileDataMapConfig>();
            foreach (var dataType in fileInformation.DataTypes)
            {
                // Candidates must share the file's generation type and this data type.
                var mapperInfos = _mapperInfos.Keys.Where(p => p.FileInformation.GenerationType == fileInformation.GenerationType && p.FileInformation.DataType == dataType).ToList();
                var results1 = mapperInfos.Where(p => fileInformation.IsMatchedVersion(p.FileInformation.StartVersion)).ToList();
                if (results1.Any())
                {
                    // The comparison passes n before m, which reverses CompareVersion's order and
                    // puts the highest start version first.
                    results1.Sort((m, n) =>
                        {
                            return FileInformation.CompareVersion(n.FileInformation.StartVersion, m.FileInformation.StartVersion);
                        });
                    // Because of the descending sort, this takes the highest start version that is
                    // not above the file's version. For example, headers V2.1, V2.3 and V2.5 with
                    // file version V2.4 select V2.3.
                    var result = results1.Where(p => FileInformation.CompareVersion(fileInformation.Version, p.FileInformation.StartVersion) >= 0).FirstOrDefault();
                    if (result != null)
                    {
                        results.Add(result);
                    }
                }
            }

            List<FileDataMapConfig> mapers = new List<FileDataMapConfig>();
            foreach (var result in results)
            {
                var value = _mapperInfos[result];
                FileDataMapConfig mapper = null;
                if (_loadedMapper.ContainsKey(value))
                {
                    mapper = _loadedMapper[value];
                }
                else
                {
                    // Calls the string overload, which parses the whole file and returns null on a
                    // missing file or a parse error.
                    mapper = GetFileDataMapConfig(value);
                    _loadedMapper.Add(value, mapper);
                }
                // Null parses are cached above but left out of the returned list.
                if (mapper != null)
                {
                    mapers.Add(mapper);
                }
            }

            _mapperDic.Add(key, mapers);
            return mapers;
        }
        #endregion

        #region private method
        /// <summary>
        /// Recurses into subdirectories before listing this directory's own files. A directory that
        /// does not exist makes GetDirectories throw DirectoryNotFoundException, which would fail
        /// construction.
        /// </summary>
        private List<string> GetAllConfigFilePath(string directory)
        {
            List<string> paths = new List<string>();
            DirectoryInfo dirInfo = new DirectoryInfo(directory);
            var dirs = dirInfo.GetDirectories();
            if (dirs != null && dirs.Any())
            {
                foreach (var dir in dirs)
                {
                    paths.AddRange(GetAllConfigFilePath(dir.FullName));
                }
            }
            var files = dirInfo.GetFiles();
            if (files != null && files.Any())
            {
                foreach (var file in files)
                {
                    // string.Equals is ordinal and case-sensitive here, so a file ending in
                    // ".CONFIG" is not collected.
                    if (file.Extension.Equals(".config"))
                    {
                        paths.Add(file.FullName);
                    }

                }
            }

            return paths;
        }

        private void LoadMappers()
        {
            string baseDirctory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _configFileDirectory);
            var cfgFilePaths = GetAllConfigFilePath(baseDirctory);
            foreach (var path in cfgFilePaths)
            {
                // Headers that are incomplete or unparsable come back as null and are skipped. An
                // XML load error throws instead.
                var config = GetFileDataMapConfigInfo(path);
                if (config != null)
                {
                    _mapperInfos.Add(config, path);
                }
            }
        }

        private FileDataMapConfig GetFileDataMapConfigInfo(string configFilePath)
        {
            XDocument doc = null;
            // Any load failure is rethrown as ErrorCodeException, so one malformed file stops
            // LoadMappers and the constructor.
            try
            {
                doc = XDocument.Load(configFilePath);
            }
            catch
            {
                throw new ErrorService.ErrorCodeException(ErrorService.ErrorCode.HelperResult, "GetFileDataMapConfigInfo error!");
            }
            // Only direct children of the root element are searched for FileInformation.
            var infoElem = doc.Root.Elements().FirstOrDefault(p => p.Name == "FileInformation");
            if (infoElem == null)
            {
                return null;
            }
            var genAttr = infoElem.Attributes().FirstOrDefault(p => p.Name == "GenerationType");
            var typeAttr = infoElem.Attributes().FirstOrDefault(p => p.Name == "DataType");
            var versionAttr = infoElem.Attributes().FirstOrDefault(p => p.Name == "StartVersion");
            if (genAttr == null || typeAttr == null || versionAttr == null)
            {
                return null;
            }
            FileGenerationType genType;
            // Enum.TryParse is case-sensitive here and also accepts numeric strings.
            if (!Enum.TryParse(genAttr.Value, out genType))
            {
                return null;
            }
            FileDataType dataType;
            if (!Enum.TryParse(typeAttr.Value, out dataType))
            {
                return null;
            }
            FileDataMapConfig info = new FileDataMapConfig();
            info.FileInformation = new ConvertFileInformation();
            info.FileInformation.GenerationType = genType;
            info.FileInformation.DataType = dataType;
            info.FileInformation.StartVersion = versionAttr.Value;
            return info;
        }

        private FileDataMapConfig GetFileDataMapConfig(string configFilePath)
        {
            // The paths passed in are already absolute, and Path.Combine returns the second path
            // unchanged when it is rooted.
            var fullFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, configFilePath);
            if (!File.Exists(fullFilePath))
            {
                LogBuilder.Logger.Error(string.Format("Can not find the '{0}' file!", fullFilePath));
                return null;
            }
            FileDataMapConfig config = null;
            try
            {
                config = InstanceBase<XmlParseHelper>.Instance.ParseXml<FileDataMapConfig>(fullFilePath, new List<string> { "WELRITO.FileDataConvertService" });
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("FileDataMapConfigHelper error : " + ex.Message);
            }
            return config;
        }
        #endregion
    }
}
