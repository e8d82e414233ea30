/*
 * Declares contracts for locating source data at three levels: a block id, a table taken from a
 * block or a table collection, and one or more rows taken from a table or row collection. Each
 * shares IOrientate, which reports the param ids used for locating, and is configured from a
 * SourceLinkItem through IParseData.
 */
using System.Collections.Generic;
using WELRITO.Data.BusinessData;

namespace CommonBase.SourceLinkServer
{
    public interface IOrientate
    {
        List<int> GetOrientateParamIds();
    }

    /// <summary>
    /// table定位
    /// </summary>
    public interface ITableOrientate : IOrientate, IParseData
    {
        TableParam GetSourceTable(TemplateBase template, int sourceBlockId, TableParam targetTable = null, RowItemParam targetRow = null);
        /// <summary>
        /// Same lookup as the overload above, but it searches a given table collection instead of a
        /// block id.
        /// </summary>
        TableParam GetSourceTable(TemplateBase template, TableCollection sourceTableCollection, TableParam targetTable = null, RowItemParam targetRow = null);

        Dictionary<int, List<string>> GetAllOrientateParamValues(TableCollection tableCollection);

        List<OrientateBlockItem> GetOrientateBlockItems();
    }

    /// <summary>
    /// row定位
    /// </summary>
    public interface IRowOrientate : IOrientate ,IParseData
    {
        RowItemParam GetSourceRow(TemplateBase template, TableParam sourceTable, TableParam targetTable = null, RowItemParam targetRow = null);
        /// <summary>
        /// Unlike GetSourceRow, works on a whole row collection and returns a list; the target
        /// collection is optional.
        /// </summary>
        List<RowItemParam> GetSourceRows(TemplateBase template, RowCollection sourceRowCollection, RowCollection targetRowCollection = null);
        Dictionary<int, List<string>> GetAllOrientateParamValues(RowCollection rowCollection);

        List<OrientateBlockItem> GetOrientateBlockItems();
    }

    public interface IBlockOrientate : IOrientate, IParseData
    {
        /// <summary>
        /// The nullable result lets implementations return null instead of a block id.
        /// </summary>
        int? GetSourceBlockId(TemplateBase template, TableParam targetTable = null, RowItemParam targetRow = null);
        Dictionary<int, List<string>> GetAllOrientateParamValues(List<int> blockIds);
    }
}
