/*
 * Numeric identifiers for the kinds of special delete handling, one member per kind.
 */
namespace WELRITO.Special
{
    public enum DeleteType
    {
        DigitalChannel = 1,

        ScanList = 619,

        ChannelList = 575,

        XPTRoamList = 771,

        GroupCall=547,

        MPTGroupCall=724,
    }
}
