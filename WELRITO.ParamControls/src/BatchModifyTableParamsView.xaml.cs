/*
 * Provides a batch-edit view for table row parameters, hosted in an 800 by 600 resizable window
 * centred on screen with a localized title. CreateMultiRowElement lays a list of parameters out in
 * a grid and pairs each parameter's editor control with a check box. It also returns one
 * ParamSelectionItem per parameter through an out list. Each check box is bound two-way to its
 * item's IsChecked, so the caller reads which parameters were ticked from those items rather than
 * from the controls.
 */
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using WELRITO.Data.BusinessData;
using WELRITO.Controls;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// BatchModifyTableParamsView.xaml 的交互逻辑
    /// </summary>
    public partial class BatchModifyTableParamsView : BizControlBase
    {
        public GalaSoft.MvvmLight.Command.RelayCommand OKCommand { get; private set; }

        public GalaSoft.MvvmLight.Command.RelayCommand CancelCommand { get; private set; }

        /// <summary>
        /// 要批量修改的行定义数据
        /// </summary>
        public ICollection<RowItemParam> BatchRowItemParams { get; private set; }

        /// <summary>
        /// 参数选择
        /// </summary>
        private ICollection<ParamSelectionItem> ParamSelectionItems { get; set; }

        /// <summary>
        /// Overrides the base window setup: fixed starting size, resize grip, centred start and a
        /// title looked up by language key.
        /// </summary>
        protected override void ResetWindow()
        {
            CurrentWindowHeight = 600;
            CurrentWindowWidth = 800;
            CurrentWindowResizeMode = ResizeMode.CanResizeWithGrip;
            CurrentWindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Title = DotNet.Language.LanguagePackage.FindKey("BatchModifyData1");
        }

        /// <summary>
        /// Fills the grid left to right, then top to bottom: parameter i goes to row i /
        /// columnCount and column i % columnCount, so with 2 columns index 3 lands in row 1, column
        /// 1; an empty list yields a grid with zero rows and an empty selection list.
        /// </summary>
        private FrameworkElement CreateMultiRowElement(int columnCount, List<ParamBase> paramss, out ICollection<ParamSelectionItem> paramSelectionItems)
        {
            // With 5 parameters and 2 columns this gives (5 + 2 - 1) / 2 = 3 rows. columnCount must be
            // above zero, or the division throws.
            int rowCount = (paramss.Count + columnCount - 1) / columnCount;

            // Items are added in the same order as paramss, so index i of this list always belongs
            // to paramss[i] and carries its Id.
            paramSelectionItems = new List<ParamSelectionItem>();

            var container = DataUnitControlFactory._Instance.CreateStandardGrid(rowCount, columnCount);
            container.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            container.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;

            for (int i = 0; i < paramss.Count; i++)
            {
                int row = i / columnCount;
                int column = i % columnCount;

                ParamSelectionItem paramSelectionItem = new ParamSelectionItem()
                {
                    ParamId = paramss[i].Id,
                };

                paramSelectionItems.Add(paramSelectionItem);

                // Each cell gets its own inner grid so the editor and its check box sit side by
                // side within one outer cell.
                Grid elementContainer = new Grid()
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                };

                // Star widths 10 and 1 give the editor ten elevenths of the cell width and the
                // check box the remaining eleventh.
                elementContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
                elementContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var normalElement = DataUnitControlFactory._Instance.CreateElement(paramss[i], ElementMode.Normal, "");
                normalElement.SetValue(Grid.ColumnProperty, 0);
                elementContainer.Children.Add(normalElement);
                var checkBox = paramSelectionItem.GenerateCheckBox();
                checkBox.SetValue(Grid.ColumnProperty, 1);
                elementContainer.Children.Add(checkBox);

                // The inner grid, not the editor, is placed at the computed row and column of the
                // outer grid.
                elementContainer.SetValue(Grid.ColumnProperty, column);
                elementContainer.SetValue(Grid.RowProperty, row);
                container.Children.Add(elementContainer);


            }

            return container;
        }


    }
    /// <summary>
    /// 参数批量编辑选择
    /// </summary>
    internal class ParamSelectionItem
    {
        public int ParamId { get; set; }
        public bool IsChecked { get; set; }
        /// <summary>
        /// Builds a check box whose IsChecked is bound two-way to this item, and the
        /// PropertyChanged trigger writes each tick back at once; because the class raises no
        /// change notification, setting IsChecked in code after binding does not update the box.
        /// </summary>
        public FrameworkElement GenerateCheckBox()
        {
            var cbx = new CheckBox();
            // NaN width lets the check box size itself to its content.
            cbx.Width = double.NaN;
            cbx.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            cbx.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            cbx.ToolTip = DotNet.Language.LanguagePackage.FindKey("SelectedBatch");
            cbx.SetBinding(CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("IsChecked")
            {
                Source = this,
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
            });
            return cbx;
        }
    }
}
