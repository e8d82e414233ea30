namespace WELRITO.Data.XMLStructData
{
    /// <summary>
    /// The four all call IDs cover station, area, region and system scope, and all of them are read
    /// from block 558.
    /// </summary>
    public struct CallServiceStruct
    {
        /// <summary>
        /// 全呼业务块ID
        /// </summary>
        public const int BlockId = 558;

        /// <summary>
        /// 全呼ID（本台）
        /// </summary>
        public const int AllCallInStation = 467;

        /// <summary>
        /// 全呼ID（区域）
        /// </summary>
        public const int AllCallInArea = 468;

        /// <summary>
        /// 全呼ID（大区）
        /// </summary>
        public const int AllCallInRegion = 469;

        /// <summary>
        /// 全呼ID（系统）
        /// </summary>
        public const int AllCallInSystem = 470;

        /// <summary>
        /// 摩托罗拉全呼前缀
        /// </summary>
        public const int AllCallInPrefix = 1738;
    }

    /// <summary>
    /// The group call number is field 291 of block 547.
    /// </summary>
    public struct GroupCallStruct
    {
        /// <summary>
        /// 群呼业务块ID
        /// </summary>
        public const int BlockId = 547;

        /// <summary>
        /// 群呼号码
        /// </summary>
        public const int GroupCallID = 291;
    }

    /// <summary>
    /// These three fields set whether the group accepts private, group and all calls, in that
    /// order, and all belong to block 642.
    /// </summary>
    public struct CallSettingStruct
    {
        /// <summary>
        /// 呼叫设置业务块ID
        /// </summary>
        public const int BlockId = 642;

        /// <summary>
        /// 组接受单呼
        /// </summary>
        public const int PrivateCallTXAdmit = 1728;

        /// <summary>
        /// 组接受群呼
        /// </summary>
        public const int GroupCallTXAdmit = 1729;

        /// <summary>
        /// 组接受全呼
        /// </summary>
        public const int AllCallTXAdmit = 1730;
    }

}
