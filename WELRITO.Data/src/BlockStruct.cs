/*
 * Plain settable record of a block's Id, names, parent id and block id, with no logic.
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
