/*
 * Holds one static en-US CultureInfo instance for culture-fixed comparison and formatting.
 */
namespace WELRITO.Data.BusinessData
{
    /// <summary>
    /// 括展补位方法
    /// </summary>
    public static class NumberExtension
    {
        public static global::System.Globalization.CultureInfo Culture = new global::System.Globalization.CultureInfo("en-US");  //比对用CultureInfo
    }
}
