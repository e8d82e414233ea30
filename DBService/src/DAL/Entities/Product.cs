namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the product table; each property is the column of the same name.
    /// </summary>
    public class Product : global::DBService.Entities.ProductEntity
    {
    }
}
