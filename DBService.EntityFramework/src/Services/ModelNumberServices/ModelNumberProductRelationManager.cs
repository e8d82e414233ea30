/*
 * Finds the product a model number belongs to, through one shared instance. The number has its
 * hyphens removed first. Numbers the data service rejects under its rule give null. The product
 * list is loaded if none are cached. When the rule's product type is 0, the character at index 13
 * picks the product. A catalogue holding exactly one product overrides that choice.
 */
using System.Linq;
using DBService.DBData;

namespace DBService.Services.ModelNumberServices
{
	public class ModelNumberProductRelationManager:IModelNumberProductRelation
	{

		private ModelNumberProductRelationManager()
		{
		}

		private static readonly ModelNumberProductRelationManager _instance = new ModelNumberProductRelationManager();
		public static ModelNumberProductRelationManager Instance
		{
			get { return _instance; }
		}

		/// <summary>
        /// 根据型号获取所属产品 仅需要产品名称
		/// </summary>
		public DBProduct GetModelNumberProduct(string modelNumberSource)
		{
			string modelNumber = modelNumberSource.Replace("-", "");
			DBDataService dataService = DBDataService.GetDataService();
			if (!dataService.IsModelNumberAtRule(modelNumber))return null;
			//判断产品源是否被初始化
			if (!dataService.Products.Any()) dataService.LoadProducts();
			int productType = dataService.GetModelNumberRuleProductType();
			DBProduct product=new DBProduct();
			if (productType == 0)			//当未获取到开关配置的配置项采用传统的配置方式
			{
				// For example, 'T' at index 13 copies the first product of type 2. Any other
				// letter skips the copy.
				char metaValue = modelNumber.Substring(13, 1)[0];
				switch (metaValue)
				{
					case 'P':
					case 'D':
						product.CopyProduct(dataService.Products.FirstOrDefault(x => x.ProductType == 1));
						break;
					case 'T':
						product.CopyProduct(dataService.Products.FirstOrDefault(x => x.ProductType == 2));
						break;
				}
			}
			// This runs whatever the product type or letter, so with one product it always wins.
			if (dataService.Products.Count==1)
			{
				product.CopyProduct(dataService.Products.FirstOrDefault());
			}
			return product;
		}  
	}
}
