/*
 * Converts between int and bool under two conventions chosen by type. With type 0, zero means
 * false and anything else true. With any other type, only 1 means false, and BoolToNumber writes
 * the matching inverse. Both methods are static on a class with internal access.
 */
namespace DBService.Common
{
    class NumberBoolConverter
    {
        /// <summary>
        /// 转换类型
        /// </summary>
        /// <param name="number">数据值</param>
        /// <param name="type">类型：0--转换成判断true还是false          
        /// 1--和上面正好相反</param>
        /// <returns></returns>
        public static bool NumberToBool(int number, int type = 0)
        {
            if (type == 0)
            {
                if (number == 0)
                    return false;
                else
                    return true;
            }
            else
            {
                // In this branch 0 and 5 both give true; only exactly 1 gives false.
                if (number == 1)
                    return false;
                else
                    return true;
            }
        }
        /// <summary>
        /// 转换类型
        /// </summary>
        /// <param name="boolean">数据值</param>
        /// <param name="type"> 类型：0--数值小的boolean值0时</param>  
        /// <returns></returns>
        public static int BoolToNumber(bool boolean, int type = 0)
        {
            if (type == 0)
            {
                if (boolean)
                    return 1;
                else
                    return 0;
            }
            else
            {
                // A round trip can lose the original number: NumberToBool(5, 1) is true, and
                // BoolToNumber(true, 1) then gives 0, not 5.
                if (boolean)
                    return 0;
                else
                    return 1;
            }
        }
    }
}
