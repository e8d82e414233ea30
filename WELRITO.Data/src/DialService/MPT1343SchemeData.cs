namespace WELRITO.Data.DialService
{
    /// <summary>
    /// Holds one scheme entry as text. Every field is a string, so numeric values must be parsed by
    /// the user.
    /// </summary>
    public class MPT1343SchemeData
    {
        /// <summary>
        /// 车队
        /// </summary>
        public string FleetNum { set; get; }

        /// <summary>
        /// 基础车队号
        /// </summary>
        public string FleetBase { set; get; }

        /// <summary>
        /// 起始编号
        /// </summary>
        public string StartNum { set; get; }

        /// <summary>
        /// 车队二进制长度
        /// </summary>
        public string FleetLength { set; get; }

        /// <summary>
        /// 呼叫类型
        /// </summary>
        public string CallType { set; get; }

        /// <summary>
        /// 车队尾号长度
        /// </summary>
        public string FleetSize { set; get; }
    }
}
