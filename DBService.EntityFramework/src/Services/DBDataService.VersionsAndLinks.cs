/*
 * Handles version records, param/block/file lookups and link relations for the shared data
 * context. Version methods query `_entities.DBVersionEntities` directly, and `UpdateVersion` saves
 * one row before clearing the current flag on every other row. `GetAllParamBlockDic` and
 * `GetAllBlockFileDic` load whole tables into memory, match link rows against them and map the
 * results onto the cached `Blocks` and `Files` lists, loading those lists first when they are
 * empty. The link-relation methods call the singleton operator and then copy its full collection
 * into `LinkRelations`, so the local view reflects the operator after each change.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Collections.Generic;
using DBService.Common;
using DBService.Entities;
using DBService.Services.ServiceInterface.BlockOperator;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using Linq = System.Linq.Enumerable;
using Block = DBService.Entities.BlockEntity;
using DBBlock = DBService.DBData.DBBlock;
using DBFile = DBService.DBData.DBFile;
using Param = DBService.Entities.ParamEntity;
using DBParam = DBService.DBData.DBParam;
using File = DBService.Entities.FileEntity;
using DBService.DBData;
using System.Data;
using System.Data.Entity;
using System.Linq;
using DBService.DataValidity;
using WELRITO.LanguageLib;
using DBService.Services.ServiceInterface.RelationServices;
using LinkMainEntity = DBService.DBData.LinkRelationOnly.DbLinkRelationMain;

namespace DBService.Services
{
    public partial class DBDataService : DBCoreData
    {
        /// <summary>
        /// Returns true when any row matches on all three version strings; `Id`, `Type` and the
        /// other fields are not compared.
        /// </summary>
        public bool IsExistVersion(DbVersion dbVersion)
        {
            var find =
                _entities.DBVersionEntities.Where(
                    c =>
                    c.rcdb_version == dbVersion.RcdbVersion && c.db_structure_version == dbVersion.DbStructureVersion &&
                    c.program_version == dbVersion.ProgramVersion);
            if (find.Any()) return true;
            return false;
        }

        /// <summary>
        /// Clears `is_current` on every row except the one with the given `DbVersionId`, saving
        /// after each cleared row, so the row just updated is the only one left that may be
        /// current.
        /// </summary>
        private void SetVersionIsCurrent(DbVersion dbVersion)
        {
            var dbVersionEntities = _entities.DBVersionEntities.Where(c => c.dbversion_id != dbVersion.DbVersionId).ToList();
            foreach (var dbVersionEntity in dbVersionEntities)
            {
                if (dbVersionEntity.is_current == 1)
                {
                    dbVersionEntity.is_current = 0;
                    _entities.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Uses the same three-field match as `IsExistVersion`, but returns the first matching row
        /// converted, or null when nothing matches.
        /// </summary>
        public DbVersion FinDbVersion(DbVersion dbVersion)
        {
            DbVersion result = null;
            var linq =
                _entities.DBVersionEntities.Where(
                    c =>
                    c.db_structure_version == dbVersion.DbStructureVersion && c.rcdb_version == dbVersion.RcdbVersion &&
                    c.program_version == dbVersion.ProgramVersion);
            if (linq.Any())
            {
                result = DbDataConvert.Convert(linq.FirstOrDefault());
            }
            return result;
        }


        /// <summary>
        /// Load All Version
        /// </summary>
        /// <returns></returns>
        public int LoadVersions()
        {
            // An empty table returns `DB_NoData` before `Versions` is cleared, so the previously
            // cached list stays as it was.
            if (!_entities.DBVersionEntities.Any()) return DBErrorCode.DB_NoData;
            Versions.Clear();
            foreach (var dbVersionEntity in _entities.DBVersionEntities.Select(c => c))
            {
                Versions.Add(DbDataConvert.Convert(dbVersionEntity));
            }
            // Resets the flag that `UpdateVersion` sets to true, marking the cache as matching the
            // table again.
            BlModifyVersions = false;
            return DBErrorCode.DB_SUCCESSFULLY;
        }

        public int UpdateVersion(DbVersion dbVersion)
        {
            try
            {
                // The row is located by its database key `DbVersionId`; the separate `Id` field
                // can itself be changed by this update.
                var tmp = _entities.DBVersionEntities.Where(c => c.dbversion_id == dbVersion.DbVersionId);
                if (!tmp.Any())
                {
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                }
                var find = tmp.FirstOrDefault();
                if (find == null) return DBErrorCode.DB_OBJECT_INVALID;
                //check id is conflit
                var idconflit = _entities.DBVersionEntities.Where(c => c.id == dbVersion.Id);
                var i = idconflit.FirstOrDefault();
                if (i != null)
                {
                    // Reference comparison works because the context hands back the same tracked
                    // instance for the same row; a different instance means another row owns that
                    // `Id`.
                    if (!ReferenceEquals(find, i))
                    {
                        // On conflict the caller's object is given back the id the row keeps, so
                        // it is not left with the rejected value.
                        dbVersion.Id = find.id;
                        return DBErrorCode.DB_FIELD_CONLIFT;
                    }
                }

                find.id = dbVersion.Id;
                find.type = dbVersion.Type;
                find.db_structure_version = dbVersion.DbStructureVersion;
                find.rcdb_version = dbVersion.RcdbVersion;
                find.program_version = dbVersion.ProgramVersion;
                find.description = dbVersion.Description;
                find.is_current = dbVersion.IsCurrent;
                _entities.SaveChanges();
                // Runs whatever `IsCurrent` was set to, so an update with `IsCurrent` 0 leaves no
                // row marked current.
                SetVersionIsCurrent(dbVersion);
                BlModifyVersions = true;
                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception e)
            {
                LogBuilder.Logger.Error($"Error:\n{e}");
            }
            // Reached only when an exception was caught and logged.
            return DBErrorCode.DB_UNKNON_EXCEPTION;
        }

        public DbVersion GetCurrentVersion()
        {
            DbVersion result = null;
            var isExist = _entities.DBVersionEntities.Where(c => c.is_current == 1);
            if (isExist.Any())
            {
                // The lock covers only the fetch and conversion of the first current row; the
                // `Any` check above runs outside it.
                lock (locker)
                {
                    result = DbDataConvert.Convert(isExist.FirstOrDefault());
                }
            }
            return result;
        }

        public string GetCurrentRcdbVersion()
        {
            var version = GetCurrentVersion();
            // Callers get an empty string rather than null when no row is flagged current.
            if (version == null)
                return string.Empty;
            return version.RcdbVersion;
        }


        public void GetAllParamBlockDic()
        {
            //add for try convert ,so every time get dic ,need clear param id block dic.
            ParamIdBlockDic.Clear();

            // All three tables are read into lists, and matching is done by linear scans, so the
            // cost grows with links times params.
            var linkList = _entities.BlockParamLinkEntities.ToList();
            var paramList = _entities.ParamEntities.ToList();

            var blockList = _entities.BlockEntities.ToList();

            // `ParamIdBlockDic` values come from the cached `Blocks`, so that cache is filled
            // first if it is empty.
            if (!Blocks.Any())
                LazyLoadBlocks();

            foreach (var link in linkList)
            {
                var currentParam = paramList.FirstOrDefault(c => c.param_id == link.param_id);
                var currentBlock = blockList.FirstOrDefault(c => c.block_id == link.block_id);
                if (currentParam != null && currentBlock != null)
                {
                    // Can be null when the cached `Blocks` lack that block, in which case the
                    // dictionary maps the param to null.
                    var find = Blocks.FirstOrDefault(c => c.DbBlockId == currentBlock.block_id);
                    // The key is the param's `id`, not its `param_id`. For example, a link with
                    // `param_id` 5 and `block_id` 9, where param 5 has `id` 120, gives
                    // `ParamIdBlockDic[120]` = the cached block whose `DbBlockId` is 9.
                    ParamIdBlockDic.Add(currentParam.id, find);
                    // Removing the matched param means a later link for the same param finds
                    // nothing and is skipped, so each param keeps its first linked block. Two
                    // different params sharing one `id` would still make `Add` throw.
                    paramList.Remove(currentParam);
                }

            }
        }

        public void GetAllBlockFileDic()
        {
            // The same join as `GetAllParamBlockDic`, keyed by block `id` and valued with the
            // cached `Files` entry.
            BlockIdFileDic.Clear();

            var entitiesLinks = _entities.FileBlockLinkEntities.AsParallel().ToList();
            var entitiesFiles = _entities.FileEntities.AsParallel().ToList();
            var entitiesBlocks = _entities.BlockEntities.AsParallel().ToList();

            if (!Files.Any())
                LoadFiles();

            foreach (var link in entitiesLinks)
            {
                var currentFile = entitiesFiles.FirstOrDefault(c => c.file_id == link.file_id);
                var currentBlock = entitiesBlocks.FirstOrDefault(c => c.block_id == link.block_id);
                if (currentFile != null && currentBlock != null)
                {
                    var find = Files.FirstOrDefault(c => c.DbFileId == currentFile.file_id);
                    BlockIdFileDic.Add(currentBlock.id, find);
                    // Removing the block keeps only the first file link met for each block.
                    entitiesBlocks.Remove(currentBlock);
                }

            }
        }

        /// <summary>
        /// Here `paramId` is matched against the param's `id` column, whereas the list overload
        /// below matches `param_id`.
        /// </summary>
        public DBBlock GetParentBlock(int paramId)
        {
            try
            {

                //find block id
                var sql =
                    "select top 1 block_id from block where block_id in (select block_id from blockparamlink where param_id in(select param_id from param where id = @p0))";
                // The nested query walks from param `id` to its `param_id`, then to the linking
                // row, then to the block, taking one block.
                var blockId = _entities.Database.SqlQuery<int>(sql, paramId).ToList();
                if (!blockId.Any())
                    return null;
                var entity = _entities.BlockEntities.FirstOrDefault(x => x.block_id == blockId.FirstOrDefault());
                var result = DbDataConvert.Convert(entity);
                return result;
            }
            catch (Exception e)
            {
                LogBuilder.Logger.Error($"Error:\n{e}");
                // Both a missing block and a failed query yield null, so callers cannot tell them
                // apart.
                return null;
            }
        }

        public Dictionary<int, DBBlock> GetParentBlock(List<int> paramIds)
        {
            // Null or empty input returns null rather than an empty dictionary.
            if (paramIds == null || paramIds.Any() == false)
                return null;
            try
            {
                Dictionary<int, DBBlock> result = new Dictionary<int, DBBlock>();

                var linkEntities = _entities.BlockParamLinkEntities.ToList();
                var blockEntities = _entities.BlockEntities.ToList();
                var paramEntities = _entities.ParamEntities.ToList();


                // Every requested id gets an entry, and it is null when the param, its link or its
                // block is missing. A duplicate id in the input makes `Add` throw, which the catch
                // turns into a null result.
                foreach (var paramId in paramIds)
                {
                    var paramFound = paramEntities.FirstOrDefault(x => x.param_id == paramId);
                    if (paramFound == null)
                    {
                        result.Add(paramId, null);
                        continue;
                    }
                    var linkFound = linkEntities.FirstOrDefault(x => x.param_id == paramFound.param_id);
                    if (linkFound == null)
                    {
                        result.Add(paramId, null);
                        continue;
                    }
                    var blockEntity =
                        blockEntities.FirstOrDefault(
                            x => x.block_id == linkFound.block_id);
                    if (blockEntity == null)
                    {
                        result.Add(paramId, null);
                        continue;
                    }
                    result.Add(paramId, DbDataConvert.Convert(blockEntity));

                }
                return result;
            }
            catch (Exception e)
            {
                LogBuilder.Logger.Error($"Error:\n{e}");
                return null;
            }
        }

        public int AddLinkRelation(LinkMainEntity dbLinkRelationMain)
        {
            IDbLinkRelationOperator linkRelationOperator = DbLinkRelationOperator.GetInstance();
            // `LinkRelations` is refreshed from the operator whatever code the add returned.
            var result = linkRelationOperator.AddDbLinkRelation(dbLinkRelationMain);
            var collection = linkRelationOperator.GetAllLinkRelations();
            collection.CopyObservableCollection(LinkRelations);

            return result;
        }

        public int DeleteLinkRelation(int dbLinkRelationId)
        {
            IDbLinkRelationOperator linkRelationOperator = DbLinkRelationOperator.GetInstance();
            var collection = linkRelationOperator.GetAllLinkRelations();
            // Lookup is by `DbLinkRelationId`, but the deletion below is keyed by the found
            // entry's `LinkMainId`.
            var linkFound = collection.FirstOrDefault(x => x.DbLinkRelationId == dbLinkRelationId);

            if (linkFound == null)
                return DBErrorCode.DB_OBJECT_NOEXIST;
            var returnValue = linkRelationOperator.DeleteDbLinkRelation(linkFound.LinkMainId);

            // The local collection is refreshed only after a successful delete.
            if (returnValue == DBErrorCode.DB_SUCCESSFULLY)
            {
                collection = linkRelationOperator.GetAllLinkRelations();
                collection.CopyObservableCollection(LinkRelations);
            }
            return returnValue;
        }

        public int UpdateLinkRelation(LinkMainEntity dbLinkRelationMain)
        {
            IDbLinkRelationOperator linkRelationOperator = DbLinkRelationOperator.GetInstance();
            var result = linkRelationOperator.UpdateDbLinkRelation(dbLinkRelationMain);
            var collection = linkRelationOperator.GetAllLinkRelations();
            collection.CopyObservableCollection(LinkRelations);
            return result;
        }


        public int LoadLinkRelation()
        {
            try
            {
                IDbLinkRelationOperator linkRelationOperator = DbLinkRelationOperator.GetInstance();
                var result = linkRelationOperator.LoadDbLinkRelations();
                // A failed load returns its code and leaves `LinkRelations` unchanged.
                if (result != DBErrorCode.DB_SUCCESSFULLY)
                {
                    return result;
                }
                var collection = linkRelationOperator.GetAllLinkRelations();
                collection.CopyObservableCollection(LinkRelations);
                return result;
            }
            catch (Exception exception)
            {

                LogBuilder.Logger.Error($"LoadLinkRelation Error:{exception}");
                // Exceptions are reported as -1 rather than as one of the `DBErrorCode` values.
                return -1;
            }
        }
        public DBParam GetResultParam(int linkPassivityParamId)
        {
            var linkPassivityParam =
                 _entities.LinkPassivityParamEntities.FirstOrDefault(x => x.link_passivity_param_id == linkPassivityParamId);
            if (linkPassivityParam == null)
                return null;
            // Converts the param reached through the link row's `Param` navigation property.
            return DbDataConvert.Convert(linkPassivityParam.Param);
        }

        public bool CheckLinkMainExist(LinkMainEntity dbLinkRelationMain)
        {
            if (dbLinkRelationMain == null)
                return false;
            if (!LinkRelations.Any())
            {
                // Lazily fills `LinkRelations`; if the load fails the list stays empty and the
                // check returns false.
                LoadLinkRelation();
            }
            // Existence is decided only by the main entity's `Param.Id`, so any relation on the
            // same param counts as a match.
            var query = LinkRelations.Where(x => (x.Param.Id == dbLinkRelationMain.Param.Id));
            if (query.Any())
            {
                return true;
            }
            return false;

        }

    }
}
