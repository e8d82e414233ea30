/*
 * Holds a template's descriptive data as an MVVM observable object that XmlSerializer maps to a
 * PublicTemplate root element, with each property bound to a named child element. The four string
 * properties raise PropertyChanged when their value changes. OperateType and TemplateId do not
 * raise it, so bindings to those two will not refresh on assignment.
 */
using GalaSoft.MvvmLight;
using System;

namespace WELRITO.ParamTemplateBiz
{
    //模版基本信息
    /// <summary>
    /// 模版Readme.xml文件内容
    /// 包含模版描述信息
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlRootAttribute("PublicTemplate")]
    public class Readme : GalaSoft.MvvmLight.ObservableObject
    {
       

        /// <summary>
        /// Public parameterless constructor, which XmlSerializer needs in order to create the
        /// object when reading.
        /// </summary>
        public Readme()
        {
        }

        /// <summary>
        /// Written as the templatetype element, and set without change notification.
        /// </summary>
        private int operateType;

        [System.Xml.Serialization.XmlElementAttribute("templatetype")]
        public int OperateType
        {
            get { return operateType; }
            set { operateType = value; }
        }
        private string templateId;

        [System.Xml.Serialization.XmlElementAttribute("templateId")]
        public string TemplateId
        {
            get { return templateId; }
            set { templateId = value; }
        }

        /// <summary>
        /// The setter raises PropertyChanged only when the new string differs by ordinal
        /// comparison, so assigning the same value, or null over null, raises nothing.
        /// </summary>
        private string _modelNumber;
        //模板可导入机型.
        /// <summary>
        /// 当为全部机型时 值为"*";
        /// 当有具体机型时 多个以"^"符号间隔
        /// 如 AAA000^BBB111^CCC222^ZZZ000
        /// </summary>
        [System.Xml.Serialization.XmlElement("modelnumber")]
        public string ModelNumber
        {
            get { return _modelNumber; }
            set
            {
                if (_modelNumber != value)
                {
                    _modelNumber = value;
                    RaisePropertyChanged(() => ModelNumber);
                }
            }
        }

        private string _rcdbVersion;

        [System.Xml.Serialization.XmlElement("rcdbversion")]
        /// <summary>
        /// 模板可导入的rcdb原始数据版本
        /// "*"表示全部
        /// 多个以^间隔
        /// </summary>
        public string RcdbVersion
        {
            get { return _rcdbVersion; }
            set
            {
                if (_rcdbVersion != value)
                {
                    _rcdbVersion = value;
                    RaisePropertyChanged(() => RcdbVersion);
                }
            }
        }

        /// <summary>
        /// Uses the same compare-then-notify setter as ModelNumber.
        /// </summary>
        private string _deviceType;
        [System.Xml.Serialization.XmlElement("deviceType")]
        /// <summary>
        /// 模板可导入的设备  
        /// "PDA","Server" "*"表示全部
        /// 多个以^间隔
        /// </summary>
        public string DeviceType
        {
            get { return _deviceType; }
            set
            {
                if (_deviceType != value)
                {
                    _deviceType = value;
                    RaisePropertyChanged(() => DeviceType);
                }
            }
        }

        /// <summary>
        /// Written as the modelname element, and notifies like the other string properties.
        /// </summary>
        private string _modelName;
        [System.Xml.Serialization.XmlElement("modelname")]
        public string ModelName
        {
            get { return _modelName; }
            set
            {
                if (_modelName != value)
                {
                    _modelName = value;
                    RaisePropertyChanged(() => ModelName);
                }
            }
        }
    }
}
