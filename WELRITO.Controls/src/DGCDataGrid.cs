using System.Windows;
using System.Windows.Controls;

namespace WELRITO.Controls
{
    /// <summary>
    /// The data grid of the table editors (EditTableParamCtl, Table2dParamContentCtl). Written from
    /// its callers: a DataGrid that also holds RightFrozenCount, the number of last columns the
    /// table editor asks to keep in view (the operation column). WPF freezes columns only on the
    /// left, so the count is kept for the style to use.
    /// </summary>
    public class DGCDataGrid : DataGrid
    {
        public static readonly DependencyProperty RightFrozenCountProperty =
            DependencyProperty.Register("RightFrozenCount", typeof(int), typeof(DGCDataGrid), new PropertyMetadata(0));

        public int RightFrozenCount
        {
            get { return (int)GetValue(RightFrozenCountProperty); }
            set { SetValue(RightFrozenCountProperty, value); }
        }
    }
}
