/*
 * Small enums for fleet size, call type and hidden item kind. CallType.Indiv shares Private's
 * value 0, and PSTN follows PABX as 3.
 */
namespace WELRITO.Special
{
     public enum FleetType
    {
        BigFleet=0,
        SmallFleet=1,
    }

    public enum CallType
    {
        Private =0,
        Group=1,
        // members the 056 rules use
        Indiv = Private,
        PABX = 2, PSTN,
    }

     enum HideItemType
    {
        Category=0,
        Page =1,
        Group=2,
    }
}
