namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the product_folder table; each property is the column of the same name.
    /// </summary>
    public class ProductFolder : global::DBService.Entities.ProductFolderEntity
    {
    }
}
