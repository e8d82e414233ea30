/*
 * Holds the in-memory state of the data service as a single shared instance. That state is caches
 * of blocks, files, products, folders, versions, UI appearance models, categories, pages and
 * groups, plus lookup dictionaries and link tables. GetDataService creates the instance on its
 * first call and returns that same object afterwards. GetValidBlocks and GetValidParams switch on
 * a group's Type and hand off to private helpers that filter Products, Blocks and DimenLinkTable,
 * so those collections must be filled first or the queries return empty lists. Params and
 * ParamsWithChildMembers rebuild flattened lists from Blocks on every read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DBService.Common;
using DBService.DBData;
using DBService.DBData.LinkRelationOnly;
using DBService.Entities;
using DBService.Services.ServiceCommon;
using DBService.Services.ServiceInterface;
using DBService.Services.ServiceInterface.RelationServices;
using DBService.Services.ServiceInterface.VersionServices;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using System.IO;
using WELRITO.LanguageLib;

namespace DBService.Services
{
    /// <summary>
    /// 数据模型标准数据库的服务
    /// </summary>
    public partial class DBDataService : DBCoreData
    {
        #region Var

        /// <summary>
        /// Readonly only fixes the list reference; pages can still be added to and removed from the
        /// cache freely.
        /// </summary>
        public readonly List<DbUiPage> AllDbUiPages = new List<DbUiPage>();//为了减少数据库操作，用来缓存当前Page的数据

        public string CurrRcdbVersion = string.Empty;

        #region ModelNumberRuleChanges

        //用来保存modelTypeRule的xml路径
        private string ModelNumberRuleTypeXmlPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config\\ModelNumberRuleTypeInfo.xml");

        /// <summary>
        ///     Gets or sets 产品类型.
        /// </summary>
        /// <value>产品类型.</value>
        public int ProductType
        {
            get
            {
                return apz;
            }
            // The setter passes the value straight to the backing field with no check, so any int,
            // negative included, is stored as given.
            set
            {
                apz = value;
            }
        }

        /// <summary>
        ///     Gets or sets 模具类型.
        /// </summary>
        /// <value>模具类型.</value>
        public int ModelType
        {
            get
            {
                return aqa;
            }
            // Like ProductType, the value is stored unchecked; LoadModelTypeRule is the method in
            // this class that assigns it.
            set
            {
                aqa = value;
            }
        }

        /// <summary>
        ///     当前的模具类型规则信息.
        /// </summary>
        private ModelNumberRuleTypeInfo _curmodelnumberruletypeinfo = null;
        #endregion


        /// <summary>
        /// 外观模型
        /// </summary>
        public readonly ObservableCollection<DbAppearanceModel> UiAppearanceModels = new ObservableCollection<DbAppearanceModel>();
        
        /// <summary>
        /// 目录树种类
        /// </summary>
        public readonly ObservableCollection<DbUiCategory> UiCategories =new  ObservableCollection<DbUiCategory>();

        /// <summary>
        /// 页面
        /// </summary>
        public readonly ObservableCollection<DbUiPage> UiPages =new  ObservableCollection<DbUiPage>();

        /// <summary>
        /// 组
        /// </summary>
        public readonly ObservableCollection<DbUiGroup> UiGroups =new  ObservableCollection<DbUiGroup>();

        /// <summary>
        /// 当前用户操作的业务Id【为0时，总表；不为0时，为客户表】
        /// </summary>
        public int _businessId = 0;

        /// <summary>
        /// 数据库实体
        /// </summary>
        private XMLStudioDataEntities _entities = XMLStudioDataEntities.GetInstance();

        /// <summary>
        /// 参数块集合
        /// </summary>
        public readonly ObservableCollection<DBBlock> Blocks = new ObservableCollection<DBBlock>();

        /// <summary>
        /// 文件集合
        /// </summary>
        public readonly ObservableCollection<DBFile> Files=new ObservableCollection<DBFile>();

        /// <summary>
        /// 产品集合
        /// </summary>
        public readonly ObservableCollection<DBProduct> Products =new ObservableCollection<DBProduct>();

        /// <summary>
        /// 文件夹集合
        /// </summary>
        public readonly ObservableCollection<DBFolder> FileFolders = new ObservableCollection<DBFolder>();

        /// <summary>
        /// 块文件夹集合
        /// </summary>
        public readonly ObservableCollection<DBFolder> BlockFolders = new ObservableCollection<DBFolder>();

        /// <summary>
        /// 产品文件夹集合
        /// </summary>
        public readonly ObservableCollection<DBFolder> ProductFolders = new ObservableCollection<DBFolder>();

        /// <summary>
        /// UI文件夹集合
        /// </summary>
        public readonly ObservableCollection<DBFolder> UiFolders = new ObservableCollection<DBFolder>();

        /// <summary>
        /// 版本集合
        /// </summary>
        public readonly ObservableCollection<DbVersion> Versions = new ObservableCollection<DbVersion>();
        
        /// <summary>
        /// 参数链接表
        /// </summary>
        public readonly List<DbLinkRelationMain> LinkRelations = new List<DbLinkRelationMain>();

        /// <summary>
        /// 参数Id和块对应的字典
        /// </summary>
        public Dictionary<int, DBBlock> ParamIdBlockDic = new Dictionary<int, DBBlock>();

        /// <summary>
        /// 块ID和文件对应的字典
        /// </summary>
        public Dictionary<int, DBFile> BlockIdFileDic = new Dictionary<int, DBFile>();

        /// <summary>
        /// 双层表格联动
        /// </summary>
        public readonly List<DBTableTwoDlink> DimenLinkTable = new List<DBTableTwoDlink>();

        /// <summary>
        /// 型号
        /// </summary>
        public readonly List<DbModelNumberDescription> ModelNumbers = new List<DbModelNumberDescription>();

        /// <summary>
        /// 文件夹和文件链接实体
        /// </summary>
        private List<FileFolderLinkEntity> _fileFolderLinkEntities = new List<FileFolderLinkEntity>();

        /// <summary>
        /// 块文件夹和块链接实体
        /// </summary>
        private List<BlockFolderLinkEntity> _blockFolderLinkEntities = new List<BlockFolderLinkEntity>();

        /// <summary>
        /// UI开关
        /// </summary>
        private bool UiSwitchOpen = false;

        /// <summary>
        /// 管理主动参数联动的Service
        /// </summary>
        private readonly IDbLinkInitiativeParamService _dbLinkInitiativeParamService =
            new DbLinkInitiativeParamService();

        /// <summary>
        /// 管理被动参数联动的Service
        /// </summary>
        private readonly IDbLinkPassivityParamService _dbLinkPassivityParamService =
            new DbLinkPassivityParamService();

        /// <summary>
        /// 锁
        /// </summary>
        private object locker = new object();

        #endregion

        #region Structror

        /// <summary>
        /// Private, so instances come only from GetDataService. It sets BlModifyVersions to true,
        /// and because that setter is private, only this class can change the flag later.
        /// </summary>
        private DBDataService()
        {
            BlModifyVersions = true;
            // The logger is initialised once per instance, and GetDataService reuses one instance,
            // so repeated GetDataService calls do not initialise it again.
            LogBuilder.Logger.InitLogger("XmlStudioLogger", true);
        }

        /// <summary>
        /// Static, so it can be called before GetDataService has created the instance. It
        /// overwrites the stored value with no range check.
        /// </summary>
        public static void SetCpsVersion(int cpsVersion)
        {
            _CPSVersion = cpsVersion;
        }
        #endregion

        #region Properties

        /// <summary>
        /// 是否更改版本
        /// </summary>
        public bool BlModifyVersions
        {
            get
            {
                return aqb;
            }
            // Private setter: code outside this class can read the flag but never change it.
            private set
            {
                aqb = value;
            }
        }

        /// <summary>
        /// 所有参数
        /// </summary>
        public ObservableCollection<DBParam> Params
        {
            // Builds a new collection on every read, so adding to or removing from the result
            // leaves the blocks untouched, and each read walks all blocks again. Null blocks and
            // blocks whose Params is null or empty are skipped. Example: blocks holding 2, null
            // and 3 params give 5 entries, in block order.
            get
            {
                var result = new ObservableCollection<DBParam>();
                // With no blocks, an empty collection is returned, never null.
                if (Blocks.Count <= 0) return result;
                foreach (var block in Blocks)
                {
                    if (block == null || block.Params == null || block.Params.Count <= 0)
                    {
                        continue;
                    }
                    foreach (var dbParam in block.Params)
                    {
                        result.Add(dbParam);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// 所有参数2 - 需要把所有的子参数添加进Params集合！！
        /// </summary>
        public List<DBParam> ParamsWithChildMembers
        {
            // Works like Params, but each param is followed directly by its ChildMembers, one
            // level deep only: children of a child member are not added. Example: params A
            // (children A1, A2) and B in one block give A, A1, A2, B.
            get
            {
                var result = new List<DBParam>();
                if (Blocks.Count <= 0) return result;
                foreach (var block in Blocks)
                {
                    if (block == null || block.Params == null || block.Params.Count <= 0)
                    {
                        continue;
                    }
                    foreach (var dbParam in block.Params)
                    {
                        result.Add(dbParam);
                        // ChildMembers is read without a null check, so every param reached here
                        // must have a non-null ChildMembers collection.
                        if (dbParam.ChildMembers.Count <= 0)
                        {
                            continue;
                        }
                        result.AddRange(dbParam.ChildMembers.ToList());
                    }
                }

                return result;
            }
        }
        #endregion

        #region MyRegion

        /// <summary>
        /// 查找Block所在的File
        /// </summary>
        public ObservableCollection<DBFile> FindBlockFile(int blockId)
        {
            // Checks every file and keeps each one whose FindBlock returns non-null. A block
            // present in several files therefore yields several entries, and an unknown id yields
            // an empty collection.
            var files=new ObservableCollection<DBFile>();
            foreach (var file in Files)
            {
                if (file.FindBlock(blockId) == null)
                    continue;
                files.Add(file);
            }

            return files;
        }
        
        /// <summary>
        /// Creates the instance on the first call and returns the same object on every later call,
        /// so the private constructor and its logger setup run once.
        /// </summary>
        public static DBDataService GetDataService()
        {
            if (_dbDataService == null)
                _dbDataService = new DBDataService();
            return _dbDataService;
        }

        #endregion

        #region For Dbstudio NG

        /// <summary>
        /// Reports through error codes instead of throwing, and rejects a businessId of 0 first.
        /// When isNew is true, any appearance model with that Id means the id is taken. When isNew
        /// is false, one existing record is expected, so only more than one match counts as a
        /// conflict. Example: a single row with Id 5 gives DB_OBJECT_EXIST for isNew true but
        /// DB_SUCCESSFULLY for isNew false.
        /// </summary>
        public int CheckUiAppearanceModel(int businessId, bool isNew = true)
        {

            if (businessId == 0) return DBErrorCode.DB_BUSSINESSID_ISZERO;

            if (isNew)
            {
                // Queries the database entities directly, not the cached UiAppearanceModels
                // collection.
                var dm = _entities.UiAppearanceModelEntities.FirstOrDefault(x => x.Id == businessId);
                if (dm == null)
                    return DBErrorCode.DB_SUCCESSFULLY;
                return DBErrorCode.DB_OBJECT_EXIST;
            }
            else
            {
                var dms = _entities.UiAppearanceModelEntities.Where(x => x.Id == businessId);
                if (dms.Count() > 1)
                    return DBErrorCode.DB_OBJECT_EXIST;

                return DBErrorCode.DB_SUCCESSFULLY;
            }
        }

        #region UI层

        /// <summary>
        /// 得到指定目录的所有的子目录
        /// </summary>
        /// <param name="categoryId"></param>
        /// <returns></returns>
        public List<DbUiCategory> GetChildCategories(int categoryId)
        {
            // Returns the category itself, then all its descendants, recursing through
            // ChildCategories and looking each child up again in UiCategories by Id. A child
            // missing from UiCategories adds nothing, and neither do its descendants. The
            // recursion keeps no visited set, so the tree must be acyclic. Distinct drops repeats
            // reached by more than one path. Example: root 1 with children 2 and 3, where 2 has
            // child 4, gives 1, 2, 4, 3.
            var result = new List<DbUiCategory>();
            var category = UiCategories.FirstOrDefault(uiCategory => uiCategory.Id == categoryId);
            if (category == null) return result;

            result.Add(category);
            var dbUiCategories = category.ChildCategories.ToList();
            dbUiCategories.ForEach(x =>
                {
                    result.AddRange(GetChildCategories(x.Id));
                });

            return result.Distinct().ToList();
        }

        /// <summary>
        /// Returns only the leaf categories under categoryId: a category with children is replaced
        /// by its children's leaves, and a childless one returns itself. Example: with root 1,
        /// children 2 and 3, and 4 under 2, the result is 4, 3.
        /// </summary>
        private List<DbUiCategory> GetLastChildCategories(int categoryId)
        {
            var result = new List<DbUiCategory>();
            var category = UiCategories.FirstOrDefault(uiCategory => uiCategory.Id == categoryId);
            if (category == null) return result;
            var dbUiCategories = category.ChildCategories.ToList();
            if (dbUiCategories.Any())
            {
                dbUiCategories.ForEach(x =>
                    {
                        result.AddRange(GetLastChildCategories(x.Id));
                    });
            }
            else
            {
                result.Add(category);
            }

            return result.Distinct().ToList();
        }

        /// <summary>
        /// 得到指定目录下的组
        /// </summary>
        /// <param name="currentGroup"></param>
        /// <param name="parentModel">父模型</param>
        public ICollection<DBBlock> GetValidBlocks(DbUiGroup currentGroup, DbAppearanceModel parentModel)
        {
            // A null group, or any Type other than Basic, Table and Table2D, leaves this empty
            // list as the result.
            ICollection<DBBlock> result = new List<DBBlock>();
            if (currentGroup == null) return result;
            switch (currentGroup.Type)
            {
                case GroupType.Basic:
                    result = GetBasicBlocks(currentGroup, parentModel).ToList();
                    break;
                case GroupType.Table:
                    result = GetTableBlocks(currentGroup, parentModel).ToList();
                    break;
                case GroupType.Table2D:
                    result = GetTable2DBlocks(currentGroup, parentModel).ToList();
                    break;
            }
            return result;
        }

        /// <summary>
        /// 得到当前Group能绑定的参数
        /// </summary>
        /// <returns></returns>
        public ICollection<DBParam> GetValidParams(DbUiGroup childGroup, DbUiGroup parentGroup)
        {
            // A null group, or any Type other than the four handled below, leaves this empty list
            // as the result.
            ICollection<DBParam> result = new List<DBParam>();
            if (childGroup == null) return result;
            switch (childGroup.Type)
            {
                case GroupType.AttachParams:
                    result = GetAttachGroupParams(childGroup, parentGroup).ToList();
                    break;
                case GroupType.TableColoum:
                    result = GetTableColoumGroupParams(childGroup, parentGroup).ToList();
                    break;
                case GroupType.Popup:
                    result = GetPopUpGroupParams(childGroup, parentGroup).ToList();
                    break;
                case GroupType.TablePopupColoum:
                    result = GetTablePopUpGroupParams(childGroup, parentGroup).ToList();
                    break;
            }
            return result;
        }



        #endregion

        #region RD层

        /// <summary>
        /// Finds the product bound to parentModel through DbAmId, takes the type-0 blocks of all
        /// its files and returns each block's BlockParentFile. A file is added once per matching
        /// block, so a file holding three such blocks appears three times.
        /// </summary>
        public ICollection<DBFile> GetBasicFiles(DbUiGroup currentGroup, DbAppearanceModel parentModel)
        {
            var fileresult = new List<DBFile>();
            List<DBBlock> result = new List<DBBlock>();

            // The parentModel null test sits inside the lambda, so a null model makes every match
            // fail instead of throwing, and the check on the next line then returns the empty
            // list.
            var product = Products.FirstOrDefault(x => parentModel != null && x.DbAmId == parentModel.Id);
            if (product == null || parentModel == null) return fileresult;
            result = product.Files.SelectMany(x => x.Blocks).Where(x => x.BlockType == 0).ToList();
            result.ForEach(x =>
            {
                if (x != null)
                {
                    var file = x.BlockParentFile;
                    fileresult.Add(file);
                }
            });


            return fileresult;
        }

        /// <summary>
        /// Uses the same product lookup as GetBasicFiles but returns the type-0 blocks themselves,
        /// in file order and then block order.
        /// </summary>
        private ICollection<DBBlock> GetBasicBlocks(DbUiGroup currentGroup, DbAppearanceModel parentModel)
        {
            List<DBBlock> result = null;
            var product=Products.FirstOrDefault(x=>parentModel!=null && x.DbAmId==parentModel.Id);
            if (product == null || parentModel==null) return new List<DBBlock>();
            result = product.Files.SelectMany(x => x.Blocks).Where(x => x.BlockType == 0).ToList();

            return result;
        }

        /// <summary>
        /// First collects the block the group is bound to through BlockId. If parentModel maps to a
        /// product, the list is then replaced by that product's blocks of type 1 or 3. Example:
        /// with no matching product, the result is just the bound block, or empty if BlockId
        /// matches no block.
        /// </summary>
        private ICollection<DBBlock> GetTableBlocks(DbUiGroup currentGroup, DbAppearanceModel parentModel)
        {
            var result = new List<DBBlock>();
            if (currentGroup == null) return result;
            var block = Blocks.FirstOrDefault(x => x.Id == currentGroup.BlockId);
            if (block != null)
            {
                result.Add(block);
            }

            var product = Products.FirstOrDefault(x => parentModel != null && x.DbAmId == parentModel.Id);
            if (product == null || parentModel == null) return result;
            // This assignment replaces the list built above rather than appending to it.
            result = product.Files.SelectMany(x => x.Blocks).Where(x => x.BlockType == 1 || x.BlockType == 3).ToList();

            return result;
        }

        /// <summary>
        /// Same flow as GetTableBlocks, except the product's blocks are filtered to type 2.
        /// </summary>
        private ICollection<DBBlock> GetTable2DBlocks(DbUiGroup currentGroup, DbAppearanceModel parentModel)
        {
            var result = new List<DBBlock>();
            if (currentGroup == null) return result;
            var block = Blocks.FirstOrDefault(x => x.Id == currentGroup.BlockId);
            if (block != null)
            {
                result.Add(block);
            }

            var product = Products.FirstOrDefault(x => parentModel != null && x.DbAmId == parentModel.Id);
            if (product == null || parentModel == null) return result;
            result = product.Files.SelectMany(x => x.Blocks).Where(x => x.BlockType == 2).ToList();

            return result;
        }

        #endregion

        #region UI层

        /// <summary>
        /// Finds the two-dimensional link whose TwoDimenBlockId is the parent group's block, then
        /// offers params from the linked one-dimensional block. The child group's own params come
        /// first, then the block's params not already bound under any AttachParams sibling, ordered
        /// by Index. Example: block params 10 (Index 2), 20 (Index 1) and 30 (Index 3), with 20
        /// already used, give the child's params followed by 10, 30.
        /// </summary>
        private ICollection<DBParam> GetAttachGroupParams(DbUiGroup childGroup, DbUiGroup parentGroup)
        {
            var result = new List<DBParam>();
            if (childGroup == null || parentGroup == null) return result;

            // Only the first link for the parent's block is used.
            var link = DimenLinkTable.FirstOrDefault(x => x.TwoDimenBlockId == parentGroup.BlockId);
            if (link == null) return result;
            var attachBlockId = link.OneDimenBlockId;
            var block = Blocks.FirstOrDefault(x => x.Id == attachBlockId);
            if (block == null) return result;

            // If childGroup is itself one of parentGroup.ChildGroups, its own params land in this
            // exclusion list, so they appear only once, at the front.
            var usedParamIds =
                parentGroup.ChildGroups.Where(x => x.Type == GroupType.AttachParams).SelectMany(x => x.ChildParams).Select(
                    x => x.Id).ToList();
            var allChildParam = childGroup.ChildParams.ToList();
            var resultParams = block.Params.Where(x => !usedParamIds.Contains(x.Id)).OrderBy(x => x.Index).ToList();

            result.AddRange(allChildParam);
            result.AddRange(resultParams);

            return result;
        }

        /// <summary>
        /// If that exclusion check passes, every param of the parent's block is returned, ordered
        /// by Index, with no filtering of params already bound by sibling groups.
        /// </summary>
        private ICollection<DBParam> GetTableColoumGroupParams(DbUiGroup childGroup, DbUiGroup parentGroup)
        {
            //如果已含有tablePopupcoloumgroup，则返回空
            if (parentGroup != null && parentGroup.ChildGroups.Any(x => x.Type == GroupType.TablePopupColoum))
            {
                return new List<DBParam>();
            }

            var result = new List<DBParam>();
            if (childGroup == null || parentGroup == null) return result;

            var block = Blocks.FirstOrDefault(x => x.Id == parentGroup.BlockId);
            if (block == null) return result;

            result = block.Params.OrderBy(x => x.Index).ToList();

            return result;
        }

        /// <summary>
        /// Offers the parent block's params, minus those already bound under any Popup or
        /// TablePopupColoum sibling, with the child group's own params placed first.
        /// </summary>
        private ICollection<DBParam> GetPopUpGroupParams(DbUiGroup childGroup, DbUiGroup parentGroup)
        {
            var result = new List<DBParam>();
            if (childGroup == null || parentGroup == null) return result;

            var block = Blocks.FirstOrDefault(x => x.Id == parentGroup.BlockId);
            if (block == null) return result;

            var usedParamIds =
                parentGroup.ChildGroups.Where(x => x.Type == GroupType.Popup || x.Type == GroupType.TablePopupColoum).SelectMany(
                    x => x.ChildParams).Select(
                        x => x.Id).ToList();
            var allChildParam = childGroup.ChildParams.ToList();
            var resultParams = block.Params.Where(x => !usedParamIds.Contains(x.Id)).OrderBy(x => x.Index).ToList();

            result.AddRange(allChildParam);
            result.AddRange(resultParams);

            return result;
        }

        /// <summary>
        /// Mirrors the check in GetTableColoumGroupParams, so a parent cannot hold both column
        /// kinds. When the check passes, the result is exactly what a Popup child would get.
        /// </summary>
        private ICollection<DBParam> GetTablePopUpGroupParams(DbUiGroup childGroup, DbUiGroup parentGroup)
        {
            //如果已含有tablecoumgroup，则返回空
            if (parentGroup != null && parentGroup.ChildGroups.Any(x => x.Type == GroupType.TableColoum))
            {
                return new List<DBParam>();
            }

            return GetPopUpGroupParams(childGroup, parentGroup);
        }

        #endregion

        /// <summary>
        /// ModelType is assigned before ProductType. If the first lookup throws, neither value
        /// changes; if the second throws, ModelType keeps its new value. The exception is only
        /// logged, so callers cannot tell failure from success.
        /// </summary>
        public void LoadModelTypeRule()
        {
            try
            {
                ModelType = GetModelNumberRuleModelType();
                ProductType = GetModelNumberRuleProductType();
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(string.Format("LoadModelTypeRule Error:{0}", ex));
            }
        }

        #endregion
    }
}
