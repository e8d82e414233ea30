/*
 * Pairs a catalog key with its display name; the constructor stores both unchanged.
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
