namespace WELRITO.Data.XMLStructData
{
    /// <summary>
    /// The fixed and flexible TSCC tables have the same four fields, but with different field
    /// numbers, so the two structs cannot be swapped.
    /// </summary>
    public struct FixedTSCCListStruct
    {
        /// <summary>
        /// 静态TSCC表（1A21）的块ID
        /// </summary>
        public const int BlockId = 555;

        /// <summary>
        /// 信道号
        /// </summary>
        public const int ChannelNumber = 333;

        /// <summary>
        /// 基站号
        /// </summary>
        public const int StationNumber = 334;

        /// <summary>
        /// 基站别名
        /// </summary>
        public const int StationAlias = 335;

        /// <summary>
        /// 系统代号
        /// </summary>
        public const int SystemCode = 336;
    }

    /// <summary>
    /// The field numbers in this block run in a different order from the fixed table: alias 340,
    /// station 341, channel 342, system code 343.
    /// </summary>
    public struct FlexibleTSCCListStruct
    {
        /// <summary>
        /// 动态TSCC表（1A22）的块ID
        /// </summary>
        public const int BlockId = 556;

        /// <summary>
        /// 信道号
        /// </summary>
        public const int ChannelNumber = 342;

        /// <summary>
        /// 基站号
        /// </summary>
        public const int StationNumber = 341;

        /// <summary>
        /// 基站别名
        /// </summary>
        public const int StationAlias = 340;

        /// <summary>
        /// 系统代号
        /// </summary>
        public const int SystemCode = 343;
    }

    /// <summary>
    /// Contact ID and contact type are two fields of the same subgroup block and are read together.
    /// </summary>
    public struct SubGroupStruct
    {
        /// <summary>
        /// 子群组表块ID
        /// </summary>
        public const int BlockId = 545;

        /// <summary>
        /// 回呼和专呼/联系人ID
        /// </summary>
        public const int ContactID = 277;

        /// <summary>
        /// 回呼和专呼/联系人类型
        /// </summary>
        public const int ContactType = 278;
    }

    /// <summary>
    /// This list block holds indexes into the subgroup table rather than the subgroup data itself.
    /// </summary>
    public struct SubGroupListStruct
    {
        /// <summary>
        /// 子群组列表块ID
        /// </summary>
        public const int BlockId = 548;

        /// <summary>
        /// 子群组列表索引
        /// </summary>
        public const int SubgroupIndex = 292;
    }

    /// <summary>
    /// A private call entry keeps alias, type and number in fields 279, 280 and 283 of block 546.
    /// </summary>
    public struct PrivateCallStruct
    {
        /// <summary>
        /// 单呼业务块ID
        /// </summary>
        public const int BlockId = 546;

        /// <summary>
        /// 单呼别名
        /// </summary>
        public const int PrivateCgalsaRexs = 279;

        /// <summary>
        /// 单呼类型
        /// </summary>
        public const int PrivateCallType = 280;

        /// <summary>
        /// 单呼号码
        /// </summary>
        public const int PrivateCallID = 283;
    }

    /// <summary>
    /// Only the block number is defined for this table; it has no named field numbers.
    /// </summary>
    public struct RxGroupListStruct
    {
        /// <summary>
        /// 接收组表块ID
        /// </summary>
        public const int BlockId = 607;
    }

    /// <summary>
    /// The radio's own ID is field 847 of the dial configuration block.
    /// </summary>
    public struct DialConfigurationStruct
    {
        /// <summary>
        /// 调度配置块ID
        /// </summary>
        public const int BlockId = 578;

        /// <summary>
        /// 单呼号码
        /// </summary>
        public const int RadioId = 847;
    }

    /// <summary>
    /// The emergency block holds the number, the call type and a separate phone number field.
    /// </summary>
    public struct EmergencyServiceStruct
    {
        /// <summary>
        /// 紧急告警业务配置块ID
        /// </summary>
        public const int BlockId = 640;

        /// <summary>
        /// 紧急号码
        /// </summary>
        public const int EmergencyNumber = 1662;

        /// <summary>
        /// 呼叫类型
        /// </summary>
        public const int CallType = 1664;

        /// <summary>
        /// 专呼号码
        /// </summary>
        public const int PhoneNumber = 2831;
    }

    /// <summary>
    /// The all call ID version field lives in the trunking developer block, 557, not in the all
    /// call block, 558.
    /// </summary>
    public struct TrunkPSDeveloperConfigStruct
    {
        /// <summary>
        /// 集群开发配置块ID
        /// </summary>
        public const int BlockId = 557;

        /// <summary>
        /// 全呼ID版本
        /// </summary>
        public const int AllCallIDVersion = 471;
    }

    /// <summary>
    /// 联系人
    /// </summary>
    public struct ContactStruct
    {
        /// <summary>
        /// 呼叫类型
        /// </summary>
        public const int CallType = 74;
    }

    /// <summary>
    /// 呼叫类型取值
    /// </summary>
    public struct CallTypeStruct
    {
        /// <summary>
        /// 全呼
        /// </summary>
        public const int AllCall = 2;
    }
}
