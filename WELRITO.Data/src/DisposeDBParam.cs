/*
 * Extension methods that tear down DBParam, DBBlock and DBFile objects from the top down. A file
 * passes each of its blocks to DBBlockDispose, and a block passes each parameter to
 * DBParamDispose. A parameter then empties its range, note and child lists and sets them to null.
 */
namespace WELRITO.Data
{
    using DBService.DBData;

    using System.Linq;

    /// <summary>
    /// 添加扩展方法，用于当BlockCollection中元素减少时，释放相关的资源,
    /// DBParamDispose、DBBlockDispose、DBFileDispose分别释放参数、数据块和文件中的子项。
    /// </summary>
    public static class DisposeDBParam
    {
        /// <summary>
        /// Clears and drops RangeCns, RangeIxsanix, Notes and ChildMembers. Children are released
        /// recursively, so a deep ChildMembers tree needs a matching stack depth.
        /// </summary>
        public static void DBParamDispose(this DBParam dbParam)
        {
            // A null parameter is ignored, which also covers null entries reached through Params
            // or ChildMembers.
            if (dbParam == null)
            {
                return;
            }

            // RangeCns
            if (dbParam.RangeCns != null && dbParam.RangeCns.Any())
            {
                dbParam.RangeCns.ToList().ForEach(x => x = null);
                dbParam.RangeCns.Clear();
            }
            dbParam.RangeCns = null;

            // RangeIxsanix 
            if (dbParam.RangeIxsanix != null && dbParam.RangeIxsanix.Any())
            {
                dbParam.RangeIxsanix.ToList().ForEach(x => x = null);
                dbParam.RangeIxsanix.Clear();
            }
            dbParam.RangeIxsanix = null;

            // Notes 
            if (dbParam.Notes != null && dbParam.Notes.Any())
            {
                dbParam.Notes.ToList().ForEach(x => x = null);
                dbParam.Notes.Clear();
            }
            dbParam.Notes = null;

            // ChildMembers
            if (dbParam.ChildMembers != null && dbParam.ChildMembers.Any())
            {
                // Each child is released recursively before the parent's ChildMembers list is
                // cleared and dropped.
                dbParam.ChildMembers.ToList().ForEach(x =>
                {
                    DBParamDispose(x);
                    x = null;
                });

                dbParam.ChildMembers.Clear();
            }
            dbParam.ChildMembers = null;
        }

        /// <summary>
        /// dbBlock must be non-null, since only its Params and Notes lists are checked; the Params
        /// list itself is neither cleared nor set to null here.
        /// </summary>
        public static void DBBlockDispose(this DBBlock dbBlock)
        {
            // Params
            if (dbBlock.Params != null && dbBlock.Params.Count > 0)
            {
                dbBlock.Params.ToList().ForEach(x => DBParamDispose(x));
            }

            // Notes
            if (dbBlock.Notes != null && dbBlock.Notes.Count > 0)
            {
                dbBlock.Notes.ToList().ForEach(x => x = null);
            }
        }

        /// <summary>
        /// dbFile must be non-null, and Blocks must hold no null entries because DBBlockDispose
        /// reads each block's lists without a null check.
        /// </summary>
        public static void DBFileDispose(this DBFile dbFile)
        {
            // Blocks
            if (dbFile.Blocks != null && dbFile.Blocks.Count > 0)
            {
                dbFile.Blocks.ToList().ForEach(x => DBBlockDispose(x));
            }

            // Notes
            if (dbFile.Notes != null && dbFile.Notes.Count > 0)
            {
                dbFile.Notes.ToList().ForEach(x => x = null);
            }
        }
    }
}
