/*
 * Enumerates message kinds, with zero reserved for Error.
 */
namespace WELRITO.Communication
{
    internal enum MessageType
    {
        Error = 0,
        Hrnpp = 1,
        Hrcpp = 2
    }
}
