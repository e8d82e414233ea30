/*
 * Loads DataIntegrityConfig.config from the application base directory through one lazily created
 * instance and exposes the result as Config. Reading and parsing happen in the private
 * constructor, so the first access to Instance pays that cost and later accesses reuse the same
 * object. Any failure to open or parse is logged, and Config then stays the empty object created
 * at field initialization, with its lists unset.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using LogBuilder = DotNet.Log4Net.LogBuilder;

namespace WELRITO.DataIntegrityService
{
    public class DataIntegrityConfigHelper
    {
        private const string xmlFilePath = "DataIntegrityConfig.config";

        private static DataIntegrityConfigHelper _instance = null;

        private static object _thisLock = new object();

        public static DataIntegrityConfigHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        // The check is repeated inside the lock so a caller that waited on the
                        // lock does not construct a second instance.
                        if (_instance == null)
                        {
                            _instance = new DataIntegrityConfigHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// The default that remains if loading below throws.
        /// </summary>
        private DataIntegrityConfig _config = new DataIntegrityConfig();

        private DataIntegrityConfigHelper()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, xmlFilePath);
            // A missing file is only logged here; the read below still runs, and the exception it
            // raises is caught and logged as well.
            if (!File.Exists(path))
            {
                LogBuilder.Logger.Error(string.Format("Can not find the '{0}' file!", path));
            }

            try
            {
                using (StreamReader sreader = new StreamReader(path))
                {
                    // The serializer is built for the root type, with DataIntegrityConfig's nested
                    // types passed as extra known types.
                    XmlSerializer XmlSer = new XmlSerializer(typeof(DataIntegrityConfig), typeof(DataIntegrityConfig).GetNestedTypes());
                    _config = (DataIntegrityConfig)XmlSer.Deserialize(sreader);
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("DataIntegrityConfigHelper error : " + ex.Message);
            }
        }

        public DataIntegrityConfig Config
        {
            get
            {
                return _config;
            }
        }
    }
}
