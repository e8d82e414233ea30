/*
 * Pairs an optional block ID with an optional parameter ID; SubgroupImport passes a null parameter
 * ID to depend on a whole block.
 */
namespace WELRITO.DataConvertService
{
    class DependencyItem
    {
        /// <summary>
        /// Either ID may be null; the constructor only copies both values.
        /// </summary>
        public DependencyItem(int? blockId, int? paramId)
        {
            BlockId = blockId;
            ParamId = paramId;
        }

        /// <summary>
        /// 依赖Table ID
        /// </summary>
        public int? BlockId { get; set; }

        /// <summary>
        /// 依赖参数ID
        /// </summary>
        public int? ParamId { get; set; }

       
    }
}
