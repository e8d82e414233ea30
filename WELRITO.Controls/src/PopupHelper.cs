/*
 * Attached property, set on a Popup, that keeps the popup positioned as the window holding a
 * target element moves. Setting the target subscribes to that window's LocationChanged. While the
 * popup is open, each move calls the Popup's non-public UpdatePosition through reflection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WELRITO.Controls
{
    public class PopupHelper
    {
        public static readonly DependencyProperty PopupPlacementTargetProperty =
            DependencyProperty.RegisterAttached("PopupPlacementTarget", typeof(DependencyObject),
            typeof(PopupHelper), new PropertyMetadata(null, OnPopupPlacementTargetChanged));
        public static DependencyObject GetPopupPlacementTarget(DependencyObject obj)
        {
            return (DependencyObject)obj.GetValue(PopupPlacementTargetProperty);
        }

        public static void SetPopupPlacementTarget(DependencyObject obj, DependencyObject value)
        {
            obj.SetValue(PopupPlacementTargetProperty, value);
        }
        private static void OnPopupPlacementTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                var target = e.NewValue as DependencyObject;
                var pop = d as Popup;
                // Window.GetWindow returns null when the target is not yet in a window, and then
                // nothing is hooked. Each non-null assignment adds another handler, and none is
                // removed.
                var window = Window.GetWindow(target);
                if (window != null)
                {
                    window.LocationChanged += (sender, p) =>
                    {
                        if (pop == null || !pop.IsOpen) return;
                        System.Reflection.MethodInfo mi = typeof(Popup).GetMethod("UpdatePosition", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                        mi.Invoke(pop, null);
                    };
                }
            }
        }
    }
}
