/*
 * Loads the virtual parameter alias configuration from an XML file in the application base
 * directory once, when the singleton is built, and exposes it through Config.
 */
using CommonBase.CommonLib;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using WELRITO.DataBaseService;
using System;
using System.IO;
using System.Xml.Serialization;
namespace CommonBase.SourceLinkServer
{
    internal class VirtualParamAliasConfigHelper : InstanceBase<VirtualParamAliasConfigHelper>
    {
        private const string xmlFilePath = "VirtualParamAliasConfig.config";
        private VirtualParamAliasConfig _config = new VirtualParamAliasConfig();
        public VirtualParamAliasConfigHelper()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, xmlFilePath);
            if (!File.Exists(path))
            {
                // Only logs; the read below is still tried and its failure is caught.
                LogBuilder.Logger.Error(string.Format("Can not find the '{0}' file!", path));
            }
            try
            {
                using (StreamReader sReader = new StreamReader(path))
                {
                    // Nested types of the config class are passed as extra types so the serializer
                    // knows them.
                    XmlSerializer xmlser = new XmlSerializer(typeof(VirtualParamAliasConfig), typeof(VirtualParamAliasConfig).GetNestedTypes());
                    _config = (VirtualParamAliasConfig)xmlser.Deserialize(sReader);
                }
            }
            catch (Exception ex)
            {
                // On any load error _config keeps the empty instance it was created with.
                LogBuilder.Logger.Error("VirtualParamAliasConfigHelper error : " + ex.Message);
            }
        }

        public VirtualParamAliasConfig Config
        {
            get { return _config; }
        }
    }
}
