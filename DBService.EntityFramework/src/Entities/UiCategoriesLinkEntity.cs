/*
 * Link row pairing a ParentId with a ChildId, ordered by Index.
 */
namespace DBService.Entities
{
    public class UiCategoriesLinkEntity
    {
        public int Id { get; set; }
        public int ParentId { get; set; }
        public int ChildId { get; set; }
        public int Index { get; set; }
    }
}
