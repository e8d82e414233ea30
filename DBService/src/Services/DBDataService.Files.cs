/*
 * Loads file-related data from the entity store into the service's cached collections and answers
 * lookups against them. It builds two-dimensional table link configurations, loads a product's
 * files with notes and blocks, maps param ids to blocks and block ids to files, and reads the
 * current database version. Most methods read every record of a type through _entities.Query and
 * then match rows in memory by id. LoadDimensionConfigs fills DimenLinkTable, which
 * IsExitDimenRelation reads afterwards, so it has to run first. FindFile and FindLazyLoadFile hand
 * back a new DBFile filled by CopyFile rather than the cached instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBService.Common;
using DBService.DBData;
using DBService.DBData.LinkRelationOnly;
using DBService.Services.ServiceInterface.ProductServices;
using DBService.Services.ServiceInterface.RelationServices;
using DotNet.Log4Net.LogBuilder;
using XMLStudio.DBService.DAL.Entities;
using File = XMLStudio.DBService.DAL.Entities.File;
namespace DBService.Services
{
    /// <summary>
    /// Store DB Data
    /// </summary>
    public partial class DBDataService : DBCoreData
    {
        /// <summary>
        /// 主链接关系配置集合
        /// </summary>
        /// <returns></returns>
        public List<UIDBTableTwoDlink> LoadDimensionConfigs()
        {
           
            // Cleared before the load so a reload replaces earlier links. If an exception is
            // thrown, the table stays empty, because it is only refilled at the end of the try
            // block.
            DimenLinkTable.Clear();
            var dimenTableList = new List<UIDBTableTwoDlink>();
            try
            {
                var tableLink = _entities.Query.QueryAllRecords<TableTwoDLinkData>();
                var allFiles = _entities.Query.QueryAllRecords<File>();
                var allBlocks = _entities.Query.QueryAllRecords<Block>();
                var allParams = _entities.Query.QueryAllRecords<Param>();
                // When there are no link rows, the result is an empty list. When links exist but
                // the file, block or param table is empty, the result is null, so callers must
                // handle both.
                if (tableLink.FirstOrDefault() == null)
                {
                    return dimenTableList;
                }

                if (!allFiles.Any()
                    || !allBlocks.Any()
                    || !allParams.Any())
                {
                    return null;
                }

                foreach (var entityDimFileLink in tableLink)
                {
                    if (entityDimFileLink == null)
                    {
                        continue;
                    }
                    // Rows whose conversion yields null are skipped rather than failing the whole
                    // load.
                    var newDBTableTwoDlink = entityDimFileLink.Convert();
                    if (newDBTableTwoDlink == null)
                    {
                        continue;
                    }
                    // The lookups use the ids carried on the converted link. On a match, the file,
                    // block and param objects are then replaced by conversions of the matched
                    // entities.
                    var oneDimenFile = allFiles.FirstOrDefault(x => x.file_id == newDBTableTwoDlink.OneDimenFile.FileId);
                    var twoDimenFile = allFiles.FirstOrDefault(x => x.file_id == newDBTableTwoDlink.TwoDimenFile.FileId);
                    var oneDimnsionBlock =
                        allBlocks.FirstOrDefault(x => x.block_id == newDBTableTwoDlink.OneDimenBlock.BlockId);
                    var twoDimsionBlock =
                        allBlocks.FirstOrDefault(x => x.block_id == newDBTableTwoDlink.TwoDimenBlock.BlockId);
                    var oneDimenNameParam =
                        allParams.FirstOrDefault(x => x.param_id == newDBTableTwoDlink.OneDimennameparam.ParamId);
                    // All five lookups must resolve. A link with any missing file, block or name
                    // param is dropped without logging.
                    if (oneDimenFile != null
                        && twoDimenFile != null
                        && oneDimnsionBlock != null
                        && twoDimsionBlock != null
                        && oneDimenNameParam != null)
                    {
                        newDBTableTwoDlink.OneDimenFile = oneDimenFile.Convert();
                        newDBTableTwoDlink.TwoDimenFile = twoDimenFile.Convert();
                        newDBTableTwoDlink.OneDimenBlock = oneDimnsionBlock.Convert();
                        newDBTableTwoDlink.TwoDimenBlock = twoDimsionBlock.Convert();
                        newDBTableTwoDlink.OneDimennameparam = oneDimenNameParam.Convert();
                        // The product is found through the second-dimension file's product link.
                        // If that file is linked to several products, the first link row decides
                        // the name.
                        var productFileLinkEntity = allProductFileLinks.Where(x => x.file_id == newDBTableTwoDlink.TwoDimenFile.FileId)
                            .FirstOrDefault();
                        // A file with no product link, or a product missing from Products, leaves
                        // ProductName null.
                        var product = productFileLinkEntity == null ? null : Products.FirstOrDefault(x => x.ProductId == productFileLinkEntity.product_id);
                        newDBTableTwoDlink.ProductName = product == null ? null : product.NameEn;
                        dimenTableList.Add(newDBTableTwoDlink);
                    }
                }

                // Only links that passed every lookup reach DimenLinkTable, so IsExitDimenRelation
                // never sees the dropped ones.
                dimenTableList.ForEach(x=> { DimenLinkTable.Add(x.DbTableTwoDIDlink); });
                
            }
            catch (Exception e)
            {
                // The error is logged and the links built before the failure are still returned.
                LogBuilder.Logger.Error(string.Format("LoadDimensionConfigs Error:\n{0}", e));
            }
            return dimenTableList;
        }
        /// <summary>
        /// 查询是否维度参数块存在配置关系
        /// </summary>
        /// <param name="blockId"></param>
        /// <returns></returns>
        public bool IsExitDimenRelation(int blockId)
        {
            // With no loaded links, every block id reports false.
            if (DimenLinkTable == null || !DimenLinkTable.Any())
            {
                return false; 
            }
            var result = false;
            // The second-dimension side is checked first and the first-dimension side second; a
            // match on either gives true. For example, a link with OneDimenBlockId 5 and
            // TwoDimenBlockId 9 fails the first loop for blockId 5 and succeeds in the second.
            foreach (var link in DimenLinkTable)
            {
                if (link.TwoDimenBlockId == blockId)
                {
                    result = true;
                    break;
                }

            }
            if (result) { return result; }
            foreach (var link in DimenLinkTable)
            {
                if (link.OneDimenBlockId == blockId)
                {
                    result = true;
                    break;
                }

            }
            return result;
        }
        /// <summary>
        /// Load Files by Product
        /// </summary>
        public int LoadFiles(DBProduct dbProduct)
        {
            // These are the file ids linked to the product, ordered by the link's index, so files
            // are added to the product in that order.
            var fileIds =
                _entities.Query.QueryAllRecords<ProductFileLink>()
                    .Where(x => x.product_id == dbProduct.ProductId)
                    .OrderBy(u => u.index)
                    .Select(m => m.file_id);
            if (!fileIds.Any())
            {
                return -1;
            }
            var filesList = new List<File>();    
            foreach (var fileId in fileIds)
            {
                var file = _entities.Query.QueryAllRecords<File>().FirstOrDefault(x => x.file_id == fileId);
                if (file != null)
                {
                    filesList.Add(file);
                }
            }
            if (!filesList.Any())
            {
                return -1;
            }
            // Notes are read once and filtered per file below, instead of being queried for each
            // file.
            var allNotes = _entities.Query.QueryAllRecords<NoteFile>();

            foreach (var entityFile in filesList)
            {
                var notesByFile = allNotes.Where(x => x.file_id == entityFile.file_id);
                if (entityFile != null)
                {
                    var dbFile = entityFile.Convert();
                    if (dbFile != null)
                    {
                        // ProductIndex is taken from the product-file link when one is found;
                        // otherwise it keeps the value Convert gave it.
                        var entityProductFileLink = DBLinkService.GetProductFileLinkEntity(dbProduct.ProductId,entityFile.file_id);
                        if (entityProductFileLink!=null)
                        {
                            dbFile.ProductIndex = entityProductFileLink.index;
                        }
                        if (notesByFile != null && notesByFile.Count() > 0)
                        {
                            foreach (var noteFile in notesByFile)
                            {
                                var note = noteFile.Convert();
                                if (note!=null)
                                {
                                    dbFile.Notes.Add(note);
                                }
                                
                            }
                            
                        }
                        // Blocks are loaded into the file before it is attached to the product.
                        LazyLoadBlocks(dbFile);
                        dbProduct.AddFile(dbFile);
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// This is a reverse lookup that returns the first key whose value equals the argument. It
        /// returns 0 when nothing matches, which cannot be told apart from a stored key of 0.
        /// </summary>
        private int FindKeyHashDictionary(int value, Dictionary<int, int> sourceDictionary)
        {
            foreach (var item in sourceDictionary)
            {
                if (item.Value == value)
                { 
                    return item.Key;     
                }    

            }
            return 0;
        }
        /// <summary>
        /// This scans for the key linearly. It returns 0 when the key is absent, the same result as
        /// a stored value of 0.
        /// </summary>
        private int FindValueHashDictionary(int key, Dictionary<int, int> sourceDictionary)
        {
            foreach (var item in sourceDictionary)
            {
                if (item.Key == key)
                { 
                    return item.Value;     
                }    

            }
            return 0;
        }

        /// <summary>
        /// Two List Compare to Sync
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="newLocalList"></param>
        /// <param name="entities"></param>
        /// <param name="notExists"></param>
        private void Synchronism<T>(List<T> newLocalList, List<T> entities, List<T> notExists)
        {
            // Each local item whose hash code matches no item in entities is appended to
            // notExists. Matching uses GetHashCode alone, so it depends on how T overrides it: two
            // items with equal hashes count as the same even if their fields differ.
            foreach (var localObj in newLocalList)
            {
                T entityT = FindObjectFromHashCode(localObj.GetHashCode(), entities.ToList());
                if (entityT == null)
                {
                    notExists.Add(localObj);
                }
            }

        }

        /// <summary>
        /// Returns the first item with the given hash, or default(T) when none has it, which is
        /// null for reference types.
        /// </summary>
        private T FindObjectFromHashCode<T>(int hash, List<T> objects)
        {
            foreach (T item in objects)
            {
                if (item.GetHashCode() == hash)
                {
                    return item;
                }
            }
            return default(T);
        }
        /// <summary>
        /// Reset Changed Parameter
        /// </summary>
        /// <param name="dbParam"></param>
        private void UpdateParamInBlock(DBParam dbParam, int dbBlockId)
        {
            // The cached block is found by block id and then its param by ParamId, and dbParam's
            // data is copied onto it. Nothing changes if either lookup fails.
            var findBlock = Blocks.FirstOrDefault(x => x.BlockId == dbBlockId);
            if (findBlock != null)
            {
                var findParam = findBlock.Params.FirstOrDefault(x => x.ParamId == dbParam.ParamId);
                if (findParam != null)
                {
                    findParam.CopyParam(dbParam);
                }
            }
        }

        /// <summary>
        /// 查找LazyLoad文件
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public DBFile FindLazyLoadFile(int fileId)
        {
            DBFile dbfile = null;
            // The cached file is matched on Id, not FileId, then copied and lazy-loaded, so the
            // loading fills the copy. The result is null when no file has that Id.
            foreach (var file in Files)
            {
                if (file.Id == fileId)
                {
                    dbfile =new DBFile();
                    dbfile.CopyFile(file);
                    LazyLoadFile(dbfile);
                    break;
                }
            }
            return dbfile;
        }

        /// <summary>
        /// Update Changed Block
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <param name="fileId"></param>
        private void UpdateBlockInFile(DBBlock dbBlock, int fileId)
        {
            // Unlike FindFile, this matches the cached file on FileId. The block's new data is
            // copied onto the cached block in place.
            var findFile = Files.FirstOrDefault(x => x.FileId == fileId);
            if (findFile != null)
            {
                var findBlock = findFile.Blocks.FirstOrDefault(x => x.BlockId == dbBlock.BlockId);
                if (findBlock!=null)
                {
                    findBlock.CopyBlock(dbBlock);
                }
            }
        }

        /// <summary>
        /// Find DBFile, do not return the reference.
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public DBFile FindFile(int fileId)
        {
           
            // A new DBFile filled by CopyFile is returned, so the caller gets a copy instead of
            // the cached entry. The result is null when no cached file has that Id.
            var file= Files.FirstOrDefault(x => x.Id == fileId);
            if (file==null)
            {
                return null;
            }
            var newFile=new DBFile();
            newFile.CopyFile(file);
            return newFile;
        }

        /// <summary>
        /// 获取数据库当前版本本体
        /// </summary>
        /// <returns></returns>
        public DbVersion GetCurrentVersion()
        {
            DbVersion version = null;
            var dbOperation = DbOperation.GetInstance();
            // This reads through the DbOperation singleton rather than _entities and takes the
            // first version row flagged is_current == 1. The conversion runs under locker, and the
            // result is null when no row is flagged.
            var currentVersion = dbOperation.Query
                .QueryAllRecords<XMLStudio.DBService.DAL.Entities.DBVersion>().FirstOrDefault(x => x.is_current == 1);
            if (currentVersion!=null)
            {
                lock (locker)
                {
                    version = currentVersion.Convert();
                }
            }
            return version;
        }

        /// <summary>
        /// 获取数据库当前版本
        /// </summary>
        /// <returns></returns>
        public string GetCurrentRcdbVersion()
        {
            // With no current version, the result is an empty string instead of null.
            var version = GetCurrentVersion();
            if (version == null)
            {
                return string.Empty;
            }
            return version.RcdbVersion;
        }

        /// <summary>
        /// get parent block by param id
        /// </summary>
        /// <param name="paramId"></param>
        /// <returns></returns>
        public DBBlock GetParentBlock(int paramId)
        {
            try
            {
                // This is a three-step chain: param row, then its block-param link, then the
                // block. A missing row at any step returns null. Where a param is linked to
                // several blocks, the first link row returned decides the parent.
                var tempParam = new param<int>(paramId);
                var param = _entities.Query.QueryByFields<Param>(tempParam).FirstOrDefault();
                if (param == null)
                {
                    return null;
                }
                var tempBlockParamLink = new block_param_link<int>(param.param_id);
                var blockParamLink = _entities.Query.QueryByFields<BlockParamLink>(tempBlockParamLink).FirstOrDefault();
                if (blockParamLink == null)
                {
                    return null;
                }
                var tempBlock = new block<int>(blockParamLink.block_id);
                var block = _entities.Query.QueryByFields<Block>(tempBlock).FirstOrDefault();
                if (block == null)
                {
                    return null;
                }
                var dbBlock = block.Convert();
                return dbBlock;
            }
            catch (Exception e)
            {
                // Query failures are logged and reported as null, the same as a missing row.
                LogBuilder.Logger.Error(string.Format("GetParentBlock Error:\n{0}", e));
                return null;
            }
        }

        /// <summary>
        /// Load Products 
        /// </summary>
        public int LoadProducts()
        {
            IProductOperator iProductOperator = ProductOperator.GetInstance();
            // The products are copied into Products even when the load code signals a failure, and
            // that code is passed back to the caller.
            int code = iProductOperator.LoadProducts();
            var products = iProductOperator.GetProducts();
            products.CopyObservableCollection(Products);
            return code;
        }


        /// <summary>
        /// find product by fileId
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public DBProduct FindProductByFileId(int fileId)
        {
            IProductOperator iProductOperator = ProductOperator.GetInstance();
            DBProduct dbProduct = iProductOperator.FindProductByFileId(fileId);
            return dbProduct;
        }

        public int LoadLinkRelation()
        {
            IDbLinkRelationOperator iDbLinkRelationOperator = DbLinkRelationOperator.GetInstance();
            int code = iDbLinkRelationOperator.LoadDbLinkRelations();
            // On failure, the method returns before copying, so LinkRelations keeps its previous
            // contents.
            if (code != DBErrorCode.DB_SUCCESSFULLY)
            {
                return code;
            }
            var dbLinkRelations = iDbLinkRelationOperator.GetAllLinkRelations();
            dbLinkRelations.CopyObservableCollection(LinkRelations);
            return code;
        }

        public bool CheckLinkMainExist(DbLinkRelationMain dbLinkRelationMain)
        {
            if (dbLinkRelationMain == null)
            {
                return false;
            }
            // Relations are loaded only when the cache is empty. If that load fails, the cache
            // stays empty and the check returns false.
            if (!LinkRelations.Any())
            {
                LoadLinkRelation();
            }
            var findLink = LinkRelations.Where(x => x.LinkMainId == dbLinkRelationMain.LinkMainId);
            if (findLink.Any())
            {
                return true;
            }
            return false;
        }

        public void GetAllParamBlockDic()
        {
            // This builds a map from each param's id field (not param_id) to the cached DBBlock
            // that links it. The cached blocks are loaded first when Blocks is empty.
            ParamIdBlockDic.Clear();
            var links = _entities.Query.QueryAllRecords<BlockParamLink>().ToList();
            var params_ = _entities.Query.QueryAllRecords<Param>().ToList();
            var blocks = _entities.Query.QueryAllRecords<Block>().ToList();
            if (!Blocks.Any())
            {
                LazyLoadBlocks();
            }
            foreach (var link in links)
            {
                var param = params_.FirstOrDefault(x => x.param_id == link.param_id);
                var currentBlock = blocks.FirstOrDefault(x => x.block_id == link.block_id);
                if (param != null && currentBlock != null)
                {
                    // The DBBlock is null when the block row exists but is absent from Blocks, and
                    // that null is still stored.
                    var block = Blocks.FirstOrDefault(x => x.BlockId == currentBlock.block_id);
                    ParamIdBlockDic.Add(param.id, block);
                    // The matched param is removed, so a param linked to a second block no longer
                    // resolves and is skipped. This keeps Add from hitting a duplicate id.
                    params_.Remove(param);
                }
            }
        }
        public void GetAllBlockFileDic()
        {
            // This is the block-to-file counterpart: it maps each block's id field to the cached
            // DBFile that links it, loading files first when Files is empty.
            BlockIdFileDic.Clear();
            var links = _entities.Query.QueryAllRecords<FileBlockLink>().ToList();
            var files = _entities.Query.QueryAllRecords<File>().ToList();
            var blocks = _entities.Query.QueryAllRecords<Block>().ToList();
            if (!Files.Any())
            {
                LoadFiles();
            }
            foreach (var link in links)
            {
                var currentFile = files.FirstOrDefault(x => x.file_id == link.file_id);
                var currentBlock = blocks.FirstOrDefault(x => x.block_id == link.block_id);
                if (currentFile != null && currentBlock != null)
                {
                    var file = Files.FirstOrDefault(x => x.FileId == currentFile.file_id);
                    BlockIdFileDic.Add(currentBlock.id, file);
                    // Removing the block means that if several files link it, only the first link
                    // row maps it and later rows are skipped.
                    blocks.Remove(currentBlock);

                }
            }
        }
    }
}
