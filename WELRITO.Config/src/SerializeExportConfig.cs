/*
 * Defines the ExportConfig tree and a singleton that loads it once from ExportConfig.config. The
 * tree nests export types; each has supported products, parameter pages split into parameter
 * groups, and tables that name a block, its dependent blocks and parameter ids. The first read of
 * Instance runs the constructor, which picks the directory, deserializes the file and sets
 * IsSuccessLoaded. On any exception, it logs the message and keeps an ExportConfig whose
 * ExportTypes is null.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using DotNet.Log4Net.LogBuilder;
using System;
using System.IO;

namespace WELRITO.Config
{
    #region Export Config
    [XmlRoot("ExportConfig")]
    public class ExportConfig
    {
        [XmlArrayItem(ElementName="ExportType",Type=typeof(ExportType))]
        public List<ExportType> ExportTypes
        {
            get;
            set;
        }
    }

    [XmlRoot("ExportType")]
    public class ExportType
    {
        [XmlAttribute("NameKey")]
        public string NameKey
        {
            get;
            set;
        }

        [XmlArrayItem(ElementName = "Product", Type = typeof(ModelType))]
        public List<ModelType> SupportProducts
        {
            get;
            set;
        }

        [XmlArrayItem(ElementName = "ParamPage", Type = typeof(ParamPage))]
        public List<ParamPage> ParamPages
        {
            get;
            set;
        }

        [XmlArrayItem(ElementName = "Table", Type = typeof(Table))]
        public List<Table> Tables
        {
            get;
            set;
        }
    }

    [XmlRoot("ParamPage")]
    public class ParamPage
    {
        [XmlAttribute("NameKey")]
        public string NameKey
        {
            get;
            set;
        }
        [XmlAttribute("CanSelect")]
        public bool CanSelect
        {
            get;
            set;
        }
        [XmlArrayItem(ElementName = "ParamGroup", Type = typeof(ParamGroup))]
        public List<ParamGroup> ParamGroups
        {
            get;
            set;
        }
    }

    [XmlRoot("ParamGroup")]
    public class ParamGroup
    {
        [XmlAttribute("NameKey")]
        public string NameKey
        {
            get;
            set;
        }
        [XmlAttribute("CanSelect")]
        public bool CanSelect
        {
            get;
            set;
        }
        /// <summary>
        /// Parameter ids as
        /// &lt;Params&gt;&lt;ParamId&gt;10&lt;/ParamId&gt;&lt;ParamId&gt;11&lt;/ParamId&gt;&lt;/Params&gt;,
        /// which gives [10, 11].
        /// </summary>
        [XmlArrayItem(ElementName = "ParamId", Type = typeof(int))]
        public List<int> Params
        {
            get;
            set;
        }
    }

    [XmlRoot("Table")]
    public class Table
    {
        [XmlAttribute("NameKey")]
        public string NameKey
        {
            get;
            set;
        }
        [XmlAttribute("CanSelect")]
        public bool CanSelect
        {
            get;
            set;
        }
        /// <summary>
        /// The BlockId attribute and the BlockId children of DependBlocks do not clash, e.g.
        /// &lt;Table
        /// BlockId="3"&gt;&lt;DependBlocks&gt;&lt;BlockId&gt;1&lt;/BlockId&gt;&lt;/DependBlocks&gt;&lt;/Table&gt;.
        /// </summary>
        [XmlAttribute("BlockId")]
        public int BlockId
        {
            get;
            set;
        }
        [XmlArrayItem(ElementName = "BlockId", Type = typeof(int))]
        public List<int> DependBlocks
        {
            get;
            set;
        }
        [XmlArrayItem(ElementName = "ParamId", Type = typeof(int))]
        public List<int> Params
        {
            get;
            set;
        }
    }
    #endregion

    public class SerializeExportConfig
    {
        /// <summary>
        /// Read only by the constructor, so it must be assigned before Instance is first touched;
        /// null means the application base directory.
        /// </summary>
        public static string SerializeConfigDirectory;
        private const string xmlFilePath = "ExportConfig.config";
        #region Singleton
        private static SerializeExportConfig _instance = null;
        private static Object _thisLock = new Object();

        public static SerializeExportConfig Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists; the inner check stops a
                // second thread that waited on the lock from building another loader.
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                            _instance = new SerializeExportConfig();
                    }
                }
                return _instance;
            }
        }
        #endregion

        /// <summary>
        /// Remains this empty object, with null ExportTypes, when loading fails.
        /// </summary>
        private ExportConfig _config = new ExportConfig();

        private SerializeExportConfig()
        {
            try
            {
                String filePath = Path.Combine(SerializeConfigDirectory ?? AppDomain.CurrentDomain.BaseDirectory, xmlFilePath);
                // Throwing here sends a missing file down the same catch path as bad XML.
                if (!File.Exists(filePath))
                {
                    throw new Exception(string.Format("Can not find the '{0}' file!", xmlFilePath));
                }
                using (StreamReader sr = new StreamReader(filePath))
                using (XmlReader reader = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(ExportConfig),typeof(ExportConfig).GetNestedTypes());
                    _config = (ExportConfig)xmlSerializer.Deserialize(reader);
                }
                IsSuccessLoaded = true;
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged, not the stack trace.
                LogBuilder.Logger.Error("SerializeExportConfig error : " + ex.Message);
                IsSuccessLoaded = false;
            }
        }

        public ExportConfig Config
        {
            get { return this._config; }
        }

        /// <summary>
        /// True only when the file was found and deserialized without an exception.
        /// </summary>
        public bool IsSuccessLoaded
        {
            get;
            set;
        }
    }
}
