/*
 * Shows the image at GifImagePath on a UI thread of its own, so its rendering runs apart from the
 * main dispatcher. On Loaded, the control sets its content to a VisualHost wrapping a HostVisual.
 * It then starts a background STA thread that creates the UniversalImage, attaches it through a
 * VisualTarget and runs a dispatcher loop. Later path changes reach that thread through the
 * image's dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Threading;
using System.Windows.Threading;


namespace WELRITO.Controls
{
    public class GifImageControl : UserControl
    {
        public static readonly DependencyProperty GifImagePathProperty =
                    DependencyProperty.Register("GifImagePath", typeof(string), typeof(GifImageControl), new PropertyMetadata(string.Empty, GifImagePathPropertyCallback));

        private UniversalImage _testImage;

        private static void GifImagePathPropertyCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var thisControl = sender as GifImageControl;
            if (thisControl != null)
            {
                // Until the worker has stored _testImage the change is skipped; the worker reads
                // GifImagePath itself when it starts.
                if (thisControl._testImage != null)
                {
                    var tempPath = thisControl.GifImagePath;
                    // The image belongs to the worker thread, so its property must be set through
                    // that thread's dispatcher.
                    thisControl._testImage.Dispatcher.Invoke(new Action(() => {
                        thisControl._testImage.UniversalImagePath = tempPath;
                    }));
                }
            }
        }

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
            this.Loaded += GifImageControl_Loaded;
        }

        private void GifImageControl_Loaded(object sender, RoutedEventArgs e)
        {
            var hostVisual = new HostVisual();
            var content = new VisualHost(hostVisual);

            this.Content = content;

            _testThread = new Thread(() =>
            {
                VisualTarget target = new VisualTarget(hostVisual);

                var image = new UniversalImage();
                string tempPath = string.Empty;
                // The dependency property can only be read on the UI thread, so the path is
                // fetched and the image published there in one call.
                this.Dispatcher.Invoke(new Action(() => { tempPath = this.GifImagePath; _testImage = image; }));
                image.UniversalImagePath = tempPath;
                image.Arrange(new Rect(new Point(), content.RenderSize));

                target.RootVisual = image;

                // Keeps the worker's dispatcher processing so the image keeps rendering;
                // IsBackground lets the process exit without ending this loop.
                System.Windows.Threading.Dispatcher.Run();
            });

            _testThread.SetApartmentState(ApartmentState.STA);
            _testThread.IsBackground = true;
            _testThread.Start();
        }
    }


    /// <summary>
    /// VisualHost容器
    /// </summary>
    public class VisualHost : FrameworkElement
    {
        private Visual child;
        public VisualHost(Visual child)
        {
            if (child == null)
                throw new ArgumentException("child");

            this.child = child;
            // Makes the HostVisual this element's visual child; the overrides below report it as
            // the only child, at index 0.
            this.AddVisualChild(child);
        }

        protected override Visual GetVisualChild(int index)
        {
            return index == 0 ? this.child : null;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }
    }
}
