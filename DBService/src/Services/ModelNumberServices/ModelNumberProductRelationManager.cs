/*
 * Maps a model-number string to a product record held by the data service, through one shared
 * instance created eagerly. The number is first checked against the rule, products are loaded if
 * none are present, and then the rule's product type, with one character of the number, picks
 * which product is copied.
 */
using DBService.DBData;
using System.Linq;

namespace DBService.Services.ModelNumberServices
{
    public class ModelNumberProductRelationManager : IModelNumberProductRelation
    {
        private static readonly ModelNumberProductRelationManager _instance =
           new ModelNumberProductRelationManager();

        private ModelNumberProductRelationManager()
        {
        }

        public static ModelNumberProductRelationManager Instance => _instance;

        public DBProduct GetModelNumberProduct(string modelNumberSource)
        {
            // Hyphens are removed before any check, so "AB-12" is handled as "AB12". A null
            // argument throws here.
            string modelNumber = modelNumberSource.Replace("-", "");

            DBDataService dbDataService = DBDataService.GetDataService();
            bool atRules = dbDataService.IsModelNumberAtRule(modelNumber);
            if (atRules == false)
            {
                return null;
            }

            bool hasProducts = dbDataService.Products.Any();
            if (hasProducts == false)
            {
                //订单匹配型号的时候需要用到所有对应的机组
                dbDataService.LoadProducts();
            }

            int prodcutType = dbDataService.GetModelNumberRuleProductType();
            DBProduct product = new DBProduct();

            // Rule type 0 reads the fourteenth character of the hyphen-free number, so a shorter
            // number throws ArgumentOutOfRangeException. A rule type other than 0 or 1, or a
            // character other than P, D or T, returns the new DBProduct with nothing copied into
            // it.
            if (prodcutType == 0)
            {
                switch (modelNumber.Substring(13, 1))
                {
                    case "P":
                    case "D":
                        product.CopyProduct(dbDataService.Products.FirstOrDefault(x => x.ProductType == 1));
                        break;

                    case "T":
                        product.CopyProduct(dbDataService.Products.FirstOrDefault(x => x.ProductType == 2));
                        break;

                    default:
                        break;
                }
            }
            else if (prodcutType == 1)
            {
                product.CopyProduct(dbDataService.Products.FirstOrDefault(x => x.ProductType == 3));
            }

            return product;
        }
    }
}
