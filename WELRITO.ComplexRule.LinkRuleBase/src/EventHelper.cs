using System;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Hooks between the rules and the editor's tables. UpdateRowValue is set by LinkRuleBasePlug
    /// when the rule plugs are initialised and called by the table control after a row is edited.
    /// The 2D-table refresh goes the other way: the table controls register, a rule or the 2D
    /// control raises it.
    /// </summary>
    public static class EventHelper
    {
        private static Action<bool> _refreshTable2D;

        /// <summary>
        /// Re-applies the links of an edited row (template, row).
        /// </summary>
        public static Action<TemplateBase, RowItemParam> UpdateRowValue;

        /// <summary>
        /// Registers a table control's refresh; registering the same handler again keeps one.
        /// </summary>
        public static void RegisterRefreshTable2DHandler(Action<bool> handler)
        {
            _refreshTable2D -= handler;
            _refreshTable2D += handler;
        }

        /// <summary>
        /// Asks the registered tables to refresh (isFlashTable true redraws the current table).
        /// </summary>
        public static void EventHandler(bool isFlashTable)
        {
            _refreshTable2D?.Invoke(isFlashTable);
        }
    }
}
