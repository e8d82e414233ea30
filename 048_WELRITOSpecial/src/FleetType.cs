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
    }

     enum HideItemType
    {
        Category=0,
        Page =1,
        Group=2,
    }
}
