/*
 * Gathers the params, blocks and rows affected by a linked update in three collections.
 */
using System.Collections.Generic;

using WELRITO.Data.BusinessData;
using WELRITO.Data;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// 受影响的实体集合
    /// </summary>
    public class LinkAffectedCollection
    {
        /// <summary>
        /// 参数是否受影响
        /// </summary>
        public ICollection<ParamBase> AffectedParamBases { get; set; }

        /// <summary>
        /// 区块是否受影响
        /// </summary>
        public ICollection<BlockData> AffectedBlockDatas { get; set; }

        /// <summary>
        /// 行数据是否受影响
        /// </summary>
        public ICollection<RowItemParam> AffectedRowDatas { get; set; }

        /// <summary>
        /// Starts each collection as an empty list, so callers can add items without a null check.
        /// The setters are public, though, and can replace a list with null.
        /// </summary>
        public LinkAffectedCollection()
        {
            AffectedParamBases = new List<ParamBase>();
            AffectedBlockDatas = new List<BlockData>();
            AffectedRowDatas = new List<RowItemParam>();
        }
    }
}
