/*
 * Holds one model-number record as five strings. The typed constructor stores the product and
 * sub-product enum values by name, so ProductTypeParse can turn them back into enums.
 */
namespace WELRITO.Data.BusinessData
{
    public class G2ModelNumber
    {
        public string ProductType { get; set; }
        public string SubProductType { get; set; }
        public string ModelNumber { get; set; }
        public string Model { get; set; }
        public string ModelEn { get; set; }

        public G2ModelNumber()
        { }

        /// <summary>
        /// Enum values are stored through ToString, so a numeric value with no defined name is
        /// stored as its digits.
        /// </summary>
        public G2ModelNumber(WELRITO.Data.BusinessData.ProductType type, WELRITO.Data.BusinessData.SubProductType subType, string modelCn, string modelEn, string modelNumber)
        {
            ProductType = type.ToString();
            SubProductType = subType.ToString();
            Model = modelCn;
            ModelEn = modelEn;
            ModelNumber = modelNumber;
        }
    }
}
