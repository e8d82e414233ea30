/*
 * Declares an internal contract for adding, deleting and updating DbLinkPassivityResult records,
 * with every operation offered for a single record and for a list.
 */
using System.Collections.Generic;
using DBService.DBData.LinkRelationOnly;

namespace DBService.Services.ServiceInterface.RelationServices
{
    interface IDbLinkPassivityResultService
    {
        int AddDbLinkPassivityResult(DbLinkPassivityResult dbLinkPassivityResult);
        int AddDbLinkPassivityResult(List<DbLinkPassivityResult> dbLinkPassivityResults);
        /// <summary>
        /// Deletion identifies results by integer id, one at a time or as a list.
        /// </summary>
        int DeleteDbLinkPassivityResult(int dbLinkPassivityResultId);
        int DeleteDbLinkPassivityResult(List<int> dbLinkPassivityResultIds);
        int UpdateDbLinkPassivityResult(DbLinkPassivityResult dbLinkPassivityResult);
        int UpdateDbLinkPassivityResult(List<DbLinkPassivityResult> dbLinkPassivityResults);
    }
}
