using System.Windows;
using System.Windows.Media;

namespace WELRITO.Controls.Helpers
{
    /// <summary>
    /// Walks the visual tree for the tab, combo and input controls: parents, named children and
    /// whether one element lies inside another. Written from its callers.
    /// </summary>
    public static class DependencyObjectHelper
    {
        /// <summary>
        /// The nearest ancestor of type T, or null.
        /// </summary>
        public static T FindParentControl<T>(this DependencyObject element) where T : DependencyObject
        {
            DependencyObject parent = element == null ? null : GetParent(element);
            while (parent != null && !(parent is T))
                parent = GetParent(parent);
            return parent as T;
        }

        /// <summary>
        /// The first descendant of type T with the given name, or null.
        /// </summary>
        public static T FindControl<T>(DependencyObject parent, string name) where T : FrameworkElement
        {
            if (parent == null)
                return null;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found && found.Name == name)
                    return found;
                T deeper = FindControl<T>(child, name);
                if (deeper != null)
                    return deeper;
            }
            return null;
        }

        /// <summary>
        /// True when element is parent itself or lies inside it.
        /// </summary>
        public static bool HasControl(DependencyObject parent, FrameworkElement element)
        {
            DependencyObject current = element;
            while (current != null)
            {
                if (ReferenceEquals(current, parent))
                    return true;
                current = GetParent(current);
            }
            return false;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            DependencyObject parent = element is Visual || element is System.Windows.Media.Media3D.Visual3D
                ? VisualTreeHelper.GetParent(element) : null;
            return parent ?? LogicalTreeHelper.GetParent(element);
        }
    }
}
