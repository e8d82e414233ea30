/*
 * Row control kinds: none, adding a row, or modifying a row.
 */
namespace WELRITO.ComplexRule
{
    public enum ControlType
    {
        None = 0,
        AddRow = 1,
        ModifyRow = 2
    }
}
