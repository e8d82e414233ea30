/*
 * Creates one ProductFileLinkOperator on the first GetInstance call and returns that same object
 * afterwards; the private constructor leaves GetInstance as the only way to obtain one.
 */
using DBService.DBData;

namespace DBService.Services.ServiceInterface.ProductServices
{
    partial class ProductFileLinkOperator : IProductFileLinkOperator
    {
        private static ProductFileLinkOperator _productFileLinkOperator;

        private ProductFileLinkOperator()
        {
        }

        public static ProductFileLinkOperator GetInstance()
        {
            if (_productFileLinkOperator == null)
            {
                _productFileLinkOperator = new ProductFileLinkOperator();
            }
            return _productFileLinkOperator;
        }
    }
}
