/*
 * Settable record that locates one parameter: its Id, the block that holds it together with that
 * block's name, and the catalog key and name it falls under.
 */
namespace WELRITO.Data
{
    public class ParamStruct
    {
        public int ParamId { get; set; }
        public int BlockId { get; set; }
        public string BlockName { get; set; }
        public string CatalogKey { get; set; }
        public string CatalogName { get; set; }

        /// <summary>
        /// Private, so code outside the class must supply all five values through the other
        /// constructor.
        /// </summary>
        private ParamStruct() { }
        public ParamStruct(int paramId, int blockId, string blockName, string catalogKey, string catalogName)
        {
            this.ParamId = paramId;
            this.BlockId = blockId;
            this.BlockName = blockName;
            this.CatalogKey = catalogKey;
            this.CatalogName = catalogName;

        }
    }
}
