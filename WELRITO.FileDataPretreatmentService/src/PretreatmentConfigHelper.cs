/*
 * Loads the preprocessing configuration in the constructor from a file below the application's
 * base directory and exposes its Pretreatmenter list. A missing file or a parse failure is logged
 * and leaves the list empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using WELRITO.FileDataDefine;


namespace WELRITO.FileDataPretreatmentService
{
    public class PretreatmentConfigHelper : InstanceBase<PretreatmentConfigHelper>
    {
        private const string _configFileDirectory = "Config\\ImportExport\\DataUpgrade\\PretreatmentConfig.config";

        private List<Pretreatmenter> _pretreatmentItems = new List<Pretreatmenter>();
        public List<Pretreatmenter> Pretreatmenters
        {
            get
            {
                return _pretreatmentItems;
            }
        }
        public PretreatmentConfigHelper()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _configFileDirectory);
            // The path is built from AppDomain.CurrentDomain.BaseDirectory, not from the current
            // working directory.
            if (!File.Exists(file))
            {
                LogBuilder.Logger.Error(string.Format("Can not find the '{0}' file!", file));
                return;
            }
            try
            {
                var configPretreatmenters = XmlParseHelper.Instance.ParseXml<PretreatmentConfig>(file, new List<string>() { "WELRITO.FileDataPretreatmentService" });
                // The list is replaced only after parsing succeeds, so an exception keeps the
                // empty initial list.
                _pretreatmentItems = configPretreatmenters.Pretreatmenters;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("PretreatmentConfigHelper error : " + ex.Message);
            }
        }
    }
}
