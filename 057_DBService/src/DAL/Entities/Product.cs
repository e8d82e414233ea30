namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the product table; each property is the column of the same name.
    /// </summary>
    public class Product
    {
        public int product_id { get; set; }
        public int id { get; set; }
        public string nameEn { get; set; }
        public string nameCn { get; set; }
        public int type { get; set; }
        public string description { get; set; }
    }
}
