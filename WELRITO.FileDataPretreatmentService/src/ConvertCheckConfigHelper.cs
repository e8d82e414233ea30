/*
 * Reads the convert check items from an XML file under the application base directory when this
 * helper is constructed. A missing file or a parse error is logged, and no configured checks are
 * added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataPretreatmentService
{
    public class ConvertCheckConfigHelper : InstanceBase<ConvertCheckConfigHelper>
    {
        private const string _configFileDirectory = @"Config\ImportExport\DataUpgrade\ConvertCheckConfig.config";
        /// <summary>
        /// Initialized empty so that both the early return and the catch leave callers an empty
        /// list to iterate.
        /// </summary>
        private List<ConfigConvertCheckItem> _convertCheckItems = new List<ConfigConvertCheckItem>();
        public List<ConfigConvertCheckItem> ConvertCheckItems
        {
            get { return _convertCheckItems; }
        }

        public ConvertCheckConfigHelper()
        {
            var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _configFileDirectory);
            if (!File.Exists(filePath))
            {
                LogBuilder.Logger.Error(string.Format("Can not find the '{0}' file!", filePath));
                return;
            }

            try
            {
                var pageConfig = XmlParseHelper.Instance.ParseXml<ConvertCheckConfig>(filePath, new List<string>() { "WELRITO.FileDataPretreatmentService" });
                _convertCheckItems = pageConfig.ConvertCheckItems;
            }
            catch (Exception exception)
            {
                LogBuilder.Logger.Error("ConvertCheckConfigHelper error : " + exception.Message);
            }
        }
    }
}
