/*
 * Finds WPF visual-tree elements by their position relative to the mouse pointer.
 * FindFirstChildContainParamBase scans an element's children for those whose DataContext or Tag is
 * a ParamBase. It then hands the candidates to SelectedFrameworkElement, which picks one by the
 * pointer's offset from each. GetElementUnderMouse starts at the element directly under the
 * pointer and uses FindVisualParent to climb to the nearest ancestor of a requested type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using WELRITO.Data.BusinessData;

namespace WELRITO.ParamControls
{
    public static class FindControlHelper
    {
        public static FrameworkElement FindFirstChildContainParamBase(this DependencyObject obj, RoutedEventArgs e)
        {
            ICollection<FrameworkElement> foundElements=new List<FrameworkElement>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                // A FrameworkElement child ends the descent on its branch, whether or not it
                // carries a ParamBase. Only non-FrameworkElement children are searched further,
                // and each of those branches adds at most the single element its recursive call
                // selected.
                if (child != null && child is FrameworkElement)
                {
                    FrameworkElement visualChild = child as FrameworkElement;
                    if (visualChild.DataContext is ParamBase || visualChild.Tag is ParamBase)
                    {
                        foundElements.Add(visualChild);
                    }
                }
                else
                {
                    var findControlHelper = child.FindFirstChildContainParamBase(e);
                    if (findControlHelper != null)
                    {
                        foundElements.Add(findControlHelper);
                    }
                }
            }
            return SelectedFrameworkElement(foundElements);
        }

        /// <summary>
        /// Only elements where the pointer's offset from their top-left corner is non-negative on
        /// both axes are considered. An element is chosen when its rounded X or Y offset is no
        /// larger than the smallest seen so far, and later choices replace earlier ones, so the
        /// result depends on order. Offsets (50,30), (20,40), (60,10) select each in turn: 50 sets
        /// both minima, 20 beats 50 on X, and 10 beats 30 on Y. An empty collection gives null.
        /// </summary>
        private static FrameworkElement SelectedFrameworkElement(ICollection<FrameworkElement> elements)
        {
            double lengthMinX=1000000;
            double lengthMinY=1000000;
            FrameworkElement returnValue=null;
            foreach (var frameworkElement in elements)
            {
                var mousePoint = Mouse.GetPosition(frameworkElement);
                if (mousePoint.X >= 0 && mousePoint.Y >= 0)
                {
                    double tempX = Math.Min(mousePoint.X, lengthMinX);
                    double tempY=Math.Min(mousePoint.Y, lengthMinY);
                    if (Math.Round(tempX) == Math.Round(mousePoint.X) || Math.Round(tempY) == Math.Round(mousePoint.Y))
                    {
                        returnValue = frameworkElement;
                    }
                    lengthMinX = Math.Min(mousePoint.X, lengthMinX);
                    lengthMinY= Math.Min(mousePoint.Y, lengthMinY);
                }
            }
            return returnValue;
        }
        /// <summary>
        /// The element itself is checked before its ancestors. The method returns null when element
        /// is null or when nothing up the tree is a T.
        /// </summary>
        public static T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            UIElement parent = element;
            while (parent != null)
            {
                var correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }

                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }
            return null;
        }
		
        public static T GetElementUnderMouse<T>() where T : UIElement
        {
            // When the pointer is over something that is not a UIElement, this is null and the
            // method returns null.
            var directlyOver = Mouse.DirectlyOver as UIElement;
            return FindVisualParent<T>(directlyOver);
        }
    }
}
