/*
 * Declares the option enumerations of the map configuration: language scope, arithmetic operation,
 * one- or two-dimensional table, template type filter, how added values are produced, and value
 * comparison filter. Explicit numbers fix each member's integer value.
 */
namespace WELRITO.FileDataConvertService
{
    public enum MapLanguageType
    {
        All = 0,
        Chinese = 1,
        English = 2,
    }

    public enum OperationType
    {
        Plus = 0,
        Minus = 1,
        Multiply = 2,
        Division = 3,
    }

    public enum TableDataType
    {
        OneDimensional = 0,
        TwoDimensional = 1,
    }

    public enum TemplateTypeFilterType
    {
        InCollection = 0,
        OutCollection = 1,
        Equal = 2,
        NotEqual = 3,
    }

    public enum ValueAddType
    {
        IncreaseValue = 0,
        FixedValue = 1,
    }

    public enum ValueFilterType
    {
        InCollection = 0,
        OutCollection = 1,
        Equal = 2,
        NotEqual = 3,
        MoreThan = 4,
        MoreThanAndEqual = 5,
        LessThan = 6,
        LessThanAndEqual = 7,
    }
}
