/*
 * Adds a DataSource attached property that sizes a DataGrid's columns to their text. When the
 * value changes, it highlights matching headers if search is on, then measures header names and
 * cell values in the grid's own font. If the measured widths fit the grid, each column gets a
 * proportional share as its star width and MinWidth. Otherwise GetDisplayWidths spreads the space
 * while keeping each column's minimum. The search flag and filter set by SetSearchInfo are static,
 * so every grid using the behavior shares them.
 */
using WELRITO.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
namespace WELRITO.ParamControls.Behaviors
{
    public class DataGridColumnsBehavior
    {

        #region DataSourceProperty


        /// <summary>
        /// Read only inside DataSourcePropertyChanged, so a new search takes effect on a grid only
        /// when its DataSource next changes.
        /// </summary>
        private static bool IsSearch = false;
        private static string  Filter ;

        /// <summary>
        /// Only stores the values; call it before assigning the new DataSource for the header
        /// highlighting to apply.
        /// </summary>
        public static void SetSearchInfo(bool isSearch,string filter)
        {
            IsSearch = isSearch;
            Filter = filter;
        }


        /// <summary>
        /// Widths can be measured only when the value is a DataView or a list holding DataRowView
        /// items; for other lists the callback returns before touching column widths.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.RegisterAttached("DataSource", typeof(IList), typeof(DataGridColumnsBehavior), new UIPropertyMetadata(null, DataSourcePropertyChanged));

        private static void DataSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid == null)
            {
                return;
            }
            foreach (var item in dataGrid.Columns)
            {
                if (IsSearch)
                {
                    // With IsSearch true, Filter must be non-null, since string.Contains throws on
                    // a null argument.
                    if (item.Header.ToString().Contains(Filter))
                    {
                        item.HeaderStyle = Application.Current.FindResource("DialogDefaultDataGridColumnHeaderSelected") as Style;
                        
                    }
                    
                }
            }
            var minDisplayWidths = new List<double>();
            // Each entry is the larger of the column's widest cell and its minimum display width;
            // the minimums themselves come back through minDisplayWidths.
            var columnWidths = GetColumnTextWidths(e.NewValue as IList, dataGrid, ref minDisplayWidths);
            if (!columnWidths.Any())
            {
                return;
            }

            // Uses the grid's explicit Width less a 5-unit margin, so a grid with automatic width
            // (NaN) keeps its column widths.
            var controlDisplayWidth = dataGrid.Width - 5;
            if (double.IsNaN(controlDisplayWidth) || controlDisplayWidth < 0)
            {
                return;
            }

            var columnWidthTotle = columnWidths.Sum();

            GetHeaderTextWidths(e.NewValue as IList, dataGrid);

            if (!columnWidths.Any())
            {
                return;
            }

