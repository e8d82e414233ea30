/*
 * Holds one shared, writable en-US culture for formatting doubles consistently.
 */
using System.Globalization;


namespace WELRITO.Controls
{
    /// <summary>
    /// double 格式化
    /// </summary>
    public static class DoubleExtension
    {
        public static CultureInfo Culture = new CultureInfo("en-US");

    }
}
