/*
 * Reads folder, file, block, note and parameter data from the Entity Framework context in
 * _entities, converts rows with DbDataConvert.Convert, and tracks the largest ids in use.
 * Child-file and child-block lookups load the link tables into _fileFolderLinkEntities and
 * _blockFolderLinkEntities on first use. They then match ids against the in-memory Files, Blocks
 * and BlockFolders collections, so those must be filled before the lookups can return anything.
 * The max-id methods compare ids found in data with the GlobalMaxId table, and UpdateMaxIdTable
 * writes a value back to that table with raw SQL. Results are DBErrorCode constants, -1/0, or null
 * for nothing found.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;

using DBService.Common;
using DBService.DBData;
using DBService.Entities;

namespace DBService.Services
{
    public partial class DBDataService : DBCoreData
    {
        #region UI Instance

        /// <summary>
        /// Load product folders.
        /// </summary>
        /// <returns></returns>
        public int LoadProductFolders()
        {
            // The query is deferred, so Any() and the later foreach each run their own query
            // against the database.
            var entities = this._entities.ProductFolderEntities.Select(c => c);
            if (!entities.Any())
            {
                // When the table has no rows, ProductFolders keeps its previous contents instead
                // of being emptied.
                return DBErrorCode.DB_OBJECT_NOEXIST;
            }

            // Clearing happens only after rows are known to exist, so a successful call replaces
            // the whole collection.
            this.ProductFolders.Clear();
            foreach (var entity in entities)
            {
                var folder = DBService.DBData.DbDataConvert.Convert(entity);
                this.ProductFolders.Add(folder);
            }

            return DBErrorCode.DB_SUCCESSFULLY;
        }

        /// <summary>
        /// Find a file by id.
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        private DBService.DBData.DBFile FindDBFile(int fileId)
        {
            // With no files loaded every lookup misses, and callers such as LoadChildFile then
            // skip that file.
            if (this.Files == null || this.Files.Count <= 0)
            {
                return null;
            }

            DBService.DBData.DBFile file = null;
            // Linear scan; if two files share a FileId, the first in Files wins.
            foreach (var f in this.Files)
            {
                if (f.FileId == fileId)
                {
                    file = f;
                    break;
                }
            }

            return file;
        }

        /// <summary>
        /// Load child files of a folder.
        /// </summary>
        /// <param name="parentFolder"></param>
        /// <returns></returns>
        public List<DBFile> LoadChildFile(DBFolder parentFolder)
        {
            // The link table is read in full once and kept; later calls filter the cached list, so
            // link rows added afterwards are not seen. An empty table leaves the cache empty, and
            // it is read again on every call.
            if (!this._fileFolderLinkEntities.Any())
            {
                this._fileFolderLinkEntities = new List<FileFolderLinkEntity>(this._entities.FileFolderLinkEntities.ToList());
            }

            // Filtering is done in memory on parentFolder.FolderId, so parentFolder must not be
            // null.
            var links = this._fileFolderLinkEntities.Where(fl => fl.folder_id == parentFolder.FolderId).ToList();

            // A folder with no links yields null, not an empty list.
            if (!links.Any())
            {
                return null;
            }

            var _files = new ObservableCollection<DBFile>();
            foreach (var fl in links)
            {
                // A null link or a link with no File aborts the whole call with null and drops
                // files already gathered. A file absent from Files is only skipped.
                if (fl == null) return null;
                var fileEntity = fl.File;
                if (fileEntity == null) return null;

                var dbFile = this.FindDBFile(fl.file_id);
                if (dbFile == null)
                    continue;

                _files.Add(dbFile);
            }

            // ProductType 3 sorts by Name and every other value by FolderIndex; OrderBy is stable,
            // so ties keep link order.
            switch (this.ProductType)
            {
                case 3:
                    return new List<DBFile>(_files.OrderBy(x => x.Name));
                default:
                    return new List<DBFile>(from x in _files orderby x.FolderIndex select x);
            }
        }

        /// <summary>
        /// Get root file folder of default file folder which created by SysSetup.
        /// </summary>
        /// <returns></returns>
        public DBService.DBData.DBFolder GetRootFileFolder()
        {
            // The root file folder is the row whose file_folder_id is 1.
            var rootFFEs = (from c in this._entities.FileFolderEntities where c.file_folder_id == 1 select c);
            if (!rootFFEs.Any()) return null;

            var rootFFE = rootFFEs.FirstOrDefault();
            if (rootFFE == null)
                return null;

            var rootFF = DBService.DBData.DbDataConvert.Convert(rootFFE);
            return rootFF;
        }

        /// <summary>
        /// Load child blocks of a folder.
        /// </summary>
        /// <param name="parentFolder"></param>
        /// <returns></returns>
        public List<DBBlock> LoadChildBlock(DBService.DBData.DBFolder parentFolder)
        {
            // Same one-time caching as the file links; this cache is shared with
            // GetParentFolderByBlock.
            if (!this._blockFolderLinkEntities.Any())
            {
                this._blockFolderLinkEntities = this._entities.BlockFolderLinkEntities.ToList().ToList();
            }

            var blockFolderLinks = this._blockFolderLinkEntities.Where(blm => blm.folder_id == parentFolder.FolderId).ToList();

            if (!blockFolderLinks.Any())
            {
                return null;
            }

            var _blocks = new ObservableCollection<DBBlock>();
            foreach (var blockFolderLinkEntity in blockFolderLinks)
            {
                if (blockFolderLinkEntity == null)
                {
                    return null;
                }

                var blockEntity = blockFolderLinkEntity.Block;
                if (blockEntity == null)
                {
                    return null;
                }

                // Blocks must already be loaded; unlike LoadChildFile, a block missing from Blocks
                // aborts with null.
                var tmpBlock = this.Blocks.FirstOrDefault(blo => blo.BlockId == blockFolderLinkEntity.block_id);
                if (tmpBlock == null)
                {
                    return null;
                }

                // update folder index.
                tmpBlock.FolderIndex = blockFolderLinkEntity.index;

                // The FolderIndex written above is set on the shared instance in Blocks, which
                // keeps the index of the last link processed; the list gets a new DBBlock filled
                // by CopyBlock instead of that instance.
                var block = new DBBlock();
                block.CopyBlock(tmpBlock);
                _blocks.Add(block);
            }

            // ProductType 3 sorts by AliasEn; otherwise by FolderIndex, just taken from each
            // link's index.
            switch (this.ProductType)
            {
                case 3:
                    return new List<DBBlock>(_blocks.OrderBy(x => x.AliasEn));
                default:
                    return new List<DBBlock>(_blocks.OrderBy(x => x.FolderIndex));
            }
        }

        /// <summary>
        /// Get parent folder by block id.
        /// </summary>
        /// <param name="blockId"></param>
        /// <returns></returns>
        public DBFolder GetParentFolderByBlock(int blockId)
        {
            if (!this._blockFolderLinkEntities.Any())
            {
                this._blockFolderLinkEntities = this._entities.BlockFolderLinkEntities.ToList().ToList();
            }

            // If a block is linked to several folders, the first cached link decides the result.
            var entityBlockFolderLink = this._blockFolderLinkEntities.FirstOrDefault(blp => blp.block_id == blockId);
            if (entityBlockFolderLink == null)
            {
                return null;
            }

            // The folder comes from the in-memory BlockFolders, so the result is null when that
            // collection lacks it, even if the link exists.
            var folder = this.BlockFolders.FirstOrDefault(blq => blq.FolderId == entityBlockFolderLink.folder_id);
            
            return folder;
        }

        /// <summary>
        /// Get root block folder of default block folder which created by SysSetup.
        /// </summary>
        /// <returns></returns>
        public DBService.DBData.DBFolder GetRootBlockFolder()
        {
            // The root block folder is identified by sub_folder 0 together with the name
            // RootBlockFolder.
            var rootBFEs = (from c in this._entities.BlockFolderEntities where c.sub_folder == 0 && c.name == "RootBlockFolder" select c);
            if (!rootBFEs.Any()) return null;

            var rootBFE = rootBFEs.FirstOrDefault();
            if (rootBFE == null)
                return null;

            var rootBF = DBService.DBData.DbDataConvert.Convert(rootBFE);
            return rootBF;
        }

        /// <summary>
        /// Load notes of a file.
        /// </summary>
        /// <param name="dbFile"></param>
        /// <returns></returns>
        public int LoadNotes(DBFile dbFile)
        {
            if (dbFile == null)
                return -1;

            // Selects the note ids linked to this file; the query runs when Any() and the foreach
            // enumerate it.
            var fileEntities =
                this._entities.NoteFileEntities.Where(c => c.file_id == dbFile.FileId).Select(c => c.note_id);

            if (!fileEntities.Any())
            {
                return -1;
            }


            var noteEntities = new List<NoteFileEntity>();
            foreach (var noteId in fileEntities)
            {
                // This lookup filters on note_id alone, so it returns the first row with that
                // note_id whatever its file_id.
                var noteEntity =
                    this._entities.NoteFileEntities.Where(x => x.note_id == noteId).FirstOrDefault();

                if (noteEntity == null)
                    continue;

                noteEntities.Add(noteEntity);
            }

            // Returning -1 here leaves the file's existing notes untouched; they are cleared only
            // when at least one note entity was found.
            if (!noteEntities.Any())
            {
                return -1;
            }

            // Rows whose conversion gives null are skipped, so the file may end with fewer notes
            // than were found.
            dbFile.ClearNotes();
            foreach (var entity in noteEntities)
            {
                if (entity == null)
                    continue;

                var note = DBService.DBData.DbDataConvert.Convert(entity);
                if (note == null)
                    continue;

                dbFile.AddNote(note);
            }

            // Success is 0 here rather than a DBErrorCode value.
            return 0;
        }

        /// <summary>
        /// Load notes of a block.
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <returns></returns>
        public int LoadNotes(DBBlock dbBlock)
        {
            if (dbBlock == null)
                return -1;

            // Same flow as the file overload, using NoteBlockEntities keyed by block_id.
            var fileEntities =
                this._entities.NoteBlockEntities.Where(c => c.block_id == dbBlock.BlockId).Select(c => c.note_id);

            if (!fileEntities.Any())
            {
                return -1;
            }

            var noteEntities = new List<NoteBlockEntity>();
            foreach (var noteId in fileEntities)
            {
                var noteEntity =
                    this._entities.NoteBlockEntities.Where(x => x.note_id == noteId).FirstOrDefault();

                if (noteEntity == null)
                    continue;

                noteEntities.Add(noteEntity);
            }

            if (!noteEntities.Any())
            {
                return -1;
            }

            dbBlock.ClearNotes();
            foreach (var entity in noteEntities)
            {
                if (entity == null)
                    continue;

                var note = DBService.DBData.DbDataConvert.Convert(entity);
                if (note == null)
                    continue;

                dbBlock.AddNote(note);
            }

            return 0;
        }
        #endregion UI Instance

        #region param
        /// <summary>
        /// Get a param by id.
        /// </summary>
        /// <param name="paramId"></param>
        /// <returns></returns>
        public DBParam GetDbParam(int paramId)
        {
            // Reads straight from the database by param_id and returns a newly converted object;
            // FindDbParam searches the in-memory Params instead.
            var paramEntity = this._entities.ParamEntities.FirstOrDefault(x => x.param_id == paramId);
            if (paramEntity == null)
                return null;

            return DBService.DBData.DbDataConvert.Convert(paramEntity);
        }

        /// <summary>
        /// Find param by id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DBParam FindDbParam(int id)
        {
            var param = this.Params.FirstOrDefault(x => x.Id == id);
            if (param == null) return null;
            // The caller gets a new DBParam built from the cached one, not the instance held in
            // Params.
            return new DBParam(param);
        }
        #endregion param

        #region get all id
        /// <summary>
        /// Get all parameter id in Param table.
        /// </summary>
        /// <returns>All id list.</returns>
        public List<int> GetParamsWithChildIdList()
        {
            // This selects the id column, not param_id, so the list holds id values.
            var result = this._entities.ParamEntities.Select(x => x.id);
            return result.ToList();
        }

        /// <summary>
        /// Get param max id from database.
        /// </summary>
        /// <returns></returns>
        public int GetParamMaxId()
        {
            // Starts at 0, so with no params the result is 0 unless the GlobalMaxId table holds
            // more.
            var tempMaxId = 0;
            var ids = this.GetParamsWithChildIdList();
            if (ids != null && ids.Any())
            {
                tempMaxId = ids.Max();
            }
            // Reads param_max_id from the first GlobalMaxId row; the nullable result is null when
            // there is no row or the column is empty.
            var tableMaxId = this._entities.GlobalMaxIdEntities.Select(x => x.param_max_id).FirstOrDefault();
            if (tableMaxId == null)
                return tempMaxId;
            else
            {
                // Takes the larger value: ids up to 42 with 40 stored gives 42; with 50 stored it
                // gives 50.
                return tempMaxId > tableMaxId ? tempMaxId : tableMaxId.Value;
            }
        }

        /// <summary>
        /// Get block max id from database.
        /// </summary>
        /// <returns></returns>
        public int GetBlockMaxId()
        {
            var tempMaxId = 0;

            #region Check id from user interface instance

            // An empty Blocks collection is filled by LazyLoadBlocks before ids are gathered.
            if (!this.Blocks.Any())
            {
                this.LazyLoadBlocks();
            }

            var blockIds = new List<int>();
            // Ids come from the in-memory blocks, so blocks not yet saved still count toward the
            // maximum.
            this.Blocks.ToList().ForEach(block => { blockIds.Add(block.BlockId); });

            if (blockIds.Any())
            {
                tempMaxId = blockIds.Max();
            }

            #endregion Check id from user interface instance

            // Same merge as GetParamMaxId, using block_max_id.
            var tableMaxId = this._entities.GlobalMaxIdEntities.Select(x => x.block_max_id).FirstOrDefault();
            if (tableMaxId == null)
                return tempMaxId;
            else
            {
                return tempMaxId > tableMaxId ? tempMaxId : tableMaxId.Value;
            }
        }

        /// <summary>
        /// Write a max id into the given column of the GlobalMaxId table.
        /// </summary>
        /// <param name="dataColoumName"></param>
        /// <param name="maxId"></param>
        /// <returns></returns>
        public int UpdateMaxIdTable(string dataColoumName, int maxId)
        {
            try
            {
                var execText = string.Empty;
                // The name is wrapped in brackets with each ] doubled, so it stays one identifier;
                // null becomes [].
                var columnName = "[" + (dataColoumName ?? string.Empty).Replace("]", "]]") + "]";
                var globalMaxIds = this._entities.GlobalMaxIdEntities.ToList();
                // With no row yet, a single row is inserted with only this column set.
                if (!globalMaxIds.Any())
                {
                    // The doubled braces leave {0} after Format, which ExecuteSqlCommand treats as
                    // a parameter; param_max_id gives insert into GlobalMaxId ([param_max_id])
                    // values ({0}).
                    execText = string.Format("insert into GlobalMaxId ({0}) values ({{0}})", columnName);
                    this._entities.Database.ExecuteSqlCommand(execText, maxId);
                    return DBErrorCode.DB_SUCCESSFULLY;
                }

                var globalMaxId = globalMaxIds.FirstOrDefault();
                if (globalMaxId == null)
                    return DBErrorCode.DB_NoData;

                // Only the first row, picked by its global_id, is updated.
                execText = string.Format("update GlobalMaxId set {0} = {{0}} where global_id = {{1}}", columnName);
                this._entities.Database.ExecuteSqlCommand(execText, maxId, globalMaxId.global_id);
                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception e)
            {
                // Any exception is logged and turned into DB_UNKNON_EXCEPTION, so callers must
                // check the returned code.
                DotNet.Log4Net.LogBuilder.Logger.Error(string.Format("Error:\n{0}", e));
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
        }

        #endregion get info
    }
}
