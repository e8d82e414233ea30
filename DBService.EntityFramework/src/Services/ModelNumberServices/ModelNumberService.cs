/*
 * Maps a list of model numbers to products. The constructor reads the model numbers once from the
 * input source. GetProducts walks them and calls GetModelNumberProduct for each, keeping the
 * non-null results. That method checks the number against the data service rule and loads products
 * when none are cached. It then matches a product by English name, chosen from the character at
 * index 13.
 */
using System.Collections.ObjectModel;

using System.Linq;
using DBService.DBData;

namespace DBService.Services.ModelNumberServices
{

	public class ModelNumberService
	{
		private ObservableCollection<string> _modelNumberCollection;
		private IModelNumberProductRelation NumberProductRelation;
		public ModelNumberService(IModelNumberProductRelation iModelNumberProductRelation,IModelNumberInput modelNumberInput)
		{
			//获取型号与产品的关系数据服务
			//获取型号
			NumberProductRelation = iModelNumberProductRelation;
			_modelNumberCollection = modelNumberInput.GetModelNumbers();
		}

        /// <summary>
        /// 获取型号对应的产品信息
        /// </summary>
		public ObservableCollection<DBProduct> GetProducts()
		{
			ObservableCollection<DBProduct> products = new ObservableCollection<DBProduct>();	
			foreach (var modelNumber in _modelNumberCollection)
			{
				var dpProduct = GetModelNumberProduct(modelNumber);
				// Null means the number failed the rule check, so such numbers are dropped and the
				// result can be shorter than the input.
				if (dpProduct == null)
				{}
					else  products.Add(dpProduct);
			}
			return products;
		}

		public DBProduct GetModelNumberProduct(string modelNumber)
		{
			DBDataService dataService =DBDataService.GetDataService();
			if (!dataService.IsModelNumberAtRule(modelNumber)) return null;
			//判断产品源是否被初始化
			if (!dataService.Products.Any()) dataService.LoadProducts();
			DBProduct product = new DBProduct();
			// Hyphens are not removed here, so index 13 counts any hyphens in the number.
			char metaValue = modelNumber.Substring(13, 1)[0];
			switch (metaValue)
			{
				case 'P':
				case 'D':
					// 'P' and 'D' both select the product whose English name is DMR in any letter
					// case. 'T' selects TETRA. Other letters return the new product without
					// copying.
					product.CopyProduct(dataService.Products.FirstOrDefault(x => x.NameEn.ToUpper() == "DMR"));
					break;
				case 'T':
					product.CopyProduct(dataService.Products.FirstOrDefault(x => x.NameEn.ToUpper() == "TETRA"));
					break;
			}
			return product;
		}  
	}
}
