using System.Collections.Generic;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 定位区块项
    /// </summary>
    public class OrientateBlockItem
    {
        /// <summary>
        /// 区块编号
        /// </summary>
        public int BlockId { get; set; }

        /// <summary>
        /// 定位类型
        /// </summary>
        public OrientateType OrientateType { get; set; }

        /// <summary>
        /// 起始行数（一般值为行定位时此参数有效)
        /// </summary>
        public int StartIndex { get; set; }

        /// <summary>
        /// 结束行数（可选值，一般值为行定位时此参数有效，如果不配置表示默认列的结尾行）
        /// </summary>
        public int? EndIndex { get; set; }

        /// <summary>
        /// 定位参数编号集合
        /// </summary>
        public List<int> ParamIds { get; set; }
    }
}
