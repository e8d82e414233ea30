/*
 * Product record with an integer id separate from product_id, English and Chinese names, a type
 * code and a description. Three collections connect it to note rows, file link rows and folder
 * link rows.
 */
using System.Collections.Generic;

namespace DBService.Entities
{
    public class ProductEntity
    {
        /// <summary>
        /// All three collections start empty, so new products can gain links before saving without
        /// null checks.
        /// </summary>
        public ProductEntity()
        {
            this.NoteProducts = new HashSet<NoteProductEntity>();
            this.ProductFileLinks = new HashSet<ProductFileLinkEntity>();
            this.ProductFolderLinks = new HashSet<ProductFolderLinkEntity>();
        }
    
        public int product_id { get; set; }
        public int id { get; set; }
        public string nameEn { get; set; }
        public string nameCn { get; set; }
        public int type { get; set; }
        public string description { get; set; }
    
        public virtual ICollection<NoteProductEntity> NoteProducts { get; set; }
        public virtual ICollection<ProductFileLinkEntity> ProductFileLinks { get; set; }
        public virtual ICollection<ProductFolderLinkEntity> ProductFolderLinks { get; set; }
    }
}
