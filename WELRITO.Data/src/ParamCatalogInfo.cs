/*
 * Key and display-name pair for a parameter catalog, set through the constructor but still
 * writable afterwards.
 */
namespace WELRITO.Data
{
    public class ParamCatalogInfo
    {
        public string Key { get; set; }
        public string Name { get; set; }

        public ParamCatalogInfo(string key, string name)
        {
            this.Key = key;
            this.Name = name;
        }
    }
}
