using System.Windows;
using System.Windows.Media;

namespace ZENVERO.Utils.Extensions
{
    public static class VisualElementExtensions
    {
        /// <summary>
        ///     Find a parent from type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="element"> The element to be checked. </param>
        /// <returns> The found T or null. </returns>
        public static T VisualFindParentFromType<T>(this DependencyObject element) where T : UIElement
        {
            if (element == null)
            {
                return null; // element null
            }

            if (element is T t)
            {
                return t;
            }

            // Recursion depth equals the distance to the match or to the root.
            return VisualFindParentFromType<T>(VisualTreeHelper.GetParent(element));
        }

        /// <summary>
        ///     Find a children from type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="element"> The element to be checked. </param>
        /// <returns>The found T or null.</returns>
        public static T FindChildrenFromType<T>(this DependencyObject element) where T : UIElement
        {
            if (element == null)
            {
                return null; // element null
            }

            if (element is T t)
            {
                return t;
            }

            // Stops at the first match in a subtree and skips the remaining siblings.
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = FindChildrenFromType<T>(VisualTreeHelper.GetChild(element, i));
                if (!Equals(null, child))
                {
                    return child;
                }
            }

            return null;
        }
    }
}
