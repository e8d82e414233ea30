/*
 * Holds dial-rule settings attached to a parameter as plain public fields with no behavior of its
 * own.
 */
using WELRITO.Data.DialService;
using WELRITO.Data.BusinessData;

namespace WELRITO.Data
{
   public  class MPT1343DialRuleAttachInfo: IParamBaseAttachInfo
    {
        public FleetSize FleetSize;

        public int FleetNumber;

        public bool IsIgnoreFormPlan;

        public bool Is1327Number;

        public DialIdType DialIdType;

    }
}
