/*
 * Loads the ExcelInformationReadConfig XML once, in the constructor, from a path under the
 * application base directory, and exposes the result through Config. Failures are logged rather
 * than thrown, and they leave an empty configuration in place.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataReadService
{
    public class ExcelInformationReadConfigHelper : InstanceBase<ExcelInformationReadConfigHelper>
    {
        private const string _configFilePath = @"Config\ImportExport\DataUpgrade\ExcelInformationReadConfig.config";

        public ExcelInformationReadConfig Config { get { return _config; } }

        private ExcelInformationReadConfig _config = new ExcelInformationReadConfig();

        public ExcelInformationReadConfigHelper()
        {
            string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _configFilePath);
            // A missing file is only logged. The StreamReader below then throws, the catch logs
            // that as well, and Config stays the default instance whose InformationItems is null.
            if (!File.Exists(filePath))
            {
                LogBuilder.Logger.Error(string.Format("Can not find the '{0}' file!", filePath));
            }

            try
            {
                using (StreamReader fileReader = new StreamReader(filePath))
                using (XmlReader xmlReader = XmlReader.Create(fileReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ExcelInformationReadConfig), typeof(ExcelInformationReadConfig).GetNestedTypes());
                    _config = (ExcelInformationReadConfig)serializer.Deserialize(xmlReader);

                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("FileInformationReadConfig error : " + ex.Message);
            }
        }
    }
}
