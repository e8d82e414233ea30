namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the product_file_link table; each property is the column of the same name.
    /// </summary>
    public class ProductFileLink : global::DBService.Entities.ProductFileLinkEntity
    {
    }
}