            //当最大文本宽度小于控件宽度时，让列宽根据最大文本宽度进行拉伸
            if (columnWidthTotle <= controlDisplayWidth)
            {
                for (var i = 0; i < dataGrid.Columns.Count; i++)
                {
                    // Example: display width 500 and text widths 100 and 150 (total 250) give 200
                    // and 300. The grid's columns are indexed against the table's, so their count
                    // and order are expected to match.
                    var columnLength = controlDisplayWidth * columnWidths[i] / columnWidthTotle;
                    dataGrid.Columns[i].MinWidth = columnLength;
                    var width = new DataGridLength(columnLength, DataGridLengthUnitType.Star);
                    dataGrid.Columns[i].Width = width;
                }
                return;
            }
            else
            {
                var dispalyWidths = GetDisplayWidths(columnWidths, minDisplayWidths, controlDisplayWidth);
                for (var i = 0; i < dataGrid.Columns.Count; i++)
                {
                    dataGrid.Columns[i].MinWidth = minDisplayWidths[i];
                    // Star widths are relative, so the 5-unit padding only slightly shifts the
                    // proportions between columns.
                    var width = new DataGridLength(dispalyWidths[i] + 5, DataGridLengthUnitType.Star);
                    dataGrid.Columns[i].Width = width;
                }
            }
        }

        public static void SetDataSource(DependencyObject element, IList value)
        {
            element.SetValue(DataSourceProperty, value);
        }

        public static IList GetDataSource(DependencyObject element)
        {
            return element.GetValue(DataSourceProperty) as IList;
        }

        /// <summary>
        /// Columns whose maximum equals their minimum keep that width and are taken out of the
        /// shared space. The rest share what is left in proportion to their maximums. Example:
        /// display 300, maximums [100,400], minimums [100,80]: column 0 keeps 100, leaving 200, and
        /// column 1 gets 200*400/400 = 200.
        /// </summary>
        private static List<double> GetDisplayWidths(List<double> columnMaxWidths, List<double> columnMinWidths, double controlDisplayWidth)
        {
            //当按最大显示宽度会使显示宽度小于实际文本宽度时，按最小显示宽度显示文本
            if (columnMinWidths.Sum() >= controlDisplayWidth)
            {
                return new List<double>(columnMinWidths);
            }

            var resultWidths = new List<double>(columnMinWidths);
            var leftWidth = controlDisplayWidth;
            var maxWidthTotal = 0.0;
            var maxWidthIndexs = new List<int>();
            for (var i = 0; i < columnMaxWidths.Count; i++)
            {
                //计算占用显示宽度超过列最大宽度的列数和宽度
                if (columnMaxWidths[i] == columnMinWidths[i])
                {
                    leftWidth -= columnMinWidths[i];
                }
                //未超过列最大宽度的列
                else
                {
                    maxWidthIndexs.Add(i);
                    maxWidthTotal += columnMaxWidths[i];
                }
            }

            // i advances only when no item is removed, because RemoveAt shifts the next index into
            // position i.
            for (var i = 0; i < maxWidthIndexs.Count; )
            {
                var index = maxWidthIndexs[i];
                if (leftWidth * columnMaxWidths[index] / maxWidthTotal <= columnMinWidths[index])
                {
                    resultWidths[index] = columnMinWidths[index];
                    maxWidthTotal -= columnMinWidths[index];
                    maxWidthIndexs.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
            for (var i = 0; i < maxWidthIndexs.Count; i++)
            {
                var index = maxWidthIndexs[i];
                // Columns still listed here split leftWidth in the ratio of their maximum widths.
                resultWidths[index] = leftWidth * columnMaxWidths[index] / maxWidthTotal;
            }

            return resultWidths;
        }

        /// <summary>
        /// Measures each DataColumn's ToString text. When the source is not a DataView, the view
        /// comes from the first DataRowView. An empty or null source returns an empty list.
        /// </summary>
        private static List<double> GetHeaderTextWidths(IList dataSource, DataGrid dataGrid)
        {
            var columnWidths = new List<double>();
            if (dataSource == null)
            {
                return columnWidths;
            }

            var dataView = dataSource as DataView;
            if (dataView == null)
            {
                var dataRows = dataSource.OfType<DataRowView>();
                if (!dataRows.Any())
                {
                    return columnWidths;
                }

                dataView = dataRows.FirstOrDefault().DataView;
            }

            foreach (var column in dataView.Table.Columns)
            {
                columnWidths.Add(GetTextWidth(column.ToString(), dataGrid));
            }
            return columnWidths;
        }

        /// <summary>
        /// Clears the caller's list, or creates one if it is null, before filling it. When the
        /// source has no rows, header widths serve as both the maximum and the minimum.
        /// </summary>
        private static List<double> GetColumnTextWidths(IList dataSource, DataGrid dataGrid, ref List<double> minDisplayWidths)
        {
            if (minDisplayWidths == null)
            {
                minDisplayWidths = new List<double>();
            }
            else
            {
                minDisplayWidths.Clear();
            }
            var HeaderColumnWidths = GetHeaderTextWidths(dataSource, dataGrid);
            if (!HeaderColumnWidths.Any())
            {
                foreach(var HeaderColumnWidth in HeaderColumnWidths)
                {
                    minDisplayWidths.Add(HeaderColumnWidth);
                }
                return HeaderColumnWidths;
            }
            var dataRows = dataSource.OfType<DataRowView>();
            if (!dataRows.Any())
            {
                foreach (var HeaderColumnWidth in HeaderColumnWidths)
                {
                    minDisplayWidths.Add(HeaderColumnWidth);
                }
                return HeaderColumnWidths;
            }
            // This query is deferred, so it is enumerated again for every column inside the loop
            // below.
            var rows = dataRows.Select(x => x.Row.ItemArray);

            // The column count comes from the first row's ItemArray, and HeaderColumnWidths is
            // indexed with the same j.
            var columnCount = rows.FirstOrDefault().Count();
            var result = new List<double>();

            for (var j = 0; j < columnCount; j++)
            {
                double columnMinWidth = -1;
                var columnMaxWidth = GetColumnMaxWidth(rows.Select(x => x.ElementAt(j)), dataGrid, ref columnMinWidth);

                var HeaderColumnWidth = HeaderColumnWidths[j];

                // The header sets a floor. Example: header 90, truncated text 120, widest cell 150
                // gives a minimum of 120 and a result of 150.
                if (columnMinWidth < HeaderColumnWidth)
                {
                    columnMinWidth = HeaderColumnWidth;
                }

                minDisplayWidths.Add(columnMinWidth);

                if (columnMaxWidth >= columnMinWidth)
                {
                    result.Add(columnMaxWidth);
                }
                else
                {
                    result.Add(columnMinWidth);
                }
            }
        
            return result;
        }

        /// <summary>
        /// Returns the widest cell's measured width and keeps that cell's text. The minimum display
        /// width is that text measured in full when it has at most 10 characters, or as its first
        /// 10 characters plus "..." otherwise. With no cells, it returns -1 and the minimum becomes
        /// the width of an empty string.
        /// </summary>
        private static double GetColumnMaxWidth(IEnumerable<object> cells, Control showControl, ref double minDisplayWidth)
        {
            var minDisplayString = string.Empty;
            var maxWidth = -1.0;
            foreach (var cell in cells)
            {
                var width = GetTextWidth(cell.ToString(), showControl);
                // The maxWidth < 0 test accepts the first cell. On ties the earlier cell's text is
                // kept, since a later one must be strictly wider.
                if (maxWidth < 0 || maxWidth < width)
                {
                    maxWidth = width;
                    minDisplayString = cell.ToString();
                }
            }

            if (minDisplayString.Length <= 10)
            {
                minDisplayWidth = GetTextWidth(minDisplayString, showControl);
            }
            else
            {
                minDisplayWidth = GetTextWidth(minDisplayString.Substring(0, 10) + "...", showControl);
            }


            return maxWidth;
        }

        /// <summary>
        /// Measures with the control's font family, style, weight, stretch and size, then adds 24
        /// units of padding, so an empty string measures 24.
        /// </summary>
        private static double GetTextWidth(string text, Control showControl)
        {
            var formattedText = new FormattedText(
                text,
                System.Globalization.CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                new Typeface(showControl.FontFamily, showControl.FontStyle, (System.Windows.FontWeight)showControl.FontWeight, showControl.FontStretch),
                showControl.FontSize,
                Brushes.Black);

            return formattedText.Width+24;
        }
        #endregion


    }
}
