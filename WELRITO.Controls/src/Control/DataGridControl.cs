/*
 * Keeps the rows' items presenter as wide as the column header row. Once DG_ScrollViewer has
 * loaded, the header presenter from its template sets that width, and each header resize updates
 * it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WELRITO.Controls.Control
{
    public class DataGridControl : System.Windows.Controls.DataGrid
    {
        private UserScrollViewer _scrollViewer;
        private ItemsPresenter _presenter;
        private DataGridColumnHeadersPresenter _columns;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Both parts are required: a wrong type throws on the cast, and a missing scroll
            // viewer fails when Loaded is subscribed.
            _scrollViewer = (UserScrollViewer)this.GetTemplateChild("DG_ScrollViewer");
            _presenter = (ItemsPresenter)this.GetTemplateChild("_ItemsPresenter");

            _scrollViewer.Loaded += _scrollViewer_Loaded;
        }

        private void _scrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            _columns = (_scrollViewer.Template.FindName("PART_ColumnHeadersPresenter", _scrollViewer) as DataGridColumnHeadersPresenter);
            _columns.SizeChanged += _columns_SizeChanged;
            _presenter.Width = _columns.ActualWidth;
        }

        private void _columns_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _presenter.Width = (sender as FrameworkElement).ActualWidth;
        }
    }
}
