/*
 * Hands out process-wide sequential ids from a static counter: the first call returns 1, and after
 * UInt32.MaxValue the next call returns 0 and counting resumes.
 */
using System;

namespace WELRITO.Data.Helpers
{
    public class UniqueIdHelper
    {
        /// <summary>
        /// 记载目前为止最后生成的UniqueId
        /// </summary>
        private static UInt32 _uniqueId = 0;
        public static uint NewUniqueId()
        {
            if (UInt32.MaxValue == _uniqueId)
            {
                _uniqueId = 0;
            }
            else
            {
                _uniqueId++;
            }

            return _uniqueId;
        }
    }
}
