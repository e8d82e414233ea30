/*
 * Loads the link configuration from CommonLinkConfig.config in the application base directory and
 * keeps the last parsed result for CommonLinkManager. The constructor fills the namespace list
 * that is passed to the XML parser and then loads once. Namespaces added later through
 * AddNameSpace only matter for the next Reload.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.ComponentModel.Composition;
using CommonBase.CommonLib;
using DotNet.Log4Net.LogBuilder;
using XmlParseHelper = WELRITO.FileDataDefine.XmlParseHelper;

namespace CommonBase.CommonLinkServer
{
    public class CommonLinkConfigHelper : InstanceBase<CommonLinkConfigHelper>
    {
        private const string _xmlFilePath = "CommonLinkConfig.config";

        /// <summary>
        /// Starts as an empty configuration and is replaced only when ParseXml returns without
        /// throwing.
        /// </summary>
        private CommonLinkConfig _config = new CommonLinkConfig();

        public CommonLinkConfigHelper()
        {
            NameSpaceList = new List<string>() { "CommonBase.CommonLinkServer" };
            Reload();
        }

        public void Reload()
        {
            string xmlpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _xmlFilePath);
            Logger.Info(string.Format("CommonLinkConfigHelper '{0}' file!", xmlpath));
            // A missing file is only logged; parsing is still attempted, and its failure is
            // handled by the catch below.
            if (!File.Exists(xmlpath))
            {
                Logger.Error(string.Format("Can not find the '{0}' file!", xmlpath));
            }

            try
            {
                _config = InstanceBase<XmlParseHelper>.Instance.ParseXml<CommonLinkConfig>(xmlpath, NameSpaceList);
                if (Config != null)
                {
                    Config.CommonLinkItems.ToList().ForEach(item => { });
                }
            }
            catch (Exception ex)
            {
                // On a parse exception the previous configuration stays in place.
                Logger.Error("CommonLinkConfigHelper error : " + ex.Message);
                return;
            }
        }

        public void AddNameSpace(string nameSpace)
        {
            // Null or empty names are ignored, and duplicates are not checked.
            if (string.IsNullOrEmpty(nameSpace))
            {
                return;
            }
            NameSpaceList.Add(nameSpace);
        }

        public List<string> NameSpaceList
        {
            get;
            protected set;
        }
        public CommonLinkConfig Config
        {
            get { return _config; }
        }
    }
}
