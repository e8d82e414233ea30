/*
 * Implements IDbNextCmmdService with Add and AddNextCmmd methods that return DB_SUCCESSFULLY
 * without reading or changing any data, and an interface-only GetInstance that returns this
 * object.
 */
using DBService.DBData;
using DBService.Entities;
using DotNet.Log4Net.LogBuilder;

namespace DBService.Services.ServiceInterface
{
    public class DbNextCmmdService : IDbNextCmmdService
    {
        public int Add(DbNextCmmd dbNextCmmd, int NextCmmdId)
        {
            return DBErrorCode.DB_SUCCESSFULLY;
        }


        public int AddNextCmmd(DbCmmdCondition ParentCondtion, DbNextCmmd dbNextCmmd)
        {
            return DBErrorCode.DB_SUCCESSFULLY;
        }


        IDbNextCmmdService IDbNextCmmdService.GetInstance()
        {
            return this;
        }

    }
}
