/*
 * Gives derived operators the objects from DbOperation.GetInstance and
 * DBDataService.GetDataService.
 */
using DBService.DBData;

namespace DBService.Services
{
    internal class OperatorBase
    {
        protected readonly DbOperation _entities = DbOperation.GetInstance();
        protected readonly DBDataService _dbDataService = DBDataService.GetDataService();
    }
}
