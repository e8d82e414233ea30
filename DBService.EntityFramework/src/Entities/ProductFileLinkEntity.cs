/*
 * Join row placing a FileEntity under a ProductEntity, with an index and description for the
 * pairing.
 */
namespace DBService.Entities
{
    public class ProductFileLinkEntity
    {
        public int productfile_link_id { get; set; }
        public int product_id { get; set; }
        public int file_id { get; set; }
        public int index { get; set; }
        public string description { get; set; }
    
        public virtual FileEntity File { get; set; }
        public virtual ProductEntity Product { get; set; }
    }
}
