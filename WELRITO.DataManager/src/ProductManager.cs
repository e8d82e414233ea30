using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;

namespace WELRITO.DataManager
{
    /// <summary>
    /// The parameter store keys of the loaded model database: one key per database file, named by
    /// the file's id (the RCDB region id), as the template's stores are keyed. A file linked to a
    /// product takes that product's type; a file the CPS reads from the radio (cps_no_read_flag 0)
    /// is an NB file.
    /// </summary>
    public class ProductManager
    {
        private static readonly object _lock = new object();
        private static ProductManager _instance;

        public static ProductManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ProductManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private ProductManager()
        {
        }

        /// <summary>
        /// A key for every file of the database, read from it on each call (it may be reloaded).
        /// </summary>
        public List<ParamStoreKey> AllKeys
        {
            get
            {
                var adapter = DataBaseAdapter.Instance;
                var keys = new List<ParamStoreKey>();
                foreach (var file in adapter.Files)
                {
                    var product = adapter.Products.FirstOrDefault(x => x.Files.Any(f => f.Id == file.Id));
                    keys.Add(new ParamStoreKey
                    {
                        Key = file.Id.ToString(),
                        FileId = file.Id,
                        RcdbFileID = file.Id.ToString(),
                        Name = file.Name,
                        Description = file.Name,
                        ProductType = product == null ? 0 : product.ProductType,
                        IsNBFile = file.CpsNoReadFlag == 0,
                        IsAttachment = file.IsAttachment == 1,
                        IsLinked = product != null
                    });
                }
                return keys;
            }
        }

        /// <summary>
        /// The keys of the files that belong to a product (the radio's files).
        /// </summary>
        public List<ParamStoreKey> ProductKeys
        {
            get { return AllKeys.Where(x => x.IsLinked).ToList(); }
        }

        /// <summary>
        /// The file ids a store key stands for.
        /// </summary>
        public List<int> GetFileIds(string key)
        {
            return AllKeys.Where(x => x.Key == key).Select(x => x.FileId).ToList();
        }

        /// <summary>
        /// The ids of the files of a product type that the CPS reads from the radio.
        /// </summary>
        public List<int> GetNBFileIds(ProductType productType)
        {
            return AllKeys.Where(x => x.ProductType == (int)productType && x.IsNBFile).Select(x => x.FileId).ToList();
        }

        /// <summary>
        /// The file that holds the two-dimensional partner of the store's table, if there is one.
        /// </summary>
        public bool GetLink2DId(string key, ref int fileId)
        {
            var links = DataBaseAdapter.Instance.Table2DLinkDatas;
            var link = links == null ? null : links.FirstOrDefault(x => x.OneDimenFileId.ToString() == key);
            if (link == null)
            {
                return false;
            }
            fileId = link.TwoDimenFileId;
            return true;
        }
    }
}
