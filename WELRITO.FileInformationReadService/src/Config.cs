/*
 * Defines the XML shape that CommonFileInformationReader matches workbooks against, and loads it
 * when the helper is constructed. The constructor deserializes FileInformationReadConfig from a
 * file under the application base directory; on any failure it logs and keeps an empty config
 * whose InformationItems is null. Each InformationItem pairs its result values, generation type
 * and data types, with the sheets that must exist and the rule for finding the version.
 */
namespace WELRITO.FileInformationReadService
{
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;

    using WELRITO.FileDataDefine;

    using DotNet.Log4Net.LogBuilder;

    /// <summary>
    /// 定义文件内容配置
    /// </summary>    
    [XmlRoot("FileInformationReadConfig")]
    public class FileInformationReadConfig
    {
        /// <summary>
        /// With no XmlArray name the wrapper element takes the property name, so items sit as
        /// InformationItems/InformationItem under the FileInformationReadConfig root.
        /// </summary>
        [XmlArrayItem(ElementName = "InformationItem", Type = typeof(InformationItem))]
        public List<InformationItem> InformationItems { get; set; }        
    }

    /// <summary>
    /// 定义一组文件内容相关属性的配置。
    /// </summary>
    [XmlRoot("InformationItem")]
    public class InformationItem
    {
        /// <summary>
        /// 生成文件的工具类型
        /// </summary>
        [XmlAttribute("GenerationType")]
        public FileGenerationType GenerationType { get; set; }

        /// <summary>
        /// 此文件中包含的数据内容类型
        /// </summary>
        [XmlArrayItem(ElementName = "DataType", Type = typeof(FileDataType))]
        public List<FileDataType> DataTypes { get; set; }

        /// <summary>
        /// 版本信息的相关配置
        /// </summary>
        [XmlElement("VersionInformation")]
        public VersionInformation VersionInfo { get; set; }

        /// <summary>
        /// 此文件包含表格相关信息列表
        /// </summary>
        [XmlArrayItem(ElementName = "Table", Type = typeof(TableInformation))]
        public List<TableInformation> Tables { get; set; }
    }

    /// <summary>
    /// 已知生成文件中包含的版本信息相关配置
    /// </summary>
    [XmlRoot("VersionInformation")]
    public class VersionInformation
    {
        /// <summary>
        /// 在文件中的中文名称
        /// </summary>
        [XmlAttribute("AliasCn")]
        public string AliasCn { get; set; }

        /// <summary>
        /// 在文件中的英文名称
        /// </summary>
        [XmlAttribute("AliasEn")]
        public string AliasEn { get; set; }

        /// <summary>
        /// 匹配在版本信息的正则表达式
        /// </summary>
        [XmlAttribute("MatchRegex")]
        public string MatchRegex { get; set; }

        /// <summary>
        /// 包含版本信息对应TableInformation.Tables的下标
        /// </summary>
        [XmlAttribute("TableIndex")]
        public int TableIndex { get; set; }
    }

    /// <summary>
    /// 已知生成文件中包含的表格信息相关配置
    /// </summary>
    [XmlRoot("TableInformation")]
    public class TableInformation
    {
        /// <summary>
        /// 在文件中的中文名称
        /// </summary>
        [XmlAttribute("AliasCn")]
        public string AliasCn { get; set; }

        /// <summary>
        /// 在文件中的英文名称
        /// </summary>
        [XmlAttribute("AliasEn")]
        public string AliasEn { get; set; }
    }

    /// <summary>
    /// 获取文件内容定义的相关配置信息
    /// </summary>
    public class FileInformationReadConfigHelper : InstanceBase<FileInformationReadConfigHelper>
    {
        //文件内容定义的相关配置文件的路径
        private const string _configFilePath = @"Config\ImportExport\DataUpgrade\FileInformationReadConfig.config";

        /// <summary>
        /// 文件内容定义的相关配置信息
        /// </summary>
        public FileInformationReadConfig Config
        {
            get { return this._config; }
        }

        //包含文件相关配置
        private FileInformationReadConfig _config = new FileInformationReadConfig();

        /// <summary>
        /// 初始化配置信息
        /// </summary>
        public FileInformationReadConfigHelper()
        {
            // The relative path is combined with the application base directory, not the current
            // working directory.
            var filePath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, _configFilePath);
            // A missing file is only logged here; the read below then fails and is caught, leaving
            // the empty default config.
            if (!File.Exists(filePath))
            {
                //配置文件不存在，提示信息                
                Logger.Error(string.Format("Can not find the '{0}' file!", filePath));
            }

            try
            {
                using (StreamReader sr = new StreamReader(filePath))
                {
                    // Enum values such as GenerationType and DataType must appear in the XML by
                    // their enum member names, and TableIndex is 0 when its attribute is absent.
                    XmlSerializer ser = new XmlSerializer(typeof(FileInformationReadConfig), typeof(FileInformationReadConfig).GetNestedTypes());
                    _config  = (FileInformationReadConfig)ser.Deserialize(sr);
                }
            }
            catch (System.Exception ex)
            {
                // Errors such as malformed XML or unknown enum names are logged by message only
                // and not rethrown.
                Logger.Error("FileInformationReadConfig error : " + ex.Message);
            }            
        }
    }
}
