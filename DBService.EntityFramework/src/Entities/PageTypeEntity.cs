/*
 * Lookup record that pairs a numeric type_value with a display name and description, with no links
 * to other entities.
 */
namespace DBService.Entities
{
    public class PageTypeEntity
    {
        public int page_type_id { get; set; }
        public int type_value { get; set; }
        public string type_name { get; set; }
        public string description { get; set; }
    }
}
