/*
 * Declares an internal contract for adding, deleting and updating DbLinkModelNumber records, with
 * single-item and list overloads for each operation.
 */
using System.Collections.Generic;
using DBService.DBData.LinkRelationOnly;

namespace DBService.Services.ServiceInterface.RelationServices
{
    interface IDbLinkModelNumberService
    {
        int AddDbLinkModelNumber(DbLinkModelNumber dbLinkModelNumber);
        int AddDbLinkModelNumber(List<DbLinkModelNumber> dbLinkModelNumbers);
        /// <summary>
        /// Delete takes the record's integer id, not the entity.
        /// </summary>
        int DeleteDbLinkModelNumber(int dbLinkModelNumbeId);
        int DeleteDbLinkModelNumber(List<int> dbLinkModelNumberIds);
        int UpdateDbLinkModelNumber(DbLinkModelNumber dbLinkModelNumber);
        int UpdateDbLinkModelNumber(List<DbLinkModelNumber> dbLinkModelNumbers);
    }
}
