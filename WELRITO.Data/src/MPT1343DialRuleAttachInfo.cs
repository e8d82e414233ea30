/*
 * Plain attachment data for a parameter: fleet size, fleet number, two flags and a dial id type.
 */
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;

namespace WELRITO.Data
{
    public class MPT1343DialRuleAttachInfo : IParamBaseAttachInfo
    {
        public FleetSize FleetSize;
        public int FleetNumber;
        public bool IsIgnoreFormPlan = false;
        public bool Is1327Number = false;
        public DialIdType DialIdType;
    }
}
