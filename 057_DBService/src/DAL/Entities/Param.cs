namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the param table; each property is the column of the same name.
    /// </summary>
    public class Param
    {
        public int param_id { get; set; }
        public int id { get; set; }
        public int delete_flag { get; set; }
        public int bit_flag { get; set; }
        public int identity_flag { get; set; }
        public string param_unit { get; set; }
        public string param_unit_cn { get; set; }
        public int len { get; set; }
        public int data_unit_type { get; set; }
        public string alias_en { get; set; }
        public string alias_cn { get; set; }
        public string default_value_en { get; set; }
        public string default_value_cn { get; set; }
        public int visible { get; set; }
        public string description { get; set; }
        public string description_en { get; set; }
        public int business_description { get; set; }
        public int duplication_flag { get; set; }
        public int paramType { get; set; }
        public int canbenull { get; set; }
    }
}
