/*
 * A Popup that hooks its host Window from Loaded to Unloaded. A mouse wheel anywhere in the window
 * closes it while ScrollClose is true, which is the default. On each window move or resize it
 * nudges HorizontalOffset by one and back, which makes the Popup recompute its position next to
 * the window.
 */
using System;
using System.Windows.Controls.Primitives;
using System.Windows;

namespace WELRITO.Controls
{
   public  class PopUpEx :Popup
    {
        public static readonly DependencyProperty ScrollCloseProperty =
        DependencyProperty.Register("ScrollClose", typeof(bool), typeof(PopUpEx),new PropertyMetadata(true));

        Window parentWindow = null;
        public PopUpEx()
        {
            this.Loaded +=new RoutedEventHandler(PopUpEx_Loaded);
            this.Unloaded +=new RoutedEventHandler(PopUpEx_Unloaded);
        }

        void PopUpEx_Unloaded(object sender, RoutedEventArgs e)
        {
            // Uses the window captured at Loaded, so the handlers come off the same window they
            // were added to; a later Loaded subscribes again.
            if (parentWindow != null)
            {
                parentWindow.LocationChanged -= new EventHandler(PopUpEx_LocationChanged);
                parentWindow.SizeChanged -= new SizeChangedEventHandler(PopUpEx_SizeChanged);
                parentWindow.PreviewMouseWheel -= new System.Windows.Input.MouseWheelEventHandler(ParentWindow_PreviewMouseWheel);

            }
        }

        void PopUpEx_Loaded(object sender, RoutedEventArgs e)
        {
            parentWindow = Window.GetWindow(this);
            if (parentWindow != null)
            {
                parentWindow.LocationChanged += new EventHandler(PopUpEx_LocationChanged);
                parentWindow.SizeChanged += new SizeChangedEventHandler(PopUpEx_SizeChanged);
                // PreviewMouseWheel tunnels from the window, so wheels over any element inside it
                // reach this handler before inner controls can handle them.
                parentWindow.PreviewMouseWheel += new System.Windows.Input.MouseWheelEventHandler(ParentWindow_PreviewMouseWheel);
            }
        }

        public bool ScrollClose
        {
            get { return (bool)GetValue(ScrollCloseProperty); }
            set { SetValue(ScrollCloseProperty, value); }
        }


        void ParentWindow_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if( ScrollClose)
             this.IsOpen = false;
        }
        void PopUpEx_SizeChanged(object sender, SizeChangedEventArgs e)
        {

            // Writing a different offset and then the original one leaves the value unchanged
            // while forcing a placement update.
            double verticalOffset = this.HorizontalOffset;

            this.HorizontalOffset = verticalOffset + 1;

            this.HorizontalOffset = verticalOffset;
        }

        void PopUpEx_LocationChanged(object sender, EventArgs e)
        {
            double verticalOffset = this.HorizontalOffset;

            this.HorizontalOffset = verticalOffset + 1;

            this.HorizontalOffset = verticalOffset;
        }
    }
}
