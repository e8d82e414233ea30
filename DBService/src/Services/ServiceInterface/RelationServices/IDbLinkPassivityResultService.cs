using System.Collections.Generic;
using DBService.DBData.LinkRelationOnly;

namespace DBService.Services.ServiceInterface.RelationServices
{
    /// <summary>
    /// Add, delete and update for passivity results, each offered for one item or a list; delete
    /// uses ids, the others whole objects, and all return an int.
    /// </summary>
    internal interface IDbLinkPassivityResultService
    {
        int AddDbLinkPassivityResult(DbLinkPassivityResult dbLinkPassivityResult);
        int AddDbLinkPassivityResult(List<DbLinkPassivityResult> dbLinkPassivityResults);
        int DeleteDbLinkPassivityResult(int dbLinkPassivityResultId);
        int DeleteDbLinkPassivityResult(List<int> dbLinkPassivityResultIds);
        int UpdateDbLinkPassivityResult(DbLinkPassivityResult dbLinkPassivityResult);
        int UpdateDbLinkPassivityResult(List<DbLinkPassivityResult> dbLinkPassivityResults);
    }
}
