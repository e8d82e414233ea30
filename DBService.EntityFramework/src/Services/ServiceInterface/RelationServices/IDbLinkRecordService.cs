/*
 * Declares an internal contract for adding, deleting and updating DbLinkRecord records, each
 * operation overloaded for one record and for a list of them.
 */
using System.Collections.Generic;
using DBService.DBData.LinkRelationOnly;

namespace DBService.Services.ServiceInterface.RelationServices
{
    interface IDbLinkRecordService
    {
        int AddDbLinkRecord(DbLinkRecord dbLinkRecord);
        int AddDbLinkRecord(List<DbLinkRecord> dbLinkRecords);
        int DeleteDbLinkRecord(int dbLinkRecordId);
        int DeleteDbLinkRecord(List<int> dbLinkRecordIds);
        int UpdateDbLinkRecord(DbLinkRecord dbLinkRecord);
        int UpdateDbLinkRecord(List<DbLinkRecord> dbLinkRecords);
    }
}
