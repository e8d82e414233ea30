/*
 * Defines the zone and contact block ID constants, with the same values as GlobalData.
 */
using System.Xml.Serialization;

using WELRITO.Data.Helpers;

namespace WELRITO.Data.BusinessData
{
    public class GlobalParamID
    {
        public const int ZoneBlockID = 7;
        public const int ContactBlockID = 3;//Inpcar Input only block
    }
}
