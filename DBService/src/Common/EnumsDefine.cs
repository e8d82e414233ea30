namespace DBService.Common
{
    /// <summary>
    /// The enums that 057's code reads beside 002's EnumsDefine. Their values follow the 002 enums
    /// they stand beside: LogicValueType follows LinkType, TableCellType follows LinkResultType,
    /// EnumDeviceType follows ModelNumberRuleType.
    /// </summary>
    public partial class EnumsDefine
    {
        /// <summary>
        /// Sort rank of a data unit type (PublicHelper.SortType): Uint 8 before Int 7 ... Byte 1.
        /// </summary>
        public enum SortType
        {
            Byte = 1,
            Char,
            AsciiString,
            UnicodeString,
            Short,
            Ushort,
            Int,
            Uint
        }

        /// <summary>
        /// Kind of an initiative condition (link_initiative_condition.link_type).
        /// </summary>
        public enum LogicValueType
        {
            Range,
            Value,
            Check
        }

        /// <summary>
        /// Kind of a passive result (link_passivity_result.link_result_type).
        /// </summary>
        public enum TableCellType
        {
            UsefulCell,
            VisibleCell,
            RangeValueCell,
            DefaultValueCell
        }

        /// <summary>
        /// The product type of the model-number rule (DBDataService.ProductType).
        /// </summary>
        public enum EnumDeviceType
        {
            ChargingPile,
            RVM1000,
            RVM2000,
            PT3X
        }

        /// <summary>
        /// Why model-number groups are looked up: ModelChange is the UI link type (ModelNumberLinkType.UI).
        /// </summary>
        public enum EnumModelNumberModifyReason
        {
            ModelChange = 1
        }
    }
}
