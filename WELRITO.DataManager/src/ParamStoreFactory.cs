using WELRITO.Data.BusinessData;

namespace WELRITO.DataManager
{
    /// <summary>
    /// Makes the empty parameter stores that a parse of the radio's files fills.
    /// </summary>
    public static class ParamStoreFactory
    {
        public static ParamStore CreateParamStore(string modelNumber, string key)
        {
            return new ParamStore(modelNumber, key);
        }
    }
}
