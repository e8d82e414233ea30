/*
 * Holds the dependencies that an importer declares. Each dependency names a block id and,
 * optionally, a param id inside that block.
 */
using System.Collections.Generic;

namespace WELRITO.DataConvertService
{
    internal abstract class DependencyBase
    {
        public DependencyBase()
        {
            DependencyItems = new List<DependencyItem>();
        }

        public List<DependencyItem> DependencyItems { get; set; }
    }

    internal class DependencyItem
    {
        public DependencyItem(int? blockId, int? paramId = null)
        {
            BlockId = blockId;
            ParamId = paramId;
        }

        public int? BlockId { get; set; }
        public int? ParamId { get; set; }
    }
}
