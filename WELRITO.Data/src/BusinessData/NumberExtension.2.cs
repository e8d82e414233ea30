/*
 * Exposes one shared, settable static en-US CultureInfo that other code can read.
 */
namespace WELRITO.Data.BusinessData
{
    public static class NumberExtension
    {
        public static System.Globalization.CultureInfo Culture = new System.Globalization.CultureInfo("en-US");


    }

}
