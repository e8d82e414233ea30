/*
 * Wraps a database data service behind one lazily created shared instance, so callers reach files,
 * parameters, blocks, products, UI pages and link data through a single object. Callers first set
 * the database file with SetDataBasePath or ConnectPath, then call Load, which closes any earlier
 * connection and checks that the file exists before pointing the service at it and loading. Most
 * members forward straight to the service, fetched anew on each access. GetCategory merges UI
 * categories under one root, and AnalysisLoadException turns load exceptions into logged text.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using DotNet.Log4Net.LogBuilder;
using DBService;
using DBService.DBData;
using DBService.Services;

namespace WELRITO.DataBaseService
{
    /// <summary>
    /// Data base adapter class.
    /// </summary>
    public class DataBaseAdapter
    {
        #region 公有对象
        /// <summary>
        /// Static DataBaseAdapter instance.
        /// </summary>
        private static DataBaseAdapter _instance = null;

        /// <summary>
        /// Instance, for binding of v model logic's Command.
        /// </summary>
        public static DataBaseAdapter Instance
        {
            get
            {
                // The first check skips the lock once the instance exists. The second check,
                // inside the lock, stops two threads that both saw null from each building their
                // own instance.
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new DataBaseAdapter();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// This lock object.
        /// </summary>
        private static object _thisLock = new object();
        #endregion

        #region 私有对象

        /// <summary>
        /// The database file path that Load checks and hands to the service. It stays empty until
        /// SetDataBasePath or the ConnectPath setter runs, and Load fails while it is empty.
        /// </summary>
        private string _connectPath = string.Empty;

        /// <summary>
        /// Only stored and returned here. GetCurrentRcdbVersion asks the service instead and does
        /// not read or write this field.
        /// </summary>
        private string _rcdbVersion = string.Empty;

        #endregion

        #region Constructor
        /// <summary>
        /// Private constructor.
        /// </summary>
        private DataBaseAdapter()
        {
        }
        #endregion

        #region 属性

        public string ConnectPath
        {
            get { return _connectPath; }
            // Not validated on assignment. A blank or missing path is caught only later, when Load
            // runs.
            set { _connectPath = value; }
        }

        public string RcdbVersion
        {
            get { return _rcdbVersion; }
            set { _rcdbVersion = value; }
        }

        /// <summary>
        /// Get DBDataService.
        /// </summary>
        private DBDataService DBDataService
        {
            get
            {
                // Asks the service type for its service on every access instead of caching it, so
                // every member below goes through this call.
                return DBDataService.GetDataService();
            }
        }

        /// <summary>
        /// Get Files.
        /// </summary>
        public ObservableCollection<DBFile> Files
        {
            get
            {
                return DBDataService.Files;
            }
        }

        /// <summary>
        /// Get Params.
        /// </summary>
        public ObservableCollection<DBParam> Params
        {
            get
            {
                return DBDataService.Params;
            }
        }

        /// <summary>
        /// Get Blocks.
        /// </summary>
        public ObservableCollection<DBBlock> Blocks
        {
            get
            {
                return DBDataService.Blocks;
            }
        }

        public ObservableCollection<DBProduct> Products
        {
            get
            {
                return this.DBDataService.Products;
            }
        }

        /// <summary>
        /// 从数据库获取所有的二维表格对应的链接数据
        /// </summary>
        public List<DBTableTwoDlink> Table2DLinkDatas
        {
            get
            {
                return this.DBDataService.DimenLinkTable;
            }
        }

        /// <summary>
        /// 所有参数的联动信息
        /// </summary>
        public List<DBService.DBData.LinkRelationOnly.DbLinkRelationMain> LinkRelations
        {
            get
            {
                return DBDataService.LinkRelations;
            }
        }

        /// <summary>
        /// 取机种产品  20181022
        /// </summary>
        public int ModelType
        {
            get
            {
                return this.DBDataService.ModelType;
            }
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// Sets the database file that Load opens: dbFileName (the DataBaseName setting) in the
        /// program folder, or dbFileName itself when it is a full path.
        /// </summary>
        public static void SetDataBasePath(string dbFileName)
        {
            // Path.Combine returns dbFileName unchanged when it is rooted. For example, "Data.sdf"
            // becomes the base directory plus "Data.sdf", while "D:\x\Data.sdf" stays as given.
            Instance.ConnectPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dbFileName);
        }

        /// <summary>
        /// 根据ID获取对应的Block
        /// </summary>
        /// <param name="blockId"></param>
        /// <returns></returns>
        public DBBlock FindBlock(int blockId)
        {
            return DBDataService.FindBlock(blockId);
        }

        /// <summary>
        /// 根据参数ID 获取DbBlock
        /// </summary>
        /// <param name="paramId"></param>
        /// <returns></returns>
        public DBBlock FindBlockByParamId(int paramId)
        {
            return this.DBDataService.CpsGetBlockByParamId(paramId);
        }

        /// <summary>
        /// 获取指定产品最顶层的分类
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        public ICollection<DbUiCategory> GetCategory(int productId)
        {
            // Always returns a list with exactly one synthetic root category, even when no model
            // matches productId; in that case the root simply has no children or pages.
            List<DbUiCategory> categories = new List<DbUiCategory>();
            DbUiCategory ProductCategory = new DbUiCategory();

            // Every appearance model for the product feeds the same root. For example, two models
            // with 2 and 1 categories and 1 and 0 pages give a root with 3 child categories and 1
            // page, kept in model order.
            DBDataService.UiAppearanceModels.Where(x => x.ProductId == productId).ToList().ForEach(model =>
            {
                model.Categories.ToList().ForEach(cg => ProductCategory.ChildCategories.Add(cg));
                model.Pages.ToList().ForEach(pg => ProductCategory.Pages.Add(pg));
            });

            categories.Add(ProductCategory);
            return categories;
        }

        /// <summary>
        /// lazy load UIPage Detail
        /// </summary>
        /// <param name="uiPage"></param>
        /// <returns></returns>
        public int LazyLoadUiPageDetail(DbUiPage uiPage)
        {
            return this.DBDataService.CpsLazyLoadUiPageDetail(uiPage, true);
        }

        /// <summary>
        /// 取输入的机种的NB选项  20181022
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <returns></returns>
        public string GetModelNumber_NbProtocolStandard(string modelNumber)
        {
            return DBDataService.GetModelNumber_NbProtocolStandard(modelNumber);
        }

        /// <summary>
        /// 获取PassivityID对应的DbParam数据
        /// </summary>
        /// <param name="PassivityId"></param>
        /// <returns></returns>
        public DBParam GetResultParam(int PassivityId)
        {
            return DBDataService.CpsGetResultParam(PassivityId);
        }

        /// <summary>
        /// 取输入的机种的频率選択  20181022
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <returns></returns>
        public string GetModelNumber_NbFrequency(string modelNumber)
        {
            return DBDataService.GetModelNumber_NbFrequency(modelNumber);
        }

        /// <summary>
        /// 根据blockID获取对应Block下所有File
        /// </summary>
        /// <param name="blockid"></param>
        /// <returns></returns>
        public ObservableCollection<DBFile> FindBlockFile(int blockid)
        {
            return DBDataService.CpsFindBlockFile(blockid);
        }


        public DBFile GetFileByBlockId(int blockid)
        {
            return DBDataService.GetFileByBlockId(blockid);
        }

        /// <summary>
        /// 通过参数ID集合 获取 Param和对应Block之间的集合
        /// </summary>
        /// <param name="paramIds"></param>
        /// <returns></returns>
        public Dictionary<int, DBBlock> GetParentBlock(List<int> paramIds)
        {
            // This overload resolves many parameter IDs in one call and returns a map from each ID
            // to its block. The int overload below returns the block for a single ID.
            return this.DBDataService.CpsGetParentBlock(paramIds);
        }

        /// <summary>
        /// 通过参数ID获取对应的Block
        /// </summary>
        /// <returns></returns>
        public DBBlock GetParentBlock(int paramId)
        {
            return this.DBDataService.GetParentBlock(paramId);
        }

        /// <summary>
        /// 根据参数ID 获取Param
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DBParam FindDbParam(int id)
        {
            return DBDataService.FindDbParam(id);
        }

        public DBFile FindFile(int fileId)
        {
            return DBDataService.FindFile(fileId);
        }

        public string GetCurrentRcdbVersion()
        {
            return this.DBDataService.CpsGetCurrentRcdbVersion();
        }

        /// <summary>
        /// 根据当前的父级Block获取相关联的子block
        /// </summary>
        /// <param name="blockId"></param>
        /// <returns></returns>
        public DBBlock FindRelationBlock(int blockId)
        {
            return DBDataService.CpsFindRelationBlock(blockId);
        }

        public DBFile CpsGetFileByBlockId(int blockId)
        {
            return DBDataService.CpsGetFileByBlockId(blockId);
        }

        /// <summary>
        /// Load data from sdf file.
        /// </summary>
        /// <returns>Whether load success.</returns>
        public LoadResult Load()
        {
            LoadResult loadResult = new LoadResult();

            // Closes any connection from an earlier load first, so reloading or switching files
            // does not leave the old database open, even when the new path then turns out to be
            // invalid.
            this.Dispose();

            // The existence check happens before the service is told about the path. A bad path
            // therefore never reaches SetDBPath, and failure is reported as a single exception
            // carrying the path.
            if (string.IsNullOrWhiteSpace(this.ConnectPath) || !File.Exists(this.ConnectPath))
            {
                loadResult = new LoadResult { IsLoadSuccess = false, ExceptionDetails = new ConcurrentBag<Exception> { new Exception(this.ConnectPath + " SDF not Exist. ") } };
            }
            else
            {
                // The path must be set on the service before Load, because the service loads from
                // whatever path it currently holds.
                DBDataService.SetDBPath(this.ConnectPath);
                // Whatever the service reports, success or collected exceptions, is returned
                // unchanged. Pass ExceptionDetails to AnalysisLoadException to get readable text.
                loadResult = DBDataService.Load(true, true, false);
            }

            return loadResult;
        }

        /// <summary>
        /// Close sdf file connection.
        /// </summary>
        public void Dispose()
        {
            // Load also calls this, so calling it separately is only needed to close the
            // connection without reloading.
            DBDataService.Dispose();
        }

        /// <summary>
        /// 通过机种码查找需要显示的参数
        /// </summary>
        /// <param name="modelnumber"></param>
        /// <returns></returns>
        public List<DBParam> GetParamsByModelNumber(string modelnumber)
        {
            return this.DBDataService.CpsGetParamsByModelNumber(modelnumber);
        }

        /// <summary>
        /// 获取机种码规则的分类标识  20181022
        /// </summary>
        public int GetModelNumberRuleProductType()
        {
            return this.DBDataService.GetModelNumberRuleProductType();
        }

        /// <summary>
        /// 通过机种码查找需要显示的Pages
        /// </summary>
        /// <param name="modelnumber"></param>
        /// <param name="productId"></param>
        /// <returns></returns>
        public List<DbUiPage> GetUiPagesByModelNumber(string modelnumber,int productId)
        {
            return this.DBDataService.CpsGetUiPagesByModelNumber(modelnumber, productId);
        }

        public List<DbUiCategory> GetUiCategorysByModelNumber(string modelnumber,int productId)
        {
           return this.DBDataService.CpsGetUiCategorysByModelNumber(modelnumber, productId);
        }

        /// <summary>
        /// 根据key的值去DbConfiguration表中获取相应的配置值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public int GetConfigurationValue(int key,int defaultret)
        {
            // Both the key and the caller's default go to the service unchanged. Which of them
            // comes back is decided there.
            return this.DBDataService.GetConfigurationValue(key, defaultret);
        }

        /// <summary>
        /// 对所有参数执行懒加载，不包括UI参数
        /// </summary>
        public void lazyLoadUiData()
        {
            this.DBDataService.lazyLoadUiData();
        }

        /// <summary>
        /// Analysis Load Exception
        /// </summary>
        /// <param name="ExceptionDetails">Load Exception</param>
        /// <returns>Exception Messages</returns>
        public string AnalysisLoadException(ConcurrentBag<Exception> ExceptionDetails)
        {
            // Copies the bag into a list before iterating. ConcurrentBag makes no ordering
            // promise, so the lines in the result may not follow the order the exceptions were
            // added. A null argument makes ToList throw.
            List<Exception> ls = ExceptionDetails.ToList();

            StringBuilder loadDetail = new StringBuilder();
            ls.ForEach(x =>
            {
                // Null entries are skipped and add neither a line nor a log entry.
                if (x != null)
                {
                    // Each message goes on its own line and is also logged as an error. For
                    // example, two exceptions "A" and "B" give "A", a newline, "B" and a trailing
                    // newline, while an empty bag gives an empty string.
                    loadDetail.AppendLine(x.Message);
                    Logger.Error("AnalysisLoadException: " + x.Message);
                }
            });

            return loadDetail.ToString();
        }
        #endregion
    }
}
