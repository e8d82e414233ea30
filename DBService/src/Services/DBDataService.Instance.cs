/*
 * Holds the in-memory copy of the database model: blocks, files, products, folders, UI categories,
 * pages and groups, versions, link relations and dimension links. All of it lives on one lazily
 * created instance returned by GetDataService. SetDBPath points the shared DbOperation at a
 * database file, and Dispose closes it. FlashBurnLoad then fills the caches through a fixed
 * sequence of Cps load steps, merging each step's result into one LoadResult. The private UI
 * helpers read those caches, plus UiGroupBlockLink records, to list the blocks or params that a
 * table, 2D table, attach, column or popup group may still offer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using DBService.DBData;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using XMLStudio.DBService.DAL.Entities;
using DBService.Services.ServiceInterface;
using DBService.DBData.LinkRelationOnly;
using DBService.Services.ServiceInterface.RelationServices;

namespace DBService.Services
{
    public partial class DBDataService : DBCoreData
    {
        /// <summary>
        /// 产品类型 1:洗衣机 2:干衣机
        /// </summary>
        public int ProductType { get; set; }
        /// <summary>
        /// 机型种类 1:全自动 2:滚筒 3:半自动
        /// </summary>
        public int ModelType { get; set; }

        /// <summary>
        ///sdf界面暂存的xml路径
        /// </summary>
        public string SDFPath { get; set; }
        /// <summary>
        /// Private, so instances come only from GetDataService. It starts with version modification
        /// enabled.
        /// </summary>
        private DBDataService()
        {
            BlModifyVersions = true;
        }
        /// <summary>
        /// Only this class can change the flag because of the private setter.
        /// </summary>
        public bool BlModifyVersions { get; private set; }



        public readonly List<DbUiPage> AllDbUiPages = new List<DbUiPage>();
        public string CurrRcdbVersion = string.Empty;
        public readonly ObservableCollection<DbAppearanceModel> UiAppearanceModels = new ObservableCollection<DbAppearanceModel>();
        public readonly ObservableCollection<DbUiCategory> UiCategories = new ObservableCollection<DbUiCategory>();
        public readonly ObservableCollection<DbUiPage> UiPages = new ObservableCollection<DbUiPage>();
        public readonly ObservableCollection<DbUiGroup> UiGroups = new ObservableCollection<DbUiGroup>();
        /// <summary>
        /// Taken from DbOperation.GetInstance when the service is built. Dispose closes it, and
        /// SetDBPath reconnects the same shared instance.
        /// </summary>
        private DbOperation _entities = DbOperation.GetInstance();
        public readonly ObservableCollection<DBBlock> Blocks = new ObservableCollection<DBBlock>();
        public readonly ObservableCollection<DBFile> Files = new ObservableCollection<DBFile>();
        public readonly ObservableCollection<DBProduct> Products = new ObservableCollection<DBProduct>();
        public readonly ObservableCollection<DBFolder> FileFolders = new ObservableCollection<DBFolder>();
        public readonly ObservableCollection<DBFolder> BlockFolders = new ObservableCollection<DBFolder>();
        public readonly ObservableCollection<DBFolder> ProductFolders = new ObservableCollection<DBFolder>();
        public readonly ObservableCollection<DBFolder> UiFolders = new ObservableCollection<DBFolder>();
        public readonly ObservableCollection<DbVersion> Versions = new ObservableCollection<DbVersion>();

        public readonly List<DbLinkRelationMain> LinkRelations = new List<DbLinkRelationMain>();

        /// <summary>
        /// Keyed by an int id and holding the owning block. These entries are filled outside the
        /// members here.
        /// </summary>
        public Dictionary<int, DBBlock> ParamIdBlockDic = new Dictionary<int, DBBlock>();

        public Dictionary<int, DBFile> BlockIdFileDic = new Dictionary<int, DBFile>();

        /// <summary>
        /// Each entry pairs a two-dimension table block with a one-dimension block. GetTableBlocks
        /// hides the one-dimension blocks, and GetAttachGroupParams uses them as the source of
        /// attach params.
        /// </summary>
        public readonly List<DBTableTwoDlink> DimenLinkTable = new List<DBTableTwoDlink>();

        public readonly List<DbModelNumberDescription> ModelNumbers = new List<DbModelNumberDescription>();

        /// <summary>
        /// Resolved under the Config folder of the application base directory, so it does not
        /// depend on the current working directory.
        /// </summary>
        private string ModelNumberRuleTypeXmlPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config\\ModelNumberRuleTypeInfo.xml");

        /// <summary>
        /// Not readonly, unlike the public caches, so these lists can be replaced wholesale.
        /// </summary>
        List<FileFolderLink> _fileFolderLinkEntities = new List<FileFolderLink>();
        List<BlockFolderLink> _blockFolderLinkEntities = new List<BlockFolderLink>();

        private readonly DbLinkInitiativeParamService _dbLinkInitiativeParamService = new DbLinkInitiativeParamService();
        private readonly DbLinkPassivityParamService _dbLinkPassivityParamService = new DbLinkPassivityParamService();
        private object locker = new object();

        /// <summary>
        /// Creates the instance on the first call and hands back that same object on every later
        /// call.
        /// </summary>
        public static DBDataService GetDataService()
        {
            if (_dbDataService == null)
            {
                _dbDataService = new DBDataService();
            }

            return _dbDataService;
        }

        /// <summary>
        /// Stored in a static field, so the value applies to the whole process rather than to one
        /// service instance.
        /// </summary>
        public static void SetCpsVersion(int cpsVersion)
        {
            _CPSVersion = cpsVersion;
        }

        /// <summary>
        /// 根据指定Path设置DataBase路径
        /// </summary>
        /// <param name="path"></param>
        public static void SetDBPath(string path)
        {
            // A null or empty path is ignored, which leaves the previous ConnectionPath and
            // connection unchanged.
            if (!string.IsNullOrEmpty(path))
            {
                DbOperation.ConnectionPath = path;
                // The shared DbOperation may have connected before the path was set.
                DbOperation.GetInstance().Connect(path);
            }
        }

        /// <summary>
        /// Closes the database file. DataBaseAdapter.Load calls this before every load, then
        /// SetDBPath connects again.
        /// </summary>
        public void Dispose()
        {
            _entities.Dispose();
        }

        /// <summary>
        /// 前面的界面使用，在后面数据载入时，处理个数
        /// </summary>
        public ObservableCollection<DBParam> Params
        {
            get
            {
                // Built fresh on every read, so adding to or removing from the returned collection
                // does not touch Blocks. Null blocks and blocks with null or empty Params are
                // skipped. For example, blocks holding 3 and 0 params give 3 items, in block
                // order.
                var paramCollection = new ObservableCollection<DBParam>();
                if (Blocks.Count > 0)
                {
                    foreach (var block in Blocks)
                    {
                        if (block != null && block.Params != null && block.Params.Count > 0)
                        {
                            foreach (var param in block.Params)
                            {
                                paramCollection.Add(param);
                            }
                        }
                    }
                }
                return paramCollection;
            }
        }

        public List<DBParam> ParamsWithChildMembers
        {
            get
            {
                // Like Params, but each param is followed directly by its ChildMembers, one level
                // deep only. Param A with children a1 and a2, followed by param B, gives A, a1,
                // a2, B.
                var paramCollection = new List<DBParam>();
                if (Blocks.Count > 0)
                {
                    foreach (var block in Blocks)
                    {
                        if (block != null && block.Params != null && block.Params.Count > 0)
                        {
                            foreach (var param in block.Params)
                            {
                                paramCollection.Add(param);
                                if (param.ChildMembers.Count > 0)
                                {
                                    paramCollection.AddRange(param.ChildMembers.ToList());
                                }
                            }
                        }
                    }
                }
                return paramCollection;
            }
        }

        /// <summary>
        /// 核对存放指定blockId的File
        /// </summary>
        /// <param name="blockId"></param>
        public ObservableCollection<DBFile> FindBlockFile(int blockId)
        {
            // A block may sit in several files. Every matching file is returned in Files order,
            // and an empty collection is returned when none matches.
            ObservableCollection<DBFile> collection = new ObservableCollection<DBFile>();
            foreach (var file in Files)
            {
                if (file.FindBlock(blockId) != null)
                {
                    collection.Add(file);
                }
            }
            return collection;
        }


        /// <summary>
        /// 单独载入某个Param
        /// </summary>
        /// <param name="paramId"></param>
        /// <returns></returns>
        public DBService.DBData.DBParam GetDbParam(int paramId)
        {
            // Returns null when no Param record has that id. Otherwise the record is converted
            // with DbDataConvert, and the result is not added to Blocks or any other cache.
            var entity =
                _entities.Query.QueryAllRecords<XMLStudio.DBService.DAL.Entities.Param>().FirstOrDefault(x => x.param_id == paramId);
            if (entity == null)
            {
                return null;
            }
            return DbDataConvert.Convert(entity);
        }

        /// <summary>
        /// 正常的对FlashBurn的读取，查找所有的Params
        /// </summary>
        public LoadResult FlashBurnLoad()
        {
            // flashBurnResult collects the outcome of every step. tempResult is reassigned per
            // step and merged in through SetException, so a step that reports failure does not
            // stop the steps after it.
            var flashBurnResult = new LoadResult();
            var tempResult = new LoadResult();
            try
            {
                // Blocks load first because the later param, file and product steps follow them in
                // this order.
                tempResult = CpsLoadBlocks();
                SetException(tempResult, flashBurnResult);

                var tempParamList = new List<DBParam>();
                // tempParamList is filled through ref here and later handed to
                // CpsLoadAllBlockParams, so this call must come before that one.
                tempResult = Cps_LoadCpsParam(ref tempParamList, true, true);
                SetException(tempResult, flashBurnResult);
                tempResult = CpsLoadFiles();
                SetException(tempResult, flashBurnResult);
                tempResult = CpsLoadProducts();
                SetException(tempResult, flashBurnResult);
                var rcdbVersionResult = CpsLoadRcdbVersion();

                // A negative version count is turned into a failed result with an empty exception
                // bag. This marks the whole load as failed without recording an exception.
                if (rcdbVersionResult < 0)
                {
                    tempResult = new LoadResult();
                    tempResult.IsLoadSuccess = false;
                    tempResult.ExceptionDetails = new ConcurrentBag<Exception>();
                    SetException(tempResult, flashBurnResult);
                }
                tempResult = CpsLoadAllBlockParams(tempParamList);
                SetException(tempResult, flashBurnResult);


                // These last three calls return nothing that is checked. Only an exception they
                // throw affects the outcome, through the catch below.
                CpsLoadProductFile();

                CpsLoadFileBlocks();
                //新增的DimensionConfig
                LoadDimensionConfigs();
            }
            catch (Exception ex)
            {
                // Any thrown exception replaces the accumulated result. Failures already merged
                // into flashBurnResult are not carried into this new result.
                return new LoadResult
                {
                    IsLoadSuccess = false,
                    ExceptionDetails = new ConcurrentBag<Exception>() { ex }
                };
            }
            return flashBurnResult;
        }
        #region 载入界面数据

        /// <summary>
        /// 获取表格界面可用的块
        /// </summary>
        /// <param name="currentGroup"></param>
        /// <param name="parentModel"></param>
        /// <returns></returns>
        private ICollection<DBBlock> GetTableBlocks(DbUiGroup currentGroup, DbAppearanceModel parentModel)
        {
            // The result puts the group's own block first, so it stays selectable. After it come
            // the product's table and special sdf blocks not yet bound to a table group, excluding
            // one-dimension blocks linked to a 2D table.
            var collection = new List<DBBlock>();
            if (currentGroup == null)
            {
                return collection;
            }
            var currenttable = this.Blocks.FirstOrDefault(x => x.Id == currentGroup.BlockId);
            if (currenttable != null)
            {
                collection.Add(currenttable);
            }
            // Without a model or a matching product, only the group's own block, if found, is
            // returned.
            var currentProduct = parentModel == null ? null : this.Products.FirstOrDefault(x => x.Id == parentModel.ProductId);
            if (currentProduct == null || parentModel == null)
            {
                return collection;
            }
            var tableBlocks =
               currentProduct.Files.SelectMany(x => x.Blocks)
               .Where(
                   x =>
                       x.BlockType == (int)EDbCpsBlockType.tableblock ||
                       x.BlockType == (int)EDbCpsBlockType.specialsdfblock).ToList();
            List<DbUiCategory> categories = new List<DbUiCategory>();
            // Gathers the categories that GetLastChildCategories returns for each of the model's
            // categories, and reads pages and groups from those alone.
            parentModel.Categories.ToList().ForEach(x =>
            {
                var tempCategories = GetLastChildCategories(x.Id);
                categories.AddRange(tempCategories);

            });
            var existGroupIds =
                categories.SelectMany(x => x.Pages).SelectMany(x => x.Groups)
                .Where(x => x.Type == GroupType.Table)
                .Select(x => x.Id).ToList();

            // Bound blocks come from the UiGroupBlockLink records of those table groups and are
            // matched against each candidate's BlockId. The dimension links below are matched
            // against its Id instead.
            var existBlockIds =
                 _entities.Query.QueryAllRecords<UiGroupBlockLink>().Where(x => existGroupIds.Contains(x.GroupId)).
                Select(x => x.BlockId).ToList();

            var attachBlockIds =
                this.DimenLinkTable.Select(x => x.OneDimenBlockId).ToList();

            var tempAllBlockParams = tableBlocks
                 .Where(x => !existBlockIds.Contains(x.BlockId))
                 .Where(x => !attachBlockIds.Contains(x.Id)).ToList();

            collection.AddRange(tempAllBlockParams);
            return collection;
        }
        /// <summary>
        /// Same flow as GetTableBlocks, but candidates are two-dimension table blocks and bindings
        /// come from Table2D groups. No dimension-link exclusion is applied.
        /// </summary>
        private ICollection<DBBlock> GetTable2DBlocks(DbUiGroup currentGroup, DbAppearanceModel parentModel)
        {
            var collection = new List<DBBlock>();
            if (currentGroup == null)
            {
                return collection;
            }
            var currenttable = this.Blocks.FirstOrDefault(x => x.Id == currentGroup.BlockId);
            if (currenttable != null)
            {
                collection.Add(currenttable);
            }
            var currentProduct = parentModel == null ? null : this.Products.FirstOrDefault(x => x.Id == parentModel.ProductId);
            if (currentProduct == null || parentModel == null)
            {
                return collection;
            }
            var tableBlocks =
               currentProduct.Files.SelectMany(x => x.Blocks)
               .Where(x => x.BlockType == (int)EDbCpsBlockType.twodimensionTable).ToList();

            List<DbUiCategory> categories = new List<DbUiCategory>();
            parentModel.Categories.ToList().ForEach(x =>
            {
                var tempCategories = GetLastChildCategories(x.Id);
                categories.AddRange(tempCategories);

            });
            var existGroupIds =
                categories.SelectMany(x => x.Pages).SelectMany(x => x.Groups)
                .Where(x => x.Type == GroupType.Table2D)
                .Select(x => x.Id).ToList();

            var existBlockIds =
                 _entities.Query.QueryAllRecords<UiGroupBlockLink>().Where(x => existGroupIds.Contains(x.GroupId)).
                Select(x => x.BlockId).ToList();
            var tempAllBlockParams = tableBlocks.Where(x => !existBlockIds.Contains(x.BlockId)).ToList();
            collection.AddRange(tempAllBlockParams);
            return collection;
        }
        /// <summary>
        /// 获取附加参数 
        /// </summary>
        /// <returns></returns>
        private ICollection<DBParam> GetAttachGroupParams(DbUiGroup childGroup, DbUiGroup parentGroup)
        {
            // Returns childGroup's own params first, then the linked one-dimension block's params
            // that no AttachParams sibling uses, sorted by Index. If childGroup is itself one of
            // those siblings, its params are filtered from the block list and so appear once. For
            // example, block params p1 to p4, a sibling using p2 and the child holding p3 give p3,
            // p1, p4.
            var collection = new List<DBParam>();
            if (childGroup == null || parentGroup == null)
            {
                return collection;
            }
            // Takes the first link whose two-dimension block is the parent's block. Any later
            // links for the same block are ignored.
            var attachBlock = this.DimenLinkTable.FirstOrDefault(x => x.TwoDimenBlockId == parentGroup.BlockId);
            if (attachBlock == null)
            {
                return collection;
            }
            var attachBlockId = attachBlock.OneDimenBlockId;
            var currentAttachBlock = this.Blocks.FirstOrDefault(x => x.Id == attachBlockId);
            if (currentAttachBlock == null)
            {
                return collection;
            }
            var usedParamIds = parentGroup.ChildGroups.Where(x => x.Type == GroupType.AttachParams)
                .SelectMany(x => x.ChildParams).Select(x => x.Id).ToList();
            var selfParams = childGroup.ChildParams.ToList();
            var blockParams = currentAttachBlock.Params.Where(x => !usedParamIds.Contains(x.Id)).OrderBy(x => x.Index).ToList();
            collection.AddRange(selfParams);
            collection.AddRange(blockParams);
            return collection;

        }
        /// <summary>
        /// 获取组合参数
        /// </summary>
        /// <param name="childGroup"></param>
        /// <param name="parentGroup"></param>
        /// <returns></returns>
        private ICollection<DBParam> GetTableColoumGroupParams(DbUiGroup childGroup, DbUiGroup parentGroup)
        {
            // childGroup is only null-checked here. The result is every param of the parent's
            // block sorted by Index, with no filtering of params already used.
            var collection = new List<DBParam>();
            if (childGroup == null || parentGroup == null)
            {
                return collection;
            }
            var currentBlock = this.Blocks.FirstOrDefault(x => x.Id == parentGroup.BlockId);
            if (currentBlock == null)
            {
                return collection;
            }
            collection = currentBlock.Params.OrderBy(x => x.Index).ToList();
            return collection;
        }
        /// <summary>
        /// 获取弹出框的参数
        /// </summary>
        /// <param name="childGroup"></param>
        /// <param name="parentGroup"></param>
        /// <returns></returns>
        private ICollection<DBParam> GetPopUpGroupParams(DbUiGroup childGroup, DbUiGroup parentGroup)
        {
            // Works like GetAttachGroupParams but reads the parent group's own block and excludes
            // params taken by Popup siblings. The child's own params still come first.
            var collection = new List<DBParam>();
            if (childGroup == null || parentGroup == null)
            {
                return collection;
            }
            var currentBlock = this.Blocks.FirstOrDefault(x => x.Id == parentGroup.BlockId);
            if (currentBlock == null)
            {
                return collection;
            }
            var usedParamIds = parentGroup.ChildGroups.Where(x => x.Type == GroupType.Popup)
                .SelectMany(x => x.ChildParams).Select(x => x.Id).ToList();
            var selfParams = childGroup.ChildParams.ToList();
            var blockParams = currentBlock.Params.Where(x => !usedParamIds.Contains(x.Id)).OrderBy(x => x.Index).ToList();
            collection.AddRange(selfParams);
            collection.AddRange(blockParams);
            return collection;
        }
        private ICollection<DBParam> GetTablePopUpGroupParams(DbUiGroup childGroup, DbUiGroup parentGroup)
        {
            // Once the parent has a TableColoum child group, no popup params are offered.
            // Otherwise the ordinary popup rules apply.
            var hasColom = parentGroup.ChildGroups.Any(x => x.Type == GroupType.TableColoum);
            if (hasColom)
            {
                return new List<DBParam>();
            }
            return GetPopUpGroupParams(childGroup, parentGroup);
        }
        #endregion
    }
}
