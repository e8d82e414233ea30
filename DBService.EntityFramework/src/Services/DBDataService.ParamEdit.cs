/*
 * Deletes, edits and reorders parameter rows through the shared Entity Framework context
 * `_entities`, and mirrors successful changes into the in-memory `Blocks` and `Params` lists.
 * DeleteParam marks every row that refers to the parameter for removal, deletes its child
 * parameters through DeleteMemberParam, and then saves once. If that fails, DiscardParamRemovals
 * sets the pending removals back. The update methods rewrite a parameter's fields and the `index`
 * column of its block link, and AddRanges hands a new parameter's default ranges to DBLinkService.
 * Results are DBErrorCode integers, and most exceptions are logged and turned into
 * DB_UNKNON_EXCEPTION.
 */
using System.Windows.Forms;
using DBService.Common;
using DBService.DBData;
using DBService.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using DBService.Services.ServiceImpl;
using DBService.Services.ServiceInterface.RelationServices;
using DotNet.Log4Net.LogBuilder;
using G2CPS.Language;

namespace DBService.Services
{
    public partial class DBDataService
    {
        /// <summary>
        /// Delete one exist param
        /// </summary>
        /// <param name="paramid"></param>
        /// <returns></returns>
        public int DeleteParam(int paramid)
        {
            try
            {
                // Any and FirstOrDefault each run their own query, so the null check below is
                // reached only if the row disappears between the two.
                var query = _entities.ParamEntities.Where(c => c.param_id == paramid);
                if (!query.Any())
                {
                    // No row with this param_id means nothing to delete, and nothing in the
                    // context has been touched yet.
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                }

                ParamEntity param = query.FirstOrDefault();
                if (param == null)
                {
                    return DBErrorCode.DB_OBJECT_INVALID;
                }

                int pid = param.id;

                // The block has to be read before the block links are removed, because afterwards
                // the parameter can no longer be traced to a block. If there is no link, blockId
                // stays 0, so the cache update at the end only matches a block whose id is 0.
                BlockEntity block =  _entities.BlockParamLinkEntities.Where(c => c.param_id == paramid).Select(c => c.Block).FirstOrDefault();
                int blockId = 0;
                if (block != null)
                    blockId = block.block_id;

                #region delete child params before delete param.

                // Remove only marks rows as Deleted in the context. They are written by the
                // SaveChanges below, or earlier by a SaveChanges inside DeleteMemberParam.
                var paramblkQuery = _entities.BlockParamLinkEntities.Where( c => c.param_id == paramid);
                if (paramblkQuery.FirstOrDefault() != null)
                {
                    foreach (var item in paramblkQuery)
                    {
                        _entities.BlockParamLinkEntities.Remove(item);
                    }
                }
                var paramnoteQuery = _entities.NoteParamEntities.Where(c => c.param_id == paramid);
                if (paramnoteQuery.FirstOrDefault() != null)
                {
                    foreach (var item in paramnoteQuery)
                    {
                        _entities.NoteParamEntities.Remove(item);
                    }
                }

                var paramDefaultRangeQuery =
                    _entities.DefaultRangeValueEntities.Where(c => c.param_id == paramid);
                if (paramDefaultRangeQuery.FirstOrDefault() != null)
                {
                    foreach (var item in paramDefaultRangeQuery)
                    {
                        _entities.DefaultRangeValueEntities.Remove(item);
                    }
                }

                var paramParamQuery =
                    _entities.ParamParamLinkEntities.Where(c => c.param_parent_id == paramid);
                if (paramParamQuery.FirstOrDefault() != null)
                {
                    // Every child of this parameter is removed through DeleteMemberParam, which
                    // calls SaveChanges itself, so parts of the work are written while this loop
                    // is still running. A child that fails, other than one already gone, stops
                    // the delete: the removals still pending are set back and its error returned.
                    foreach (var item in paramParamQuery.ToList())
                    {
                        // The child id is read from the link before the link is marked Deleted.
                        int paramChildId = item.param_child_id;
                        _entities.ParamParamLinkEntities.Remove(item);
                        int childResult = DeleteMemberParam(paramChildId);
                        // A child that is already gone counts as deleted, so a link to a missing
                        // parameter does not stop the parent's delete.
                        if (childResult != DBErrorCode.DB_SUCCESSFULLY && childResult != DBErrorCode.DB_OBJECT_NOEXIST)
                        {
                            DiscardParamRemovals();
                            return childResult;
                        }
                    }
                }

                // Both id lists are loaded with ToList before either service call, so they hold
                // the link ids as they were before any deletion.
                var dbLinkInitiativeParamIds = _entities.LinkInitiativeParamEntities.Where(x => x.param_id == paramid).Select(x => x.link_initiative_param_id).ToList();
                var dbLinkPassivityParamIds = _entities.LinkPassivityParamEntities.Where(x => x.param_id == paramid).Select(x => x.link_passivity_param_id).ToList();
                _dbLinkInitiativeParamService.DeleteDbLinkInitiativeParam(dbLinkInitiativeParamIds);
                _dbLinkPassivityParamService.DeleteDbLinkPassivityParam(dbLinkPassivityParamIds);

                // This loop and the next four have no emptiness guard; an empty query just runs no
                // iterations.
                var uiGroupParamLinkEntities =
                    _entities.UiGroupParamLinkEntities.Where(x => x.ParamId == paramid);
                foreach (var entity in uiGroupParamLinkEntities)
                {
                    _entities.UiGroupParamLinkEntities.Remove(entity);
                }

                var modelNumberDefaultGroupLinkEntities =
                    _entities.ModelNumberDefaultGroupLinkEntities.Where(x => x.param_id == paramid);
                foreach (var entity in modelNumberDefaultGroupLinkEntities)
                {
                    _entities.ModelNumberDefaultGroupLinkEntities.Remove(entity);
                }

                var modelNumberRangeGroupLinkEntities =
                                    _entities.ModelNumberRangeGroupLinkEntities.Where(x => x.param_id == paramid);
                foreach (var entity in modelNumberRangeGroupLinkEntities)
                {
                    _entities.ModelNumberRangeGroupLinkEntities.Remove(entity);
                }

                var modelNumberVisibleGroupLinkEntities =
                                    _entities.ModelNumberVisibleGroupLinkEntities.Where(x => x.param_id == paramid);
                foreach (var entity in modelNumberVisibleGroupLinkEntities)
                {
                    _entities.ModelNumberVisibleGroupLinkEntities.Remove(entity);
                }

                var modelNumberMainGroupEntity = _entities.ModelNumberMainGroupEntities.Where(x => x.param_id == paramid);
                foreach (var entity in modelNumberMainGroupEntity)
                {
                    _entities.ModelNumberMainGroupEntities.Remove(entity);
                }

                #endregion delete child params before delete param.

                // The parameter itself is marked last, so it goes to the database in the same
                // SaveChanges as its dependent rows.
                _entities.ParamEntities.Remove(param);

                _entities.SaveChanges();

                // The cached block is changed only after SaveChanges succeeds, so a failed save
                // leaves the in-memory block as it was.
                DBBlock changeBlock = Blocks.FirstOrDefault(block1 => block1.BlockId == blockId);
                if (changeBlock != null)
                    changeBlock.RemoveParam(paramid);
                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Error:\n{0}", ex));
                Logger.Error(string.Format("DeleteParam Error:\n{0}", ex));
                // Pending removals are set back so the shared context does not write them on a
                // later save. Rows already saved by DeleteMemberParam stay deleted.
                DiscardParamRemovals();
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
        }

        /// <summary>
        /// Sets the rows still marked for removal back to unchanged in the shared context, so the
        /// removals of a failed delete are not written by a later SaveChanges.
        /// </summary>
        private void DiscardParamRemovals()
        {
            // The Deleted entries are copied to a list first, so their states are changed outside
            // the enumeration. Every Deleted entry in the context is reset, not only this
            // parameter's; Added and Modified entries are left alone.
            foreach (var entry in _entities.ChangeTracker.Entries().Where(x => x.State == System.Data.Entity.EntityState.Deleted).ToList())
            {
                entry.State = System.Data.Entity.EntityState.Unchanged;
            }
        }

        /// <summary>
        /// Returns DB_SUCCESSFULLY for any id and neither reads nor changes the context.
        /// </summary>
        private int DeleteModelNumberRangeValue(int modelNumberRangeId)
        {
            int result = DBErrorCode.DB_SUCCESSFULLY;
            return result;
        }

        /// <summary>
        /// Deletes a child parameter together with its default ranges and its own parent-to-child
        /// links, and saves at once. It returns the same codes as DeleteParam. Block, note and UI
        /// links of the child are not touched here.
        /// </summary>
        private int DeleteMemberParam(int paramid)
        {
            try
            {
                var query = _entities.ParamEntities.Where(c => c.param_id == paramid);
                if (!query.Any())
                {
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                }

                ParamEntity param = query.FirstOrDefault();
                if (param == null)
                {
                    return DBErrorCode.DB_OBJECT_INVALID;
                }

                int pid = param.id;

                var paramDefaultRangeQuery =
                    _entities.DefaultRangeValueEntities.Where(c => c.param_id == paramid);
                if (paramDefaultRangeQuery.FirstOrDefault() != null)
                {
                    foreach (var item in paramDefaultRangeQuery)
                    {
                        _entities.DefaultRangeValueEntities.Remove(item);
                    }
                }

                var paramParamQuery =
                    _entities.ParamParamLinkEntities.Where(c => c.param_parent_id == paramid);
                if (paramParamQuery.FirstOrDefault() != null)
                {
                    // Only the link rows are removed; the grandchild parameters they point to are
                    // not deleted by this method.
                    foreach (var item in paramParamQuery)
                    {
                        _entities.ParamParamLinkEntities.Remove(item);
                    }
                }

                _entities.ParamEntities.Remove(param);

                _entities.SaveChanges();

                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Error:\n{0}", ex));
                // The exception object is created but not thrown, so the caller sees only the
                // returned code. Pending removals stay in the context for the caller to discard.
                new ArgumentException("[Error]Delete Param exception: " + ex.Message);
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
        }

        #region Update

        /// <summary>
        /// update a single param by param
        /// </summary>
        /// <param name="dbParam"></param>
        /// <returns></returns>
        public int UpdateOneParamBasicProperty(DBParam dbParam)
        {
            try
            {
                // A null argument returns DB_OBJECT_INVALID before any query runs.
                if (dbParam == null)
                {
                    return DBErrorCode.DB_OBJECT_INVALID;
                }

                var query = _entities.ParamEntities.Where(c => c.param_id == dbParam.ParamId);

                if (!query.Any())
                {
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                }

                ParamEntity param = query.FirstOrDefault();

                if (param == null)
                {
                    return DBErrorCode.DB_OBJECT_INVALID;
                }

                //update member ParamEntity
                DbDataConvert.Convert(dbParam, param);

                //update member BlockParamLinkEntity
                BlockParamLinkEntity paramLink =
                    _entities.BlockParamLinkEntities.FirstOrDefault(x => x.param_id == dbParam.ParamId);

                // A parameter without a block link makes the method return before SaveChanges, so
                // nothing from this call is written here.
                if (paramLink == null)
                {
                    return DBErrorCode.DB_UNKNON_EXCEPTION;
                }

                // The position sent by the caller is stored on the block link, not on the
                // parameter row.
                paramLink.index = dbParam.Index;

                // The database is saved before the caches are updated, so an exception here leaves
                // `Params` and the block unchanged.
                _entities.SaveChanges();

                //update param in Params
                DBParam paramChangeS = this.Params.FirstOrDefault(x => x.ParamId == dbParam.ParamId);
                // The cached copy is updated only when `Params` already holds this id; the method
                // does not add a missing one.
                if (paramChangeS != null)
                {
                    paramChangeS.CopyParam(dbParam);
                }

                // blockId stays 0 if the link has no Block; that value is then passed on to
                // UpdateParamInBlock.
                BlockEntity block = _entities.BlockParamLinkEntities.Where(c => c.param_id == dbParam.ParamId).Select(c => c.Block).FirstOrDefault();
                int blockId = 0;
                if (block != null)
                    blockId = block.block_id;

                UpdateParamInBlock(dbParam, blockId);

                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Error:\n{0}", ex));
                new System.ArgumentException("[Error]UpdateParam exception: " + ex.Message);
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
        }

        /// <summary>
        /// update index property of params , reset index order as the original structure
        /// </summary>
        /// <param name="blockId"></param>
        /// <returns></returns>
        public int UpdateParamsIndexProperty(int blockId)
        {
            try
            {
                // The block's links are renumbered 1..n in their current index order, which closes
                // gaps. For example, indexes 2, 5, 9 become 1, 2, 3. Links with equal indexes keep
                // whatever order the database returns.
                var query = from blockparam in _entities.BlockParamLinkEntities
                            where blockparam.block_id == blockId
                            orderby blockparam.index
                            select blockparam;

                int index = 1;
                foreach (var param in query)
                {
                    // The tracked link entities are changed while the query is read, and all of
                    // them are written by the single SaveChanges below. An empty block still saves
                    // and returns success.
                    param.index = index++;
                }

                _entities.SaveChanges();

                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Error:\n{0}", ex));
                new System.ArgumentException("[Error]UpdateParam exception: " + ex.Message);
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }

        }

        public int UpdateParamsIndexProperty(List<DBParam> dbParams)
        {
            // These two lines run outside the try. A null dbParams, or a failure while loading
            // every param_id into memory, goes to the caller as an exception instead of an error
            // code.
            var needUpdateParamIds = dbParams.Select(x => x.ParamId);
            List<int> needUpdateParamIds2 = this._entities.ParamEntities.Select(x => x.param_id).ToList();

            var query1 = from blockParam in _entities.BlockParamLinkEntities
                        where needUpdateParamIds.Contains(blockParam.param_id)
                        orderby blockParam.index
                        select blockParam;

            try
            {
                foreach (var item in dbParams)
                {
                    if (item == null)
                        continue;
                    int needUpdateParamId = item.ParamId;

                    var needUpdateParamId2 = needUpdateParamIds2.Contains(needUpdateParamId);
                    // The first unknown id returns DB_OBJECT_NOEXIST without saving, but index
                    // changes made to earlier items stay pending in the context until some later
                    // SaveChanges.
                    if (!needUpdateParamId2)
                    {
                        return DBErrorCode.DB_OBJECT_NOEXIST;
                    }

                    BlockParamLinkEntity blockParamLink =
                        query1.FirstOrDefault(x => x.param_id == item.ParamId);

                    if (blockParamLink == null)
                    {
                        return DBErrorCode.DB_UNKNON_EXCEPTION;
                    }

                    // An unchanged index is skipped, so the entity is not marked as modified.
                    if (blockParamLink.index == item.Index)
                        continue;

                    blockParamLink.index = item.Index;
                }

                // All index changes from the loop are written together.
                _entities.SaveChanges();

                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Error:\n{0}", ex));
                new System.ArgumentException("[Error]UpdateParam exception: " + ex.Message);
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }

        }
        #endregion Update

        /// <summary>
        /// Add default ranges of specified param
        /// </summary>
        /// <param name="newParam"></param>
        private void AddRanges(DBParam newParam)
        {

            // doneE becomes true once RangeIxsanix is used up, and doneC once RangeCns is. The
            // loop steps through both lists in parallel and ends when j is past both counts. With
            // 3 and 1 items the order is RangeIxsanix[0], RangeCns[0], RangeIxsanix[1],
            // RangeIxsanix[2], and the loop exits at j = 3. With both lists empty, the first pass
            // only sets both flags.
            bool doneE = false;
            bool doneC = false;

            int j = 0;
            while (!doneE || !doneC)
            {
                if (j < newParam.RangeIxsanix.Count)
                {
                    DbDefaultRangeValue newRange = newParam.RangeIxsanix[j];
                    // Each range is given the new parameter's id before it is linked, overwriting
                    // any id it carried.
                    newRange.ParamId = newParam.ParamId;
                    DBLinkService.AddParamDefaultRangeValueLink(newRange);
                }
                else
                {
                    doneE = true;
                }
                if (j < newParam.RangeCns.Count)
                {
                    DbDefaultRangeValue newRange = newParam.RangeCns[j];
                    newRange.ParamId = newParam.ParamId;
                    DBLinkService.AddParamDefaultRangeValueLink(newRange);
                }
                else
                {
                    doneC = true;
                }
                j++;
            }

        }
    }
}
