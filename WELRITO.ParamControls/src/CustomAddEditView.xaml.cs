/*
 * Sizes an add/edit view's inner grid and its window from fixed layout numbers, scaled between the
 * resolution helper's Width and Height and the primary screen. The grid follows every size change
 * of the view. ResetWindow sets the default size and title. ResetWindowSize recomputes the size
 * from a row count and then calls InitWindow. Close(b) stores the result that Show hands back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace WELRITO.ParamControls {
    public partial class CustomAddEditView {
        public static readonly DependencyProperty AddGridHeightProperty = DependencyProperty.Register("AddGridHeight", typeof(double), typeof(CustomAddEditView), new PropertyMetadata());
        public static readonly DependencyProperty AddGridWidthProperty = DependencyProperty.Register("AddGridWidth", typeof(double), typeof(CustomAddEditView), new PropertyMetadata());
        public double AddGridHeight {
            get {
                return (double)GetValue(AddGridHeightProperty);
            }
            set {
                SetValue(AddGridHeightProperty, value);
            }
        }
        public double AddGridWidth {
            get {
                return (double)GetValue(AddGridWidthProperty);
            }
            set {
                SetValue(AddGridWidthProperty, value);
            }
        }
        public  CustomAddEditView() {
           
            InitializeComponent();
            // Both properties are registered with no default in their metadata, so these sizes
            // come from whatever was set on them; the SizeChanged handler replaces them once the
            // view is sized.
            this.addGrid.Height = AddGridHeight;
            this.addGrid.Width = AddGridWidth;
            this.SizeChanged += CustomAddEditView_SizeChanged;
           
        }

        private void CustomAddEditView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Scales the new size by the helper's Height over the primary screen height: a
            // 600-high view, with a helper Height of 1080 on a 2160-high screen, gives a 300-high
            // grid.
            this.addGrid.Height = e.NewSize.Height * WELRITO.Framework.Helpers.ResolutionHelper.GetInstance.Height / SystemParameters.PrimaryScreenHeight;
            this.addGrid.Width = e.NewSize.Width *WELRITO.Framework.Helpers.ResolutionHelper.GetInstance.Width / SystemParameters.PrimaryScreenWidth;
        }

        private Nullable<bool> _dialogResult = false;
        public override Nullable<bool> Show() {
            // Resetting to false first means a show ended by the cancel button, which never
            // touches the field, reports false; only Close(b) stores another value.
            _dialogResult = false;
            base.Show();
            return _dialogResult;
        }

        public void Close(Nullable<bool> b) {
            _dialogResult = b;
            base.Close(true);
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e) {
            base.Close(true);
        }
        protected override void ResetWindow() {
            AddGridHeight = 561;
            AddGridWidth = 850;
            CurrentWindowHeight = (600 / WELRITO.Framework.Helpers.ResolutionHelper.GetInstance.Height * SystemParameters.PrimaryScreenHeight);
            CurrentWindowWidth = (850 / WELRITO.Framework.Helpers.ResolutionHelper.GetInstance.Width * SystemParameters.PrimaryScreenWidth);
            this.CurrentWindowResizeMode = ResizeMode.NoResize;
            this.CurrentWindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Title = DotNet.Language.LanguagePackage.FindKey("Add");
        }

        public void ResetWindowSize(int count, bool allowMax = false)
        {
            // Each row adds 14 units (count * 28 / 2), so 5 rows give a 371 grid and a 410 window
            // before scaling. The window is scaled the opposite way to the SizeChanged handler.
            this.addGrid.Height = ((301 + ((count) * 28 / 2)));
            this.addGrid.Width = (810);
            CurrentWindowHeight = ((340 + ((count) * 28 / 2)) * SystemParameters.PrimaryScreenHeight / WELRITO.Framework.Helpers.ResolutionHelper.GetInstance.Height);
            CurrentWindowWidth = (810 * SystemParameters.PrimaryScreenWidth / WELRITO.Framework.Helpers.ResolutionHelper.GetInstance.Width);
            // From 19 rows on (340 + 19 * 14 = 606) the window passes 600 scaled units, so both
            // the grid and the window are held at 600.
            if (CurrentWindowHeight > 600 * SystemParameters.PrimaryScreenHeight/ WELRITO.Framework.Helpers.ResolutionHelper.GetInstance.Height)
            {
                this.addGrid.Height = 600;
                CurrentWindowHeight = (600 * SystemParameters.PrimaryScreenHeight/ WELRITO.Framework.Helpers.ResolutionHelper.GetInstance.Height);
            }
            // Without allowMax the resize mode stays as it was, which ResetWindow sets to
            // NoResize.
            if (allowMax)
            {
                this.CurrentWindowResizeMode = ResizeMode.CanResize;
            }
           
            InitWindow();
        }
    }
}
