/*
 * Converts enum names stored as text back into ProductType and SubProductType values. It also
 * keeps one process-wide current product type string.
 */
namespace WELRITO.Data.BusinessData
{
    public static class ProductTypeParse
    {
        public static ProductType ProductTypeTryParse(string value)
        {
            ProductType type = ProductType.IXSANIX;
            // TryParse overwrites the out value on failure, so the fallback is assigned again
            // here.
            if (!System.Enum.TryParse<ProductType>(value, out type))
                type = ProductType.IXSANIX;
            return type;
        }

        public static SubProductType SubProductTypeTryParse(string value)
        {
            SubProductType type = SubProductType.NONE;
            // On failure TryParse leaves default(SubProductType) in the out value, which replaces
            // the NONE assigned above.
            System.Enum.TryParse<SubProductType>(value, out type);
            return type;
        }
    }


    public class CurProductTypeManager
    {
        public string CurrentType
        {
            get { return _currentType; }
            private set { _currentType = value; }
        }

        /// <summary>
        /// Static, so the CurrentType property on every instance and both static accessors share
        /// one value.
        /// </summary>
        private static string _currentType;

        public static void SetCurProductType(string type)
        {
            _currentType = type;

        }
        public static string GetCurProductType()
        {
            return _currentType;
        }
    }
}
