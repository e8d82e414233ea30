namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the configuration table; each property is the column of the same name.
    /// </summary>
    public class Configuration
    {
        public int key { get; set; }
        public int value { get; set; }
        public string description { get; set; }
    }
}
