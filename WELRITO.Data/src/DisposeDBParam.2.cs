/*
 * Extension methods that tear down database objects from the top down: a file walks its blocks, a
 * block walks its parameters, and a parameter recurses into its child members. Parameter disposal
 * clears and nulls each of its collections. Block and file disposal process nested items but leave
 * their own Params, Blocks and Notes lists populated.
 */
using System.Linq;
using DBService.DBData;

namespace WELRITO.Data
{
    public static class DisposeDBParam
    {
        /// <summary>
        /// Releases a parameter and, recursively, its child members; a null parameter is ignored.
        /// Afterwards RangeCns, RangeIxsanix, Notes and ChildMembers are all null, so later readers
        /// must null-check them.
        /// </summary>
        public static void DBParamDispose(this DBParam dbParam)
        {
            if (dbParam == null)
            {
                return;
            }
            if (dbParam.RangeCns != null && dbParam.RangeCns.Any())
            {
                dbParam.RangeCns.ToList().ForEach(x => { x = null; });
                dbParam.RangeCns.Clear();
            }
            dbParam.RangeCns =null;
            if (dbParam.RangeIxsanix != null && dbParam.RangeIxsanix.Any())
            {
                dbParam.RangeIxsanix.ToList().ForEach(x =>
                {
                    x = null;
                });
                dbParam.RangeIxsanix.Clear();
            }
            dbParam.RangeIxsanix = null;
            if (dbParam.Notes != null && dbParam.Notes.Any())
            {
                dbParam.Notes.ToList().ForEach(x =>
                {
                    x = null;
                });
                dbParam.Notes.Clear();
            }
            dbParam.Notes = null;
            if (dbParam.ChildMembers != null && dbParam.ChildMembers.Any())
            {
                // ChildMembers is copied with ToList before the recursion and only cleared
                // afterwards, so the list is not changed while it is being walked.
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
        /// dbBlock must not be null, since it is dereferenced without a check. Each parameter is
        /// torn down with DBParamDispose.
        /// </summary>
        public static void DBBlockDispose(this DBBlock dbBlock)
        {
            if (dbBlock.Params != null && dbBlock.Params.Count > 0)
            {
                dbBlock.Params.ToList().ForEach(x =>
                {
                    DBParamDispose(x);
                    x = null;
                });
            }
            if (dbBlock.Notes != null && dbBlock.Notes.Count > 0)
            {
                dbBlock.Notes.ToList().ForEach(x =>
                {
                    x = null;
                });
            }
        }

        /// <summary>
        /// dbFile must not be null. Each block goes through DBBlockDispose, so every parameter in
        /// the file is torn down, including nested child members.
        /// </summary>
        public static void DBFileDispose(this DBFile dbFile)
        {
            if (dbFile.Blocks != null && dbFile.Blocks.Count > 0)
            {
                dbFile.Blocks.ToList().ForEach(x =>
                {
                    DBBlockDispose(x);
                    x = null;
                });
            }
            if (dbFile.Notes != null && dbFile.Notes.Count > 0)
            {
                dbFile.Notes.ToList().ForEach(x =>
                {
                    x = null;
                });
            }
        }
    }
}
