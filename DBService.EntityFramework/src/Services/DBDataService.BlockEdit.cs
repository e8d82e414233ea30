/*
 * Block editing for DBDataService, against the Entity Framework context _entities: deleting a
 * block with its dependent rows, updating a block and its notes, reordering blocks within files,
 * and adding params under a block. The database is keyed two ways: the business id column id and
 * the store key block_id. DeleteBlock and AddParam look blocks up by id, while UpdateBlock,
 * UpdateBlocksIndexProperty and the link tables use block_id. Each public method returns a
 * DBErrorCode value and turns any exception into a log entry plus DB_UNKNON_EXCEPTION. The cached
 * collections Blocks, Files and Params are changed only after the related SaveChanges calls have
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DBService.Common;
using DBService.DBData;
using DBService.Entities;
using DotNet.Log4Net.LogBuilder;

namespace DBService.Services
{
    /// <summary>
    /// DataBase operation service.Handle add/update/delete data on database.
    /// Also all actions should be handled in Model, View(DB) only provides data.
    /// </summary>
    public partial class DBDataService : DBCoreData
    {
        /// <summary>
        /// delete a block data in DB.Because data delete action has fixed orders.
        /// It need use first-in-first-out data.
        /// </summary>
        /// <paparm name="blockid">delete basing condition</paparm>
        /// <returns></returns>
        public int DeleteBlock(int blockid)
        {
            // The block is found by its business id, and the block_id of the entity found here is
            // then the key for every dependent table below.
            int result;
            try
            {
                var deleteEntity = from c in _entities.BlockEntities
                                   where c.id == blockid
                                   select c;
                // Any separates the not-found case, which gives DB_OBJECT_NOEXIST, from a null
                // entity coming back from FirstOrDefault, which gives DB_OBJECT_INVALID.
                if (!deleteEntity.Any()) { return DBErrorCode.DB_OBJECT_NOEXIST; }
                var blockEntity = deleteEntity.FirstOrDefault();
                if (blockEntity == null) { return DBErrorCode.DB_OBJECT_INVALID; }
                //Delecte BlockEntitys
                var deleteEntity2 = deleteEntity.FirstOrDefault();
                if (deleteEntity2 == null) { return DBErrorCode.DB_OBJECT_INVALID; }
                //step 4-2-2: delete block_param_link
                var deleteEntity3 = from c in _entities.BlockParamLinkEntities
                                    where c.block_id == blockEntity.block_id
                                    select c;
                //step 4-2-6: delete cps ui conflig data (block_param_link) related data
                DeleteUsedBlockCpsUiData(blockEntity.block_id);

                // DeleteUsedBlockCpsUiData has already run just above. It must come before this
                // loop, because it finds the UI group links through the block's BlockParamLinks,
                // and once this loop has removed those links it would find no param ids.
                if (deleteEntity3.FirstOrDefault() != null)
                {
                    // ToList takes a snapshot so that removing and saving inside the loop does not
                    // change the query being walked. A save that fails for one link is logged and
                    // the loop carries on, and DeleteParam is still called for that link's param.
                    foreach (var entity in deleteEntity3.ToList())
                    {
                        try
                        {
                            _entities.BlockParamLinkEntities.Remove(entity);
                            _entities.SaveChanges();
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(string.Format("Error:\n{0}", ex));
                            new ArgumentException("[Error]Delete BlockParamLink exception: " + ex.Message);
                        }

                        // Each linked param is deleted after its link row has been removed and
                        // saved.
                        DeleteParam(entity.param_id);
                    }

                }
                //step 4-2-3: delete note_block
                var deleteEntity4 = from c in _entities.NoteBlockEntities
                                    where c.block_id == blockEntity.block_id
                                    select c;
                if (deleteEntity4.FirstOrDefault() != null)
                {
                    // These note link removals are only staged here. They are committed together
                    // with the block removal by the SaveChanges after the block is removed.
                    foreach (var entity in deleteEntity4)
                    {
                        _entities.NoteBlockEntities.Remove(entity);
                    }

                }
                //step 4-2-4: delete block_folder_link
                var deleteEntity5 = from c in _entities.BlockFolderLinkEntities
                                    where c.block_id == blockEntity.block_id
                                    select c;
                if (deleteEntity5.FirstOrDefault() != null)
                {
                    // The folder link removals are staged the same way and committed with the
                    // block.
                    foreach (var entity in deleteEntity5)
                    {
                        _entities.BlockFolderLinkEntities.Remove(entity);
                    }

                }

                var deleteEntity6 = from c in _entities.FileBlockLinkEntities
                                    where c.block_id == blockEntity.block_id
                                    select c;
                if (deleteEntity6.FirstOrDefault() != null)
                {
                    // The file link removals are also staged and go out with the final save.
                    foreach (var entity in deleteEntity6)
                    {
                        _entities.FileBlockLinkEntities.Remove(entity);
                    }
                }

                // The four navigation collections on the block entity are cleared before the block
                // itself is marked for removal.
                deleteEntity2.BlockParamLinks.Clear();
                deleteEntity2.NoteBlocks.Clear();
                deleteEntity2.BlockFolderLinks.Clear();
                deleteEntity2.FileBlockLinks.Clear();

                _entities.BlockEntities.Remove(deleteEntity2);
                // This single save commits the note, folder and file link removals together with
                // the block row. The UI config rows and param links were already saved earlier.
                _entities.SaveChanges();

                // The cached Files are matched by the business id blockid, but the cached Blocks
                // are matched by block_id. Both are touched only after the save has succeeded.
                var file = Files.FirstOrDefault(f => f.BlockIds.Contains(blockid));
                if (file != null)
                    file.RemoveBlock(blockid);

                var temp = Blocks.FirstOrDefault(b => b.BlockId == blockEntity.block_id);
                if (temp != null)
                    Blocks.Remove(temp);

                result = DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                // If a later step throws, the work already saved (UI links, param links, deleted
                // params) stays committed.
                Logger.Error(string.Format("Error:\n{0}", ex));
                result = DBErrorCode.DB_UNKNON_EXCEPTION;

                new ArgumentException("[Error]Delete Block exception: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// delete param/block CPS UI config data(UiGroupParamLinkEntity)
        /// </summary>
        /// <param name="blockId"></param>
        internal void DeleteUsedBlockCpsUiData(int blockId)
        {
            // A block_id with no matching block makes the method return without any database
            // change.
            var temp = _entities.BlockEntities.FirstOrDefault(x => x.block_id == blockId);
            if (temp == null) return;

            var blockParamLinks = temp.BlockParamLinks;
            // The param ids come from the block's param links. If the list is empty, no UI group
            // link matches, and SaveChanges runs with nothing removed.
            var paramIds = blockParamLinks.Select(x => x.param_id).ToList();

            var uiLinks = _entities.UiGroupParamLinkEntities.Where(x => paramIds.Contains(x.ParamId));
            foreach (var ui in uiLinks)
            {
                _entities.UiGroupParamLinkEntities.Remove(ui);
            }
            _entities.SaveChanges();
        }

        /// <summary>
        /// Update a block data of DB.
        /// It can update all block data include change fk data(param and note) data.
        /// </summary>
        /// <paparm name="dbBlock"></paparm>
        /// <returns></returns>
        public int UpdateBlock(DBBlock dbBlock)
        {
            int result;
            try
            {
                // The block is found by block_id, unlike DeleteBlock, which uses the business id.
                var blockUpdate = from c in _entities.BlockEntities
                                  where c.block_id == dbBlock.BlockId
                                  select c;
                if (!blockUpdate.Any())
                {
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                }

                // The update is refused if the incoming business id already belongs to a different
                // block. Example: dbBlock has Id 7 and BlockId 3, and the block with block_id 5
                // has id 7, so DB_OBJECT_EXIST is returned.
                var tempbb = from c in _entities.BlockEntities
                             where c.id == dbBlock.Id && c.block_id != dbBlock.BlockId
                             select c;
                if (tempbb.Any())
                {
                    return DBErrorCode.DB_OBJECT_EXIST;
                }

                var blockEntity = blockUpdate.FirstOrDefault();
                if (blockEntity == null)
                    return DBErrorCode.DB_OBJECT_INVALID;
                // The values from dbBlock are copied onto the tracked entity. They are written out
                // by the SaveChanges that follows the note add and remove steps.
                DbDataConvert.Convert(dbBlock, blockEntity);

                var blockFolderLink = _entities.BlockFolderLinkEntities.FirstOrDefault(x => x.block_id == dbBlock.BlockId);
                // When the block has no folder link, the method returns -1, which is not one of
                // the DBErrorCode constants, and nothing has been saved at that point.
                if (blockFolderLink == null)
                    return -1;
                blockFolderLink.index = dbBlock.FolderIndex;

                // This snapshot of the existing note rows, taken before any change, is what tells
                // new notes apart from notes already linked.
                var noteBlocks = _entities.NoteBlockEntities.Where(c => c.block_id == blockEntity.block_id).ToList();

                //Update NoteBlocks
                //step4-3-7: update node data
                var newNotes = new List<NoteBlockEntity>();
                // Each incoming DBNote is turned into a NoteBlockEntity tied to this block, and
                // notes that convert to null are dropped.
                foreach (var noteInfo in dbBlock.Notes)
                {
                    //DBNote
                    NoteBlockEntity noteEntity = DbDataConvert.ConvertToNoteBlock(noteInfo, dbBlock.BlockId);
                    if (noteEntity == null) continue;
                    newNotes.Add(noteEntity);
                }
                //for new relate notes
                foreach (NoteBlockEntity noteInfo in newNotes)
                {
                    var noteEntity = noteInfo;
                    if (noteEntity == null) continue;
                    // Only note_ids not yet linked are added through the navigation collection.
                    // Example: existing notes {1,2} and incoming notes {2,3} mean only note 3 is
                    // added.
                    if (noteBlocks.Select(x => x.note_id).Contains(noteEntity.note_id))
                    {
                        continue;
                    }
                    blockEntity.NoteBlocks.Add(noteEntity);
                }

                //for deleted relate notes
                var copyList = new List<NoteBlockEntity>(blockEntity.NoteBlocks.ToList());
                foreach (var noteBlockBase in copyList)
                {
                    if (newNotes.Select(x => x.note_id).Contains(noteBlockBase.note_id))
                    {
                        continue;
                    }
                    _entities.NoteBlockEntities.Remove(
                        blockEntity.NoteBlocks.FirstOrDefault(x => x.note_id == noteBlockBase.note_id)
                        );
                }
                // This save commits the block field changes, the folder index, and the note
                // additions and removals.
                _entities.SaveChanges();

                //for checking the note changed
                var blockNoteEntitys = from c in _entities.NoteBlockEntities
                                       where c.block_id == blockEntity.block_id
                                       select c;
                // After the save, the note rows are queried again and each one is paired with its
                // incoming note by note_id. Rows that have no incoming note are left alone.
                foreach (var entity in blockNoteEntitys)
                {
                    var noteEntity = newNotes.FirstOrDefault(x => x.note_id == entity.note_id);
                    if (noteEntity == null) continue;
                    // CheckBlockNoteChanged returns true only when all four fields already match.
                    // So rows that are identical are skipped, and only rows that differ receive
                    // the incoming values.
                    bool changed = CheckBlockNoteChanged(noteEntity, entity);
                    if (changed) continue;
                    entity.block_id = noteEntity.block_id;
                    entity.name = noteEntity.name;
                    entity.time = noteEntity.time;
                    entity.detail_content = noteEntity.detail_content;
                }
                _entities.SaveChanges();

                //MainWindow UI update.Because the UI cached in ViewData.
                //Update the view all 

                var viewBlock = Blocks.FirstOrDefault(x => x.BlockId == dbBlock.BlockId);
                if (viewBlock != null)
                {
                    // The cached view block takes a copy of dbBlock only after both saves have
                    // gone through.
                    viewBlock.CopyBlock(dbBlock);
                }

                result = DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Error:\n{0}", ex));
                result = DBErrorCode.DB_UNKNON_EXCEPTION;
                new ArgumentException("[Error]UpdateBlock exception: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// For each block, the new index is written to its file link row. Any lookup failure
        /// returns at once, so the final SaveChanges is skipped even though index changes for
        /// earlier blocks are staged and UpdateBlockInFile may already have run for them.
        /// </summary>
        public int UpdateBlocksIndexProperty(List<DBBlock> dbBlocks)
        {
            try
            {
                foreach (var dbBlock in dbBlocks)
                {
                    if (dbBlock == null)
                        continue;
                    var param_id = dbBlock.BlockId;
                    var dataUpdate = from c in _entities.BlockEntities
                                     where c.block_id == param_id
                                     select c;

                    if (!dataUpdate.Any())
                        return DBErrorCode.DB_OBJECT_NOEXIST;
                    var blockEntity = dataUpdate.FirstOrDefault();
                    if (blockEntity == null)
                        return DBErrorCode.DB_OBJECT_INVALID;

                    var entity = _entities.FileBlockLinkEntities.FirstOrDefault(x => x.block_id == dbBlock.BlockId);
                    if (entity == null)
                        return DBErrorCode.DB_UNKNON_EXCEPTION;
                    // If the index has not changed, the block is skipped, so neither the cache nor
                    // UpdateBlockInFile is touched for it.
                    if (entity.index == dbBlock.Index)
                        continue;
                    entity.index = dbBlock.Index;

                    var temp = Blocks.FirstOrDefault(b => b.BlockId == dbBlock.BlockId);
                    if (temp != null)
                    {
                        temp.CopyBlock(dbBlock);
                    }

                    // The file id is read through the link's File navigation, and it stays 0 when
                    // no linked file is found.
                    var blk = _entities.FileBlockLinkEntities.Where(c => c.block_id == dbBlock.BlockId);
                    var linkEntityTemp = blk.Select(c => c.File).FirstOrDefault();
                    var fileId = 0;
                    if (linkEntityTemp != null)
                        fileId = linkEntityTemp.file_id;
                    UpdateBlockInFile(dbBlock, fileId); //Update File Block Index work
                }
                // One save commits the index changes of every block that was processed.
                _entities.SaveChanges();
                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Error:\n{0}", ex));
                new ArgumentException("[Error]UpdateBlock Index exception: " + ex.Message);
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
        }

        /// <summary>
        /// Returns true only when block_id, name, time and detail_content are all equal. The first
        /// field that differs makes it return false.
        /// </summary>
        private bool CheckBlockNoteChanged(NoteBlockEntity local, NoteBlockEntity entity)
        {
            if (local.block_id != entity.block_id) return false;
            if (local.name != entity.name) return false;
            if (local.time != entity.time) return false;
            if (local.detail_content != entity.detail_content) return false;
            return true;
        }

        /// <summary>
        /// Add a new param with block id to DB.It is different with add member param.
        /// In here,it will link block and param together.
        /// </summary>
        /// <paparm name="blockid"></paparm>
        /// <paparm name="newParam"></paparm>
        /// <returns></returns>
        public int AddParam(int blockid, DBParam newParam)
        {
            // The blockid argument is matched against the block's business id. The new param's
            // business id must be unused and non-zero, and existence is checked before zero.
            int result;
            try
            {
                var tempb = from c in _entities.BlockEntities
                            where c.id == blockid
                            select c;
                if (!tempb.Any()) { return DBErrorCode.DB_OBJECT_NOEXIST; }

                var blockEntity = tempb.FirstOrDefault();
                if (blockEntity == null) { return DBErrorCode.DB_OBJECT_INVALID; }

                var temp = from c in _entities.ParamEntities
                           where c.id == newParam.Id
                           select c;
                if (temp.Any()) { return DBErrorCode.DB_OBJECT_EXIST; }
                if (newParam.Id == 0) { return DBErrorCode.DB_BUSSINESSID_ISZERO; }

                var param = DbDataConvert.Convert(newParam, null);
                if (param == null) { return DBErrorCode.DB_OBJECT_INVALID; }

                _entities.ParamEntities.Add(param);
                // The param is saved first so that the generated param_id can be written back onto
                // newParam before the ranges, notes, member params and block link are added.
                _entities.SaveChanges();
                newParam.ParamId = param.param_id;

                AddRanges(newParam); // Add range info into DB

                foreach (var note in newParam.Notes)
                {
                    DBLinkService.AddParamNote(newParam.Id, note);
                }

                // The result codes from AddMemberParam and AddChildMemberLink are not checked, so
                // a member link is still created when adding the member param fails, for example
                // because it already exists.
                foreach (var memParam in newParam.ChildMembers)
                {
                    var memberid = AddMemberParam(memParam);
                    var memberlinkid = DBLinkService.AddChildMemberLink(newParam.Id, memParam);
                }

                // The block link uses block_id, while the block was looked up above by its
                // business id.
                DBLinkService.AddBlockParamLink(blockEntity.block_id, newParam);


                // One copy of the param is added to Params and to the cached block, and only after
                // every database step has returned.
                DBParam addParam = new DBParam(newParam);
                Params.Add(addParam); // UI need
                //MainWindow UI update.Because the UI cached in ViewData.
                //Update the view all 
                var viewBlock = Blocks.FirstOrDefault(x => x.BlockId == blockEntity.block_id);
                if (viewBlock != null)
                    viewBlock.AddParam(addParam); 
                result = DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Error:\n{0}", ex));
                result = DBErrorCode.DB_UNKNON_EXCEPTION;
                new ArgumentException("[Error]AddBlock exception: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// name exceptions and duplicated member ParamEntitys, which are just members, not add to Params collection
        /// </summary>
        /// <paparm name="newMemberParam"></paparm>
        /// <returns></returns>
        public int AddMemberParam(DBParam newMemberParam)
        {
            // Follows the same checks and save as AddParam, but with no block link and no entry in
            // Params. The existence check comes before the zero-id check, so id 0 gives
            // DB_OBJECT_EXIST if a param with id 0 is already stored.
            try
            {
                //step 1: check database is exist to add 
                var tempb = from c in _entities.ParamEntities
                            where c.id == newMemberParam.Id
                            select c;
                if (tempb.Any())
                    return DBErrorCode.DB_OBJECT_EXIST;

                //check jobID is zero
                if (newMemberParam.Id == 0)
                    return DBErrorCode.DB_BUSSINESSID_ISZERO;

                var entity = DbDataConvert.Convert(newMemberParam, null);
                if (entity == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                _entities.ParamEntities.Add(entity);
                _entities.SaveChanges();
                // The generated key is written onto the caller's object before AddRanges runs.
                newMemberParam.ParamId = entity.param_id;

                AddRanges(newMemberParam);    // Add range info into DB

                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Error:\n{0}", ex));
                new ArgumentException("[Error]AddMemberParam exception: " + ex.Message);
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
        }
    }
}
