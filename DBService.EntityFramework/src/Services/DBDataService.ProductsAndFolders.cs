/*
 * Handles block folders, file folders, per-file product indexes and version records directly
 * through the Entity Framework context _entities, and passes product and product-folder work to
 * the singleton operators returned by GetInstance. The block-folder and file-folder methods share
 * one pattern: look the row up by id, return a DBErrorCode for existing, missing or unconvertible
 * input, change the tracked entities, call SaveChanges, and log any exception before returning
 * DB_UNKNON_EXCEPTION instead of rethrowing. Folder deletion is recursive: a folder first clears
 * its contents, then deletes every folder whose sub_folder equals its id, and removes itself last.
 * AddVersion saves twice so that a new version's id matches its generated dbversion_id, and only
 * then marks it current.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using DBService.CDOProduct;
using DBService.Common;
using DBService.DBData;
using DBService.Entities;
using DBService.FileProcess;
using DBService.Services.ServiceInterface.ProductServices;
using DotNet.Log4Net.LogBuilder;
using System.Data.Objects;
using System.Data.Entity;
namespace DBService.Services
{
    public partial class DBDataService : DBCoreData
    {
        /// <summary>
        ///  更新File Index
        /// </summary>
        public int UpdateFilesIndexProperty(List<DBFile> dbFiles)
        {
            // Every path either returns early or assigns result, so there is no default value.
            int result;
            // This projection is deferred and is only evaluated inside the link query below, so
            // links are fetched just for the files passed in.
            var needUpdateIndexFileId = dbFiles.Select(x => x.FileId);
            // A deferred query over all file ids, so each Contains check below sends its own
            // existence query to the database.
            var fileEntities = (from x in _entities.FileEntities select x.file_id);
            // Ordering by index means that when a file has several links, FirstOrDefault below
            // returns the one with the lowest index.
            var productFileLinkEntities = (from x in _entities.ProductFileLinkEntities where needUpdateIndexFileId.Contains(x.file_id) orderby x.index select x);
            try
            {
                foreach (var dbFile in dbFiles)
                {
                    // Null entries in the list are skipped rather than treated as errors.
                    if (dbFile == null) continue;
                    int iFileId = dbFile.FileId;
                    // An unknown file id ends the whole call, and index changes already made to
                    // earlier links in this loop are not saved by this method.
                    if (!fileEntities.Contains(iFileId))
                    {
                        return DBErrorCode.DB_OBJECT_NOEXIST;
                    }

                    // Each lookup runs the query again, but the context hands back the tracked
                    // instance, so the assignment below is what SaveChanges later writes.
                    var productFileLinkEntity = productFileLinkEntities.FirstOrDefault(x => x.file_id == dbFile.FileId);
                    if (productFileLinkEntity == null)
                    {
                        return DBErrorCode.DB_UNKNON_EXCEPTION;
                    }

                    // 索引没有发生变化 
                    if (productFileLinkEntity.index == dbFile.ProductIndex) continue;

                    // 更新索引
                    productFileLinkEntity.index = dbFile.ProductIndex;
                }
                // One SaveChanges commits all changed indexes together, after every file has been
                // checked.
                _entities.SaveChanges();
                result = DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                // The exception is logged and turned into an error code, so callers must check the
                // returned value.
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", ex));
                result = DBErrorCode.DB_UNKNON_EXCEPTION;
                new ArgumentException("[Error]UpdateBlock Index exception: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        ///  更新图元属性
        /// </summary>

        private void UpdateFileInProduct(DBFile dbFile, int productId)
        {
            // Works only on the in-memory Products collection and never touches the database; if
            // either the product or the file is not found, nothing happens.
            var dbProduct = Products.FirstOrDefault(p => p.ProductId == productId);
            if (dbProduct != null)
            {
                var file = dbProduct.Files.FirstOrDefault(f => f.FileId == dbFile.FileId);
                if (file != null) file.CopyFile(dbFile);
            }
        }


        /// <summary>
        /// load products from database
        /// </summary>
        /// <returns></returns>
        public int LoadProducts()
        {
            // The operator loads the products, then its collection is handed with this service's
            // Products to CollectionCopy, so the copy runs even when the load returned an error
            // code.
            IProductOperator productOperator = ProductOperator.GetInstance();
            int result = productOperator.LoadProducts();
            ObservableCollection<DBProduct> dbProducts = productOperator.GetProducts();
            CollectionCopy.CopyObservableCollection(dbProducts, Products);
            return result;
        }

        /// <summary>
        /// 加载一个顶层的product folder下的所有product
        /// </summary>
        /// <param name="dbFolder">顶层product folder</param>
        /// <returns></returns>
        public int LoadProducts(DBFolder dbFolder)
        {
            // Unlike the overload without arguments, this one leaves Products untouched and only
            // returns the operator's code.
            IProductOperator productOperator = ProductOperator.GetInstance();
            int result = productOperator.LoadProducts(dbFolder);
            return result;
        }

        /// <summary>
        /// 添加一个block group
        /// </summary>
        /// <param name="blockFolder">block group 的属性对象</param>
        /// <returns></returns>
        public int AddBlockFolder(DBFolder blockFolder)
        {
            var result = 0;
            try
            {
                // The duplicate check uses the caller's FolderId, so a new folder is refused
                // whenever its FolderId already matches a stored row.
                var query = _entities.BlockFolderEntities.Where(c => (c.block_folder_id == blockFolder.FolderId));
                if (query.Any())
                {
                    return DBErrorCode.DB_OBJECT_EXIST;
                }
                // A null conversion result is reported as DB_OBJECT_INVALID and nothing is added.
                var blockFolderEntity = DbDataConvert.ConvertToBlockFolderEntity(blockFolder);
                if (blockFolderEntity == null)
                {
                    return DBErrorCode.DB_OBJECT_INVALID;
                }
                _entities.BlockFolderEntities.Add(blockFolderEntity);
                _entities.SaveChanges();
                // The key generated by SaveChanges is written back into the caller's DBFolder, so
                // the caller can use the new id right away.
                blockFolder.FolderId = blockFolderEntity.block_folder_id;
                result = DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(String.Format("Error:\n{0}", ex));
                new ArgumentException("[Error]AddBlockFolder exception: " + ex.Message);
                result = DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return result;
        }

        /// <summary>
        /// 删除一个block group
        /// </summary>
        /// <param name="blockFolderId">blockfolder的block_folder_id</param>
        /// <returns></returns>
        public int DeleteBlockFolder(int blockFolderId)
        {
            var result = 0;
            try
            {
                // Missing folders return DB_OBJECT_NOEXIST before anything is removed.
                var query = _entities.BlockFolderEntities.Where(c => (c.block_folder_id == blockFolderId));
                if (!query.Any())
                {
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                }
                var blockFolderEntity = query.FirstOrDefault();
                if (blockFolderEntity == null)
                {
                    return DBErrorCode.DB_OBJECT_INVALID;
                }
                // Selects the link rows that tie blocks to this folder.
                var blockQeury = from c in _entities.BlockFolderLinkEntities where (c.block_folder_id == blockFolderEntity.block_folder_id) select c;
                // The links are copied into a list first, so removing them inside the loop does
                // not disturb the sequence being enumerated.
                var blocks = new ObservableCollection<BlockFolderLinkEntity>(blockQeury.ToList());

                // 删除block group中包含的block
                if (blockQeury.FirstOrDefault() != null)
                {
                    foreach (var c in blocks)
                    {
                        // The block id is read from the link before that link is removed and
                        // saved.
                        int bloadId = c.Block.id;
                        try
                        {
                            // Each link is removed and saved on its own; a failure here is only
                            // logged, and the loop still goes on to delete the block.
                            _entities.BlockFolderLinkEntities.Remove(c);
                            _entities.SaveChanges();
                        }
                        catch (Exception e)
                        {
                            LogBuilder.Logger.Error(String.Format("Error:\n{0}", e));
                            new ArgumentException("[Error]Delete BlockFolderLink exception: " + e.Message);
                        }

                        // The return code of DeleteBlock is not checked, so a block that fails to
                        // delete does not stop the folder deletion.
                        DeleteBlock(bloadId);
                    }
                }

                // 解除block与group的关系
                blockFolderEntity.BlockFolderLinks.Clear();

                // 删除block group下的 block group
                var groups = from c in _entities.BlockFolderEntities where (c.sub_folder == blockFolderEntity.block_folder_id) select c;
                if (groups.Any())
                {
                    // Recursion depth follows the folder tree; for folder 5 with children 7 and 9,
                    // where 9 holds 12, the order is 7, then 12, then 9, and finally 5. The codes
                    // from the child deletions are ignored.
                    foreach (var c in groups) DeleteBlockFolder(c.block_folder_id);
                }

                // 删除group自身
                _entities.BlockFolderEntities.Remove(blockFolderEntity);
                // The folder itself is removed only after its links, blocks and child folders, so
                // nothing is left pointing at it.
                _entities.SaveChanges();

                result = DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(String.Format("Error:\n{0}", ex));
                result = DBErrorCode.DB_UNKNON_EXCEPTION;
                new ArgumentException("[Error]Delete BlockFolder exception: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 更新block group的信息
        /// </summary>
        /// <param name="blockFolder">block group</param>
        /// <returns></returns>
        public int UpdateBlockFolder(DBFolder blockFolder)
        {
            var result = 0;
            try
            {
                var query = _entities.BlockFolderEntities.Where(c => (c.block_folder_id == blockFolder.FolderId));
                if (!query.Any())
                {
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                }
                var blockFolderEntity = query.FirstOrDefault();
                if (blockFolderEntity == null)
                {
                    return DBErrorCode.DB_OBJECT_INVALID;
                }
                // sub_folder, name and index are all overwritten with the caller's values, so
                // changing SubFolder moves the folder under another parent.
                blockFolderEntity.sub_folder = blockFolder.SubFolder;
                blockFolderEntity.name = blockFolder.Name;
                blockFolderEntity.index = blockFolder.Index;
                _entities.SaveChanges();
                result = DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(String.Format("Error:\n{0}", ex));
                result = DBErrorCode.DB_UNKNON_EXCEPTION;
                new ArgumentException("[Error]UpdateBlockFolder exception: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 添加一个file group
        /// </summary>
        /// <param name="fileFolder">file group 的属性对象</param>
        /// <returns></returns>
        public int AddFileFolder(DBFolder fileFolder)
        {
            int result;
            try
            {
                // Same duplicate check as for block folders, keyed on file_folder_id.
                var query = _entities.FileFolderEntities.Where(c => (c.file_folder_id == fileFolder.FolderId));
                if (query.Any())
                {
                    return DBErrorCode.DB_OBJECT_EXIST;
                }
                // A null conversion result is reported as DB_OBJECT_INVALID and nothing is added.
                var fileFolderEntity = DbDataConvert.ConvertToFileFolderEntity(fileFolder);
                if (fileFolderEntity == null)
                {
                    return DBErrorCode.DB_OBJECT_INVALID;
                }

                _entities.FileFolderEntities.Add(fileFolderEntity);
                _entities.SaveChanges();
                // The generated file_folder_id is copied back into the caller's object.
                fileFolder.FolderId = fileFolderEntity.file_folder_id;
                result = DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(String.Format("Error:\n{0}", ex));
                new ArgumentException("[Error]AddBlockFolder exception: " + ex.Message);
                result = DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return result;
        }

        /// <summary>
        /// 删除一个file group 
        /// </summary>
        /// <param name="fileFolderId">filefolder的file_folder_id</param>
        /// <returns></returns>
        public int DeleteFileFolder(int fileFolderId)
        {
            int result;
            try
            {
                // Missing folders return DB_OBJECT_NOEXIST before anything is removed.
                var query = _entities.FileFolderEntities.Where(c => (c.file_folder_id == fileFolderId));
                if (!query.Any())
                {
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                }
                var fileFolderEntity = query.FirstOrDefault();
                if (fileFolderEntity == null)
                {
                    return DBErrorCode.DB_OBJECT_INVALID;
                }

                // 删除folder下的文件
                var fileFolderEntities = query.FirstOrDefault();
                if (fileFolderEntities == null)
                {
                    return DBErrorCode.DB_OBJECT_INVALID;
                }
                // Selects the link rows that tie files to this folder.
                var fileFolderLinkEntities = from c in _entities.FileFolderLinkEntities where (c.file_folder_id == fileFolderEntity.file_folder_id) select c;
                if (fileFolderLinkEntities.FirstOrDefault() != null)
                {
                    // Unlike block-folder deletion, the first non-success code from DeleteFile is
                    // returned at once, so the remaining files, the child folders and the folder
                    // itself stay in place.
                    foreach (var c in fileFolderLinkEntities)
                    {
                        int flag = 0;
                        // A link with no File skips DeleteFile and leaves flag at 0, which is then
                        // compared with DB_SUCCESSFULLY.
                        if (c.File != null) flag = DeleteFile(c.File.id);
                        if (flag != DBErrorCode.DB_SUCCESSFULLY)
                        {
                            return flag;
                        }
                    }
                }

                // 删除folder下的子folder
                var fileFolderEntitys = from c in _entities.FileFolderEntities where (c.sub_folder == fileFolderEntity.file_folder_id) select c;
                if (fileFolderEntitys.Any())
                {
                    foreach (var entities in fileFolderEntitys)
                    {
                        // 删除子folder
                        int flag = DeleteFileFolder(entities.file_folder_id);
                        if (flag != DBErrorCode.DB_SUCCESSFULLY)
                        {
                            return flag;
                        }
                    }
                }

                // The folder itself is removed only after all its files and child folders have
                // been deleted.
                _entities.FileFolderEntities.Remove(fileFolderEntities);
                _entities.SaveChanges();
                result = DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(String.Format("Error:\n{0}", ex));
                result = DBErrorCode.DB_UNKNON_EXCEPTION;
                new ArgumentException("[Error]Delete BlockFolder exception: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 更新file group的信息
        /// </summary>
        /// <param name="fileFolder">file group </param>
        /// <returns></returns>
        public int UpdateFileFolder(DBFolder fileFolder)
        {
            int result;
            try
            {
                var query = _entities.FileFolderEntities.Where(c => (c.file_folder_id == fileFolder.FolderId));
                if (!query.Any())
                {
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                }
                var fileFolderEntity = query.FirstOrDefault();
                if (fileFolderEntity == null)
                {
                    return DBErrorCode.DB_OBJECT_INVALID;
                }
                // sub_folder, name and index are all overwritten with the caller's values, so
                // changing SubFolder moves the folder under another parent.
                fileFolderEntity.sub_folder = fileFolder.SubFolder;
                fileFolderEntity.name = fileFolder.Name;
                fileFolderEntity.index = fileFolder.Index;
                _entities.SaveChanges();
                result = DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(String.Format("Error:\n{0}", ex));
                result = DBErrorCode.DB_UNKNON_EXCEPTION;
                new ArgumentException("[Error]Update FileFolder exception: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 添加一个product group
        /// </summary>
        /// <param name="productFolder">product group 的属性对象</param>
        /// <returns></returns>
        public int AddProductFolder(DBFolder productFolder)
        {
            // The product-folder methods below only fetch the shared operator and return its
            // result unchanged.
            IProductFolderOperator productFolderOperator = ProductFolderOperator.GetInstance();
            int result = productFolderOperator.AddProductFolder(productFolder);
            return result;
        }

        /// <summary>
        /// 删除一个product group
        /// </summary>
        /// <param name="productFolderId">productfolder的product_folder_id</param>
        /// <returns></returns>
        public int DeleteProductFolder(int productFolderId)
        {
            IProductFolderOperator productFolderOperator = ProductFolderOperator.GetInstance();
            int result = productFolderOperator.DeleteProductFolder(productFolderId);
            return result;
        }

        /// <summary>
        /// 更新productFolder的名字信息
        /// </summary>
        /// <param name="productFolder">product group </param>
        /// <returns></returns>
        public int UpdateProductFolder(DBFolder productFolder)
        {
            IProductFolderOperator productFolderOperator = ProductFolderOperator.GetInstance();
            int result = productFolderOperator.UpdateProductFolder(productFolder);
            return result;
        }

        /// <summary>
        /// 获取产品顶层productFolder
        /// </summary>
        /// <returns></returns>
        public DBFolder GetRootProductFolder()
        {
            // Returns whatever folder the operator reports as the root of the product tree.
            IProductFolderOperator productFolderOperator = ProductFolderOperator.GetInstance();
            DBFolder result = productFolderOperator.GetRootProductFolder();
            return result;
        }

        /// <summary>
        /// 获取父product group下的子产品，不包括子group
        /// </summary>
        /// <param name="parentFolder">父root group</param>
        /// <returns></returns>
        public ObservableCollection<DBProduct> LoadChildProduct(DBFolder parentFolder)
        {
            // Per the summary, only products placed directly under parentFolder are returned, not
            // those in its child groups.
            IProductFolderOperator productFolderOperator = ProductFolderOperator.GetInstance();
            var dbProducts = productFolderOperator.LoadChildProduct(parentFolder);
            return dbProducts;
        }

        /// <summary>
        /// 获取父product group下的子group，不包括子产品
        /// </summary>
        /// <param name="parentFolder">父root group</param>
        /// <returns></returns>
        public ObservableCollection<DBFolder> LoadChildProductFolder(DBFolder parentFolder)
        {
            // Returns the child groups of parentFolder without their products.
            IProductFolderOperator productFolderOperator = ProductFolderOperator.GetInstance();
            var dBFolders = productFolderOperator.LoadChildProductFolder(parentFolder);
            return dBFolders;
        }

        /// <summary>
        /// 添加一个版本号信息
        /// </summary>
        /// <param name="dbVersion">版本的属性对象</param>
        /// <returns></returns>
        public int AddVersion(DbVersion dbVersion)
        {
            int result;
            try
            {
                // The duplicate check compares the caller's Id with the id column, not with
                // dbversion_id.
                var queryDbVersion = _entities.DBVersionEntities.Where(c => (c.id == dbVersion.Id));
                if (queryDbVersion.Any())
                {
                    return DBErrorCode.DB_OBJECT_EXIST;
                }
                // A null conversion result is reported as DB_OBJECT_INVALID and nothing is added.
                var dbVersionEntity = DbDataConvert.Convert(dbVersion);
                if (dbVersionEntity == null)
                {
                    return DBErrorCode.DB_OBJECT_INVALID;
                }
                _entities.DBVersionEntities.Add(dbVersionEntity);
                // The first save generates dbversion_id; id is then set to it and saved again, so
                // a row given dbversion_id 42 ends with id 42 as well.
                _entities.SaveChanges();
                dbVersionEntity.id = dbVersionEntity.dbversion_id;
                _entities.SaveChanges();
                // Both keys are written back so the caller's object matches the stored row.
                dbVersion.DbVersionId = dbVersionEntity.dbversion_id;
                dbVersion.Id = dbVersionEntity.id;
                // Called only after the ids are filled in, so the version is marked current using
                // its stored id.
                SetVersionIsCurrent(dbVersion);
                // The flag is set only on the success path, after the version is stored.
                BlModifyVersions = true;
                result = DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                // If SetVersionIsCurrent throws, the version row is already saved, but the call
                // still returns DB_UNKNON_EXCEPTION.
                LogBuilder.Logger.Error(String.Format("Error:\n{0}", ex));
                new ArgumentException("[Error]Add Version exception: " + ex.Message);
                result = DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return result;
        }
    }
}
