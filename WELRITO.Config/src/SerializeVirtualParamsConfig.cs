/*
 * Loads ComplexRuleConfig.config once into a shared ComplexRuleConfig and reports whether that
 * worked. The first Instance access runs the private constructor, which resolves the path from
 * SerializeConfigDirectory or the application base directory, then deserializes through a reader
 * that refuses DTDs. Every exception is logged by its message and leaves the empty default, with a
 * null ComplexRuleCollection and IsSuccessLoaded false.
 */
using DotNet.Log4Net.LogBuilder;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace WELRITO.Config
{
    public class SerializeVirtualParamsConfig
    {
        /// <summary>
        /// Must be set before Instance is first read; this class has no reload method, so later
        /// changes are not picked up.
        /// </summary>
        public static string SerializeConfigDirectory;
        private const string xmlFilePath = "ComplexRuleConfig.config";

        #region Singleton
        private static SerializeVirtualParamsConfig _instance = null;
        private static Object _thisLock = new Object();

        public static SerializeVirtualParamsConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                            _instance = new SerializeVirtualParamsConfig();
                    }
                }
                return _instance;
            }
        }
        #endregion

        private ComplexRuleConfig _config = new ComplexRuleConfig();

        private SerializeVirtualParamsConfig()
        {
            try
            {
                // Example: with SerializeConfigDirectory null, the result is the base directory
                // joined with ComplexRuleConfig.config.
                String filePath = Path.Combine(SerializeConfigDirectory ?? AppDomain.CurrentDomain.BaseDirectory, xmlFilePath);
                if (!File.Exists(filePath))
                {
                    throw new Exception(string.Format("Can not find the '{0}' file!", xmlFilePath));
                }
                using (StreamReader sr = new StreamReader(filePath))
                using (XmlReader reader = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(ComplexRuleConfig), typeof(ComplexRuleConfig).GetNestedTypes());
                    _config = (ComplexRuleConfig)xmlSerializer.Deserialize(reader);
                }
                IsSuccessLoaded = true;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("SerializeVirtualParamsConfig error : " + ex.Message);
                IsSuccessLoaded = false;
            }
        }

        public ComplexRuleConfig Config
        {
            get { return this._config; }
        }

        public bool IsSuccessLoaded
        {
            get;
            set;
        }
    }
}
