/*
 * Declares filter and extender contracts, both configured from a SourceLinkItem through
 * IParseData; an extender returns collection data and exposes the filters it uses.
 */
using System.Collections.Generic;
using WELRITO.Data.BusinessData;
using CommonBase.LinkBase;

namespace CommonBase.SourceLinkServer
{
    public interface IDataFilter : IParseData
    {
        /// <summary>
        /// Returns nothing, so a filter must change the passed collection itself; table and row
        /// targets default to null.
        /// </summary>
        void FilterData(TemplateBase template, CollectionDataBase dataCollection, TableParam targetTable = null, RowItemParam targetRow = null);
        CollectionDataType GetFilterDataType();
        List<TriggerBase> GetTriggers();
    }

    public interface IDataExtend : IParseData
    {
        CollectionDataBase GetExtendDatas(TemplateBase template, bool doFilter,TableParam targetTable = null, RowItemParam targetRow = null);
        List<TriggerBase> GetTriggers();
        List<IDataFilter> GetFilters();
    }
}
