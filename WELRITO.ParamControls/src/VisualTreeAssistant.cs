/*
 * Static helpers that search the WPF visual tree, and in one method the logical tree, through
 * VisualTreeHelper and LogicalTreeHelper. Upward searches start from the control's parent, never
 * the control itself, and walk until GetParent returns null. Downward searches go depth-first in
 * child order and test each child before descending into it, so the first match in that order
 * wins. The list-returning versions keep descending below matches as well. Optional predicates
 * receive each candidate cast to FrameworkElement.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// 能查找容器的辅助类
    /// </summary>
    public static class VisualTreeAssistant
    {
        /// <summary>
        /// 查找指定父容器，没有父容器返回null
        /// <param name="contorl">查找的容器</param>
        /// <param name="contorlName">父容器名称</param>
        /// </summary>
        public static T GetFatherContorl<T>(FrameworkElement contorl, string contorlName = "") where T : FrameworkElement
        {
            // An empty contorlName compares a parent's Name with itself, so the nearest ancestor
            // of type T matches whatever its name is; otherwise both the type and the Name must
            // match.
            var parent = VisualTreeHelper.GetParent(contorl);
            while (parent != null)
            {
                if (parent is T)
                {
                    if (((T)parent).Name == (string.IsNullOrEmpty(contorlName) ? ((T)parent).Name : contorlName))
                    {
                        return (T)parent;
                    }
                }

                parent = VisualTreeHelper.GetParent(parent);
            }

            // Reached only when no ancestor matched before the root.
            return null;
        }

        /// <summary>
        /// 查找根容器
        /// <param name="contorl">查找的容器</param>
        /// </summary>
        public static DependencyObject GetRootContorl(FrameworkElement contorl)
        {
            // The loop looks one level ahead and returns the ancestor whose own parent is null. A
            // control without a parent gives null rather than itself.
            var parent = VisualTreeHelper.GetParent(contorl);
            while (parent != null)
            {
                var father = VisualTreeHelper.GetParent(parent);
                if (father == null)
                {
                    return parent;
                }

                parent = VisualTreeHelper.GetParent(parent);
            }

            return null;
        }

        /// <summary>
        /// 往下查找指定类型的子容器
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            if (obj != null)
            {
                // Preorder search: child 0 and its whole subtree are searched before child 1 is
                // looked at.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    var child = VisualTreeHelper.GetChild(obj, i);
                    if (child != null && child is T)
                    {
                        return (T)child;
                    }
                    else
                    {
                        T childOfChild = FindVisualChild<T>(child);
                        if (childOfChild != null)
                            return childOfChild;
                    }
                }
            }
            return null;
        }

        
        /// <summary>
        /// 往下查找指定类型的指定名称的子容器
        /// </summary>
        /// <param name="obj">查找的容器</param>
        /// <param name="childName">子容器名称</param>
        public static T FindVisualChild<T>(DependencyObject obj,string childName) where T : DependencyObject
        {
            if (obj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    var child = VisualTreeHelper.GetChild(obj, i);
                    var ch = child as T;
                    // Both the type and the exact Name must match; a child that fails either test
                    // is still searched below.
                    if (ch != null && ((FrameworkElement)child).Name == childName)
                    {
                        return ch;
                    }
                    else
                    {
                        var childOfChild = FindVisualChild<T>(child,childName);
                        if (childOfChild != null)
                            return childOfChild;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 往下查找指定类型的子容器
        /// </summary>
        /// <param name="obj">查找的容器</param>
        /// <param name="fun">筛选条件</param>
        public static T FindVisualChild<T>(DependencyObject obj, Predicate<FrameworkElement> fun=null) where T : DependencyObject
        {
            if (obj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    var child = VisualTreeHelper.GetChild(obj, i);
                    if (child != null)
                    {
                        // With fun null this matches by type only, like the single-argument
                        // overload.
                        if (fun!= null)
                        {
                            if (child is T && fun((FrameworkElement)child))
                            {
                                return (T)child;
                            }
                        }
                        else
                        {
                            if (child is T)
                            {
                                return (T)child;
                            }
                        }
                        // Descends into each child that did not match, including children of type
                        // T that fun rejected.
                        var childOfChild = FindVisualChild<T>(child, fun);
                        if (childOfChild != null)
                            return childOfChild;
                        
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 往上查找满足条件的指定类型父容器
        /// </summary>
        /// <param name="contorl">查找的容器</param>
        /// <param name="fun">筛选条件</param>
        public static T GetFatherContorl<T>(FrameworkElement contorl, Predicate<FrameworkElement> fun = null) where T : FrameworkElement
        {
            // The walk begins at the parent, and only ancestors of type T are passed to fun; the
            // nearest one it accepts is returned.
            var parent = VisualTreeHelper.GetParent(contorl);
            
            while (parent != null)
            {
                if (fun != null)
                {
                    if (parent is T && fun((FrameworkElement)parent))
                    {
                        return (T)parent;
                    }

                }
                parent = VisualTreeHelper.GetParent(parent);
            }

            return null;
        }

        /// <summary>
        /// 向后查找指定类型的所有子容器
        /// </summary>
        public static List<T> FindVisualChilds<T>(DependencyObject obj, Predicate<FrameworkElement> fun = null) where T : DependencyObject
        {
            // Collects every match in preorder, and a matching child is added before the matches
            // inside it.
            var result = new List<T>();
            if (obj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    var child = VisualTreeHelper.GetChild(obj, i);
                    if (child != null)
                    {
                        if (fun != null)
                        {
                            if (child is T && fun((FrameworkElement)child))
                            {
                                result.Add((T)child);

                            }
                        }
                        else
                        {
                            if (child is T)
                            {
                                result.Add((T)child);

                            }
                        }

                        // Recursion also continues under matched children, so nested matches such
                        // as a panel inside a panel are both returned.
                        result.AddRange(FindVisualChilds<T>(child, fun));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 向后查找指定类型的所有子容器
        /// </summary>
        public static List<T> FindLogicalChilds<T>(DependencyObject obj, Predicate<FrameworkElement> fun = null) where T : DependencyObject
        {
            var result = new List<T>();
            if (obj != null)
            {



                // LogicalTreeHelper.GetChildren can yield objects that are not DependencyObjects,
                // such as strings; the as cast skips them.
                foreach (var item in LogicalTreeHelper.GetChildren(obj))
                {
                    var child = item as DependencyObject;
                    if (child != null)
                    {
                        if (fun != null)
                        {
                            if (child is T && fun((FrameworkElement)child))
                            {
                                result.Add((T)child);

                            }
                        }
                        else
                        {
                            if (child is T)
                            {
                                result.Add((T)child);

                            }
                        }

                        result.AddRange(FindLogicalChilds<T>(child, fun));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Tests the direct children first, then hands each non-matching child to the
        /// single-argument FindVisualChild. C# overload resolution picks that overload over the
        /// predicate version because it needs no omitted optional argument.
        /// </summary>
        public static T FindVisualBaseChild<T>(DependencyObject obj) where T : DependencyObject
        {
            if (obj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    var child = VisualTreeHelper.GetChild(obj, i);
                    if (child != null)
                    {
                        if (child is T || child as T != null)
                        {
                            return (T)child;
                        }
                        else
                        {
                            var childOfChild = FindVisualChild<T>(child);
                            if (childOfChild != null)
                                return childOfChild;
                        }
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Lazy iterator: the object itself comes first, then each visual parent up to the root.
        /// GetParent runs only as the sequence is enumerated, and a null start yields nothing.
        /// </summary>
        public static IEnumerable<DependencyObject> GetSelfAndAncestors(this DependencyObject dependencyObject)
        {
            while (dependencyObject != null)
            {
                yield return dependencyObject;
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }
        }

      
    }
}
