/*
 * Declares an internal contract for adding, deleting and updating DbLinkInitiativeCondition
 * records, with each operation overloaded for one item and for a list.
 */
using System.Collections.Generic;
using DBService.DBData.LinkRelationOnly;

namespace DBService.Services.ServiceInterface.RelationServices
{
    interface IDbLinkInitiativeConditionService
    {
        int AddDbLinkInitiativeCondition(DbLinkInitiativeCondition dbLinkInitiativeCondition);
        int AddDbLinkInitiativeCondition(List<DbLinkInitiativeCondition> dbLinkInitiativeConditions);
        /// <summary>
        /// Deletion takes integer ids rather than entities, both singly and as a list.
        /// </summary>
        int DeleteDbLinkInitiativeCondition(int dbLinkInitiativeConditionId);
        int DeleteDbLinkInitiativeCondition(List<int> dbLinkInitiativeConditionIds);
        int UpdateDbLinkInitiativeCondition(DbLinkInitiativeCondition dbLinkInitiativeCondition);
        int UpdateDbLinkInitiativeCondition(List<DbLinkInitiativeCondition> dbLinkInitiativeConditions);
    }
}
