/*
 * XML shape read by CustomService; its CutomCoding element decides IsFcc.
 */
using System.Xml.Serialization;

namespace WELRITO.Special
{
    [XmlRoot("CutomSetting")]
    public class CutomSetting
    {
        public string CutomCoding { get; set; }
    }
}
