using System.Windows;
using System.Windows.Media;

namespace WELRITO.Controls.Helpers
{
    /// <summary>
    /// Finds the first descendant of a type (the text box inside an editable combo box).
    /// Written from its callers.
    /// </summary>
    public static class VisualTreeFindElementHelper
    {
        public static T FindChildControl<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                return null;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? FindChildControl<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
