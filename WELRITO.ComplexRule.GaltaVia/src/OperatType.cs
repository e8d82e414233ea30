/*
 * Operation kinds, with Update as 0, Add as 1 and Delete as 2.
 */
namespace WELRITO.ComplexRule
{
    public enum OperatType
    {
        Update = 0,
        Add = 1,
        Delete = 2
    }
}
