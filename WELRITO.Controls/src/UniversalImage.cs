/*
 * Plays animated images such as GIFs by loading them into a System.Drawing Bitmap and letting
 * ImageAnimator advance the frames. Setting UniversalImagePath stops and disposes any previous
 * bitmap, loads the new one from a file path or an application URI, and starts the animation. The
 * frame callback runs off the UI thread and queues OnFrameChangedInMainThread on the dispatcher,
 * which advances the frame and converts it through a GDI HBITMAP into a new BitmapSource for
 * Source. When a load yields no image, _isExit is set and Source is cleared.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Threading;

namespace WELRITO.Controls
{
    /// <summary>
    /// 自定义通用的Image控件，实现对Gif等带帧动画图片的显示
    /// </summary>
    public class UniversalImage : System.Windows.Controls.Image
    {
        /// <summary>
        /// Current GDI+ image; owned here and disposed when the path changes.
        /// </summary>
        private Bitmap _bitmap;
        private BitmapSource _bitmapSource;

        /// <summary>
        /// Frees the HBITMAP that Bitmap.GetHbitmap allocates; GetBitmapSource calls it right after
        /// each conversion.
        /// </summary>
        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);

        //依赖属性，用于绑定图片路径
        public static readonly DependencyProperty UniversalImagePathProperty =
            DependencyProperty.Register("UniversalImagePath", typeof(string), typeof(UniversalImage),
            new PropertyMetadata(string.Empty, GifImagePathPropertyChanged));

        private static void GifImagePathPropertyChanged(
            DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            UniversalImage image = (UniversalImage)sender;
            // Any path change restarts loading, including a change to null.
            image.StartAnimatedImage((string)e.NewValue);
        }
        /// <summary>
        /// 通过路径加载图片
        /// </summary>
        public string UniversalImagePath
        {
            get { return (string)GetValue(UniversalImagePathProperty); }
            set { SetValue(UniversalImagePathProperty, value); }
        }

        /// <summary>
        /// 播放动画
        /// </summary>
        private void StartAnimatedImage(string path)
        {
            _isExit = false;
            if (_bitmap != null)
            {
                // The old bitmap is unregistered before it is disposed, so the animator stops
                // calling back for it.
                ImageAnimator.StopAnimate(_bitmap, OnFrameChanged);
                _bitmap.Dispose();
                _bitmap = null;
            }
            // A path naming an existing file is tried first; otherwise a null path clears the
            // image, and anything else is treated as a URI.
            if (File.Exists(path))
            {
                _bitmap = (Bitmap)Bitmap.FromFile(path);
            }
            else if (path == null)
            {
                _isExit = true;
            }
            else
            {
                // The Uri constructor runs outside the try in GetUriStreamInfo, so a malformed
                // string throws from here.
                Uri uri = new Uri(path, UriKind.RelativeOrAbsolute);
                StreamResourceInfo stream = GetUriStreamInfo(uri);
                if (stream == null)
                    _isExit = true;
                else
                    _bitmap = (Bitmap)Bitmap.FromStream(stream.Stream);
            }

            if (_isExit)
            {
                Source = null;
                return;
            }
            // After registration, ImageAnimator calls OnFrameChanged as frames come due; the first
            // frame is shown straight away below.
            ImageAnimator.Animate(_bitmap, OnFrameChanged);
            _bitmapSource = GetBitmapSource();
            Source = _bitmapSource;
        }

        private bool _isExit = false;

        /// <summary>
        /// 加载本地动画Gif时用到
        /// </summary>
        private StreamResourceInfo GetUriStreamInfo(Uri uri)
        {
            try
            {
                StreamResourceInfo stream = null;
                // Relative URIs, and absolute ones whose authority lacks siteoforigin, are tried
                // as content files first and then as embedded resources. Siteoforigin URIs go to
                // GetRemoteStream. Any exception, such as a missing resource, becomes null.
                if (!uri.IsAbsoluteUri || !uri.GetLeftPart(UriPartial.Authority).Contains("siteoforigin"))
                {
                    stream = Application.GetContentStream(uri);
                    if (stream == null)
                    {
                        stream = Application.GetResourceStream(uri);
                    }
                }
                else
                {
                    stream = Application.GetRemoteStream(uri);
                }
                return stream;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Image中绘图的帧发生变化时触发
        /// </summary>
        private void OnFrameChanged(object sender, EventArgs e)
        {
            // Invoke blocks the animator thread until Source has been cleared on the UI thread.
            if (_isExit)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    Source = null;
                }));
                return;
            }

            // BeginInvoke does not block the animator thread; the frame is rendered later on the
            // UI thread.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new OnFrameChangedDelegate(OnFrameChangedInMainThread));
        }

        private delegate void OnFrameChangedDelegate();

        private void OnFrameChangedInMainThread()
        {
            // A path change may have disposed and cleared the bitmap before this queued call runs.
            if (_bitmap == null)
                return;
            ImageAnimator.UpdateFrames();
            if (_bitmapSource != null)
                _bitmapSource.Freeze();

            _bitmapSource = GetBitmapSource();
            Source = _bitmapSource;
            InvalidateVisual();
        }

        private BitmapSource GetBitmapSource()
        {
            // Each call allocates a GDI handle that must be freed with DeleteObject, which happens
            // as soon as the BitmapSource has been created from it.
            IntPtr handle = _bitmap.GetHbitmap();

            _bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(
                handle, IntPtr.Zero, Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());

            DeleteObject(handle);
            return _bitmapSource;
        }
    }
}
