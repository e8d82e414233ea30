/*
 * Shows the editable parameters of one row. Setting RowItem rebuilds the panel with a
 * BasicParamCtl built from the UI groups, table and template stored by the three setters. Focusing
 * or clicking inside the panel shows the matching parameter's documentation. The setters must be
 * called before RowItem changes, because the rebuild reads them only at that moment and leaves the
 * panel empty while no UI groups are set.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WELRITO.Config;
using WELRITO.Controls;
using WELRITO.Controls.Helpers;
using WELRITO.Data.Language;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using DBService.DBData;
using WELRITO.DataManager;

namespace WELRITO.ParamControls
{
    public partial class EditParamsControl : UserControl
    {
        ICollection<DbUiGroup> _uiGroups;
        TableParam _curTableParam;
        public static readonly DependencyProperty RowItemProperty =
            DependencyProperty.Register("RowItem", typeof(RowItemParam), typeof(EditParamsControl),
            new UIPropertyMetadata(null, OnRowItemChanged));
        TemplateBase _currentTemplate;
        public EditParamsControl()
        {
            this.InitializeComponent();
            this.ParentParams.GotFocus += StackPanel_GotFocus;
            gridPannel.SizeChanged += GridPannel_SizeChanged;
            this.ParentParams.MouseLeftButtonDown += StackPanel_MouseLeftButtonDown;
        }

        /// <summary>
        /// Caps the right row at half the grid's height and the expander at 10 below that, so a
        /// grid 600 high gives 300 and 290.
        /// </summary>
        private void GridPannel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.rightRow.MaxHeight = gridPannel.ActualHeight*0.5;
            this.expander.MaxHeight = rightRow.MaxHeight - 10;
        }

        ~EditParamsControl()
        {
            this.ParentParams.MouseLeftButtonDown -= StackPanel_MouseLeftButtonDown;
        }

        public void SetUiGroups(ICollection<DbUiGroup> uiGroups = null)
        {
            _uiGroups = uiGroups;
        }

        public void SetCurTableParam(TableParam table)
        {
            _curTableParam = table;
        }
        public void SetCurrentTemplate(TemplateBase currenttemplate)
        {
            _currentTemplate = currenttemplate;
        }
        public RowItemParam RowItem
        {
            get { return (RowItemParam)GetValue(RowItemProperty); }
            set { SetValue(RowItemProperty, value); }
        }

        /// <summary>
        /// Runs on every RowItem change, including a change to null, which just empties the panel.
        /// </summary>
        public static void OnRowItemChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            EditParamsControl control = d as EditParamsControl;
            if (control != null)
            {
                control.UpdateParamControls();
            }
        }

        /// <summary>
        /// Clearing first means a null row, an empty parameter list or missing UI groups all leave
        /// an empty panel instead of stale controls. The displayed parameters are those ParamFilter
        /// reports as usable, minus ids that ComplexRelateAdapter marks as not editable.
        /// </summary>
        void UpdateParamControls()
        {
            this.ParentParams.Children.Clear();
            if (RowItem == null)
            {
                return;
            }
            if (RowItem.GetParamList().Count > 0)
            {
                if (_uiGroups == null)
                {
                    return;
                }

                var needDisplayParams = ParamFilter.GetUsableParamList(RowItem.GetParamList(), false);
                needDisplayParams = needDisplayParams.FindAll(x => !ComplexRelateAdapter.Instance.IsNotAllowEditParamId(x.Id));
                var ctl = new BasicParamCtl(_uiGroups, needDisplayParams, _currentTemplate, RowItem, 2, true, _curTableParam);
                this.ParentParams.Children.Clear();

                // The row becomes the panel's DataContext because the dialog view model's
                // GetAffectedUiDataContexts only accepts a RowItemParam context.
                this.ParentParams.Tag = RowItem;
                this.ParentParams.DataContext = RowItem;
                this.ParentParams.Children.Add(ctl);
            }
        }



        /// <summary>
        /// get focus event
        /// </summary>
        protected void StackPanel_GotFocus(object sender, RoutedEventArgs e)
        {
            UpdateDescription(e);
        }
        protected void StackPanel_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            UpdateDescription(e);
        }

        /// <summary>
        /// Finds the parameter for the clicked or focused element in this order: its DataContext,
        /// its Tag, then the Tag of an enclosing MutyComboBox or AutoFillTextBox. Events from
        /// combo-box items return at once and stay unhandled. When the documentation view model
        /// exists and no parameter is found, it receives null and the event stays unhandled; every
        /// other path marks the event handled.
        /// </summary>
        private void UpdateDescription(RoutedEventArgs e)
        {
            if (e.OriginalSource is ComboBoxItem)
            {
                return;
            }
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            ParamBase item = element.DataContext as ParamBase;
            if (item == null)
            {
                item = element.Tag as ParamBase;
            }
            if (item == null)
            {
                MutyComboBox mutyComboBox = DependencyObjectHelper.FindParentControl<MutyComboBox>(element) as MutyComboBox;
                if (mutyComboBox != null)
                {
                    item = mutyComboBox.Tag as ParamBase;
                }
            }
            if (item == null)
            {
                AutoFillTextBox autoFillTextBox = DependencyObjectHelper.FindParentControl<AutoFillTextBox>(element) as AutoFillTextBox;
                if (autoFillTextBox != null)
                {
                    item = autoFillTextBox.Tag as ParamBase;
                }
            }
            if (paramDocumentView != null)
            {
                var paramsDocumentViewModel = paramDocumentView.DataContext as ParameterDocumentViewModel;
                if (paramsDocumentViewModel != null)
                {
                    paramsDocumentViewModel.SetCurrentParamDoc(item);
                    if (item == null)
                        return;
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// After the expander collapses, the left row takes the remaining space and the right row
        /// shrinks to fit its content.
        /// </summary>
        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
            this.leftRow.Height = new GridLength(1, GridUnitType.Star);
            this.rightRow.Height = new GridLength(1, GridUnitType.Auto);
        }
    }
}
