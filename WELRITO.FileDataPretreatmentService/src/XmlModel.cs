using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataPretreatmentService
{
    /// <summary>
    /// 数据预处理配置信息。
    /// </summary>
    public class PretreatmentConfig
    {
        /// <summary>
        /// 数据预处理信息。
        /// </summary>
        [XmlArrayItem(ElementName = "Pretreatmenter", Type = typeof(Pretreatmenter))]
        public List<Pretreatmenter> Pretreatmenters { get; set; }
    }

    /// <summary>
    /// 数据预处理信息。
    /// </summary>
    public class Pretreatmenter
    {
        /// <summary>
        ///生成方式
        /// </summary>
        public FileGenerationType GenerationType { get; set; }

        /// <summary>
        /// 数据类型
        /// </summary>
        public FileDataType DataType { get; set; }

        /// <summary>
        /// 起始版本
        /// </summary>
        public string StartVersion { get; set; }


        /// <summary>
        /// 预处理项。
        /// </summary>
        [XmlArrayItem(ElementName = "PretreatmentItem", Type = typeof(ConfigPretreatmentBase))]
        public List<ConfigPretreatmentBase> PretreatmentItems { get; set; }
    }
}
