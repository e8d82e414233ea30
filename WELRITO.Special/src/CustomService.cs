/*
 * Holds customer-specific settings loaded once from CustomSetting.xml in the application's base
 * directory. Loading happens when the singleton is first requested through Instance.
 */
using DotNet.Log4Net.LogBuilder;
using System;
using System.IO;
using System.Xml.Serialization;

namespace WELRITO.Special
{
    /// <summary>
    /// 定制内容管理
    /// </summary>
    public class CustomService
    {
        private static CustomService _instance;
        private const string xmlFilePath = "CustomSetting.xml";
        private CutomSetting _config;
        public static CustomService Instance
        {
            get 
            {
                if (_instance == null)
                    _instance = new CustomService();

                return _instance;
            }
        }


        /// <summary>
        /// Fcc订制
        /// </summary>
        public bool IsFcc { get; private set; }

        /// <summary>
        /// Runs only through Instance, so the file is read at most once per created instance. IsFcc
        /// is true only when CutomCoding deserializes to exactly "01001". A missing file, a failed
        /// read or a missing element leaves _config or its value null, so IsFcc becomes false.
        /// </summary>
        private CustomService()
        {
            SerializeCustomSetting();
            if (_config != null && _config.CutomCoding != null && "01001" == _config.CutomCoding)
            {
                IsFcc = true;
                return;
            }
            IsFcc = false;
        }

        /// <summary>
        /// Leaves _config null when the file does not exist. Any exception during reading or
        /// deserializing is caught and logged instead of propagating out of the constructor.
        /// </summary>
        private void SerializeCustomSetting()
        {
            try
            {
                string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, xmlFilePath);
                if (!File.Exists(filePath))
                {
                    return;
                }

                using (StreamReader sr = new StreamReader(filePath))
                {
                    // The nested types of CutomSetting are passed as extra types the serializer
                    // may meet while reading.
                    XmlSerializer ser = new XmlSerializer(typeof(CutomSetting), typeof(CutomSetting).GetNestedTypes());
                    _config = (CutomSetting)ser.Deserialize(sr);
                }

            }
            catch (Exception e)
            {
                Logger.Error("SerializeCustomSetting error : " + e.Message);
            }
        }
    }
}
