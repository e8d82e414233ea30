/*
 * Declares an internal contract for adding, deleting and updating DbLinkPassivityParam records,
 * with each operation overloaded for one record and for a list.
 */
using System.Collections.Generic;
using DBService.DBData.LinkRelationOnly;

namespace DBService.Services.ServiceInterface.RelationServices
{
    interface IDbLinkPassivityParamService
    {
        int AddDbLinkPassivityParam(DbLinkPassivityParam dbLinkPassivityParam);
        int AddDbLinkPassivityParam(List<DbLinkPassivityParam> dbLinkPassivityParams);
        /// <summary>
        /// Both delete overloads work from integer ids rather than entities.
        /// </summary>
        int DeleteDbLinkPassivityParam(int dbLinkPassivityParamId);
        int DeleteDbLinkPassivityParam(List<int> dbLinkPassivityParamIds);
        int UpdateDbLinkPassivityParam(DbLinkPassivityParam dbLinkPassivityParam);
        int UpdateDbLinkPassivityParam(List<DbLinkPassivityParam> dbLinkPassivityParams);
    }
}
