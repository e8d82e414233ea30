/*
 * Serializable settings for one source block: the block ID, its orientation kind, a start offset,
 * an optional end offset, and the parameter or row IDs it is oriented by.
 */
using System.Collections.Generic;

namespace CommonBase.SourceLinkServer
{
    public class OrientateBlockItem
    {
        public int BlockId { get; set; }

        public OrientateType OrientateType { get; set; }
        
        /// <summary>
        /// ParamType下一行开始偏移量，Dependent时相应行开始偏移行数
        /// </summary>
        public int StartIndex { get; set; }

        /// <summary>
        /// Optional
        /// </summary>
        public int? EndIndex { get; set; }        

        /// <summary>
        /// ParamType取参数ID， Dependent取行ID 
        /// </summary>
        public List<int> ParamIds { get; set; }
    }
}
