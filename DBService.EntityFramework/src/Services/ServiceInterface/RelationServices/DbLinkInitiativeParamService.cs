/*
 * Creates, updates and deletes link initiative param rows together with the condition rows under
 * them, and returns DBErrorCode values instead of throwing. Adding checks the param against its
 * link main and param rows and saves it first so its key exists. It then passes the conditions to
 * the condition service. Updating overwrites the param's own fields and then syncs its stored
 * conditions with the new list by splitting condition ids into add, delete and update sets.
 * Deleting removes the conditions and the param in one save, and each list overload loops over its
 * single form and reduces the results to DB_SUCCESSFULLY or DB_FAILED.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DotNet.Log4Net.LogBuilder;

using DBService.DBData;
using DBService.DBData.LinkRelationOnly;
using DBService.Entities;
using DBService.Common;

namespace DBService.Services.ServiceInterface.RelationServices
{
    public class DbLinkInitiativeParamService : IDbLinkInitiativeParamService
    {
        /// <summary>
        /// Queries, removes and saves for params, and condition deletes, go through this context;
        /// condition adds and updates go through the service below.
        /// </summary>
        readonly XMLStudioDataEntities _entities = XMLStudioDataEntities.GetInstance();

        /// <summary>
        /// Condition service used for adding and updating condition rows; it runs its own lookups
        /// and SaveChanges calls.
        /// </summary>
        readonly IDbLinkInitiativeConditionService _dbLinkInitiativeConditionService = new DbLinkInitiativeConditionService();

        public int AddDbLinkInitiativeParam(DbLinkInitiativeParam dbLinkInitiativeParam)
        {
            int returnValue = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                if(dbLinkInitiativeParam == null )
                    return DBErrorCode.DB_OBJECT_INVALID;
                // A param needs a nonzero LinkMainId and a non-null InitiativeParam, because its
                // ParamId is read for the lookup below.
                if (dbLinkInitiativeParam.LinkMainId==0 || dbLinkInitiativeParam.InitiativeParam == null)
                    return DBErrorCode.DB_FIELD_INVALID;
                var linkMains = _entities.LinkMainEntities.Where(c => c.link_main_id == dbLinkInitiativeParam.LinkMainId);
                if (!linkMains.Any())
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                var linkMain = linkMains.FirstOrDefault();
                if (linkMain == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                var paramEntities = _entities.ParamEntities.Where(c => c.param_id == dbLinkInitiativeParam.InitiativeParam.ParamId);
                if (!paramEntities.Any())
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                var param = paramEntities.FirstOrDefault();
                if (param == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                // As with conditions, a LinkInitiativeParamId of 0 passes this duplicate test
                // unless a stored row has key 0.
                var dbLinkInitiativeParams = _entities.LinkInitiativeParamEntities.Where(c => c.link_initiative_param_id == dbLinkInitiativeParam.LinkInitiativeParamId);
                if (dbLinkInitiativeParams.Any())
                    return DBErrorCode.DB_OBJECT_EXIST;
                //Add link initiative params
                var ent = DbDataConvert.Convert(dbLinkInitiativeParam);
                if (ent == null)
                    return DBErrorCode.DB_OBJECT_INVALID;
                _entities.LinkInitiativeParamEntities.Add(ent);
                // The param row must be saved before any condition is added, because the condition
                // add rejects an InitiativeId with no stored param row.
                _entities.SaveChanges();
                // The saved key is written back before SetLinkPropertyLinkInitiativeId runs, so
                // that call sees the new id.
                dbLinkInitiativeParam.LinkInitiativeParamId = ent.link_initiative_param_id;
                dbLinkInitiativeParam.SetLinkPropertyLinkInitiativeId();
                //Add link initiative condition
                int ret = _dbLinkInitiativeConditionService.AddDbLinkInitiativeCondition(dbLinkInitiativeParam.Conditions);
                if (ret != DBErrorCode.DB_SUCCESSFULLY)
                    return ret;
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Error:\n{0}", e));
                returnValue = DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return returnValue;
            
        }

        public int AddDbLinkInitiativeParam(List<DbLinkInitiativeParam> dbLinkInitiativeParams)
        {
            int result = 0;
            foreach (var dbLinkInitiativeParam in dbLinkInitiativeParams)
            {
                var ret = AddDbLinkInitiativeParam(dbLinkInitiativeParam);
                // Counting works as in the condition service: 0 is success, any other code adds
                // one failure, and every item is tried.
                result += ret == 0 ? 0 : 1;
            }
            return result == 0 ? DBErrorCode.DB_SUCCESSFULLY : DBErrorCode.DB_FAILED; 
        }

        public int DeleteDbLinkInitiativeParam(int dbLinkInitiativeParamId)
        {
            int returnValue = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                var dbLinkInitiativeParams = _entities.LinkInitiativeParamEntities.Where(c => c.link_initiative_param_id == dbLinkInitiativeParamId);
                // An id with no stored row is treated as already deleted and reports success, so
                // deleting the same id twice is not an error.
                if (!dbLinkInitiativeParams.Any())
                    return DBErrorCode.DB_SUCCESSFULLY;
                var initiativeParam = dbLinkInitiativeParams.FirstOrDefault();
                if (initiativeParam != null)
                {
                    // ToList copies the conditions so the loop does not enumerate the navigation
                    // collection that the removals can change.
                    foreach (var linkInitiativeConditionEntity in initiativeParam.LinkInitiativeConditions.ToList())
                    {
                        var dbLinkInitiativeCondition = _entities.LinkInitiativeConditionEntities.FirstOrDefault(x => x.link_condition_id== linkInitiativeConditionEntity.link_condition_id);
                        _entities.LinkInitiativeConditionEntities.Remove(dbLinkInitiativeCondition);
                    }
                }
                _entities.LinkInitiativeParamEntities.Remove(initiativeParam);
                // All removals staged above, conditions and param, are committed by this single
                // SaveChanges.
                _entities.SaveChanges();
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Error:\n{0}", e));
                returnValue = DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return returnValue;
        }

        public int DeleteDbLinkInitiativeParam(List<int> dbLinkInitiativeParamIds)
        {
            int result = 0;
            foreach (var id in dbLinkInitiativeParamIds)
            {
                var ret = DeleteDbLinkInitiativeParam(id);
                // Ids that are not found also return 0 here, so they never count as failures.
                result += ret == 0 ? 0 : 1;
            }
            return result == 0 ? DBErrorCode.DB_SUCCESSFULLY : DBErrorCode.DB_FAILED; 
        }

        public int UpdateDbLinkInitiativeParam(DbLinkInitiativeParam dbLinkInitiativeParam)
        {
            int returnValue = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                var dbLinkInitiativeParams = _entities.LinkInitiativeParamEntities.Where(c => c.link_initiative_param_id== dbLinkInitiativeParam.LinkInitiativeParamId);
                if (!dbLinkInitiativeParams.Any())
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                var param = dbLinkInitiativeParams.FirstOrDefault();
                if (param == null)
                    return DBErrorCode.DB_OBJECT_INVALID;
                //update self 
                param.link_main_id = dbLinkInitiativeParam.LinkMainId;
                // A null InitiativeParam throws here; the catch below logs it at Info level and
                // reports DB_UNKNON_EXCEPTION.
                param.param_id = dbLinkInitiativeParam.InitiativeParam.ParamId;
                param.param_index = dbLinkInitiativeParam.ParamIndex;
                param.condition_logic_type = dbLinkInitiativeParam.ConditionsLogicType;
                //update conditions
                dbLinkInitiativeParam.SetLinkPropertyLinkInitiativeId();
                UpdateLinkInitiativeCondition(dbLinkInitiativeParam, param);
                // This save commits the param's own field changes; the sync has already called
                // SaveChanges, and the condition service saves after each add and update.
                _entities.SaveChanges();
            }
            catch(Exception e)
            {
                Logger.Info(e.ToString());
                returnValue = DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return returnValue;
            
        }

        /// <summary>
        /// Brings the stored conditions of one param in line with the new list by comparing
        /// condition ids from the argument with those on the stored entity's
        /// LinkInitiativeConditions. FindDiffrence with the new ids first gives the add set, the
        /// same call with the stored ids first gives the delete set, and FindSame gives the ids to
        /// update.
        /// </summary>
        void UpdateLinkInitiativeCondition(DbLinkInitiativeParam dbLinkInitiativeParam, LinkInitiativeParamEntity linkInitiativeParamEntity)
        {
            // Both id lists are copied with ToList, so all three sets come from the ids as they
            // were before any add or delete below.
            var dbNewConditionIds = dbLinkInitiativeParam.Conditions.Select(x => x.LinkInitiativeConditionId).ToList();
            var dbConditionIds = linkInitiativeParamEntity.LinkInitiativeConditions.Select(c => c.link_condition_id).ToList();
            //add 
            List<int> ret = new List<int>();
            CollectionCompare.FindDiffrence(dbNewConditionIds, dbConditionIds, ret);
            foreach (var dbLinkInitiativeCondition in dbLinkInitiativeParam.Conditions.Where(x => ret.Contains(x.LinkInitiativeConditionId)).ToList())
            {
                // Every new condition whose id is in the add set is added, including several that
                // share id 0.
                var retCode = _dbLinkInitiativeConditionService.AddDbLinkInitiativeCondition(dbLinkInitiativeCondition);
            }
            //delete 
            List<int> ret1 = new List<int>();
            CollectionCompare.FindDiffrence(dbConditionIds, dbNewConditionIds, ret1);
            foreach (var i in ret1)
            {
                // These removals are only staged; the SaveChanges at the end of this method
                // commits them.
                var dbLinkInitiativeCondition = _entities.LinkInitiativeConditionEntities.FirstOrDefault(x => x.link_condition_id== i);
                _entities.LinkInitiativeConditionEntities.Remove(dbLinkInitiativeCondition);
            }
            //update
            List<int> ret2 = new List<int>();
            CollectionCompare.FindSame(dbNewConditionIds, dbConditionIds, ret2);
            foreach (var i in ret2)
            {
                // When several new conditions share an id, only the first one found is passed to
                // the update.
                var dbLinkInitiativeCondition = dbLinkInitiativeParam.Conditions.FirstOrDefault(x => x.LinkInitiativeConditionId== i);
                // The condition service overwrites the stored row's fields and saves it at once.
                var retCode = _dbLinkInitiativeConditionService.UpdateDbLinkInitiativeCondition(dbLinkInitiativeCondition);
            }
            _entities.SaveChanges();
        }

        public int UpdateDbLinkInitiativeParam(List<DbLinkInitiativeParam> dbLinkInitiativeParams)
        {
            // A null list gets DB_FAILED; otherwise every param is updated, and any nonzero result
            // makes the whole call return DB_FAILED.
            if (dbLinkInitiativeParams == null) return DBErrorCode.DB_FAILED;
            int result = 0;
            foreach (var dbLinkInitiativeParam in dbLinkInitiativeParams)
            {
                var ret = UpdateDbLinkInitiativeParam(dbLinkInitiativeParam);
                result += ret == 0 ? 0 : 1;
            }
            return result == 0 ? DBErrorCode.DB_SUCCESSFULLY : DBErrorCode.DB_FAILED; 
        }
    }
}
