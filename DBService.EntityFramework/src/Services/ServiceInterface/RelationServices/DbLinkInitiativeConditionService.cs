/*
 * Creates and edits link initiative condition rows through the entity context and returns
 * DBErrorCode values instead of throwing. The single add checks the condition and its parent
 * initiative param row, inserts the row, saves it and copies the saved key back onto the caller's
 * object. The single update finds a row by its condition id, overwrites five fields and saves.
 * Each list overload calls its single form once per item and folds the results into one success or
 * failure code.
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
    class DbLinkInitiativeConditionService : IDbLinkInitiativeConditionService
    {
        /// <summary>
        /// Every query, add, remove and SaveChanges in this class goes through this context from
        /// XMLStudioDataEntities.GetInstance().
        /// </summary>
        readonly XMLStudioDataEntities _entities = XMLStudioDataEntities.GetInstance();

        public int AddDbLinkInitiativeCondition(DbLinkInitiativeCondition dbLinkInitiativeCondition)
        {
            int returnValue = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                // Checks return at the first failure, so nothing is added unless the object is
                // non-null, has a nonzero InitiativeId, names a stored initiative param row and
                // does not reuse a stored condition id.
                if(dbLinkInitiativeCondition == null )
                    return DBErrorCode.DB_OBJECT_INVALID;
                if (dbLinkInitiativeCondition.InitiativeId == 0)
                    return DBErrorCode.DB_FIELD_INVALID;
                var dbLinkInitiativeParams = _entities.LinkInitiativeParamEntities.Where(c => c.link_initiative_param_id == dbLinkInitiativeCondition.InitiativeId);
                if (!dbLinkInitiativeParams.Any())
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                var dbinitiative = dbLinkInitiativeParams.FirstOrDefault();
                if (dbinitiative == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                // An id of 0 passes this duplicate test unless a stored row already has
                // link_condition_id 0, so new conditions can be sent with id 0.
                var dbLinkInitiativeConditions = _entities.LinkInitiativeConditionEntities.Where(c => c.link_condition_id == dbLinkInitiativeCondition.LinkInitiativeConditionId);
                if (dbLinkInitiativeConditions.Any())
                    return DBErrorCode.DB_OBJECT_EXIST;
                //Add link initiative condition
                var ent = DbDataConvert.Convert(dbLinkInitiativeCondition);
                if (ent == null)
                    return DBErrorCode.DB_OBJECT_INVALID;
                _entities.LinkInitiativeConditionEntities.Add(ent);
                try
                {
                    _entities.SaveChanges();
                }
                catch
                {
                    // Drop the unsaved row from the shared context so later saves do not retry it.
                    _entities.LinkInitiativeConditionEntities.Remove(ent);
                    // Rethrowing hands the failure to the outer catch, which logs it and turns it
                    // into DB_UNKNON_EXCEPTION.
                    throw;
                }
                // After SaveChanges the entity holds the row's key; writing it back gives the
                // caller the id that later updates match on.
                dbLinkInitiativeCondition.LinkInitiativeConditionId = ent.link_condition_id;
            }
            catch (Exception e)
            {
                // Any exception, including one rethrown from the save, is logged with its full
                // text and reported as a code rather than passed on.
                Logger.Error(string.Format("Error:\n{0}", e));
                returnValue = DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return returnValue;
        }

        public int AddDbLinkInitiativeCondition(List<DbLinkInitiativeCondition> dbLinkInitiativeConditions)
        {
            int result = 0;
            foreach (var dbLinkInitiativeCondition in dbLinkInitiativeConditions)
            {
                var ret = AddDbLinkInitiativeCondition(dbLinkInitiativeCondition);
                // A return of 0 counts as success and any other code as one failure, and every
                // item is still tried after a failure. For example, three conditions where only
                // the second returns DB_OBJECT_EXIST leave result at 1, so the call returns
                // DB_FAILED.
                result += ret == 0 ? 0 : 1;
            }
            // An empty list leaves result at 0 and returns DB_SUCCESSFULLY.
            return result == 0 ? DBErrorCode.DB_SUCCESSFULLY : DBErrorCode.DB_FAILED; 
        }

        public int UpdateDbLinkInitiativeCondition(DbLinkInitiativeCondition dbLinkInitiativeCondition)
        {
            int returnValue = DBErrorCode.DB_SUCCESSFULLY;
            try
            {
                // The row is matched only by LinkInitiativeConditionId; a null argument throws
                // here and ends in the catch below as DB_UNKNON_EXCEPTION, with nothing logged.
                var dbLinkInitiativeConditions = _entities.LinkInitiativeConditionEntities.Where(c => c.link_condition_id== dbLinkInitiativeCondition.LinkInitiativeConditionId);
                if (!dbLinkInitiativeConditions.Any())
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                var cond = dbLinkInitiativeConditions.FirstOrDefault();
                if (cond== null)
                    return DBErrorCode.DB_OBJECT_INVALID;
                // The parent param id is overwritten too, and unlike the add path the new
                // InitiativeId is not checked against stored params.
                cond.link_initiative_param_id = dbLinkInitiativeCondition.InitiativeId;
                cond.condition_index = dbLinkInitiativeCondition.ConditionIndex;
                cond.condition_self_logic = dbLinkInitiativeCondition.ConditionSelfLogicType;
                cond.link_type = dbLinkInitiativeCondition.LinkType;
                cond.condition = dbLinkInitiativeCondition.Condition;
                _entities.SaveChanges();
            }
            catch
            {
                returnValue = DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return returnValue;
        }

        public int UpdateDbLinkInitiativeCondition(List<DbLinkInitiativeCondition> dbLinkInitiativeConditions)
        {
            // A null list gets DB_FAILED here; otherwise results are counted as in the list add.
            if (dbLinkInitiativeConditions == null) return DBErrorCode.DB_FAILED;
            int result = 0;
            foreach (var dbLinkInitiativeCondition in dbLinkInitiativeConditions)
            {
                var ret = UpdateDbLinkInitiativeCondition(dbLinkInitiativeCondition);
                result += ret == 0 ? 0 : 1;
            }
            return result == 0 ? DBErrorCode.DB_SUCCESSFULLY : DBErrorCode.DB_FAILED; 
        }
    }
}
