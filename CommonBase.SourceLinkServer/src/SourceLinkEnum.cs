/*
 * Enumerations shared by the source-link code for link kind, parameter kind, orientation mode,
 * value comparison and the shape of collection data.
 */
using System;

namespace CommonBase.SourceLinkServer
{
    public enum SourceLinkType
    {
        /// <summary>
        /// ParamLink is fixed at 0, so it is the default value; RowLink follows as 1.
        /// </summary>
        ParamLink=0,
        RowLink
    }

    public enum ParamType
    {
        CommonParam,
        TableAttachParam,
        RowParam,
        VirtualParam,

    }

    public enum OrientateType
    { 
        Index,
        Param
    }

    public enum ValueFilterType
    {
        InCollection,
        OutCollection,
        Equal,
        NotEqual,
        MoreThan,
        MoreThanAndEqual,
        LessThan,
        LessThanAndEqual
    }

    enum SourceOrientateDataType
    {
        Row,
        Table
    }

    public enum CollectionDataType
    {
        Row,
        Table,
        RamUiValue
    }
}
