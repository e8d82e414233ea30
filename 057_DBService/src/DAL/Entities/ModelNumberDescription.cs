namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the model_number_description table; each property is the column of the same name.
    /// </summary>
    public class ModelNumberDescription
    {
        public int modelnumberitem_id { get; set; }
        public string subtype_namecn { get; set; }
        public string subtype_nameen { get; set; }
        public string series_name { get; set; }
        public string model_description { get; set; }
        public string model_number { get; set; }
    }
}
