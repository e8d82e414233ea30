/*
 * Lazily builds one shared loader for ParamBaseTriggers.Config, whose root is SimpleRules, by
 * passing the file name and the static SerializeConfigDirectory to SerializeBase<SimpleRules>. It
 * uses the same double-checked singleton as SerializeConfig.
 */
using System;

namespace WELRITO.Config
{
    public class SimpleRuleConfig : SerializeBase<SimpleRules>
    {
        public static string SerializeConfigDirectory;
        private const string xmlFilePath = "ParamBaseTriggers.Config";

        #region Singleton
        private static SimpleRuleConfig _instance = null;
        private static Object _thisLock = new Object();

        public static SimpleRuleConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                            _instance = new SimpleRuleConfig();
                    }
                }
                return _instance;
            }
        }
        #endregion

        private SimpleRuleConfig()
            : base(xmlFilePath, ref SerializeConfigDirectory)
        {

        }

        /// <summary>
        /// Re-runs the base reload with the same file name and the directory field by reference, so
        /// its value at call time is what gets passed.
        /// </summary>
        public void ReLoadConfig()
        {
            this.ReLoadConfig(SimpleRuleConfig.xmlFilePath,ref SerializeConfigDirectory);
        }
    }
}
