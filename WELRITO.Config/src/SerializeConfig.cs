/*
 * Lazily creates one process-wide loader for ParamTemplate.config, handing the file name and
 * SerializeConfigDirectory to SerializeBase<Config>. ReLoadConfig passes the same name and the
 * field's current value again.
 */
using System;

namespace WELRITO.Config
{
    public class SerializeConfig : SerializeBase<Config>
    {
        public static string SerializeConfigDirectory;
        private const string xmlFilePath = "ParamTemplate.config";

        #region Singleton
        private static SerializeConfig _instance = null;
        private static Object _thisLock = new Object();

        public static SerializeConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                            _instance = new SerializeConfig();
                    }
                }
                return _instance;
            }
        }
        #endregion

        /// <summary>
        /// Passed by ref, so the base constructor receives the static field itself, not a copy of
        /// its value.
        /// </summary>
        private SerializeConfig()
            : base(xmlFilePath, ref SerializeConfigDirectory)
        {

        }

        public void ReLoadConfig()
        {
            this.ReLoadConfig(SerializeConfig.xmlFilePath, ref SerializeConfigDirectory);
        }
    }
}
