/*
 * Plain settable holder that ties an Id and English and Chinese names to a ParentId and a BlockId.
 */
namespace WELRITO.Data
{
    public class BlockStruct
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string NameCN { get; set; }
        public int ParentId { get; set; }
        public int BlockId { get; set; }
    }
}
