using System.Collections.Generic;
using DBService.DBData.LinkRelationOnly;

namespace DBService.Services.ServiceInterface.RelationServices
{
    /// <summary>
    /// Write operations for passivity params in single and list forms: add and update take
    /// DbLinkPassivityParam objects, delete takes ids, and each returns an int.
    /// </summary>
    internal interface IDbLinkPassivityParamService
    {
        int AddDbLinkPassivityParam(DbLinkPassivityParam dbLinkPassivityParam);
        int AddDbLinkPassivityParam(List<DbLinkPassivityParam> dbLinkPassivityParams);
        int DeleteDbLinkPassivityParam(int dbLinkPassivityParamId);
        int DeleteDbLinkPassivityParam(List<int> dbLinkPassivityParamIds);
        int UpdateDbLinkPassivityParam(DbLinkPassivityParam dbLinkPassivityParam);
        int UpdateDbLinkPassivityParam(List<DbLinkPassivityParam> dbLinkPassivityParams);


    }
}
