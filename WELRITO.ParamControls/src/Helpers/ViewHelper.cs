/*
 * Extension helpers that search the WPF visual tree through VisualTreeHelper. They go either down
 * through a subtree by recursion or up through the parent chain, matching by type and optionally
 * by Name or a predicate.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace WELRITO.ParamControls.Helpers
{
    public static class ViewHelper
    {
        /// <summary>
        /// Searches depth-first: a child is tested before its own subtree, and the first child's
        /// whole subtree before the next sibling. A null or empty name accepts any T; returns null
        /// when nothing matches.
        /// </summary>
        public static T GetChildObject<T>(this DependencyObject obj, string name = null) where T : FrameworkElement
        {
            DependencyObject child = null;
            T grandChild = null;

            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);

                if (child is T)
                {
                    if (((T)child).Name == name || string.IsNullOrEmpty(name))
                    {
                        return (T)child;
                    }
                }

                grandChild = GetChildObject<T>(child, name);
                if (grandChild != null)
                    return grandChild;
            }

            return null;
        }

        /// <summary>
        /// Starts at the parent, so obj itself is never returned; a null or empty name accepts the
        /// nearest T.
        /// </summary>
        public static T GetParentObject<T>(this DependencyObject obj, string name = null) where T : FrameworkElement
        {
            DependencyObject parent = VisualTreeHelper.GetParent(obj);
            while (parent != null)
            {
                if (parent is T && (((T)parent).Name == name | string.IsNullOrEmpty(name)))
                {
                    return (T)parent;
                }
                parent = VisualTreeHelper.GetParent(parent);
            }

            return null;
        }

        /// <summary>
        /// Does not look inside a matching element, so a T nested within another T is not
        /// collected, unlike FindVisualChilds.
        /// </summary>
        public static List<T> GetChildObjects<T>(DependencyObject obj) where T : FrameworkElement
        {
            List<T> result = new List<T>();
            DependencyObject child = null;
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);

                if (child is T)
                {
                    result.Add((T)child);
                }
                else
                {
                    List<T> grandChild = GetChildObjects<T>(child);
                    if (grandChild != null)
                        result.AddRange(grandChild);
                }
            }

            return result;
        }

        /// <summary>
        /// Follows only the first FrameworkElement child at each level and returns the first Tag on
        /// that path that is a FrameworkElement. Later siblings are never searched, and null comes
        /// back when the path ends without one.
        /// </summary>
        public static Object GetBindingExpressionChild(DependencyObject obj)
        {
            Object binding = null;
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                FrameworkElement child = VisualTreeHelper.GetChild(obj, i) as FrameworkElement;
                if (child != null)
                {
                    if (child.Tag != null && child.Tag is FrameworkElement)
                    {
                        binding = child.Tag;
                        break;
                    }
                    else
                    {
                        binding = GetBindingExpressionChild(child);
                        break;
                    }
                }
            }

            return binding;
        }

        /// <summary>
        /// Like GetBindingExpressionChild, follows only the first child at each level and returns
        /// the first one flagged by Validation.GetHasError. The cast throws InvalidCastException if
        /// that element is not a T.
        /// </summary>
        public static T GetErrorChild<T>(DependencyObject obj) where T : FrameworkElement
        {
            T grandChild = null;
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null)
                {
                    if (Validation.GetHasError(child))
                    {
                        grandChild = (T)child;
                        break;
                    }
                    else
                    {
                        grandChild = GetErrorChild<T>(child);
                        break;
                    }
                }
            }

            return grandChild;
        }
            /// <summary>
        /// Every descendant of type T that the predicate accepts, searched through the whole subtree.
        /// </summary>
        public static List<T> FindVisualChilds<T>(this DependencyObject obj, Predicate<T> match) where T : DependencyObject
        {
            List<T> result = new List<T>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child is T && match((T)child))
                {
                    result.Add((T)child);
                }
                // Recursion continues below a match, so nested matches are collected too.
                result.AddRange(FindVisualChilds(child, match));
            }
            return result;
        }

        /// <summary>
        /// The nearest ancestor of type T that the predicate accepts, or null.
        /// </summary>
        public static T GetFatherContorl<T>(this DependencyObject obj, Predicate<T> match) where T : DependencyObject
        {
            // Starts at the parent, so obj itself is not considered even if it matches.
            DependencyObject parent = VisualTreeHelper.GetParent(obj);
            while (parent != null && !(parent is T && match((T)parent)))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }
    }
}
