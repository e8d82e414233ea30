/*
 * Holds the zone and contact block ID constants and one shared static TemplateBase instance.
 */
using System.Xml.Serialization;
using WELRITO.Data.Helpers;

namespace WELRITO.Data.BusinessData
{
    public class GlobalData
    {
        public const int ZoneBlockID = 7;
        public const int ContactBlockID = 3;//Inpcar Input only block

        public static TemplateBase GlobalTemplate = new TemplateBase();
    }
}
