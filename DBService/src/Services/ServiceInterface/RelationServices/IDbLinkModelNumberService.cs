using System.Collections.Generic;
using DBService.DBData.LinkRelationOnly;

namespace DBService.Services.ServiceInterface.RelationServices
{
    /// <summary>
    /// Add, delete and update for link model numbers, singly or in lists; deletion is by id and
    /// each call returns an int.
    /// </summary>
    internal interface IDbLinkModelNumberService
    {
        int AddDbLinkModelNumber(DbLinkModelNumber dbLinkModelNumber);
        int AddDbLinkModelNumber(List<DbLinkModelNumber> dbLinkModelNumbers);
        int DeleteDbLinkModelNumber(int dbLinkModelNumbeId);
        int DeleteDbLinkModelNumber(List<int> dbLinkModelNumberIds);
        int UpdateDbLinkModelNumber(DbLinkModelNumber dbLinkModelNumber);
        int UpdateDbLinkModelNumber(List<DbLinkModelNumber> dbLinkModelNumbers);
    }
}
