/*
 * Base for data items carrying a Display flag, true when constructed.
 */
namespace WELRITO.FileDataDefine
{
    public abstract class DisplayBase
    {
        public DisplayBase()
        {
            Display = true;
        }

        public bool Display { get; set; }
    }
}
