/*
 * Turns database entities into in-memory model objects: blocks with their params, notes and child
 * params; files with their blocks; products with their files; and block and file folders. The
 * eager methods convert and attach everything for each item in one pass. The Lazy methods first
 * fill the Blocks list with bare blocks and attach params or look up those blocks later.
 * LazyLoadBlocks(DBFile) and LayzLoadBlockParams only see blocks already in Blocks, and
 * GetParentFolderByFile only sees folders already in FileFolders, so the loaders that fill those
 * lists must run first. Most methods return 0 on success and -1 when no matching link or entity
 * rows exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

using DBService.Entities;
using DBService.DBData;
using DBService.Common;

namespace DBService.Services
{
    /// <summary>
    /// 原始表数据服务
    /// </summary>
    public partial class DBDataService: DBCoreData
    {
        /// <summary>
        /// 加载参数列表
        /// </summary>
        /// <param name="dbBlock">数据模块</param>
        /// <returns></returns>
        public int LoadParams(DBBlock dbBlock)
        {
            // The query is deferred, so it runs once for Any and again for the foreach below.
            var blockParams = from c in _entities.BlockParamLinkEntities where c.block_id == dbBlock.BlockId select c.param_id;
            // Returning before ClearParams leaves the block's existing params untouched when it
            // has no param links.
            if (!blockParams.Any()) return -1;

            List<ParamEntity> entitiesParams = new List<ParamEntity>();

            // Each linked id costs a separate lookup, and ids with no ParamEntity row are dropped.
            foreach (int paramId in blockParams)
            {
                var p = _entities.ParamEntities.FirstOrDefault(x => x.param_id == paramId);
                if (p == null) continue;
                entitiesParams.Add(p);
            }
            // If none of the linked ids resolve, the method also returns -1 with the old params
            // kept.
            if (!entitiesParams.Any()) return -1;
            // The block is cleared only once there is at least one param to put back.
            dbBlock.ClearParams();
            foreach (ParamEntity entityParam in entitiesParams)
            {
                if (entityParam == null) continue;
                DBParam dbParam = DbDataConvert.Convert(entityParam);
                if (dbParam == null) continue;

                // Ranges are attached to the converted param before its notes and children are
                // added.
                LoadParamRanges(entityParam, dbParam);

                if (entityParam.NoteParams != null && entityParam.NoteParams.Count > 0)
                {
                    foreach (NoteParamEntity noteParam in entityParam.NoteParams)
                    {
                        DBNote note = DbDataConvert.Convert(noteParam);
                        if (note == null) continue;
                        dbParam.Notes.Add(note);
                    }
                }

                if (entityParam.ParamParamLinkParents != null && entityParam.ParamParamLinkParents.Any())
                {
                    // Children are sorted by link index, so links with indexes 2, 0 and 1 give
                    // ChildMembers in the order 0, 1, 2.
                    List<ParamParamLinkEntity> ppLinks = entityParam.ParamParamLinkParents.OrderBy(x => x.index).ToList();
                    foreach (ParamParamLinkEntity ppLink in ppLinks)
                    {
                        DBParam dbParamChild = DbDataConvert.Convert(ppLink.ParamChild);
                        LoadParamRanges(ppLink.ParamChild, dbParamChild);
                        if (dbParamChild == null) continue;
                        dbParam.ChildMembers.Add(dbParamChild);
                    }
                }

                // The param is added to the block only after its ranges, notes and children are in
                // place.
                dbBlock.AddParam(dbParam);
            }

            return 0;
        }

        /// <summary>
        /// 获取模块参数列表
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <returns></returns>
        public int LazyLoadBlockParams(ref DBBlock dbBlock)
        {
            int blockId = dbBlock.BlockId;
            // The params are cleared before the link check, so a block with no links is left empty
            // when -1 is returned.
            dbBlock.ClearParams();

            var blockParams = from c in _entities.BlockParamLinkEntities where c.block_id == blockId select c;
            if (blockParams.FirstOrDefault() == null) return -1;

            BlockFolderLinkEntity blockFolderLink = _entities.BlockFolderLinkEntities.FirstOrDefault(x => x.block_id == blockId);
            // Only the first folder link and the first file link found for the block set
            // FolderIndex and Index.
            if (blockFolderLink != null) dbBlock.FolderIndex = blockFolderLink.index;

            FileBlockLinkEntity fileBlockLink = _entities.FileBlockLinkEntities.FirstOrDefault(x => x.block_id == blockId);
            if (fileBlockLink != null) dbBlock.Index = fileBlockLink.index;

            // Links are sorted by index, and that same index is copied onto each param, so the
            // block's params keep their stored order.
            List<BlockParamLinkEntity> blockParamLinks = blockParams.OrderBy(x => x.index).ToList();
            foreach (BlockParamLinkEntity blockParamLink in blockParamLinks)
            {
                if (blockParamLink == null || blockParamLink.Param == null) continue;
                DBParam dbParam = CreateBasicParam(blockParamLink.Param);
                if (dbParam == null) continue;
                dbParam.Index = blockParamLink.index;
                dbBlock.AddParam(dbParam);
            }

            return 0;
        }


        /// <summary>
        /// 加载所有模块数据项目
        /// </summary>
        public void LazyLoadAllBlockParams()
        {
            if (!Blocks.Any()) return;

            // Every block is emptied up front so that the single pass below only appends to fresh
            // lists.
            foreach (DBBlock b in Blocks)
            {
                DBBlock dbBlock = b;
                dbBlock.ClearParams();
            }

            // One untracked pass over all link rows fills every block at once, instead of running
            // a query per block.
            foreach (BlockParamLinkEntity blockParamLink in _entities.BlockParamLinkEntities.AsNoTracking())
            {
                if (blockParamLink == null || blockParamLink.Param == null) continue;
                DBParam dbParam = CreateBasicParam(blockParamLink.Param);
                if (dbParam == null) continue;
                dbParam.Index  = blockParamLink.index;
                int blockId = blockParamLink.block_id;
                // Links whose block_id matches no loaded block are skipped; if several blocks
                // share an id, only the first receives the param.
                List<DBBlock> blocks = Blocks.Where(x => x.BlockId == blockId).ToList();
                if (!blocks.Any()) continue;
                var dbBlock = blocks.FirstOrDefault();
                if (dbBlock != null) dbBlock.AddParam(dbParam);
            }
        }

        /// <summary>
        /// 加载参数数据下级结构
        /// </summary>
        /// <param name="dbParams"></param>
        public void LazyLoadParamChildren(List<DBParam> dbParams)
        {
            if (dbParams == null) return;
            // 获取全部带下级结构参数父项
            var parentParams = _entities.ParamParamLinkEntities.Select(x => x.param_parent_id).ToList();
            foreach (DBParam param in dbParams)
            {
                if (param == null) continue;
                // Only params whose ParamId appears as a parent in a param-to-param link have
                // children to load.
                bool isParent = parentParams.Contains(param.ParamId);
                if (!isParent) continue;

                // The param is looked up in every block by its Id, not its ParamId, and each
                // result is passed on for child loading.
                foreach (DBBlock block in Blocks)
                {
                    var dbParam = block.FindParam(param.Id);
                    LazyLoadParam(ref dbParam);
                }
            }
                
        }


        /// <summary>
        /// 加载数据模块项目
        /// </summary>
        /// <returns></returns>
        public int LoadBlocks()
        {
            var blocks = _entities.BlockEntities.Select(c => c);
            // An empty block table returns -1 before Blocks is cleared, so the previously loaded
            // blocks survive.
            if (blocks.FirstOrDefault() == null) return -1;
            Blocks.Clear();
            foreach (BlockEntity blockEntity in blocks)
            {
                if (blockEntity == null) continue;
                DBBlock dbBlock = DbDataConvert.Convert(blockEntity);
                if (blockEntity.NoteBlocks != null && blockEntity.NoteBlocks.Count > 0)
                {
                    foreach (NoteBlockEntity noteBlock in blockEntity.NoteBlocks)
                    {
                        DBNote note = DbDataConvert.Convert(noteBlock);
                        if (note == null) continue;
                        dbBlock.Notes.Add(note);
                    }
                }
                // The result of LoadParams is ignored, so a block with no params is still added.
                LoadParams(dbBlock);
                Blocks.Add(dbBlock);
            }
            return 0;
        }

        /// <summary>
        /// 懒加载数据模块项目
        /// </summary>
        public int LazyLoadBlocks()
        {
            // As in LoadBlocks, Blocks is kept when the table is empty.
            if (!_entities.BlockEntities.Any()) return -1;
            Blocks.Clear();

            // Blocks are added without notes or params; those are attached later by
            // LayzLoadBlockParams or LazyLoadAllBlockParams.
            foreach (BlockEntity blockEntity in _entities.BlockEntities.AsNoTracking())
            {
                if (blockEntity == null) continue;
                DBBlock dbBlock = DbDataConvert.Convert(blockEntity);
                Blocks.Add(dbBlock);
            }

            return 0;
        }

        /// <summary>
        /// 获取指定数据模块
        /// </summary>
        /// <param name="blockId"></param>
        /// <returns></returns>
        public int LayzLoadBlockParams(int blockId)
        {
            // Only a block already present in Blocks can be filled, so LazyLoadBlocks must have
            // run before this.
            var dbBlock = FindBlock(blockId);
            if (dbBlock == null) return -1;

            // The notes are read from an entity converted back from the in-memory block, then
            // appended to that same block.
            BlockEntity blockEntity = DbDataConvert.Convert(dbBlock, (BlockEntity)null);
            if (blockEntity.NoteBlocks != null && blockEntity.NoteBlocks.Count > 0)
            {
                foreach (NoteBlockEntity noteBlock in blockEntity.NoteBlocks)
                {
                    DBNote note = DbDataConvert.Convert(noteBlock);
                    if (note == null) continue;
                    dbBlock.Notes.Add(note);
                }
            }
            // The result of LazyLoadBlockParams is ignored, so 0 is returned even when the block
            // has no param links.
            LazyLoadBlockParams(ref dbBlock);
            return 0;
        }

        /// <summary>
        /// 加载文件模块
        /// </summary>
        /// <param name="dbFile"></param>
        /// <returns></returns>
        public int LazyLoadBlocks(DBFile dbFile)
        {
            // The file's block links are read in ascending index order.
            List<FileBlockLinkEntity> fileBlockLinks = (from link 
                    in _entities.FileBlockLinkEntities where link.file_id == dbFile.FileId 
                    orderby link.index select link).ToList();

            if (!fileBlockLinks.Any()) return -1;

            List<DBBlock> linkBlocks = new List<DBBlock>();
            foreach (FileBlockLinkEntity fileBlockLink in fileBlockLinks)
            {
                // The block comes from Blocks by id, so the file holds the same instance as
                // Blocks, and that instance's Index is set from this file's link.
                DBBlock dbBlock = FindBlock(fileBlockLink.Block.id);
                if (dbBlock == null) continue;
                dbBlock.Index = fileBlockLink.index;
                linkBlocks.Add(dbBlock);
            }

            // The file is cleared only after at least one link exists; if no linked block is found
            // in Blocks, the file ends up empty.
            dbFile.Clear();
            // Blocks are re-sorted by the Index just assigned before being added to the file.
            foreach (DBBlock b in linkBlocks.OrderBy(x => x.Index))
            {
                dbFile.AddBlock(b);
            }
            return 0;
            
        }


        /// <summary>
        /// 加载所有文件数据
        /// </summary>
        /// <returns></returns>
        public int LoadFiles()
        {
            List<FileEntity> files = _entities.FileEntities.AsNoTracking().ToList();
            // An empty table returns -1 before Files is cleared.
            if (files.FirstOrDefault() == null) return -1;
            Files.Clear();

            foreach (FileEntity fileEntity in files)
            {
                if (fileEntity == null) continue;
                DBFile dbFile = DbDataConvert.Convert(fileEntity);
                if (fileEntity.NoteFiles != null && fileEntity.NoteFiles.Count > 0)
                {
                    foreach (NoteFileEntity noteFile in fileEntity.NoteFiles)
                    {
                        DBNote note = DbDataConvert.Convert(noteFile);
                        if (note == null) continue;
                        dbFile.Notes.Add(note);
                    }
                }
                // Each file's blocks are taken from Blocks, so blocks must already be loaded; the
                // file is added even when it has no block links.
                LazyLoadBlocks(dbFile);
                Files.Add(dbFile);
            }
            return 0;
        }


        /// <summary>
        /// 获取指定文件数据
        /// </summary>
        /// <param name="dbFile"></param>
        public void LazyLoadFile(DBFile dbFile)
        {
            if (dbFile == null) return;
            // The file is matched on Id, not on file_id.
            FileEntity file = _entities.FileEntities.FirstOrDefault(x => x.id == dbFile.Id);
            if (file == null) return;

            // A fresh file object is built with notes and blocks, then copied into the caller's
            // object, so existing references to dbFile see the new data.
            DBFile lazyFile = DbDataConvert.Convert(file);
            if (file.NoteFiles != null && file.NoteFiles.Count > 0)
            {
                foreach (NoteFileEntity noteFile in file.NoteFiles)
                {
                    DBNote note = DbDataConvert.Convert(noteFile);
                    if (note == null) continue;
                    lazyFile.Notes.Add(note);
                }
            }
            LazyLoadBlocks(lazyFile);
            dbFile.CopyFile(lazyFile);
        }


        /// <summary>
        /// 加载产品文件列表
        /// </summary>
        /// <param name="dbProduct"></param>
        /// <returns></returns>
        public int LoadFiles(DBProduct dbProduct)
        {
            // Links are sorted by index, so product files are added in their stored order.
            var files = from c in _entities.ProductFileLinkEntities where c.product_id == dbProduct.ProductId orderby c.index select c.file_id;
            if (!files.Any()) return -1;

            List<FileEntity> productFiles = new List<FileEntity>();

            // Each linked file id costs a separate lookup, and ids with no FileEntity row are
            // dropped.
            foreach (int fileId in files)
            {
                var p = _entities.FileEntities.FirstOrDefault(x => x.file_id == fileId);
                if (p == null) continue;
                productFiles.Add(p);
            }
            if (!productFiles.Any()) return -1;

            foreach (FileEntity file in productFiles)
            {
                if (file == null) continue;
                DBFile dbFile = DbDataConvert.Convert(file);
                if (dbFile == null) continue;
                // The product index comes from a separate link lookup per file; if no link is
                // found, ProductIndex keeps whatever value the conversion gave it.
                ProductFileLinkEntity fileLinkEntity = DBLinkService.GetProductFileLinkEntity(dbProduct.ProductId, file.file_id);
                if (fileLinkEntity != null) dbFile.ProductIndex = fileLinkEntity.index;

                if (file.NoteFiles != null && file.NoteFiles.Count > 0)
                {
                    foreach (NoteFileEntity noteFile in file.NoteFiles)
                    {
                        DBNote note = DbDataConvert.Convert(noteFile);
                        if (note == null) continue;
                        dbFile.Notes.Add(note);
                    }
                }
                LazyLoadBlocks(dbFile);
                // The product's files are not cleared first, so calling this again adds the same
                // files a second time.
                dbProduct.AddFile(dbFile);
            }

            return 0;
        }

        /// <summary>
        /// 懒加载产品文件列表
        /// </summary>
        /// <param name="dbProduct"></param>
        /// <returns></returns>
        public int LazyLoadProductFiles(ref DBProduct dbProduct)
        {
            int productId = dbProduct.ProductId;
            // The product's files are cleared before the link check, so a product with no links
            // ends up empty when -1 is returned.
            dbProduct.ClearFiles();
            var files = from c in _entities.ProductFileLinkEntities where c.product_id == productId select c;
            if (files.FirstOrDefault() == null) return -1;
            // Links are not ordered here; each file carries its link index in ProductIndex
            // instead.
            foreach (ProductFileLinkEntity link in files)
            {
                if (link == null || link.File == null) continue;
                // Files are looked up by their Id through FindLazyLoadFile, and links whose file
                // is not found there are skipped.
                DBFile dbFile = FindLazyLoadFile(link.File.id);
                if (dbFile == null) continue;
                dbFile.ProductIndex = link.index;
                dbProduct.AddFile(dbFile);
            }

            return 0;
        }

        /// <summary>
        /// 加载原始块文件夹
        /// </summary>
        /// <returns></returns>
        public int LoadBlockFolders()
        {
            List<BlockFolderEntity> files = _entities.BlockFolderEntities.ToList();
            // An empty folder table returns DB_OBJECT_NOEXIST and keeps the current BlockFolders.
            if (!files.Any()) return DBErrorCode.DB_OBJECT_NOEXIST;
            BlockFolders.Clear();
            foreach (BlockFolderEntity file in files)
            {
                DBFolder dbFolder = DbDataConvert.Convert(file);
                BlockFolders.Add(dbFolder);
            }
            return DBErrorCode.DB_SUCCESSFULLY;
        }


        /// <summary>
        /// 获取文件父级
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public DBFolder GetParentFolderByFile(int fileId)
        {
            // The link rows are cached on first use; if the table is empty, the cache stays empty
            // and is queried again on every call.
            if (!_fileFolderLinkEntities.Any())
            {
                _fileFolderLinkEntities = _entities.FileFolderLinkEntities.ToList();
            }

            FileFolderLinkEntity entityFileFolderLink = _fileFolderLinkEntities.FirstOrDefault(x => x.file_id == fileId);
            if (entityFileFolderLink == null)
                return null;
            // The folder is resolved from FileFolders, so the result is null until LoadFileFolders
            // has filled it.
            DBFolder dbFolder = FileFolders.FirstOrDefault(x => x.Id == entityFileFolderLink.folder_id);
            return dbFolder;
        }
        /// <summary>
        /// 加载文件文件夹
        /// </summary>
        /// <returns></returns>
        public int LoadFileFolders()
        {
            List<FileFolderEntity> files = _entities.FileFolderEntities.ToList();
            // As with block folders, an empty table returns DB_OBJECT_NOEXIST without clearing
            // FileFolders.
            if (!files.Any()) return DBErrorCode.DB_OBJECT_NOEXIST;
            FileFolders.Clear();
            foreach (FileFolderEntity file in files)
            {
                DBFolder dbFolder = DbDataConvert.Convert(file);
                FileFolders.Add(dbFolder);
            }
            return DBErrorCode.DB_SUCCESSFULLY;
        }
    }
}
