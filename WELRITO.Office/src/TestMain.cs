/*
 * Empty entry point; running it does nothing.
 */
namespace WELRITO.Office
{
    public class TestMain
    {
        public static void Main()
        {
        }
    }
}
