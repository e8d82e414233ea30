/*
 * Pages a TableInfo's TableData into its ShowItems. The number of rows per page is fitted to the
 * height of the content element, and the page comes from the pager control. Loaded takes the
 * DataContext and subscribes to page changes, and Unloaded removes that subscription. Resizing and
 * data-context changes recompute the pager totals. Page turns only move the window of rows.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WELRITO.Data.BusinessData;
using WELRITO.DataViewService.Models;
using System.Collections.Generic;
using WELRITO.Controls;
namespace WELRITO.DataViewService.UserControls
{
    /// <summary>
    /// Interaction logic for OneDGroupView.xaml
    /// </summary>
    public partial class OneDGroupView : UserControl
    {
        /// <summary>
        /// Until Loaded or a DataContext change replaces it, paging runs against this empty
        /// placeholder.
        /// </summary>
        TableInfo datacontext;
        public OneDGroupView()
        {
            InitializeComponent();
            datacontext = new TableInfo();
            Loaded += TableParamDataGrid_Loaded;
            Unloaded += TableParamDataGrid_Unloaded;
            content.SizeChanged += new SizeChangedEventHandler(Content_SizeChanged);
        }
        private int pageShowCount = 5;

        #region Action Handlers

        private void TableParamDataGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            pager.PageChanged -= Pager_PageChanged;
        }

        private void TableParamDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // A direct cast: a non-TableInfo DataContext throws here. A null DataContext gives a
            // null datacontext, which UpdatePagerView then skips.
            datacontext = (TableInfo)DataContext;
            pager.ShowPageListCount = 5; 
            UpdatePagerView();
            pager.PageChanged += Pager_PageChanged;
        }

        private void Pager_PageChanged(object sender, EventArgs e)
        {
            // false keeps TotalCount and TotalPage as they are, so only the displayed slice
            // changes.
            UpdatePagerView(false);
        }
        private void Content_SizeChanged(object sender, EventArgs e)
        {
            UpdatePagerView();

        }
        void UpdatePagerView(bool isInit = true)
        {
            var height = content.ActualHeight;
            // A fixed 54 is taken off the height before rows are fitted. A content height below 54
            // leaves ShowItems unchanged.
            height -= 54;
            if (height < 0 || datacontext == null)
            {
                return;
            }
            // Rows per page is floor((height - 2) / 37). For example, ActualHeight 300 gives 246,
            // and 244 / 37 truncates to 6 rows. If no row fits, nothing is updated.
            pageShowCount = int.Parse(Math.Truncate((height - 2) / 37).ToString());
            if (pageShowCount == 0)
            {
                return;
            }

            // Totals are only recalculated on init and resize, so paging keeps the page count
            // computed for the current row size.
            if (isInit)
            {
                pager.TotalCount = datacontext.TableData.Count();
                // Total pages is the ceiling of rows / page size, with a minimum of 1. For
                // example, 13 rows at 6 per page gives 2 + 1 = 3 pages; 4 or 0 rows give 1 page.
                var totalPage = (pager.TotalCount / pageShowCount);
                if (totalPage <= 0)
                {
                    totalPage = 1;
                    pager.TotalPage = totalPage;
                }
                else
                {
                    pager.TotalPage = totalPage;
                    if (pager.TotalCount % pageShowCount != 0)
                    {
                        pager.TotalPage += 1;
                    }
                }

            }


            // CurrentPage is 1-based; page 3 at 6 rows per page skips 12 rows.
            var pageItems = datacontext.TableData.Skip((pager.CurrentPage - 1) * pageShowCount).Take(pageShowCount);
            // An empty slice happens when TableData is empty or CurrentPage is past the data, such
            // as after a resize lowers the page count without resetting the page. Then ShowItems
            // becomes the TableData collection itself.
            if (pageItems.Count() == 0)
            {
                datacontext.ShowItems = datacontext.TableData;
                return;
            }

            var items = ConvertToTs(pageItems);

            datacontext.ShowItems = items;
        }
        /// <summary>
        /// Copies the slice into a new collection, so ShowItems is separate from TableData.
        /// </summary>
        private ObservableCollection<ParamGroupInfo> ConvertToTs(IEnumerable<ParamGroupInfo> lists)
        {
            ObservableCollection<ParamGroupInfo> results = new ObservableCollection<ParamGroupInfo>();
            foreach (var item in lists)
            {
                results.Add(item);
            }
            return results;
        }
        #endregion

        private void content_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // The exact-type comparison rejects subclasses of TableInfo as well as null.
            if (this.DataContext == null || this.DataContext.GetType() != typeof(TableInfo))
            {
                return;
            }
            datacontext = (TableInfo)DataContext;
            // A new table always starts on page 1 before totals are recomputed.
            pager.CurrentPage = 1;
            UpdatePagerView();
        }
    }
}
