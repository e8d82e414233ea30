/*
 * Maps parameter Ids to the Id of their block, caching each answer for the lifetime of the single
 * shared instance.
 */
using System.Collections.Generic;
using WELRITO.DataBaseService;
using DBService.DBData;

namespace WELRITO.Special
{
    internal class ParamHelper
    {
        public static ParamHelper Instance
        {
            get
            {
                if (null == _instance)
                {
                    lock (_thisLock)
                    {
                        if (null == _instance)
                        {
                            _instance = new ParamHelper();
                        }
                    }
                }

                return _instance;
            }
        }

        private readonly Dictionary<int, int> _paramBlocks = new Dictionary<int, int>();

        private ParamHelper()
        {
        }

        /// <summary>
        /// The dictionary is locked only around reads and writes, not during the database call, so
        /// two threads may query the same Id at once. The recheck before Add keeps the second
        /// result from throwing on a duplicate key, and the first stored value stays. A null block
        /// is not cached, so an Id without a block queries the database on every call and returns
        /// null.
        /// </summary>
        public int? GetBlockIdByParamId(int paramId)
        {
            lock (_paramBlocks)
            {
                if (_paramBlocks.ContainsKey(paramId))
                {
                    return _paramBlocks[paramId];
                }
            }
            var block = DataBaseAdapter.Instance.FindBlockByParamId(paramId);
            if (null == block)
            {
                return null;
            }
            lock (_paramBlocks)
            {
                if (!_paramBlocks.ContainsKey(paramId))
                {
                    _paramBlocks.Add(paramId, block.Id);
                }
            }
            return block.Id;
        }

        #region Members

        private static ParamHelper _instance = null;
        private static object _thisLock = new object();

        #endregion
    }
}
