/*
 * Add, delete and update for initiative conditions, each with a single-item and a list overload;
 * deletes take ids while adds and updates take whole objects, and every call returns an int.
 */
using System.Collections.Generic;
using DBService.DBData.LinkRelationOnly;

namespace DBService.Services.ServiceInterface.RelationServices
{
    internal interface IDbLinkInitiativeConditionService
    {
        int AddDbLinkInitiativeCondition(DbLinkInitiativeCondition dbLinkInitiativeCondition);
        int AddDbLinkInitiativeCondition(List<DbLinkInitiativeCondition> dbLinkInitiativeConditions);
        int DeleteDbLinkInitiativeCondition(int dbLinkInitiativeConditionId);
        int DeleteDbLinkInitiativeCondition(List<int> dbLinkInitiativeConditionIds);
        int UpdateDbLinkInitiativeCondition(DbLinkInitiativeCondition dbLinkInitiativeCondition);
        int UpdateDbLinkInitiativeCondition(List<DbLinkInitiativeCondition> dbLinkInitiativeConditions);
    }
}
