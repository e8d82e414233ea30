/*
 * Declares add, delete and update operations for link records, each taking either one item or a
 * list, and each returning an int.
 */
using DBService.DBData.LinkRelationOnly;
using System.Collections.Generic;

namespace DBService.Services.ServiceInterface.RelationServices
{
    /// <summary>
    /// The interface is internal, so only code in this assembly can implement or reference it.
    /// </summary>
    internal interface IDbLinkRecordService
    {
        int AddDbLinkRecord(DbLinkRecord dbLinkRecord);
        int AddDbLinkRecord(List<DbLinkRecord> dbLinkRecords);
        int DeleteDbLinkRecord(int dbLinkRecordId);
        int DeleteDbLinkRecord(List<int> dbLinkRecordIds);
        int UpdateDbLinkRecord(DbLinkRecord dbLinkRecord);
        int UpdateDbLinkRecord(List<DbLinkRecord> dbLinkRecords);
    }
}
