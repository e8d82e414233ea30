namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the product_file_link table; each property is the column of the same name.
    /// </summary>
    public class ProductFileLink
    {
        public int product_id { get; set; }
        public int file_id { get; set; }
        public int index { get; set; }
        public string description { get; set; }
    }
}
