namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the product_folder table; each property is the column of the same name.
    /// </summary>
    public class ProductFolder
    {
        public int product_folder_id { get; set; }
        public int sub_folder { get; set; }
        public string name { get; set; }
        public int index { get; set; }
    }
}
