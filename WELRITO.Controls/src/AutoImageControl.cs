/*
 * Shows a small image that opens a popup with a larger copy, which the user can zoom with the
 * mouse wheel and drag with the left button. OnApplyTemplate looks up four named template parts
 * and wires their events: clicking the small image opens the popup, and the close button closes
 * it. Zoom and drag both rewrite the large image's Width, Height and Margin, using the shared
 * scale _sf, the base size _width/_height and the last mouse point _oldPoint. Closing the popup
 * resets scale, size and margin, so each opening starts unzoomed and centred.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace WELRITO.Controls
{
    public class AutoImageControl : System.Windows.Controls.ContentControl
    {
        /// <summary>
        /// Close button inside the popup; its Click closes the popup and resets the large image.
        /// </summary>
        private Button Part_PopUpClose = null;

        private Popup Part_PopUp = null;

        /// <summary>
        /// 悬浮小图控件
        /// </summary>
        private Image Part_Image = null;

        /// <summary>
        /// Large image inside the popup; the wheel zooms it and a left-button drag moves it by
        /// changing its Margin.
        /// </summary>
        private Image Part_AutoImage = null;

        /// <summary>
        /// 图片当前的缩放倍数（0.25 ~ 2）
        /// </summary>
        private double _sf = 1;

        /// <summary>
        /// 图片在悬浮大图上实际宽度
        /// </summary>
        private double _width;

        /// <summary>
        /// 图片在悬浮大图上实际高度
        /// </summary>
        private double _height;

        /// <summary>
        /// 鼠标的坐标
        /// </summary>
        private System.Windows.Point _oldPoint;

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ImageSource), typeof(AutoImageControl), new PropertyMetadata(null));

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public static readonly DependencyProperty SmallSourceProperty =
            DependencyProperty.Register("SmallSource", typeof(ImageSource), typeof(AutoImageControl), new PropertyMetadata(null));

        public ImageSource SmallSource
        {
            get { return (ImageSource)GetValue(SmallSourceProperty); }
            set { SetValue(SmallSourceProperty, value); }
        }

        /// <summary>
        /// Points the default style key at this type, so WPF looks for a theme style keyed by
        /// AutoImageControl to supply the template with the named parts.
        /// </summary>
        static AutoImageControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AutoImageControl)
                            , new FrameworkPropertyMetadata(typeof(AutoImageControl)));
        }

        public AutoImageControl()
        {
        }

        /// <summary>
        /// 获取控件实例
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            InitControls();
        }

        /// <summary>
        /// 初始化控件事件
        /// </summary>
        private void InitControls()
        {
            // Each part loses its handlers before it is looked up again, so applying a new
            // template never leaves handlers on old parts or subscribes twice; -= with a new
            // delegate matches by target and method.
            if (Part_PopUpClose != null)
            {
                Part_PopUpClose.Click -= new RoutedEventHandler(Part_PopUpClose_Click);
            }
            // GetTemplateChild with 'as' leaves a part null when it is missing or of another type,
            // and its handlers are then simply not attached.
            Part_PopUpClose = this.GetTemplateChild("Part_PopUpClose") as Button;
            if (Part_PopUpClose != null)
            {
                Part_PopUpClose.Click += new RoutedEventHandler(Part_PopUpClose_Click);
            }

            if (Part_PopUp != null)
            {
            }
            Part_PopUp = this.GetTemplateChild("Part_PopUp") as Popup;
            if (Part_PopUp != null)
            {
            }

            if (Part_Image != null)
            {
                Part_Image.MouseLeftButtonUp -= new MouseButtonEventHandler(Part_Image_MouseLeftButtonUp);
            }
            Part_Image = this.GetTemplateChild("Part_Image") as Image;
            if (Part_Image != null)
            {
                Part_Image.MouseLeftButtonUp += new MouseButtonEventHandler(Part_Image_MouseLeftButtonUp);
            }

            if (Part_AutoImage != null)
            {
                Part_AutoImage.MouseLeftButtonDown -= new MouseButtonEventHandler(Part_AutoImage_MouseLeftButtonDown);
                Part_AutoImage.MouseMove -= new System.Windows.Input.MouseEventHandler(Part_AutoImage_MouseMove);
                Part_AutoImage.MouseWheel -= new MouseWheelEventHandler(Part_AutoImage_MouseWheel);
            }
            Part_AutoImage = this.GetTemplateChild("Part_AutoImage") as Image;
            if (Part_AutoImage != null)
            {
                Part_AutoImage.MouseLeftButtonDown += new MouseButtonEventHandler(Part_AutoImage_MouseLeftButtonDown);
                Part_AutoImage.MouseMove += new System.Windows.Input.MouseEventHandler(Part_AutoImage_MouseMove);
                Part_AutoImage.MouseWheel += new MouseWheelEventHandler(Part_AutoImage_MouseWheel);
            }
        }

        #region EventMethod

        /// <summary>
        /// 点击小图事件：弹出大图
        /// </summary>
        private void Part_Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetPopupIsOpen();//打开Popup
        }

        /// <summary>
        /// 关闭大图
        /// </summary>
        private void Part_PopUpClose_Click(object sender, RoutedEventArgs e)
        {
            SetPopupIsOpen(false);//关闭Popup
        }

        /// <summary>
        /// 鼠标滚轮事件：图片放大
        /// </summary>
        private void Part_AutoImage_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            System.Windows.Controls.Image image = sender as System.Windows.Controls.Image;
            if (image == null) return;//不是图片控件则返回

            // The base size is captured only at scale 1, so each step multiplies the unscaled size
            // instead of compounding on a scaled one; stepping back to exactly 1 captures it
            // again.
            if (_sf == 1)
            {//未缩放时记录初始大小
                _width = image.ActualWidth;
                _height = image.ActualHeight;
            }

            // A standard notch reports Delta 120, so k counts notches, positive when rolled away
            // from the user; integer division drops partial notches, e.g. Delta 60 gives k = 0 and
            // no zoom.
            int k = e.Delta / 120;//Delta 值表示鼠标轮滚动的距离

            // Equals _sf + 0.25 * k: from scale 1, one notch forward gives 1.25 and one notch back
            // gives 0.75.
            double sf = _sf - k * -0.25;//每格滚动缩放0.25倍
            // Results outside 0.25 to 2 are clamped, e.g. at 0.25 another notch back stays at
            // 0.25; only the in-range branch recentres through UpdateImageMargin.
            if (sf < 0.25)
            {//最小缩小到0.25倍
                image.Width = _width * 0.25;
                image.Height = _height * 0.25;
                _sf = 0.25;
            }
            else if (sf > 2)
            {//最大放大到2倍
                image.Width = _width * 2;
                image.Height = _height * 2;
                _sf = 2;
            }
            else
            {
                image.Width = _width * sf;
                image.Height = _height * sf;
                // E.g. a 400-wide base at 1.25 becomes 500 wide, and in an 800-wide control both
                // side margins become 150.
                UpdateImageMargin(_width * sf, _height * sf);//重置位置
                _sf = sf;
            }
        }

        /// <summary>
        /// 鼠标移动事件：图片移动
        /// </summary>
        private void Part_AutoImage_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)//如果鼠标左键按下
            {
                // This handler and the button-down handler both use GetPosition(null), so the
                // difference is a drag delta in one frame; storing the new point after each move
                // keeps deltas incremental, e.g. x 100, 110, 125 moves the image 10 and then 15.
                System.Windows.Point p2 = e.GetPosition(null);//获取坐标
                double x = p2.X - this._oldPoint.X;//x轴的偏移量
                double y = p2.Y - this._oldPoint.Y;//y轴的偏移量
                MoveImageMargin(x, y);//移动图片
                this._oldPoint = e.GetPosition(null);//获取新坐标
            }
        }

        /// <summary>
        /// 鼠标按下事件
        /// </summary>
        private void Part_AutoImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this._oldPoint = e.GetPosition(null);//获取坐标
        }

        /// <summary>
        /// 更新图片位置
        /// </summary>
        private void UpdateImageMargin(double width, double height)
        {
            if (Part_AutoImage == null) return;
            Thickness margin = Part_AutoImage.Margin;
            // Centres the given size with equal opposite margins; Right and Bottom are derived so
            // that margin plus size fills ActualWidth and ActualHeight exactly.
            margin.Left = (this.ActualWidth - width) / 2;//当前零点左边宽度
            margin.Top = (this.ActualHeight - height) / 2;//当前零点顶部的高度
            margin.Right = this.ActualWidth - (margin.Left + width);//当前零点右边宽度
            margin.Bottom = this.ActualHeight - (margin.Top + height);//当前零点底部高度
            Part_AutoImage.Margin = margin;//重新布局
        }

        /// <summary>
        /// 移动图片位置
        /// </summary>
        private void MoveImageMargin(double x, double y)
        {
            if (Part_AutoImage == null) return;
            Thickness margin = Part_AutoImage.Margin;

            // An all-zero margin is the unmoved state that ResetPopUp restores, which this code
            // treats as centred, so the first drag starts from the centred offsets before adding x
            // and y.
            if (Part_AutoImage.Margin.Bottom == 0 && Part_AutoImage.Margin.Right == 0 && Part_AutoImage.Margin.Top == 0 && Part_AutoImage.Margin.Left == 0)
            {//如果四个边距都等于0,则说明图片没有移动过
                // E.g. control 800 wide, image 500 wide and x = 20 give Left = 20 + 150 = 170 and
                // Right = 800 - 670 = 130.
                margin.Left = x + (this.ActualWidth - Part_AutoImage.ActualWidth) / 2;
                margin.Top = y + (this.ActualHeight - Part_AutoImage.ActualHeight) / 2;
                margin.Right = this.ActualWidth - (margin.Left + Part_AutoImage.ActualWidth);
                margin.Bottom = this.ActualHeight - (margin.Top + Part_AutoImage.ActualHeight);
            }
            else
            {
                // Once the image has been moved, the offset adds to the current Left and Top, and
                // Right and Bottom are recomputed from the current actual size.
                margin.Left = x + Part_AutoImage.Margin.Left;
                margin.Top = y + Part_AutoImage.Margin.Top;
                margin.Right = this.ActualWidth - (margin.Left + Part_AutoImage.ActualWidth);
                margin.Bottom = this.ActualHeight - (margin.Top + Part_AutoImage.ActualHeight);
            }
            Part_AutoImage.Margin = margin;//重新布局
        }
        #endregion

        #region PrivateMethod

        /// <summary>
        /// 设置Popup：默认true
        /// </summary>
        private void SetPopupIsOpen(bool isopen = true)
        {
            if (Part_PopUp == null) return;
            if (Part_PopUp.IsOpen == isopen) return;//如果一样则返回
            if (!Part_PopUp.IsOpen && isopen)
            {//如果是关闭，而想打开
                Part_PopUp.IsOpen = isopen;
                // Climbs visual parents from the popup's Child to the element whose ToString is
                // the PopupRoot type name, then stretches that root and the placement rectangle to
                // the screen work area.
                System.Windows.DependencyObject parent = Part_PopUp.Child;
                do
                {
                    parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
                    if (parent != null && parent.ToString() == "System.Windows.Controls.Primitives.PopupRoot")
                    {
                        System.Windows.FrameworkElement prp = parent as System.Windows.FrameworkElement;
                        prp.Width = System.Windows.SystemParameters.WorkArea.Width;
                        prp.Height = System.Windows.SystemParameters.WorkArea.Height;
                        Part_PopUp.PlacementRectangle = System.Windows.SystemParameters.WorkArea;
                        break;
                    }
                    // Each ancestor passed before PopupRoot sets the large image to its source's
                    // natural size; with no source the method returns early, leaving the popup
                    // open but not stretched.
                    if (Part_AutoImage.Source == null) return;
                    Part_AutoImage.Height = Part_AutoImage.Source.Height;//控件得到初始高度
                    Part_AutoImage.Width = Part_AutoImage.Source.Width;//控件得到初始宽度
                } while (parent != null);
            }
            else if (Part_PopUp.IsOpen && !isopen)
            {//如果是打开，而想关闭
                // Closing also resets zoom and position, so the next opening starts at scale 1
                // with a zero margin.
                Part_PopUp.IsOpen = isopen;//关闭Popup
                ResetPopUp();
            }
        }

        /// <summary>
        /// 重置悬浮大图信息
        /// </summary>
        private void ResetPopUp()
        {
            var margin = new System.Windows.Thickness(0);
            // Size is restored only when zoom changed it; both branches set the zero margin that
            // MoveImageMargin treats as unmoved.
            if (_sf != 1)
            {//如果放大或缩小过图片
                _sf = 1;//图片放大倍数恢复到1
                //控件大小恢复初始
                Part_AutoImage.Height = _height;
                Part_AutoImage.Width = _width;
                //控件位置恢复默认
                Part_AutoImage.Margin = margin;
            }
            else
            {
                //控件位置恢复默认
                Part_AutoImage.Margin = margin;
            }
        }

        #endregion PrivateMethod
    }
}
