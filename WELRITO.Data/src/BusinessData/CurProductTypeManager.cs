/*
 * Keeps one product-type string for the whole process in a static field. The static setter and
 * getter read and write that field. Every instance's CurrentType reads the same value.
 */
namespace WELRITO.Data.BusinessData
{
    public class CurProductTypeManager
    {
        /// <summary>
        /// The field is static, so an instance created anywhere sees the value last set through
        /// SetCurProductType.
        /// </summary>
        private static string _currentType;
        public string CurrentType
        {
            get { return _currentType; }
            private set { _currentType = value; }
        }

        /// <summary>
        /// 设置当前产品类型
        /// </summary>
        /// <param name="type"></param>
        public static void SetCurProductType(string type)
        {
            _currentType = type;
        }
        /// <summary>
        /// 获取当前产品类型
        /// </summary>
        /// <returns></returns>
        public static string GetCurProductType()
        {
            return _currentType;
        }
    }
}
