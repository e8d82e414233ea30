using System;

namespace WELRITO.DataCheck
{
    /// <summary>
    /// Rule numbers are grouped by thousands: 1xxx conventional, 2xxx trunking, 3xxx DMO, 4xxx DRANONO,
    /// 5xxx import. They are compared against the integer ICheckRule.Rule.
    /// </summary>
    public enum CheckRule 
    {
        ConventionalParmas = 1001,

        ConventionalContact = 1002,

        ConventionalRxList = 1003,

        TrunkingParams = 2001,

        TrunkingPrivateContact = 2002,

        TrunkingGroupContact = 2003,

        TrunkingSubGroup = 2004,

        TrunkingSubGroupList = 2005,

        TrunkingAckGroup = 2006,

        TrunkingBackGroup = 2007,

        DMOGroup = 3001,

        DMOFolder = 3002,

        DRANONOGroup = 4001,

        DRANONOFolder = 4002,

        ConventionalImport = 5001,

        TrunkingImport = 5002,

        DMOGroupImport = 5003,

        DRANONOGroupImport = 5004
    }

    /// <summary>
    /// 检查规则的数据所属的数据模型
    /// </summary>
    [Flags]
    public enum CheckModel
    {
        /// <summary>
        /// 基本参数模式
        /// </summary>
        Params = 1,
        /// <summary>
        /// Bit flags, so models can be combined.
        /// </summary>
        Table = 2,
        Table2D = 4,
        /// <summary>
        /// Mix is 7, all three models together.
        /// </summary>
        Mix = Params | Table | Table2D
    }

    /// <summary>
    /// The Index of a rule's parameter in its CheckParamCollection or AppendParamCollection (each counts
    /// from 0): the conventional contact check reads the dial type as check parameter 0, the dial rule
    /// as append parameter 0 and the contact id as append parameter 1.
    /// </summary>
    public enum CheckParamIndex : uint
    {
        SelectType = 0,
        DialIdTypeCheckBox = 0,
        ContactCheckId = 1
    }
}
