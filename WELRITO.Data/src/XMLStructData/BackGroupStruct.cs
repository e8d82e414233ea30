/*
 * Groups integer constants into four empty structs, each holding a BlockId and one field ID;
 * ScanListStruct and RoamListStruct share the name ChannelList with different values.
 */
namespace WELRITO.Data.XMLStructData
{
    public struct BackGroupStruct
    {
        public const int BlockId = 617;
        public const int BackGroupID = 1171;
    }

    public struct AckGroupStruct
    {
        public const int BlockId = 616;
        public const int AckGroupID = 1172;
    }


    public struct ScanListStruct 
    {
        public const int BlockId = 619;
        public const int ChannelList = 1182;
    }

    public struct RoamListStruct 
    {
        public const int BlockId = 575;
        public const int ChannelList = 823;
    }
}
