/*
 * Loads DataCheckConfig.config once into a process-wide DataCheckConfig and exposes it with a
 * success flag. The first read of Instance runs the private constructor, which resolves the path,
 * deserializes the file and records the outcome. Any exception, from a missing file to malformed
 * XML, is logged and leaves an empty DataCheckConfig whose lists are null.
 */
using DotNet.Log4Net.LogBuilder;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace WELRITO.Config
{
    public class CheckApplyConfig
    {
        /// <summary>
        /// Must be assigned before Instance is first read, because only the constructor reads it;
        /// null falls back to the application base directory.
        /// </summary>
        public static string SerializeConfigDirectory;
        private const string xmlFilePath = "DataCheckConfig.config";
        #region Singleton
        private static CheckApplyConfig _instance = null;
        private static Object _thisLock = new Object();

        public static CheckApplyConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The second null check inside the lock stops a thread that waited here from
                    // building another instance.
                    lock (_thisLock)
                    {
                        if (_instance == null)
                            _instance = new CheckApplyConfig();
                    }
                }
                return _instance;
            }
        }
        #endregion

        /// <summary>
        /// Keeps this empty default when loading throws, because the assignment below runs only
        /// after Deserialize returns.
        /// </summary>
        private DataCheckConfig _config = new DataCheckConfig();

        private CheckApplyConfig()
        {
            try
            {
                String filePath = Path.Combine(SerializeConfigDirectory ?? AppDomain.CurrentDomain.BaseDirectory, xmlFilePath);
                if (!File.Exists(filePath))
                {
                    throw new Exception(string.Format("Can not find the '{0}' file!", xmlFilePath));
                }
                using (StreamReader sr = new StreamReader(filePath))
                using (XmlReader reader = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(DataCheckConfig));
                    _config = (DataCheckConfig)xmlSerializer.Deserialize(reader);
                }
                IsSuccessLoaded = true;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("CheckApplyConfig error : " + ex.Message);
                IsSuccessLoaded = false;
            }
        }

        public DataCheckConfig Config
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
