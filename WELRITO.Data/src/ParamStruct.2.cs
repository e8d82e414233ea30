/*
 * Locates one parameter by its id, the block id and name it belongs to, and its catalog key and
 * name. The public constructor sets all of these, while the private parameterless constructor
 * leaves them at their defaults.
 */
namespace WELRITO.Data
{
    public class ParamStruct
    {
        public int ParamId { get; set; }//ParameterId

        public int BlockId { get; set; }

        public string BlockName { get; set; }

        public string CatalogKey { get; set; }
        public string CatalogName { get; set; }

        private ParamStruct() { }

        public ParamStruct(int paramId, int blockId, string blockName, string catalogKey, string catalogName)
        {
            ParamId = paramId;
            BlockId = blockId;
            BlockName = blockName;
            CatalogKey = catalogKey;
            CatalogName = catalogName;
        }
    }
}
