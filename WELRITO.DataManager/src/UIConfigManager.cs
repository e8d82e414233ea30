using System.Collections.Generic;
using System.Linq;
using DBService.DBData;
using WELRITO.DataBaseService;

namespace WELRITO.DataManager
{
    /// <summary>
    /// The UI layout of a product from the model database: its categories and their pages.
    /// </summary>
    public class UIConfigManager
    {
        private static readonly object _lock = new object();
        private static UIConfigManager _instance;

        public static UIConfigManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new UIConfigManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private UIConfigManager()
        {
        }

        /// <summary>
        /// One root category holding the product's categories and pages.
        /// </summary>
        public ICollection<DbUiCategory> GetCategory(int productId)
        {
            return DataBaseAdapter.Instance.GetCategory(productId);
        }

        /// <summary>
        /// The category's pages, each with its groups and params loaded.
        /// </summary>
        public IEnumerable<DbUiPage> GetCategoryUiPages(DbUiCategory category)
        {
            if (category == null || category.Pages == null)
            {
                return new List<DbUiPage>();
            }
            var pages = category.Pages.ToList();
            pages.ForEach(x => DataBaseAdapter.Instance.LazyLoadUiPageDetail(x));
            return pages;
        }
    }
}
