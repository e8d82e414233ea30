/*
 * Hosts the table-parameter edit area as a BizControlBase and keeps its grid and window sized for
 * the screen. Sizes are converted using the ratio between the primary screen and
 * ResolutionHelper's resolution, and window sizing goes through base-class properties.
 * UpdateWindow sizes by parameter count, ResetWindow applies fixed sizes, and Show returns what
 * Close stored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WELRITO.Framework.Helpers;
using WELRITO.Controls;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// Interaction logic for UpDateTableParamView.xaml
    /// </summary>
    public partial class UpdateTableParamView : BizControlBase
    {
        #region 依赖属性
        public static readonly DependencyProperty UpdateGridHeightProperty = DependencyProperty.Register(
    "UpdateGridHeight", typeof(Double), typeof(CustomAddEditView),
    new PropertyMetadata(Double.NaN));
        public Double UpdateGridHeight
        {
            get { return (Double)GetValue(UpdateGridHeightProperty); }
            set { SetValue(UpdateGridHeightProperty, value); }
        }

        public static readonly DependencyProperty UpdateGridWidthProperty = DependencyProperty.Register(
    "UpdateGridWidth", typeof(Double), typeof(CustomAddEditView),
    new PropertyMetadata(Double.NaN));
        public Double UpdateGridWidth
        {
            get{ return (Double)GetValue(UpdateGridWidthProperty); }
            set { SetValue(UpdateGridWidthProperty, value); }
        }
        #endregion

        private bool? _dialogResult = false;

        public override bool? Show()
        {
            _dialogResult = false;
            base.Show();

            return _dialogResult;
        }
        
        public UpdateTableParamView()
        {
            InitializeComponent();

            // Read after InitializeComponent, so values set in markup apply; left at NaN, the grid
            // sizes itself automatically.
            this.updateGrid.Height = UpdateGridHeight;
            this.updateGrid.Width = UpdateGridWidth;

            this.SizeChanged += new SizeChangedEventHandler(UpdateTableParamView_SizeChanged);
            this.updateGrid.SizeChanged += new SizeChangedEventHandler(UpdateGrid_SizeChanged);
        }

        void UpdateGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The right row may take at most 40% of the grid, and the expander 10 less: a grid 500
            // high gives 200 and 190.
            this.rightRow.MaxHeight = this.updateGrid.ActualHeight * 0.4;
            this.expander.MaxHeight = this.rightRow.MaxHeight - 10;

        }

        void UpdateTableParamView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Scales the control's new size by ResolutionHelper's size over the screen size. For
            // example, a 600-high control with a ResolutionHelper height of 1080 on a 720-high
            // screen gives a grid 900 high.
            this.updateGrid.Height = e.NewSize.Height * ResolutionHelper.GetInstance.Height / System.Windows.SystemParameters.PrimaryScreenHeight;
            this.updateGrid.Width = e.NewSize.Width * ResolutionHelper.GetInstance.Width / System.Windows.SystemParameters.PrimaryScreenWidth;
        }
        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
            // Collapsing the expander gives the freed space to the left row and lets the right row
            // shrink to its content.
            this.leftRow.Height = new GridLength(1, GridUnitType.Star);
            this.rightRow.Height = new GridLength(1, GridUnitType.Auto);
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public void Close(bool? b)
        {
            _dialogResult = b;
            base.Close(true);
        }

        /// <summary>
        /// 重置窗体大小为固定大小
        /// </summary>
        protected override void ResetWindow()
        {
            // Fixed sizes: a 561 by 850 grid in a 600 by 850 window scaled to the screen, not
            // resizable and centred.
            this.UpdateGridHeight = 561;
            this.UpdateGridWidth = 850;
            this.CurrentWindowHeight = (600/ResolutionHelper.GetInstance.Height)*System.Windows.SystemParameters.PrimaryScreenHeight;
            this.CurrentWindowWidth = (850 / ResolutionHelper.GetInstance.Width) * System.Windows.SystemParameters.PrimaryScreenWidth;
            this.CurrentWindowResizeMode = ResizeMode.NoResize;
            this.CurrentWindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Title = DotNet.Language.LanguagePackage.FindKey("Edit1");
        }

        /// <summary>
        /// 根据参数个数调整窗体大小
        /// </summary>
        public void UpdateWindow(int count, bool allowMax = false)
        {
            // Under 8 parameters, each adds 28 to a base of 301 in a 500-wide grid, so 5
            // parameters give 441. From 8 up, the width is 810 and each parameter adds 14, since
            // count * 28 is halved in integer math: 9 give 301 + 126 = 427. The window is 39
            // taller than the grid before scaling.
            if (count < 8)
            {
                this.updateGrid.Height = 301 + count * 28;
                this.updateGrid.Width = 500;
                this.CurrentWindowHeight = (340 + count * 28) * System.Windows.SystemParameters.PrimaryScreenHeight / ResolutionHelper.GetInstance.Height;
                this.CurrentWindowWidth = 500 * System.Windows.SystemParameters.PrimaryScreenWidth / ResolutionHelper.GetInstance.Width;
            }
            else
            {
                this.updateGrid.Height = 301 + count * 28 / 2;
                this.updateGrid.Width = 810;
                this.CurrentWindowHeight = (340 + count * 28 / 2) * System.Windows.SystemParameters.PrimaryScreenHeight / ResolutionHelper.GetInstance.Height;
                this.CurrentWindowWidth = 810 * System.Windows.SystemParameters.PrimaryScreenWidth / ResolutionHelper.GetInstance.Width;
            }
           
            //根据分辨率将界面设置为可以显示全部参考以及建议控制界面的大小，控制滚动栏的滚动
             if (this.CurrentWindowHeight > 600d * System.Windows.SystemParameters.PrimaryScreenHeight / ResolutionHelper.GetInstance.Height)
             {
                 // Both sides share the same scale factor, so this compares 340 plus the rows
                 // against 600. It is never true under 8 parameters and first true at 19, where
                 // 340 + 266 = 606, so both heights drop to 600.
                 this.updateGrid.Height = 600;
                 this.CurrentWindowHeight = 600 * System.Windows.SystemParameters.PrimaryScreenHeight / ResolutionHelper.GetInstance.Height;
             }

             // Only widens: with allowMax false, the resize mode is left as it is.
             if (allowMax)
             {
                 this.CurrentWindowResizeMode = ResizeMode.CanResize;
             }

            this.InitWindow();
        }
    }
}
