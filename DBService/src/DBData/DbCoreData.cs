/*
 * Base class that gives data classes shared static service objects, plus a helper that runs three
 * id-list comparisons in one call.
 */
using System.Collections.Generic;
using DBService.Common;
using DBService.Services;
using XMLStudio.DBService.DAL.Interface.SqlCe;

namespace DBService.DBData
{
    public class DBCoreData
    {
        protected static readonly DBDataService DbDataService = DBDataService.GetDataService();
        protected static readonly DBLogService DbLogServiceService = DBLogService.GetDataService();
        /// <summary>
        /// Static initializers run when the class is first used, so DbOperation.ConnectionPath must
        /// already be set by then.
        /// </summary>
        protected static readonly DbOperation Entities = DbOperation.GetInstance();

       

        /// <summary>
        /// Each call receives one of the caller's output lists as its third argument.
        /// </summary>
        public void CalculateAddDeleteUpdateDataIds(List<int> dbIdSource, List<int> newIdSource, List<int> dbMoreIds,List<int> newMoreIds,List<int> sameIds)
        {
            //因为是标识判断 
            CollectionCompare.FindDiffrence(dbIdSource, newIdSource, dbMoreIds);
            //newDataSource 因为少了的会被删除
            CollectionCompare.FindDiffrence(newIdSource, dbIdSource, newMoreIds);
            //比较是不是是相同的标志,这样可以少一个循环;不会比较数据库标识少于newsource的标识
            CollectionCompare.FindSame(dbIdSource, newIdSource, sameIds);
        }
    }
}
