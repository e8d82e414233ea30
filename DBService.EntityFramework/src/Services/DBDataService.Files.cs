/*
 * Keeps the database and the in-memory Files, Blocks and Products collections in step when files,
 * parameter notes and products change. File methods write through the entity context first and
 * then update the cached DBFile objects. Parameter changes are copied into the cached block, and
 * then into the cached file that holds that block. Product methods pass the call to the product
 * operator and then copy its product list into Products. Most public methods catch exceptions, log
 * them and return a DBErrorCode value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using DBService.DBData;
using DBService.Entities;
using DBService.Common;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using DBService.Services.ServiceInterface;
using DBService.Services.ServiceInterface.ProductServices;
using DBService.Services.ServiceInterface.ParamServices;

namespace DBService.Services
{
    public partial class DBDataService : DBCoreData
    {
        /// <summary>
        /// Makes the stored notes of a parameter match dbParam.Notes by note_id. New notes are
        /// added, notes missing from dbParam are removed, and notes present on both sides are
        /// updated. For example, stored notes {1,2} and local notes {2,3} give: note 3 added, note
        /// 1 removed, and note 2 overwritten if any of its fields differ.
        /// </summary>
        private void UpdateParamNotes(DBParam dbParam, ParamEntity paramEntity)
        {
            // find exist paramNoteEntity and local paramNote not exist, then need remove
            List<NoteParamEntity> paramNotesDB = _entities.NoteParamEntities.Where(c => c.param_id == paramEntity.param_id).ToList();

            // find no exist paramNoteEntity and local paramNote exist, then need add
            List<NoteParamEntity> paramNotes1 = new List<NoteParamEntity>();
            // Notes that the converter returns as null are dropped, so they count as absent and
            // their stored rows are removed further down.
            foreach (DBNote note in dbParam.Notes)
            {
                NoteParamEntity noteParamEntity = DbDataConvert.ConvertToNoteParam(note, dbParam.ParamId);

                if (noteParamEntity == null)
                    continue;

                paramNotes1.Add(noteParamEntity);
            }
            foreach (NoteParamEntity newNoteParamEntity in paramNotes1)
            {
                NoteParamEntity noteParamEntity = newNoteParamEntity;
                if (noteParamEntity == null)
                    continue;

                // Notes are matched on note_id alone, so a local note whose id is already stored
                // is not added again here; its fields are handled in the update pass.
                if (paramNotesDB.Select(x => x.note_id).Contains(noteParamEntity.note_id))
                {
                    continue;
                }
                else
                {
                    paramEntity.NoteParams.Add(noteParamEntity);
                }
            }

            // remove not exist note entity
            List<NoteParamEntity> paramNoteEntitiesTemp;
            // The loop runs over a snapshot, so changes to NoteParams while rows are removed do
            // not disturb the enumeration.
            paramNoteEntitiesTemp = new List<NoteParamEntity>(paramEntity.NoteParams.ToList());

            foreach (NoteParamEntity noteParamEntity in paramNoteEntitiesTemp)
            {
                if (paramNotes1.Select(x => x.note_id).Contains(noteParamEntity.note_id))
                    continue;

                // Only the first member of NoteParams with this note_id is removed on each pass.
                _entities.NoteParamEntities.Remove(paramEntity.NoteParams.FirstOrDefault(x => x.note_id == noteParamEntity.note_id));
            }

            // This save has to happen before the query below, because that query reads from the
            // database and must see the added rows and not the removed ones.
            _entities.SaveChanges();
            
            // update exist db notes
            IQueryable<NoteParamEntity> noteParamEntities = _entities.NoteParamEntities.Where(c => c.param_id == paramEntity.param_id);
            foreach (NoteParamEntity noteParamEntity in noteParamEntities)
            {
                NoteParamEntity noteParam = paramNotes1.FirstOrDefault(x => x.note_id == noteParamEntity.note_id);
                if (noteParam == null)
                    continue;

                // CheckParamNoteChanged returns true only when all four fields are equal, so a
                // true result means there is nothing to copy.
                bool isNotSame = CheckParamNoteChanged(noteParam, noteParamEntity);
                if (isNotSame)
                    continue;

                noteParamEntity.param_id = noteParam.param_id;
                noteParamEntity.name = noteParam.name;
                noteParamEntity.time = noteParam.time;
                noteParamEntity.detail_content = noteParam.detail_content;
            }
            _entities.SaveChanges();
        }


        /// <summary>
        /// Changes only the cached objects and saves nothing. The cached copy of the parameter in
        /// the block gets the new values, and then the block is copied into the cached file that
        /// links to it.
        /// </summary>
        private void UpdateParamInBlock(DBParam dbParam, int dbBlockId)
        {
            DBBlock dbBlock = Blocks.FirstOrDefault(x => x.BlockId == dbBlockId);

            if (dbBlock != null)
            {
                DBParam paramDB = dbBlock.Params.FirstOrDefault(x => x.ParamId == dbParam.ParamId);
                if (paramDB != null)
                    paramDB.CopyParam(dbParam);

                // update file version
                FileEntity fileEntity = _entities.FileBlockLinkEntities.Where(c => c.block_id == dbBlock.BlockId).Select(c => c.File).FirstOrDefault();

                // If no file link exists, 0 is passed on, and UpdateBlockInFile then changes a
                // cached file only if one has FileId 0.
                int fileId = 0;
                if (fileEntity != null)
                    fileId = fileEntity.file_id;

                UpdateBlockInFile(dbBlock, fileId);
            }
        }

        /// <summary>
        /// Replaces the cached copy of the block inside the cached file with the given block's
        /// values. Nothing happens if either the file or the block is not cached.
        /// </summary>
        private void UpdateBlockInFile(DBBlock dbBlock, int fileId)
        {
            // update block
            DBFile dbFile = Files.FirstOrDefault(x => x.FileId == fileId);
            if (dbFile != null)
            {
                DBBlock block = dbFile.Blocks.FirstOrDefault(x => x.BlockId == dbBlock.BlockId);

                if (block != null)
                    block.CopyBlock(dbBlock);
            }
        }

        /// <summary>
        /// Returns true when param_id, name, time and detail_content are all equal, and false as
        /// soon as one of them differs.
        /// </summary>
        private bool CheckParamNoteChanged(NoteParamEntity local, NoteParamEntity entity)
        {
            if (local.param_id != entity.param_id)
                return false;

            if (local.name != entity.name)
                return false;

            if (local.time != entity.time)
                return false;

            if (local.detail_content != entity.detail_content)
                return false;

            return true;
        }
        /// <summary>
        /// Returns true as soon as any of the five compared fields differs, and false only when all
        /// of them match.
        /// </summary>
        private bool CheckParamRangeChanged(DefaultRangeValueEntity local, DefaultRangeValueEntity entity)
        {
            if (local.param_id != entity.param_id)
                return true;

            if (local.language_type != entity.language_type)
                return true;

            if (local.range_value != entity.range_value)
                return true;

            if (local.prefix != entity.prefix)
                return true;

            if (local.different_version != entity.different_version)
                return true;

            return false;
        }


        #region DBFile Opertators
        /// <summary>
        /// Id is the business id that callers supply, and FileId is the database key. The database
        /// key is known only after SaveChanges, and it is written back into dbFile before dbFile
        /// itself goes into the Files cache.
        /// </summary>
        public int AddFile(DBFile dbFile)
        {
            try
            {
                // A business id of 0 is rejected, so 0 never names a stored file.
                if (dbFile.Id == 0)
                    return DBErrorCode.DB_BUSSINESSID_ISZERO;

                IQueryable<FileEntity> files = _entities.FileEntities.Where(c => c.id == dbFile.Id);

                // Business ids have to be unique, so a second file with the same Id is refused
                // before conversion.
                if (files.Any())
                    return DBErrorCode.DB_OBJECT_EXIST;

                FileEntity fileEntity = DbDataConvert.Convert(dbFile);
                // A null conversion result means the DBFile could not be mapped, and nothing is
                // written.
                if (fileEntity == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                _entities.FileEntities.Add(fileEntity);
                _entities.SaveChanges();

                dbFile.FileId = fileEntity.file_id;

                Files.Add(dbFile);

                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", ex));
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
        }
        /// <summary>
        /// Matches on the business Id, not on FileId, even though the parameter is named fileId.
        /// The caller gets a copy of the cached file, lazily loaded, and the cached instance is
        /// left unchanged. Returns null when no cached file has that Id.
        /// </summary>
        public DBFile FindLazyLoadFile(int fileId)
        {
            DBFile findFile = null;
            // find file
            foreach (DBFile file in Files)
            {
                if (file.Id == fileId)
                {
                    findFile = new DBFile();
                    findFile.CopyFile(file);
                    LazyLoadFile(findFile);
                    break;
                }
            }

            return findFile;
        }
        /// <summary>
        /// Looks up by the database key FileId and returns a copy, so edits to the result do not
        /// reach the cache until UpdateFile is called.
        /// </summary>
        public DBFile FindFile(int fileId)
        {
            DBFile findFile = Files.FirstOrDefault(x => x.FileId == fileId);

            if (findFile == null)
                return null;

            DBFile dbFile = new DBFile();

            dbFile.CopyFile(findFile);
            return dbFile;
        }
        /// <summary>
        /// Deletes by business id. Rows in the four link tables that point to the file are marked
        /// for removal, and so is the file. A single SaveChanges then writes all of these deletions
        /// together.
        /// </summary>
        public int DeleteFile(int bussinessId)
        {
            try
            {
                // query file
                IQueryable<FileEntity> files = _entities.FileEntities.Where(c => c.id == bussinessId);
                // Returns DB_OBJECT_NOEXIST when no file has this business id. The null check
                // below covers the file being gone by the time of the second query.
                if (!files.Any())
                    return DBErrorCode.DB_OBJECT_NOEXIST;

                FileEntity deleteFile = files.FirstOrDefault();
                if (deleteFile == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                // delete file block link
                IQueryable<FileBlockLinkEntity> FileBlockLinks = _entities.FileBlockLinkEntities.Where(c => c.file_id == deleteFile.file_id);
                if (FileBlockLinks.FirstOrDefault() != null)
                {
                    foreach (FileBlockLinkEntity fileBlockLinkEntity in FileBlockLinks)
                    {
                        _entities.FileBlockLinkEntities.Remove(fileBlockLinkEntity);
                    }
                }

                // delete file note link
                IQueryable<NoteFileEntity> NoteFiles = _entities.NoteFileEntities.Where(c => c.file_id == deleteFile.file_id);
                if (NoteFiles.FirstOrDefault() != null)
                {
                    foreach (NoteFileEntity noteFileEntity in NoteFiles)
                    {
                        _entities.NoteFileEntities.Remove(noteFileEntity);
                    }
                }

                // delete file folder link
                IQueryable<FileFolderLinkEntity> FileFolderLinks = _entities.FileFolderLinkEntities.Where(c => c.file_id == deleteFile.file_id);
                if (FileFolderLinks.FirstOrDefault() != null)
                {
                    foreach (FileFolderLinkEntity fileFolderLinkEntity in FileFolderLinks)
                    {
                        _entities.FileFolderLinkEntities.Remove(fileFolderLinkEntity);
                    }
                }

                // delete file product link
                IQueryable<ProductFileLinkEntity> ProductFileLinks = _entities.ProductFileLinkEntities.Where(c => c.file_id == deleteFile.file_id);
                if (ProductFileLinks.FirstOrDefault() != null)
                {
                    foreach (ProductFileLinkEntity productFileLinkEntity in ProductFileLinks)
                    {
                        _entities.ProductFileLinkEntities.Remove(productFileLinkEntity);
                    }
                }

                // The file's navigation collections are cleared after the link rows are marked
                // deleted, so the file entity no longer refers to them when it is removed.
                deleteFile.FileBlockLinks.Clear();
                deleteFile.NoteFiles.Clear();
                deleteFile.ProductFileLinks.Clear();
                deleteFile.FileFolderLinks.Clear();
                // delete file
                _entities.FileEntities.Remove(deleteFile);
                _entities.SaveChanges();

                // The cache entry is removed only after the save succeeds, so a failed delete
                // leaves Files unchanged.
                DBFile file = Files.FirstOrDefault(x => x.Id == bussinessId);
                if (file != null)
                    Files.Remove(file);

                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", ex));
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
        }
        /// <summary>
        /// Finds the stored file by its database key and then checks that the new business id is
        /// not taken by another file. Only then are the fields and the folder index overwritten and
        /// saved, and the cached copy refreshed.
        /// </summary>
        public int UpdateFile(DBFile file)
        {
            try
            {
                if (file.Id == 0)
                    return DBErrorCode.DB_BUSSINESSID_ISZERO;

                IQueryable<FileEntity> files = _entities.FileEntities.Where(c => c.file_id == file.FileId);

                if (!files.Any())
                    return DBErrorCode.DB_OBJECT_NOEXIST;

                FileEntity fileEntity = files.FirstOrDefault();
                if (fileEntity == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                IQueryable<FileEntity> query = _entities.FileEntities.Where(c => c.id == file.Id);

                FileEntity findFile = query.FirstOrDefault();
                // If a different file already has the requested business id, file.Id is set back
                // to the stored value and a conflict is reported. For example, file 5 with id 100
                // asks for id 200, file 8 holds 200, and the call returns DB_FIELD_CONLIFT with
                // file.Id back at 100.
                if (findFile != null && fileEntity != findFile)
                {
                    file.Id = fileEntity.id;
                    return DBErrorCode.DB_FIELD_CONLIFT;
                }


                // A file with no folder link fails here, before any field of the entity is changed.
                var FileFolderLink = _entities.FileFolderLinkEntities.FirstOrDefault(x => x.file_id == file.FileId);
                if (FileFolderLink == null)
                    return DBErrorCode.DB_FAILED;

                fileEntity.id = file.Id;
                fileEntity.name = file.Name;
                fileEntity.description = file.Description;
                fileEntity.cps_no_read_flag = file.CpsNoReadFlag;
                fileEntity.ap_no_read_flag = file.ApNoReadFlag;
                fileEntity.IsAttachMent = file.IsAttachment;
                fileEntity.file_type = file.FileType;
                fileEntity.fileexport_type = file.ExportFileType;
                fileEntity.visible = file.Visible;

                // The folder position is stored on the link row, not on the file, and only the
                // first link found for this file is updated.
                FileFolderLink.index = file.FolderIndex;

                _entities.SaveChanges();

                // Matches on FileId, so the cached entry is found even after a business Id change.
                DBFile dbFile = Files.FirstOrDefault(x => x.FileId == file.FileId);
                if (dbFile != null)
                    dbFile.CopyFile(file);

                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", ex));
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
        }
        #endregion


        #region DBProduct Opertators
        /// <summary>
        /// The add is done through the product operator. Its product list is then copied into
        /// Products whatever the result, and the operator's return code is passed back unchanged.
        /// </summary>
        public int AddProduct(DBProduct dbProduct)
        {
            IProductOperator ProductOp = ProductOperator.GetInstance();
            int iret = ProductOp.AddProduct(dbProduct);
            ObservableCollection<DBProduct> products = ProductOp.GetProducts();

            CollectionCopy.CopyObservableCollection<DBProduct>(products, Products);
            return iret;
        }
        /// <summary>
        /// Lookups go straight to the product operator and leave Products as it is.
        /// </summary>
        public DBProduct FindProduct(int productId)
        {
            IProductOperator ProductOp = ProductOperator.GetInstance();
            DBProduct product = ProductOp.FindProduct(productId);
            return product;
        }
        public DBProduct FindProductByFileId(int fileId)
        {
            IProductOperator ProductOp = ProductOperator.GetInstance();
            DBProduct product = ProductOp.FindProductByFileId(fileId);
            return product;
        }
        public DBProduct FindProductByBlockId(int blockId)
        {
            IProductOperator ProductOp = ProductOperator.GetInstance();
            DBProduct product = ProductOp.FindProductByBlockId(blockId);
            return product;
        }
        /// <summary>
        /// As with add, Products is copied again from the operator after the delete, even when the
        /// delete fails.
        /// </summary>
        public int DeleteProduct(int productId)
        {
            IProductOperator ProductOp = ProductOperator.GetInstance();
            int iret = ProductOp.DeleteProduct(productId);
            ObservableCollection<DBProduct> products = ProductOp.GetProducts();

            CollectionCopy.CopyObservableCollection<DBProduct>(products, Products);
            return iret;
        }
        /// <summary>
        /// The update goes through the product operator, and Products is then copied again from the
        /// operator's list.
        /// </summary>
        public int UpdateProduct(DBProduct dbProduct)
        {
            IProductOperator ProductOp = ProductOperator.GetInstance();

            int iret = ProductOp.UpdateProduct(dbProduct);
            ObservableCollection<DBProduct> products = ProductOp.GetProducts();

            CollectionCopy.CopyObservableCollection<DBProduct>(products, Products);

            return iret;
        }
        /// <summary>
        /// Renumbers the product's file links as 1, 2, 3 and so on, in the order of their current
        /// index, which closes any gaps. For example, indexes 3, 7 and 10 become 1, 2 and 3.
        /// </summary>
        public int UpdateFilesIndexProperty(int productId)
        {
            // The query is only built here. It runs when the loop starts, inside the try, so
            // database errors there are caught and logged.
            var queryFiles = _entities.ProductFileLinkEntities.Where(x => x.product_id == productId).OrderBy(x => x.index);

            try
            {
                int index = 1;
                foreach (var entity in queryFiles)
                {
                    entity.index = index++;
                }

                // Every link's new index is written in a single save. If the save fails, none of
                // the new indexes are stored.
                _entities.SaveChanges();

                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", ex));
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
        }
        #endregion
    }
}
