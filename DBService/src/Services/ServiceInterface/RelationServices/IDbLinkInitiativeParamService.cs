using System.Collections.Generic;
using DBService.DBData.LinkRelationOnly;

namespace DBService.Services.ServiceInterface.RelationServices
{
    /// <summary>
    /// Write operations for initiative params, one overload for a single item and one for a list;
    /// delete works by id, add and update by object, all returning an int.
    /// </summary>
    internal interface IDbLinkInitiativeParamService
    {
        int AddDbLinkInitiativeParam(DbLinkInitiativeParam dbLinkInitiativeParam);
        int AddDbLinkInitiativeParam(List<DbLinkInitiativeParam> dbLinkInitiativeParams);
        int DeleteDbLinkInitiativeParam(int dbLinkInitiativeParamId);
        int DeleteDbLinkInitiativeParam(List<int> dbLinkInitiativeParamIds);
        int UpdateDbLinkInitiativeParam(DbLinkInitiativeParam dbLinkInitiativeParam);
        int UpdateDbLinkInitiativeParam(List<DbLinkInitiativeParam> dbLinkInitiativeParams);


    }
}
