/*
 * Enumerations for link, display, parameter, filter and dial-rule product kinds used by the
 * validation configuration.
 */
namespace WELRITO.DataValidationService
{
    public enum LinkType
    {
        TableIndex,
        TableName,
        ParamValue,
        RowIndex,
        TableId
    }

    public enum ShowType
    {
        RowIndex,
        TableName,
        ParamValue
    }

    public enum ParamType
    {
        CommonParam,
        TableAttachParam,
        RowParam
    }

    public enum FilterType
    {
        InCollection,
        OutCollection
    }

    /// <summary>
    /// Explicit values starting at 1, so the default value 0 matches no named member.
    /// </summary>
    public enum DialRuleProductType
    {
        Conventional = 1,
        Trunking = 2,
        MPT = 3
    }
}
