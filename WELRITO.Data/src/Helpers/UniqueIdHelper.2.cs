/*
 * Hands out sequential uint ids from a single static counter. The first call returns 1, and after
 * uint.MaxValue the counter wraps so that the next id is 0.
 */
namespace WELRITO.Data.Helpers
{
    /// <summary>
    /// 唯一标识生成器
    /// </summary>
    public class UniqueIdHelper
    {
        #region Static

        /// <summary>
        /// 唯一标识
        /// </summary>
        private static uint _uniqueId;

        /// <summary>
        /// 获取新的唯一值
        /// </summary>
        /// <returns></returns>
        public static uint NewUniqueId()
        {
            if (uint.MaxValue == _uniqueId)
            {
                _uniqueId = 0;
            }
            else
            {
                _uniqueId++;
            }
            return _uniqueId;
        }
        #endregion
    }
}
