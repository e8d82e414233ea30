/*
 * Shows an animated image that renders on its own UI thread instead of the main dispatcher. On
 * Loaded the control sets a VisualHost wrapping a HostVisual as its content, then a background STA
 * thread creates a VisualTarget and a UniversalImage for that HostVisual and runs a dispatcher
 * loop. GifImagePath is read once when the thread starts; later changes are pushed to the image
 * through the image's own dispatcher.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Controls;

namespace WELRITO.Controls
{
    public class GifImageControl : UserControl
    {
        public static readonly DependencyProperty GifImagePathProperty =
          DependencyProperty.Register("GifImagePath", typeof(string), typeof(GifImageControl), new PropertyMetadata(string.Empty, GifImagePathPropertyCallback));

        private UniversalImage _testImage;

        /// <summary>
        /// GifImageControl依赖项回调函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void GifImagePathPropertyCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var thisControl = sender as GifImageControl;
            if (thisControl != null)
            {
                // Until the worker thread has published its image, a path change is only stored;
                // the thread reads the current path when it starts.
                if (thisControl._testImage != null)
                {
                    string tempPath = thisControl.GifImagePath;
                    // The image belongs to the worker thread, so its property must be set through
                    // that thread's dispatcher.
                    thisControl._testImage.Dispatcher.Invoke(new Action(() =>
                    {
                        thisControl._testImage.UniversalImagePath = tempPath;
                    }));
                }
            }
        }
        /// <summary>
        /// 图片文件完整路径
        /// </summary>
        public string GifImagePath
        {
            get
            {
                return (string)GetValue(GifImagePathProperty);
            }
            set
            {
                SetValue(GifImagePathProperty, value);
            }
        }

        private Thread _testThread = null;

        public GifImageControl()
        {
            Loaded += GifImageControl_Loaded;
        }

        private void GifImageControl_Loaded(object sender, RoutedEventArgs e)
        {
            HostVisual hostVisual = new HostVisual();
            UIElement content = new VisualHost(hostVisual);
            Content = content;

            _testThread = new Thread(() =>
            {
                VisualTarget visualTarget = new VisualTarget(hostVisual);
                UniversalImage image = new UniversalImage();

                string tempPath = string.Empty;
                // Reading the dependency property and publishing the image both happen on the UI
                // thread, the same thread on which the path callback reads _testImage.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    tempPath = GifImagePath;
                    _testImage = image;
                }));
                image.UniversalImagePath = tempPath;

                image.Arrange(new Rect(new Point(), content.RenderSize));

                visualTarget.RootVisual = image;

                // Keeps the worker's message loop running so the image can render and receive
                // Invoke calls; as a background thread it does not keep the process alive.
                Dispatcher.Run();
            });
            _testThread.SetApartmentState(ApartmentState.STA);
            _testThread.IsBackground = true;
            _testThread.Start();
        }
    }

    /// <summary>
    /// Element that exposes one given visual as its only visual child, so a HostVisual can sit
    /// inside a normal element tree.
    /// </summary>
    public class VisualHost : FrameworkElement
    {
        private Visual child;

        public VisualHost(Visual child)
        {
            if (child == null)
                throw new ArgumentException("child");

            this.child = child;
            this.AddVisualChild(child);
        }

        protected override Visual GetVisualChild(int index)
        {
            // Any index but 0 returns null, matching the fixed child count of 1.
            return (index == 0) ? this.child : null;
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return 1;
            }
        }
    }
}
