/*
 * Writes individual link-result rows that belong to a passive-link parameter, using the context
 * from XMLStudioDataEntities.GetInstance() and returning DBErrorCode values. Adding requires a
 * nonzero PassivityId that matches a saved parameter row and an id not yet stored; it saves
 * immediately and copies the generated link_result_id back into the DTO. Updating finds the row by
 * id, overwrites its columns and saves. The list overloads repeat the single call and return
 * DB_FAILED if any element fails.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text;
using DotNet.Log4Net.LogBuilder;

namespace DBService.Services.ServiceInterface.RelationServices
{
    using Entities;
    using DBData.LinkRelationOnly;
    using DBService.DBData;
    using DBService.Common;
    public class DbLinkPassivityResultService : IDbLinkPassivityResultService
    {
        private readonly XMLStudioDataEntities _entities = XMLStudioDataEntities.GetInstance();

        public int AddDbLinkPassivityResult(DbLinkPassivityResult dbLinkPassivityResult)
        {
            int ret = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                if (dbLinkPassivityResult == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                // A PassivityId of 0 counts as unset, and the parent parameter row with that key
                // must already be saved.
                if (dbLinkPassivityResult.PassivityId == 0)
                    return DBErrorCode.DB_FIELD_INVALID;

                var dbLinkPassivityParamQuery = from c in _entities.LinkPassivityParamEntities
                                                where c.link_passivity_param_id == dbLinkPassivityResult.PassivityId
                                                select c;
                if (!dbLinkPassivityParamQuery.Any())
                    return DBErrorCode.DB_OBJECT_NOEXIST;

                LinkPassivityParamEntity linkPassivityParamEntity = dbLinkPassivityParamQuery.FirstOrDefault();
                if (linkPassivityParamEntity == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                var dbLinkPassivityResultQuery = from c in _entities.LinkPassivityResultEntities
                                                 where c.link_result_id == dbLinkPassivityResult.LinkPassivityResultId
                                                select c;

                // An id matching a stored row is rejected, so an unsaved result with id 0 is
                // accepted as long as no row has key 0.
                if (dbLinkPassivityResultQuery.Any())
                    return DBErrorCode.DB_OBJECT_EXIST;

                LinkPassivityResultEntity linkPassivityResultEntity = dbLinkPassivityResult.Convert();

                if (linkPassivityResultEntity == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                _entities.LinkPassivityResultEntities.Add(linkPassivityResultEntity);
                _entities.SaveChanges();

                // The key assigned by the save is copied back so the caller's DTO refers to the
                // new row.
                dbLinkPassivityResult.LinkPassivityResultId = linkPassivityResultEntity.link_result_id;
            }
            catch(Exception e)
            {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", e));
                ret = DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return ret;
        }

        /// <summary>
        /// An empty list returns DB_SUCCESSFULLY; a null list is not checked, so the foreach throws
        /// to the caller.
        /// </summary>
        public int AddDbLinkPassivityResult(List<DbLinkPassivityResult> dbLinkPassivityResults)
        {
            int numFailed = 0;
            foreach (var dbPassivityResult in dbLinkPassivityResults)
            {
                int iRet = AddDbLinkPassivityResult(dbPassivityResult);
                numFailed += iRet == DBErrorCode.DB_SUCCESSFULLY ? 0 : 1;
            }
            return numFailed == 0 ? DBErrorCode.DB_SUCCESSFULLY : DBErrorCode.DB_FAILED;
        }

        /// <summary>
        /// A null argument throws inside the try and yields DB_UNKNON_EXCEPTION; exceptions here
        /// are logged at Info level, while Add logs them at Error.
        /// </summary>
        public int UpdateDbLinkPassivityResult(DbLinkPassivityResult dbLinkPassivityResult)
        {
             int ret = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                var dbpLinkPassivityResultQuery = from c in _entities.LinkPassivityResultEntities
                                                where c.link_result_id == dbLinkPassivityResult.LinkPassivityResultId
                                                select c;

                if (!dbpLinkPassivityResultQuery.Any())
                    return DBErrorCode.DB_OBJECT_NOEXIST;

                LinkPassivityResultEntity linkPassivityResultEntity = dbpLinkPassivityResultQuery.FirstOrDefault();

                if (linkPassivityResultEntity == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                // The key is rewritten with the value it was looked up by, so it stays the same,
                // but link_passivity_param_id can move the result under another parameter.
                linkPassivityResultEntity.link_result_id = dbLinkPassivityResult.LinkPassivityResultId;
                linkPassivityResultEntity.link_passivity_param_id = dbLinkPassivityResult.PassivityId;
                linkPassivityResultEntity.result_index = dbLinkPassivityResult.ResultIndex;
                linkPassivityResultEntity.result_self_logic = dbLinkPassivityResult.ResultSelfLogicType;
                linkPassivityResultEntity.link_result_type = dbLinkPassivityResult.LinkResultType;
                linkPassivityResultEntity.result = dbLinkPassivityResult.LinkResult;
                // Each update saves on its own, so in a list update earlier elements stay written
                // when a later one fails.
                _entities.SaveChanges();
            }
            catch(Exception e)
            {
                LogBuilder.Logger.Info(e.ToString());
                ret = DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return ret;
        }

        /// <summary>
        /// A null list returns DB_FAILED; with two elements where one id has no row, the result is
        /// DB_FAILED and the other element is still saved.
        /// </summary>
        public int UpdateDbLinkPassivityResult(List<DbLinkPassivityResult> dbLinkPassivityResults)
        {
            if (dbLinkPassivityResults == null)
                return DBErrorCode.DB_FAILED;

            int numFailed = 0;
            foreach (var dbPassivityResult in dbLinkPassivityResults)
            {
                int iRet = UpdateDbLinkPassivityResult(dbPassivityResult);
                numFailed += iRet == DBErrorCode.DB_SUCCESSFULLY ? 0 : 1;
            }
            return numFailed == 0 ? DBErrorCode.DB_SUCCESSFULLY : DBErrorCode.DB_FAILED;
        }

    }
}
