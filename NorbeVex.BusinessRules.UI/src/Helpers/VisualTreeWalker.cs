using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;

namespace NorbeVex.BusinessRules.UI.Helpers
{
    /// <summary>
    /// Visual Tree walker
    /// </summary>
    public static class VisualTreeWalker
    {
        /// <summary>
        /// Finds the Up Visual Tree
        /// </summary>
        /// <typeparam name="T">The type of the ancestor to find.</typeparam>
        /// <param name="initial">The initial object</param>
        /// <returns>The first element of type T, or null.</returns>
        public static T FindUpVisualTree<T>(DependencyObject initial) where T : DependencyObject
        {
            // initial itself is checked first. Matching is by exact type, so a subclass of T is
            // passed over and the walk continues upward, giving null at the root.
            DependencyObject current = initial;

            while (current != null && current.GetType() != typeof(T))
            {
                // Only visual parents are followed, and the walk stops when GetParent returns
                // null.
                current = VisualTreeHelper.GetParent(current);
            }
            return current as T;
        }

        /// <summary>
        /// Finds the specified first parent.
        /// </summary>
        /// <param name="Parent">The first parent.</param>
        /// <param name="Predicate">The Predicate.</param>
        /// <returns>Return the Element</returns>
        public static FrameworkElement Find(this DependencyObject Parent, Predicate<FrameworkElement> Predicate)
        {
            // Checks Parent, then only its direct children. Deeper descendants are not searched,
            // unlike FindAll.
            if (Parent is FrameworkElement)
                if (Predicate((FrameworkElement)Parent))
                    return (FrameworkElement)Parent;

            foreach (DependencyObject child in GetChildren(Parent))
            {
                // An exception from the predicate on a child is swallowed and that child counts as
                // a non-match. One thrown for Parent itself is not caught.
                try
                {
                    FrameworkElement element = child as FrameworkElement;
                    if (element != null)
                        if (Predicate(element))
                            return element;
                }
                catch { }
            }
            return null;
        }

        /// <summary>
        /// Returns all elements contained in this element.
        /// </summary>
        /// <param name="Parent">The element which contains all elements returned.</param>
        /// <param name="Predicate">The filter to determine if returned elements are selected to be contained in the list, or not.</param>
        public static FrameworkElement[] FindAll(this DependencyObject Parent, Predicate<FrameworkElement> Predicate)
        {
            List<FrameworkElement> results = new List<FrameworkElement>();
            // Depth-first and pre-order, so each element precedes its descendants in the result.
            FindAllHelper(Parent, Predicate, results);
            return results.ToArray();
        }

        private static void FindAllHelper(DependencyObject Parent, Predicate<FrameworkElement> Predicate, List<FrameworkElement> results)
        {
            if (Parent is FrameworkElement)
                if (Predicate((FrameworkElement)Parent))
                    results.Add((FrameworkElement)Parent);

            foreach (DependencyObject child in GetChildren(Parent))
                FindAllHelper(child, Predicate, results);
        }

        private static IEnumerable<DependencyObject> GetChildren(DependencyObject Parent)
        {
            // Evaluated lazily, so the count is read once, when enumeration starts.
            int count = VisualTreeHelper.GetChildrenCount(Parent);
            for (int i = 0; i < count; i++)
                yield return VisualTreeHelper.GetChild(Parent, i);
        }

        /// <summary>
        /// Popups the find highest ancestor.
        /// </summary>
        /// <param name="popup">The popup.</param>
        /// <returns>The topmost ancestor element of the popup.</returns>
        public static FrameworkElement FindHighestAncestor(this Popup popup)
        {
            // Climbs while the parent is a FrameworkElement and returns the last one reached. That
            // is the popup itself when it has no such parent.
            FrameworkElement candidate = popup;
            while (true)
            {
                FrameworkElement next = VisualTreeHelper.GetParent(candidate) as FrameworkElement;
                if (next == null)
                    return candidate;

                candidate = next;
            }
        }
    }
}
