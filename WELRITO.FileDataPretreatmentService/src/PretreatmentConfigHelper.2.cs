/*
 * Loads the list of pretreatment entries from an XML file under the application's base directory,
 * once, when the instance is constructed.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataPretreatmentService
{
    public class PretreatmentConfigHelper : InstanceBase<PretreatmentConfigHelper>
    {
        private const string _configFileDirectory = @"Config\ImportExport\DataUpgrade\PretreatmentConfig.config";

        public List<Pretreatmenter> Pretreatmenters
        {
            get
            {
                return _pretreatmentItems;
            }
        }
        private List<Pretreatmenter> _pretreatmentItems = new List<Pretreatmenter>();

        public PretreatmentConfigHelper()
        {
            string configFileDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _configFileDirectory);

            // A missing file is logged and leaves the list empty instead of throwing.
            if (!File.Exists(configFileDirectory))
            {
                DotNet.Log4Net.LogBuilder.Logger.Error(string.Format("Can not find the '{0}' file!", configFileDirectory));
                return;
            }

            // Parse failures are only logged with their message, so callers then see the empty
            // list set when the field was initialized.
            try
            {
                var xmlConfig = XmlParseHelper.Instance.ParseXml<PretreatmentConfig>(configFileDirectory, new List<string>() { "WELRITO.FileDataPretreatmentService" });
                _pretreatmentItems = xmlConfig.Pretreatmenters;
            }
            catch (Exception ex)
            {
                DotNet.Log4Net.LogBuilder.Logger.Error("PretreatmentConfigHelper error : " + ex.Message);
            }
        }


    }
}
