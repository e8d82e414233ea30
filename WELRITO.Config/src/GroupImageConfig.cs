/*
 * Maps a GroupImageConfig element of Config.GroupImageConfigs: a group id, two URI strings, an
 * enabled flag, a language number and a product type id, all read from attributes; absent ones
 * stay null, 0 or false.
 */
using System.Xml.Serialization;

namespace WELRITO.Config
{
    [XmlRoot("GroupImageConfig")]
    public class GroupImageConfig
    {
        [XmlAttribute("GroupId")]
        public int GroupId
        {
            get;
            set;
        }
        [XmlAttribute("Uri")]
        public string Uri
        {
            get;
            set;
        }

        [XmlAttribute("SmallUri")]
        public string SmallUri
        {
            get;
            set;
        }

        [XmlAttribute("IsEnabled")]
        public bool IsEnabled
        {
            get;
            set;
        }

        [XmlAttribute("LanguageType")]
        public int LanguageType
        {
            get;
            set;
        }
        /// <summary>
        /// Read as a string, unlike the integer GroupId.
        /// </summary>
        [XmlAttribute("ProductTypeId")]
        public string ProductTypeId
        {
            get;
            set;
        }
    }
}
