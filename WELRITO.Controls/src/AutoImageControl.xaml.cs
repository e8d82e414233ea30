/*
 * Shows an image that, when the template's Part_Image is left-clicked, opens Part_PopUp stretched
 * to the system work area. Inside the popup, Part_AutoImage can be zoomed with the mouse wheel and
 * dragged with the left button. OnApplyTemplate wires the named template parts through
 * InitControls. The wheel handler scales the enlarged image between 0.25 and 2 times a size
 * captured at scale 1, and dragging shifts its Margin. The fields _sf, _width, _height and
 * _oldPoint carry zoom and drag state across events, and closing through Part_PopUpClose restores
 * scale 1 and a zero margin.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;


namespace WELRITO.Controls
{
    /// <summary>
    /// 可弹出放大查看的图片控件
    /// </summary>
    public class AutoImageControl : ContentControl
    {
    
        #region 依赖项
        /// <summary>
        /// Both are registered in the static constructor without a change callback, and the code
        /// below never reads either value.
        /// </summary>
        public static readonly DependencyProperty SourceProperty;
        public static readonly DependencyProperty SmallSourceProperty;

        public ImageSource Source
        {
            get { return ((ImageSource)base.GetValue(SourceProperty)); }
            set { base.SetValue(SourceProperty, value); }
        }

        public ImageSource SmallSource
        {
            get { return ((ImageSource)base.GetValue(SmallSourceProperty)); }
            set { base.SetValue(SmallSourceProperty, value); }
        }
        static AutoImageControl()
        {
            AutoImageControl.SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(AutoImageControl), new PropertyMetadata((PropertyChangedCallback)null));
            AutoImageControl.SmallSourceProperty = DependencyProperty.Register("SmallSource", typeof(ImageSource), typeof(AutoImageControl), new PropertyMetadata((PropertyChangedCallback)null));

            // Points the default style lookup at this type, so the theme style for
            // AutoImageControl, with its template holding the Part_ elements, is applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AutoImageControl), new FrameworkPropertyMetadata(typeof(AutoImageControl)));
        }
	    #endregion
        public AutoImageControl()
        {
        }
        #region 模板化
        /// <summary>
        /// Each time a template is applied, the Part_ references are fetched again, so the handlers
        /// follow the new visual tree.
        /// </summary>
        public override void  OnApplyTemplate()
        {
        	 base.OnApplyTemplate();
             InitControls();
        }
        /// <summary>
        /// Template parts looked up by name in InitControls; each stays null if the template has no
        /// element of that name.
        /// </summary>
        Button Part_PopUpClose = null;
        Popup Part_PopUp = null;
        Image Part_Image = null;
        Image Part_AutoImage = null;
        /// <summary>
        /// Part_AutoImage's ActualWidth and ActualHeight, captured whenever a wheel event arrives
        /// at scale 1. Every zoom step multiplies these base values rather than the current size.
        /// </summary>
        private double _width;
        private double _height;
        /// <summary>
        /// Holds multiples of 0.25 between 0.25 and 2; the value 1 means unzoomed and triggers a
        /// fresh size capture on the next wheel event.
        /// </summary>
        private double _sf = 1;//放大因子
        /// <summary>
        /// Mouse position relative to the root, from the previous drag step; set on left-button
        /// down and after each move.
        /// </summary>
        private Point _oldPoint;
        /// <summary>
        /// Handlers are detached from the previously found parts before the references are
        /// replaced, so reapplying a template neither leaves old elements calling in nor subscribes
        /// the same element twice.
        /// </summary>
        private void InitControls()
        { 
            if(Part_PopUpClose!=null)
            {
                Part_PopUpClose.Click -= new RoutedEventHandler(Part_PopUpClose_Click);
            }
            Part_PopUpClose = (Button)GetTemplateChild("Part_PopUpClose");
            if(Part_PopUpClose!=null)
            {
                Part_PopUpClose.Click += new RoutedEventHandler(Part_PopUpClose_Click);
            }
            Part_PopUp = (Popup)GetTemplateChild("Part_PopUp");
            if(Part_Image!=null)
            {
                Part_Image.MouseLeftButtonUp -= new MouseButtonEventHandler(Part_Image_MouseLeftButtonUp);
            }
            Part_Image = (Image)GetTemplateChild("Part_Image");
            if(Part_Image!=null)
            {
                Part_Image.MouseLeftButtonUp += new MouseButtonEventHandler(Part_Image_MouseLeftButtonUp);
            }
            if(Part_AutoImage!=null)
            {
                Part_AutoImage.MouseLeftButtonDown -= new MouseButtonEventHandler(Part_AutoImage_MouseLeftButtonDown);
                Part_AutoImage.MouseMove -= new MouseEventHandler(Part_AutoImage_MouseMove);
                Part_AutoImage.MouseWheel -= new MouseWheelEventHandler(Part_AutoImage_MouseWheel);
            }
            Part_AutoImage = (Image)GetTemplateChild("Part_AutoImage");
            if(Part_AutoImage!=null)
            {
                Part_AutoImage.MouseLeftButtonDown += new MouseButtonEventHandler(Part_AutoImage_MouseLeftButtonDown);
                Part_AutoImage.MouseMove += new MouseEventHandler(Part_AutoImage_MouseMove);
                Part_AutoImage.MouseWheel += new MouseWheelEventHandler(Part_AutoImage_MouseWheel);
            }
        }
        private void Part_Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetPopupIsOpen(true);
        }
        private void Part_PopUpClose_Click(object sender, RoutedEventArgs e)
        {
            SetPopupIsOpen(false);
        }

        #region 放大缩小
        /// <summary>
        /// e.Delta is divided by 120 with integer division, so one standard notch is ±1 and a delta
        /// below 120 changes nothing. Example: at _sf 1, one notch up gives tmpsf 1.25 and sizes
        /// the image to 1.25 times the captured width and height. From 0.25, one notch down gives
        /// 0, which is clamped back to 0.25.
        /// </summary>
        void Part_AutoImage_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            Image _img = (Image)sender;
            if (_img == null)
                return;
            // The base size is captured only while unzoomed, so later steps scale from the same
            // size instead of compounding.
            if (_sf == 1)
            {
                //记录初始尺寸
                _width = _img.ActualWidth;
                _height = _img.ActualHeight;
            }
            int delta = e.Delta / 120;
            double tmpsf = _sf + delta * 0.25;
            // Out-of-range results are clamped. These two branches resize but do not call
            // UpdateImageMargin, so the margin stays as the last in-range step left it.
            if (tmpsf < 0.25f)
            {
                _img.Width = _width * 0.25f;
                _img.Height = _height * 0.25f;
                _sf = 0.25f;
            }
            else if (tmpsf > 2f)
            {
                _img.Width = _width * 2f;
                _img.Height = _height * 2f;
                _sf = 2f;
            }
            else
            {
                _img.Width = _width * tmpsf;
                _img.Height = _height * tmpsf;

                // Recenters the resized image inside this control's own ActualWidth and
                // ActualHeight.
                UpdateImageMargin(_width * tmpsf, _height * tmpsf);

                _sf = tmpsf;
            }

        }
        #endregion
        #region 移动
        /// <summary>
        /// While the left button is held, each move shifts the image by the distance since the last
        /// recorded point. The new point is then recorded, so shifts accumulate step by step.
        /// </summary>
        private void Part_AutoImage_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                double _px = e.GetPosition(null).X - _oldPoint.X;
                double _py = e.GetPosition(null).Y - _oldPoint.Y;
                MoveImageMargin(_px, _py);
                _oldPoint = e.GetPosition(null);
            }
        }

        private void Part_AutoImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _oldPoint = e.GetPosition(null);
        }

        /// <summary>
        /// Centers a box of the given size: Left and Top split the free space evenly, and Right and
        /// Bottom take the rest. Example: a 400×300 control and a 500×375 image give Left -50, Top
        /// -37.5, Right -50 and Bottom -37.5, so the larger image overhangs equally on every side.
        /// </summary>
        private void UpdateImageMargin(double width, double height)
        {
            if (Part_AutoImage == null)
                return;
            Thickness margin = Part_AutoImage.Margin;
           
            margin.Left = (ActualWidth - width) / 2;
            margin.Top = (ActualHeight - height) / 2;
            margin.Right = ActualWidth - (margin.Left + width);
            margin.Bottom = ActualHeight - (margin.Top + height);

            Part_AutoImage.Margin = margin;
        }
        private void MoveImageMargin(double x, double y)
        {
            if (Part_AutoImage == null)
                return;
            Thickness margin = Part_AutoImage.Margin;
            // An all-zero margin means the image has not been positioned yet, so the move starts
            // from the centered position; otherwise it offsets from the current Left and Top.
            // Right and Bottom are derived so that Left plus width plus Right equals the control's
            // width.
            if (Part_AutoImage.Margin.Bottom == 0 && Part_AutoImage.Margin.Right == 0 && Part_AutoImage.Margin.Top == 0 && Part_AutoImage.Margin.Left == 0)
            {
                margin.Left = x + (ActualWidth - Part_AutoImage.ActualWidth) / 2;
                margin.Top = y + (ActualHeight - Part_AutoImage.ActualHeight) / 2;
                margin.Right = ActualWidth - (margin.Left + Part_AutoImage.ActualWidth);
                margin.Bottom = ActualHeight - (margin.Top + Part_AutoImage.ActualHeight);
            }
            else
            {
                margin.Left = x + Part_AutoImage.Margin.Left;
                margin.Top = y + Part_AutoImage.Margin.Top;
                margin.Right = ActualWidth - (margin.Left + Part_AutoImage.ActualWidth);
                margin.Bottom = ActualHeight - (margin.Top + Part_AutoImage.ActualHeight);
            }
            Part_AutoImage.Margin = margin;
        }
        #endregion 
     
        /// <summary>
        /// Acts only when the requested state differs from the current one. On open it walks up the
        /// visual parents of the popup's child until it reaches the element whose ToString is the
        /// PopupRoot type name. It sizes that root and the placement rectangle to the system work
        /// area, then stops.
        /// </summary>
        private void SetPopupIsOpen(bool isopen = true)
        {
            if (Part_PopUp == null)
                return;
             if (Part_PopUp.IsOpen == isopen)
                 return;

             if (!Part_PopUp.IsOpen && isopen)
             {
                 Part_PopUp.IsOpen = isopen;

                 DependencyObject pp = this.Part_PopUp.Child;
                 do
                 {
                     pp = VisualTreeHelper.GetParent(pp);
                     if (pp != null && pp.ToString() == "System.Windows.Controls.Primitives.PopupRoot")
                     {
                         FrameworkElement fe = pp as FrameworkElement;

                         fe.Width = SystemParameters.WorkArea.Width;
                         fe.Height = SystemParameters.WorkArea.Height;
                         
                         this.Part_PopUp.PlacementRectangle = SystemParameters.WorkArea;
                         break;
                     }

                     // On each step before the PopupRoot is reached, Part_AutoImage is set to its
                     // Source's own Width and Height; a null Source leaves the method early.
                     if (Part_AutoImage.Source == null)
                         return;
                     Part_AutoImage.Height = Part_AutoImage.Source.Height;
                     Part_AutoImage.Width = Part_AutoImage.Source.Width;

                 } while (pp != null);

             }
           else if (Part_PopUp.IsOpen && !isopen)//关闭时还原
            {
                Part_PopUp.IsOpen = isopen;
     
                // Closing resets zoom and position, so the next opening starts at scale 1.
                ResetPopUp();
            }
        }
        /// <summary>
        /// Restores the size captured at the last scale-1 wheel event only if zooming happened. The
        /// margin is always cleared to zero, which MoveImageMargin treats as not yet positioned.
        /// </summary>
        private void ResetPopUp()
        {
            //还原margin
             Thickness margin=new Thickness(0);
            if (_sf != 1)
            {
                //还原尺寸
                _sf = 1;
                Part_AutoImage.Height = _height;
                Part_AutoImage.Width = _width;

                Part_AutoImage.Margin=margin;
            }
            else
            {
                Part_AutoImage.Margin = margin;
            }
            
        }
        #endregion
    }
}
