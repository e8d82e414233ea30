/*
 * Four arithmetic operation kinds, numbered zero through three.
 */
namespace WELRITO.FileDataConvertService
{
    public enum OperationType
    {
        Plus = 0,
        Minus = 1,
        Multiply = 2,
        Division = 3,
    }
}
