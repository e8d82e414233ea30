/*
 * Holds six fleet and call settings as unparsed strings; nothing here checks or converts their
 * values.
 */
namespace WELRITO.Data.DialService
{
    public class MPT1343SchemeData
    {
        public string FleetNum { get; set; }
        public string FleetBase { get; set; }
        public string StartNum { get; set; }
        public string FleetLength { get; set; }
        public string CallType { get; set; }
        public string FleetSize { get; set; }
    }
}
