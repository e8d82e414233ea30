namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the product_folder_link table; each property is the column of the same name.
    /// </summary>
    public class ProductFolderLink : global::DBService.Entities.ProductFolderLinkEntity
    {
    }
}
