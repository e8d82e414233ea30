/*
 * Stores passive-link parameter rows and their child link-result rows through the Entity Framework
 * context from XMLStudioDataEntities.GetInstance(), and reports outcomes as DBErrorCode integers.
 * Adding first saves the parameter row so the database assigns its key, copies that key back into
 * the DTO, and then passes the child results to DbLinkPassivityResultService, which requires an
 * existing parent row. Deleting removes the child results and then the parameter in one save.
 * Updating overwrites the parameter's columns and reconciles the child result set by id into
 * added, removed and kept groups. The list overloads run the single-item method per element and
 * return DB_FAILED if any element fails.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text;

namespace DBService.Services.ServiceInterface.RelationServices
{
    using DBData.LinkRelationOnly;
    using Entities;
    using DBService.DBData;
    using System.Xml.Linq;
    using DBService.Common;
    using DotNet.Log4Net.LogBuilder;
    class DbLinkPassivityParamService : IDbLinkPassivityParamService
    {
        /// <summary>
        /// Every query, Add, Remove and SaveChanges in this class goes through this context, so
        /// changes staged by one method are written by whichever SaveChanges next runs on it.
        /// </summary>
        private readonly XMLStudioDataEntities _entities = XMLStudioDataEntities.GetInstance();
        /// <summary>
        /// Child-result adds and updates are delegated here; that service gets its context from its
        /// own GetInstance() call and saves each change itself.
        /// </summary>
        private readonly IDbLinkPassivityResultService _dbLinkPassivityResultService = new DbLinkPassivityResultService();

        public int AddDbLinkPassivityParam(DbLinkPassivityParam dbLinkPassivityParam)
        {
            int ret = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                if (dbLinkPassivityParam == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                // A LinkMainId of 0 counts as unset, and the referenced link main row and param
                // row must both exist before anything is written.
                if (dbLinkPassivityParam.LinkMainId == 0 || dbLinkPassivityParam.PassivityParam == null)
                    return DBErrorCode.DB_FIELD_INVALID;

                var dbLinkMainQuery = from c in _entities.LinkMainEntities
                                      where c.link_main_id == dbLinkPassivityParam.LinkMainId
                                      select c;
                if (!dbLinkMainQuery.Any())
                    return DBErrorCode.DB_OBJECT_NOEXIST;

                // FirstOrDefault issues a second query after Any, so the null branch is reached
                // only if the row disappears between the two queries.
                LinkMainEntity linkMainEntity = dbLinkMainQuery.FirstOrDefault();
                if (linkMainEntity == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                var paramQuery = from c in _entities.ParamEntities
                                 where c.param_id == dbLinkPassivityParam.PassivityParam.ParamId
                                 select c;
                if (!paramQuery.Any())
                    return DBErrorCode.DB_OBJECT_NOEXIST;

                ParamEntity paramEntity = paramQuery.FirstOrDefault();
                if (paramEntity == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                // A DTO whose LinkPassivityParamId matches a stored row is rejected; an id of 0
                // passes as long as no row has key 0.
                var dbParamPassivityQuery = from c in _entities.LinkPassivityParamEntities
                                            where c.link_passivity_param_id == dbLinkPassivityParam.LinkPassivityParamId
                                            select c;

                if (dbParamPassivityQuery.Any())
                    return DBErrorCode.DB_OBJECT_EXIST;

                LinkPassivityParamEntity linkPassivityParamEntity = dbLinkPassivityParam.Convert();

                if (linkPassivityParamEntity == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                _entities.LinkPassivityParamEntities.Add(linkPassivityParamEntity);
                // Saving here is what lets the database assign link_passivity_param_id, which the
                // next line reads back.
                _entities.SaveChanges();

                // The DTO carries the saved key before SetLinkPropertyLinkPassivityId runs; the
                // result service called next rejects any result whose PassivityId is 0 or has no
                // saved parent row, so the parent must be committed first.
                dbLinkPassivityParam.LinkPassivityParamId = linkPassivityParamEntity.link_passivity_param_id;
                //首先更新属性的ID
                dbLinkPassivityParam.SetLinkPropertyLinkPassivityId();

                // If a result fails, the list overload's DB_FAILED is returned while the parameter
                // row stays saved; a null LinkResults makes that overload throw, which the catch
                // turns into DB_UNKNON_EXCEPTION.
                int dbPassivityResultRet = _dbLinkPassivityResultService.AddDbLinkPassivityResult(dbLinkPassivityParam.LinkResults);
                if (dbPassivityResultRet != DBErrorCode.DB_SUCCESSFULLY)
                    return dbPassivityResultRet;
            }
            catch (Exception e)
            {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", e));
                ret = DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return ret;
        }

        /// <summary>
        /// Elements are added independently, so earlier rows stay stored when a later one fails:
        /// three items with one rejected give DB_FAILED and two saved rows. An empty list returns
        /// DB_SUCCESSFULLY.
        /// </summary>
        public int AddDbLinkPassivityParam(List<DbLinkPassivityParam> dbLinkPassivityParams)
        {
            int numFailed = 0;
            foreach (var dbNvrNetInfo in dbLinkPassivityParams)
            {
                int iRet = AddDbLinkPassivityParam(dbNvrNetInfo);
                numFailed += iRet == DBErrorCode.DB_SUCCESSFULLY ? 0 : 1;
            }
            return numFailed == 0 ? DBErrorCode.DB_SUCCESSFULLY : DBErrorCode.DB_FAILED;
        }

        public int DeleteDbLinkPassivityParam(int dbLinkPassivityParamId)
        {
            int ret = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                var dbLinkPassivityParamQuery = from c in _entities.LinkPassivityParamEntities
                                                where c.link_passivity_param_id == dbLinkPassivityParamId
                                                select c;

                // An id with no row counts as success, so deleting the same id twice does not add
                // a failure in the list overload.
                if (!dbLinkPassivityParamQuery.Any())
                    return DBErrorCode.DB_SUCCESSFULLY;

                LinkPassivityParamEntity linkPassivityParamEntity = dbLinkPassivityParamQuery.FirstOrDefault();

                if (linkPassivityParamEntity == null)
                    return DBErrorCode.DB_OBJECT_NOEXIST;

                //===========link result ids=============
                foreach (var linkPassivityResultEntity in linkPassivityParamEntity.LinkPassivityResults.ToList())
                {
                    var LinkPassivityResultEntityQuery = from x in _entities.LinkPassivityResultEntities
                                                      where x.link_result_id == linkPassivityResultEntity.link_result_id
                                                      select x;
                    LinkPassivityResultEntity linkResultEntity = LinkPassivityResultEntityQuery.FirstOrDefault();
                    _entities.LinkPassivityResultEntities.Remove(linkResultEntity);
                }

                //==========link param id===============
                _entities.LinkPassivityParamEntities.Remove(linkPassivityParamEntity);
                // Child removals and the parent removal are written together by this one
                // SaveChanges.
                _entities.SaveChanges();
            }
            catch (Exception e)
            {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", e));
                ret = DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return ret;
        }

        public int DeleteDbLinkPassivityParam(List<int> dbLinkPassivityParamIds)
        {
            int numFailed = 0;
            foreach (var dbLinkMainId in dbLinkPassivityParamIds)
            {
                int iRet = DeleteDbLinkPassivityParam(dbLinkMainId);
                numFailed += iRet == DBErrorCode.DB_SUCCESSFULLY ? 0 : 1;
            }
            return numFailed == 0 ? DBErrorCode.DB_SUCCESSFULLY : DBErrorCode.DB_FAILED;
        }

        /// <summary>
        /// A missing row gives DB_OBJECT_NOEXIST. The catch does not log and maps every exception,
        /// including the one UpdateLinkPassivityResult throws when a child fails, to
        /// DB_UNKNON_EXCEPTION.
        /// </summary>
        public int UpdateDbLinkPassivityParam(DbLinkPassivityParam dbLinkPassivityParam)
        {
            int ret = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                var dbpLinkPassivityParamQuery = from c in _entities.LinkPassivityParamEntities
                                                where c.link_passivity_param_id == dbLinkPassivityParam.LinkPassivityParamId
                                                select c;

                if (!dbpLinkPassivityParamQuery.Any())
                    return DBErrorCode.DB_OBJECT_NOEXIST;

                LinkPassivityParamEntity linkPassivityParamEntity = dbpLinkPassivityParamQuery.FirstOrDefault();

                if (linkPassivityParamEntity == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                linkPassivityParamEntity.link_main_id = dbLinkPassivityParam.LinkMainId;
                linkPassivityParamEntity.param_id = dbLinkPassivityParam.PassivityParam.ParamId;
                linkPassivityParamEntity.param_index = dbLinkPassivityParam.ParamIndex;
                linkPassivityParamEntity.condition_logic_type = dbLinkPassivityParam.LinkResultsLogicType;

                //更新link_passivity_result_id
                dbLinkPassivityParam.SetLinkPropertyLinkPassivityId();

                // The helper calls SaveChanges itself before it throws, so the column changes
                // above are already written when a child fails, and the SaveChanges after it is
                // skipped.
                UpdateLinkPassivityResult(dbLinkPassivityParam, linkPassivityParamEntity);

                _entities.SaveChanges();
            }
            catch
            {
                ret = DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return ret;
        }

        /// <summary>
        /// Runs three passes over the incoming and stored result ids: ids gathered for adding are
        /// looked up in the DTO and added through the result service, ids gathered for deleting are
        /// removed from this context, and ids gathered as common to both are updated through the
        /// result service. Add and update failures do not stop the loops; failedRet keeps the last
        /// failing code, and after the save an InvalidOperationException carries it to the caller's
        /// catch.
        /// </summary>
        private void UpdateLinkPassivityResult(DbLinkPassivityParam dbpLinkPassivityParam, LinkPassivityParamEntity linkPassivityParamEntity)
        {
            var linkResultIds = dbpLinkPassivityParam.LinkResults.Select(x => x.LinkPassivityResultId).ToList();
            var oldLinkResultIds = linkPassivityParamEntity.LinkPassivityResults.Select(c => c.link_result_id).ToList();

            //增加新的linkResult
            List<int> newAddLinkResult = new List<int>();
            int failedRet = DBErrorCode.DB_SUCCESSFULLY;
            CollectionCompare.FindDiffrence(linkResultIds, oldLinkResultIds, newAddLinkResult);
            foreach (var i in newAddLinkResult)
            {
                // If several incoming results share an id, only the first one is added.
                var add = dbpLinkPassivityParam.LinkResults.FirstOrDefault(x => x.LinkPassivityResultId == i);
                int iRet = _dbLinkPassivityResultService.AddDbLinkPassivityResult(add);
                if (iRet != DBErrorCode.DB_SUCCESSFULLY)
                    failedRet = iRet;
            }

            //删除多余了linkResult
            List<int> deleteLinkResult = new List<int>();
            CollectionCompare.FindDiffrence(oldLinkResultIds, linkResultIds, deleteLinkResult);
            foreach (var i in deleteLinkResult)
            {
                // These removals are only staged and are written by the SaveChanges at the end of
                // this method.
                var linkPassivityResultEntity = _entities.LinkPassivityResultEntities.FirstOrDefault(x => x.link_result_id == i);
                _entities.LinkPassivityResultEntities.Remove(linkPassivityResultEntity);
            }

            //更新相同linkResult
            List<int> sameLinkResult = new List<int>();
            CollectionCompare.FindSame(linkResultIds, oldLinkResultIds, sameLinkResult);
            foreach (var i in sameLinkResult)
            {
                // As with adds, only the first incoming result with a given id is sent for update.
                var update = dbpLinkPassivityParam.LinkResults.FirstOrDefault(x => x.LinkPassivityResultId == i);
                int iRet = _dbLinkPassivityResultService.UpdateDbLinkPassivityResult(update);
                if (iRet != DBErrorCode.DB_SUCCESSFULLY)
                    failedRet = iRet;
            }
            //save
            _entities.SaveChanges();
            if (failedRet != DBErrorCode.DB_SUCCESSFULLY)
                throw new InvalidOperationException(string.Format("Storing link results failed with code {0}", failedRet));
        }

        /// <summary>
        /// A null list returns DB_FAILED; otherwise each element is updated and saved
        /// independently, and any single failure makes the result DB_FAILED.
        /// </summary>
        public int UpdateDbLinkPassivityParam(List<DbLinkPassivityParam> dbLinkPassivityParams)
        {
            if (dbLinkPassivityParams == null)
                return DBErrorCode.DB_FAILED;

            int numFailed = 0;
            foreach (var dnPassivityParam in dbLinkPassivityParams)
            {
                int iRet = UpdateDbLinkPassivityParam(dnPassivityParam);
                numFailed += iRet == DBErrorCode.DB_SUCCESSFULLY ? 0 : 1;
            }
            return numFailed == 0 ? DBErrorCode.DB_SUCCESSFULLY : DBErrorCode.DB_FAILED;
        }

    }
}
