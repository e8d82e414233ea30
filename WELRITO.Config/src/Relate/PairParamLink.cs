using System.Xml.Serialization;

namespace WELRITO.Config.Relate
{
    /// <summary>
    /// 配对参数联动
    /// </summary>
    [XmlRoot("PairParamLink")]
    public class PairParamLink
    {
        /// <summary>
        /// 源参数ID
        /// </summary>
        [XmlAttribute("SourceParamId")]
        public int SourceParamId { get; set; }

        /// <summary>
        /// 目标参数ID
        /// </summary>
        [XmlAttribute("TargeParamId")]
        public int TargeParamId { get; set; }

        /// <summary>
        /// 是否同步
        /// </summary>
        [XmlAttribute("IsSynchronize")]
        public bool IsSynchronize { get; set; }
    }
}
