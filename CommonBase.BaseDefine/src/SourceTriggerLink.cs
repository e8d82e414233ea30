/*
 * Finds the table behind an update-source argument by checking its runtime type against five
 * argument classes.
 */
using CommonBase.CommonLib;
using WELRITO.Data.BusinessData;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// 历史保留
    /// 原始更新源和对应TableParam关联
    /// </summary>
    public class SourceTriggerLink : InstanceBase<SourceTriggerLink>
    {
        /// <summary>
        /// 获得Table
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public TableParam GetSourceTableParam(BaseSourceArgs args)
        {
            // A null argument gives null rather than an exception.
            if (args == null)
            {
                return null;
            }
            TableParam retTable = null;
            if (args is BatchAddRowArgs)
            {
                // The five classes are unrelated siblings of BaseSourceArgs, so at most one test
                // can match and their order does not change the result.
                retTable = (args as BatchAddRowArgs).CurrentTable;
            }
            else if (args is BatchDeleteRowArgs)
            {
                retTable = (args as BatchDeleteRowArgs).CurrentTable;
            }
            else if (args is AddRowArgs)
            {
                retTable = (args as AddRowArgs).CurrentTable;
            }
            else if (args is DeleteRowArgs)
            {
                retTable = (args as DeleteRowArgs).CurrentTable;
            }
            else if (args is RowChangedArgs)
            {
                retTable = (args as RowChangedArgs).CurrentTable;
            }

            // Null for any other argument type, including table-bearing ones such as
            // QueryTableDataArgs or InsertRowArgs.
            return retTable;
        }
    }
}
