/*
 * Holds a template's descriptive metadata and maps it to XML elements under a PublicTemplate root
 * for XmlSerializer. ModelNumber, RcdbVersion, DeviceType and ModelName notify bound views through
 * ObservableObject when their value changes; OperateType and TemplateId are plain auto-properties
 * that raise no notification.
 */
using System;
using System.Xml.Serialization;
using GalaSoft.MvvmLight;

namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// XmlSerializer needs the implicit public parameterless constructor and the public setters
    /// below, so removing either breaks deserialization.
    /// </summary>
    [Serializable]
    [XmlRoot("PublicTemplate")]
    public class Readme : ObservableObject
    {
        /// <summary>
        /// 获取或设置 模板类型
        /// </summary>
        [XmlElement("templatetype")]
        public int OperateType
        {
            // Raises no PropertyChanged, so a view bound here does not refresh when code sets it.
            get;
            set;
        }

        /// <summary>
        ///  获取或设置 模板id
        /// </summary>
        [XmlElement("templateId")]
        public string TemplateId
        {
            // Like OperateType, changes are not announced to bindings.
            get;
            set;
        }

        private string _modelNumber;
        /// <summary>
        ///  获取或设置 机型编号
        /// </summary>
        [XmlElement("modelnumber")]
        public string ModelNumber
        {
            get
            {
                return _modelNumber;
            }
            set
            {
                // String != compares text, so re-assigning equal text or null over null raises no
                // event.
                if (_modelNumber != value)
                {
                    _modelNumber = value;
                    // The expression lambda lets ObservableObject read the property name, so a
                    // rename stays consistent.
                    RaisePropertyChanged(() => ModelNumber);
                }
            }
        }

        private string _rcdbVersion;
        /// <summary>
        /// 获取或设置 数据库版本
        /// </summary>
        [XmlElement("rcdbversion")]
        public string RcdbVersion
        {
            get
            {
                return _rcdbVersion;
            }
            set
            {
                // Same equality guard: deserialization fires the event only for non-null values.
                if (_rcdbVersion != value)
                {
                    _rcdbVersion = value;
                    RaisePropertyChanged(() => RcdbVersion);
                }
            }
        }

        private string _deviceType;
        /// <summary>
        ///  获取或设置 装置型号.
        /// </summary>
        [XmlElement("deviceType")]
        public string DeviceType
        {
            get
            {
                return _deviceType;
            }
            set
            {
                if (_deviceType != value)
                {
                    _deviceType = value;
                    RaisePropertyChanged(() => DeviceType);
                }
            }
        }

        private string _modelName;
        /// <summary>
        ///  获取或设置 所属机型类别
        /// </summary>
        [XmlElement("modelname")]
        public string ModelName
        {
            get
            {
                return _modelName;
            }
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
