/*
 * Reads the convert-check items once, in the constructor, from a configuration file under the
 * application base directory, and exposes them so the server can build one checker per item.
 */
namespace WELRITO.FileDataPretreatmentService
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    using LogBuilder = DotNet.Log4Net.LogBuilder;
    
    using WELRITO.FileDataDefine;

    public class ConvertCheckConfigHelper: InstanceBase<ConvertCheckConfigHelper>
    {
        #region 与Validation 相关的数据

        private const string _configFileDirectory = @"Config\ImportExport\DataUpgrade\ConvertCheckConfig.config";

        private List<ConfigConvertCheckItem> _convertCheckItems = new List<ConfigConvertCheckItem>();

        public List<ConfigConvertCheckItem> ConvertCheckItems
        {
            get { return _convertCheckItems; }
        }

        #endregion

        public ConvertCheckConfigHelper()
        {
            string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _configFileDirectory);

            // A missing file is logged and leaves the list empty, so no configured checkers are
            // created.
            if (!File.Exists(fileName))
            {
                LogBuilder.Logger.Error(string.Format("Can not find the '{0}' file!", fileName));
                return;
            }

            // A parse error is logged and caught, and the empty list is kept. On success the list
            // is replaced by the one read from the file.
            try
            {                
                ConvertCheckConfig convertCheckConfig = XmlParseHelper.Instance.ParseXml<ConvertCheckConfig>(fileName, new List<string>() { "WELRITO.FileDataPretreatmentService" });

                this._convertCheckItems = convertCheckConfig.ConvertCheckItems;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("ConvertCheckConfigHelper error : " + ex.Message);
            }
        }
    }
}
