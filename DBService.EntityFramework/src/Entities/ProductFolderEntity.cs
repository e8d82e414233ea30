/*
 * Product folder record with a name, an index and an integer sub_folder value. Folder link rows
 * are reachable through ProductFolderLinks.
 */
using System.Collections.Generic;

namespace DBService.Entities
{
    public class ProductFolderEntity
    {
        public ProductFolderEntity()
        {
            // Empty at construction, so link rows can be added directly.
            this.ProductFolderLinks = new HashSet<ProductFolderLinkEntity>();
        }
    
        public int product_folder_id { get; set; }
        public int sub_folder { get; set; }
        public string name { get; set; }
        public int index { get; set; }
    
        public virtual ICollection<ProductFolderLinkEntity> ProductFolderLinks { get; set; }
    }
}
