/*
 * Enum types for control, fleet size, mode, network type and operation kind, all with explicit
 * values; NetworkType has no member with value 2.
 */
namespace WELRITO.ComplexRule
{
    public enum ControlType
    {
        None = 0,
        AddRow = 1,
        ModifyRow = 2,
    }

    internal enum FleetSize
    {
        big = 0,
        samll = 1,
    }

    public enum Mode
    {
        DRANONO = 0,
        DMO = 1,
    }

    public enum NetworkType
    {
        Trunking = 0,
        Convention = 1,
        PublicPhone = 3,
        MPTT = 4,
    }

    public enum OperatType
    {
        Update = 0,
        Add = 1,
        Delete = 2,
    }
}
