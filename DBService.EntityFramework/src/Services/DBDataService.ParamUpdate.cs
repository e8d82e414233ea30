/*
 * Applies edits of parameters, held as DBParam objects, to tracked Entity Framework rows of the
 * shared _entities context and to the in-memory Params list. UpdateParamsBasicProperty handles a
 * batch with one SaveChanges at the end, and calls DiscardParamsBasicProperty to reset tracked
 * edits when it stops early or fails. UpdateParam handles one param together with its child
 * members and default range values. The member sync and the range sync each call SaveChanges
 * themselves, which also writes whatever the caller already changed on the context. Each public
 * method returns a DBErrorCode value rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBService.DBData;
using DBService.Entities;
using System.Collections.ObjectModel;
using DBService.Common;
using DBService.CommonAttributes;
using System.Data;
using DotNet.Log4Net.LogBuilder;

namespace DBService.Services
{
    public partial class DBDataService : DBCoreData
    {
        /// <summary>
        /// Update param without members
        /// </summary>
        /// <param name="dbParams"></param>
        /// <returns></returns>
        public int UpdateParamsBasicProperty(List<DBParam> dbParams)
        {
            int errCode;
            try
            {
                // Params are handled in list order, and a null entry is skipped rather than
                // treated as an error.
                foreach (DBParam dbParam in dbParams)
                {
                    if (dbParam == null)
                        continue;

                    IQueryable<ParamEntity> query = _entities.ParamEntities.Where(c => c.param_id == dbParam.ParamId);
                    if (!query.Any())
                    {
                        // Returns at the first bad param, which skips SaveChanges, so conversions
                        // already made to earlier params are set back before returning, and no
                        // later save writes part of the batch.
                        DiscardParamsBasicProperty(dbParams);
                        return DBErrorCode.DB_OBJECT_NOEXIST;
                    }

                    // Any and then FirstOrDefault run two queries; the null check covers a row
                    // that is gone by the time the second one runs.
                    ParamEntity paramEntity = query.FirstOrDefault();
                    if (paramEntity == null)
                    {
                        DiscardParamsBasicProperty(dbParams);
                        return DBErrorCode.DB_OBJECT_INVALID;
                    }

                    // Copies the DBParam fields onto the tracked entity; nothing is written until
                    // the SaveChanges after the loop.
                    DbDataConvert.Convert(dbParam, paramEntity);

                    // Only the first link row of this param gets the new index; a param with no
                    // block link ends the batch with DB_UNKNON_EXCEPTION.
                    BlockParamLinkEntity blockParamLinkEntities = _entities.BlockParamLinkEntities.FirstOrDefault(x => x.param_id == dbParam.ParamId);
                    if (blockParamLinkEntities == null)
                    {
                        DiscardParamsBasicProperty(dbParams);
                        return DBErrorCode.DB_UNKNON_EXCEPTION;
                    }
                    blockParamLinkEntities.index = dbParam.Index;

                    //b. Update param in list for ui
                    DBParam temp = Params.FirstOrDefault(p => p.ParamId == dbParam.ParamId);
                    // The copy in Params is refreshed for the UI only when present; a param
                    // missing from Params is still saved.
                    if (temp != null)
                    {
                        temp.CopyParam(dbParam);
                    }

                    int blockId = 0;
                    // blockId stays 0 when the first link row has no Block, and UpdateParamInBlock
                    // is still called with that 0.
                    var block = _entities.BlockParamLinkEntities.Where(c => c.param_id == dbParam.ParamId).Select(c => c.Block).FirstOrDefault();
                    if (block != null)
                        blockId = block.block_id;

                    UpdateParamInBlock(dbParam, blockId);
                }

                // A single SaveChanges writes the changes of every param in the batch at once.
                _entities.SaveChanges();
                errCode = DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception e)
            {
                Logger.Error($"Error:\n{e}");
                errCode = DBErrorCode.DB_UNKNON_EXCEPTION;
                // Tracked edits of the whole list are reset, so the failed batch is not written by
                // a later SaveChanges on this context.
                DiscardParamsBasicProperty(dbParams);
                new ArgumentException("[Error]UpdateParam exception: " + e.Message);
            }

            return errCode;
        }

        /// <summary>
        /// Sets the modified param and block-link rows of these params back to their stored
        /// values, so edits of a failed update are not written by a later SaveChanges.
        /// </summary>
        private void DiscardParamsBasicProperty(List<DBParam> dbParams)
        {
            // A null list is treated as empty and null entries are ignored.
            var paramIds = (dbParams ?? new List<DBParam>()).Where(x => x != null).Select(x => x.ParamId).ToList();
            // Only Modified rows whose param_id is in the batch are reset; Added or Deleted
            // entries and rows of other params keep their pending changes. ToList snapshots the
            // entries before any values are changed.
            foreach (var entry in _entities.ChangeTracker.Entries<ParamEntity>().Where(x => x.State == System.Data.Entity.EntityState.Modified && paramIds.Contains(x.Entity.param_id)).ToList())
            {
                entry.CurrentValues.SetValues(entry.OriginalValues);
            }
            // Block-link rows are reset the same way, which undoes the index set on them by the
            // update methods.
            foreach (var entry in _entities.ChangeTracker.Entries<BlockParamLinkEntity>().Where(x => x.State == System.Data.Entity.EntityState.Modified && paramIds.Contains(x.Entity.param_id)).ToList())
            {
                entry.CurrentValues.SetValues(entry.OriginalValues);
            }
        }

        /// <summary>
        /// Update param by id
        /// </summary>
        /// <param name="dbParam"></param>
        /// <returns></returns>
        public int UpdateParam(DBParam dbParam)
        {
            int errCode;
            try
            {
                // Both early returns below happen before Convert, so the entity is still unchanged
                // and nothing needs resetting.
                IQueryable<ParamEntity> query = _entities.ParamEntities.Where(c => c.param_id == dbParam.ParamId);
                if (!query.Any())
                {
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                }

                ParamEntity paramEntity = query.FirstOrDefault();
                if (paramEntity == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                DbDataConvert.Convert(dbParam, paramEntity);

                // A missing block link returns -1 rather than a named DBErrorCode, after the
                // conversion just made is reset.
                BlockParamLinkEntity blockParamLinkEntities = _entities.BlockParamLinkEntities.FirstOrDefault(x => x.param_id == dbParam.ParamId);
                if (blockParamLinkEntities == null)
                {
                    DiscardParamsBasicProperty(new List<DBParam> { dbParam });
                    return -1;
                }
                blockParamLinkEntities.index = dbParam.Index;

                // Notes, members and default values run after Convert and the index change, and
                // the SaveChanges calls inside UpdateParamMembers and UpdateParamDefaultValues
                // write those pending edits along with their own.
                UpdateParamNotes(dbParam, paramEntity);

                // Exceptions of the member sync are rethrown and land in the catch below, which
                // returns DB_UNKNON_EXCEPTION.
                UpdateParamMembers(dbParam, paramEntity);

                UpdateParamDefaultValues(dbParam, paramEntity);
                
                
                //b. Update param in list for ui
                DBParam temp = Params.FirstOrDefault(p => p.ParamId == dbParam.ParamId);
                if (temp != null)
                {
                    temp.CopyParam(dbParam);
                }

                int blockId = 0;
                var block = _entities.BlockParamLinkEntities.Where(c => c.param_id == dbParam.ParamId).Select(c => c.Block).FirstOrDefault();
                if (block != null)
                    blockId = block.block_id;

                UpdateParamInBlock(dbParam, blockId);

                errCode = DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception e)
            {
                Logger.Error($"Error:\n{e}");
                errCode = DBErrorCode.DB_UNKNON_EXCEPTION;
                new ArgumentException("[Error]UpdateParam exception: " + e.Message);
            }

            return errCode;
        }

        /// <summary>
        /// Updates one child member: its row, its link to the parent given by paramParentId, its
        /// notes and its default ranges. UpdateParamMembers calls it for each existing child; the
        /// pending row change is written by the SaveChanges inside UpdateParamDefaultValues.
        /// </summary>
        public int UpdateMemberParam(int paramParentId, DBParam dbParam)
        {
            int errCode;
            try
            {
                IQueryable<ParamEntity> query = _entities.ParamEntities.Where(c => c.param_id == dbParam.ParamId);
                if (!query.Any())
                {
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                }

                ParamEntity paramEntity = query.FirstOrDefault();
                if (paramEntity == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                DbDataConvert.Convert(dbParam, paramEntity);
                DBLinkService.UpadateChildMemberLink(paramParentId, dbParam);

                UpdateParamNotes(dbParam, paramEntity);

                UpdateParamDefaultValues(dbParam, paramEntity);

                errCode = DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception e)
            {
                Logger.Error($"Error:\n{e}");
                errCode = DBErrorCode.DB_UNKNON_EXCEPTION;
                new ArgumentException("[Error]UpdateParam exception: " + e.Message);
            }

            return errCode;
        }

        #region Private functions

        /// <summary>
        /// Brings the stored child links of paramEntity in line with dbParam.ChildMembers: each
        /// member is updated or added, missing links are created and links to dropped members are
        /// removed. Every exception in here is passed on to the caller, so a sync that fails part
        /// way is reported as an error.
        /// </summary>
        private void UpdateParamMembers(DBParam dbParam, ParamEntity paramEntity)
        {
            try 
            {
                // Both queries are deferred, so each Contains or Select on them queries the
                // database at the time of use, not once here.
                IQueryable<ParamEntity> members = _entities.ParamParamLinkEntities.Where(c => c.param_parent_id == paramEntity.param_id).Select(c => c.ParamChild);//孩子
                IQueryable<int> localMembers = _entities.ParamEntities.Select(c => c.id);
                Dictionary<int, int> memberDic = new Dictionary<int, int>();
                List<ParamEntity> newParamsLocal = new List<ParamEntity>();

                foreach (DBParam paramLocal in dbParam.ChildMembers)
                {
                    // A child counts as existing when its Id is among the id values of
                    // ParamEntities; existing ones are updated with dbParam.Id as parent, the
                    // others are added.
                    int id = 0;
                    //member exist? true:update, false:add
                    if (localMembers.Contains(paramLocal.Id))
                        id = UpdateMemberParam(dbParam.Id, paramLocal);
                    else
                        id = AddMemberParam(paramLocal);

                    //Convert translateParam to paramEntity for comparing
                    ParamEntity entityTemp = DbDataConvert.Convert(paramLocal, null); //Convert child memebers to db entity, then add
                    // A child that Convert can't turn into an entity is left out of
                    // newParamsLocal, so it gets no new link and an old link to it is removed
                    // below.
                    if (entityTemp == null)
                        continue;

                    newParamsLocal.Add(entityTemp);
                    int hash = entityTemp.GetHashCode();
                    int paramHash = paramLocal.GetHashCode();
                    // memberDic maps the new entity's hash to its DBParam's hash so the next loop
                    // can find the DBParam again; Dictionary.Add throws on a repeated entity hash,
                    // and that exception reaches the caller.
                    memberDic.Add(hash, paramHash);
                }

                foreach (ParamEntity paramEntity2 in newParamsLocal)
                {
                    if (paramEntity2 == null)
                        continue;

                    if (members.Select(x => x.param_id).Contains(paramEntity2.param_id))
                    {
                        continue;
                    }

                    //2. Create new link
                    ParamParamLinkEntity paramParamLink = new ParamParamLinkEntity();
                    // Example: parent param_id 10 and a new child with param_id 42 give a link row
                    // 10 to 42, added through ParamParamLinkParents and inserted on the next
                    // SaveChanges.
                    paramParamLink.param_parent_id = paramEntity.param_id;
                    paramParamLink.param_child_id = paramEntity2.param_id;
                    // When no DBParam matches, the link keeps the default index and is_default of
                    // a new ParamParamLinkEntity.
                    int hashParam = FindValueHashDictionary(paramEntity2.GetHashCode(), memberDic);
                    DBParam translateParam = FindObjectFromHashCode(hashParam, dbParam.ChildMembers.ToList());
                    if (translateParam != null)
                    {
                        paramParamLink.index = translateParam.ParamMemberIndex;
                        paramParamLink.is_default = translateParam.ParamMemberIsDefault;
                    }

                    paramEntity.ParamParamLinkParents.Add(paramParamLink);
                }

                //deleted
                List<ParamEntity> oldParamsDb = new List<ParamEntity>(paramEntity.ParamParamLinkParents.Select(x => x.ParamChild));
                // A copy of the children is iterated because removing links inside the loop
                // changes the collection. Links created above point at children in newParamsLocal
                // and are kept.
                foreach (ParamEntity paramEntity2 in oldParamsDb)
                {
                    if (paramEntity2 == null)
                        continue;

                    if (newParamsLocal.Select(x => x.param_id).Contains(paramEntity2.param_id))
                    {
                        continue;
                    }

                    //3. Remove old link and member
                    ParamParamLinkEntity paramParamLink = paramEntity.ParamParamLinkParents.FirstOrDefault(x => x.param_child_id == paramEntity2.param_id);
                    // The link is removed and the child then deleted, so a member dropped from
                    // ChildMembers is deleted, not only unlinked.
                    if (paramParamLink == null)
                        continue;

                    int paramId = paramParamLink.param_child_id;
                    _entities.ParamParamLinkEntities.Remove(paramParamLink);

                    DeleteMemberParam(paramId);
                }
                
                _entities.SaveChanges();
            }
            catch (Exception)
            {
                throw;

            }
        }

        /// <summary>
        /// Returns the first key whose value equals value, in dictionary enumeration order, or 0
        /// when no pair matches.
        /// </summary>
        private int FindKeyHashDictionary(int value, Dictionary<int, int> sourceDictionary)
        {
            foreach (KeyValuePair<int,int> pair in sourceDictionary)
            {
                if (pair.Value == value)
                    return pair.Key;
            }

            return 0;
        }

        /// <summary>
        /// Scans every pair for key and returns its value, or 0 when the key is absent.
        /// </summary>
        private int FindValueHashDictionary(int key, Dictionary<int, int> sourceDictionary)
        {
            foreach (KeyValuePair<int, int> pair in sourceDictionary)
            {
                if (pair.Key == key)
                    return pair.Value;
            }

            return 0;
        }

        /// <summary>
        /// Appends to notExists each item of newLocalList whose hash code matches no item of
        /// entities; notExists is not cleared first.
        /// </summary>
        private void Synchronism<T>(List<T> newLocalList, List<T> entities, List<T> notExists)
        {
            foreach (var item in newLocalList)
            {
                var existItem = FindObjectFromHashCode(item.GetHashCode(), entities.ToList());
                if (existItem == null)
                {
                    notExists.Add(item);
                    continue;
                }
            }
        }
        
        /// <summary>
        /// Returns the first object whose GetHashCode equals hash, or default(T), null for
        /// reference types, when none does.
        /// </summary>
        private T FindObjectFromHashCode<T>(int hash, List<T> objects)
        {
            foreach (var item in objects)
            {
                if (item.GetHashCode() == hash)
                    return item;
            }

            return default(T);
        }

        private void UpdateParamDefaultValues(DBParam dbParam, ParamEntity paramEntity)
        {
            // Stored ranges are read once here and used only to decide which submitted ranges are
            // new.
            List<DefaultRangeValueEntity> paramRanges = _entities.DefaultRangeValueEntities.Where(c => c.param_id == paramEntity.param_id).ToList();

            ObservableCollection<DbDefaultRangeValue> localHashDic = new ObservableCollection<DbDefaultRangeValue>();

            // RangeIxsanix entries come first and RangeCns entries after them; each range's Index
            // is its position in this combined order.
            foreach (DbDefaultRangeValue item in dbParam.RangeIxsanix)
            {
                DbDefaultRangeValue dbParamRange = item as DbDefaultRangeValue;
                localHashDic.Add(dbParamRange);
            }

            foreach (DbDefaultRangeValue item in dbParam.RangeCns)
            {
                DbDefaultRangeValue dbParamRange = item as DbDefaultRangeValue;
                localHashDic.Add(dbParamRange);
            }

            List<DefaultRangeValueEntity> newLocalList = new List<DefaultRangeValueEntity>();
            foreach (DbDefaultRangeValue item in localHashDic)
            {
                // A range that Convert returns null for is dropped, which shifts the index of
                // every later range down by one.
                var entity = DbDataConvert.Convert(item);
                if (entity == null)
                    continue;

                newLocalList.Add(entity);
            }

            //1. Not saved yet, add
            foreach (DefaultRangeValueEntity entityTemp in newLocalList)
            {
                if (entityTemp == null)
                    continue;

                //Db save exist
                if (paramRanges.Select(x => x.default_range_value_id).Contains(entityTemp.default_range_value_id))
                {
                    // A range whose id is already stored is not added again; its field changes are
                    // applied in the refresh loop below.
                    continue;
                }

                paramEntity.DefaultRangeValues.Add(entityTemp);
            }

            List<DefaultRangeValueEntity> temp = new List<DefaultRangeValueEntity>(paramEntity.DefaultRangeValues.ToList());
            // A copy is iterated because removing from the context changes DefaultRangeValues
            // while the loop runs.
            foreach (DefaultRangeValueEntity paramRangeEntity in temp)
            {
                //Local not exist, be deleted
                if (newLocalList.Select(x => x.default_range_value_id).Contains(paramRangeEntity.default_range_value_id))
                {
                    continue;
                }

                _entities.DefaultRangeValueEntities.Remove(paramEntity.DefaultRangeValues.FirstOrDefault(p => p == paramRangeEntity));
            }
            // The first save adds and deletes rows, so the query below sees the stored set after
            // those changes.
            _entities.SaveChanges();

            //refresh
            IQueryable<DefaultRangeValueEntity> changedList = _entities.DefaultRangeValueEntities.Where(c => c.param_id == paramEntity.param_id);
            foreach (DefaultRangeValueEntity paramRangeEntity in changedList)
            {
                // When several submitted ranges share an id, the first is compared and its
                // position becomes the index.
                var tempLocal = newLocalList.FirstOrDefault(x => x.default_range_value_id == paramRangeEntity.default_range_value_id);
                // The index is the range's position in the submitted list; it is -1 when tempLocal
                // is null, and that case is skipped on the next line.
                int index = newLocalList.IndexOf(tempLocal);
                if (tempLocal == null)
                    continue;

                bool changed = CheckParamRangeChanged(tempLocal, paramRangeEntity);
                // Example: with two RangeIxsanix entries and one RangeCns entry, the RangeCns
                // range gets index 2, and a stored row with Index 1 is rewritten even if
                // CheckParamRangeChanged finds no other change.
                bool indexChanged = paramRangeEntity.Index != index;
                if (!changed && !indexChanged)
                    continue;

                paramRangeEntity.param_id = tempLocal.param_id;
                paramRangeEntity.language_type = tempLocal.language_type;
                paramRangeEntity.range_value = tempLocal.range_value;

                paramRangeEntity.prefix = tempLocal.prefix;
                paramRangeEntity.different_version = tempLocal.different_version;
                paramRangeEntity.Index = index;
            }

            // The second save writes the updated fields and indexes of the refreshed rows.
            _entities.SaveChanges();
        }
    }
    #endregion
}
