/*
 * Declares an internal contract for adding, deleting and updating DbLinkInitiativeParam records,
 * with every operation offered for a single record and for a list.
 */
using System.Collections.Generic;
using DBService.DBData.LinkRelationOnly;

namespace DBService.Services.ServiceInterface.RelationServices
{
    interface IDbLinkInitiativeParamService
    {
        int AddDbLinkInitiativeParam(DbLinkInitiativeParam dbLinkInitiativeParam);
        int AddDbLinkInitiativeParam(List<DbLinkInitiativeParam> dbLinkInitiativeParams);
        /// <summary>
        /// Both delete overloads identify records by integer id only.
        /// </summary>
        int DeleteDbLinkInitiativeParam(int dbLinkInitiativeParamId);
        int DeleteDbLinkInitiativeParam(List<int> dbLinkInitiativeParamIds);
        int UpdateDbLinkInitiativeParam(DbLinkInitiativeParam dbLinkInitiativeParam);
        int UpdateDbLinkInitiativeParam(List<DbLinkInitiativeParam> dbLinkInitiativeParams);
    }
}
