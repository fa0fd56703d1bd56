/*
 * Searches a WPF visual tree breadth-first, level by level, for the first descendant of a given
 * type.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation
{
    public static class VisualTreeHelperExtensions
    {
        #region Public Methods

        public static T FindChild<T>(this DependencyObject dependencyObject) where T : DependencyObject
        {
            return FindChild<T>(new[] { dependencyObject });
        }

        /// <summary>
        /// Gathers the direct children of every given object into one level and returns the first T
        /// in that order; if none matches, it recurses on that level. The starting objects
        /// themselves are never tested. For example, if the root has children A (a Grid) and B (a
        /// Button), a search for Button returns B before looking inside A.
        /// </summary>
        public static T FindChild<T>(IEnumerable<DependencyObject> dependencyObjects) where T : DependencyObject
        {
            Check.NotNull(dependencyObjects, nameof(dependencyObjects));

            var children = new List<DependencyObject>();
            foreach (var dependencyObject in dependencyObjects)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dependencyObject); i++)
                {
                    children.Add(VisualTreeHelper.GetChild(dependencyObject, i));
                }
            }

            foreach (var child in children)
            {
                if (child is T correctlyTyped)
                {
                    return correctlyTyped;
                }
            }

            // Returns null once a level has no children; the recursion depth equals the depth of
            // the tree.
            return children.Count > 0 ? FindChild<T>(children) : null;
        }

        #endregion
    }
}
