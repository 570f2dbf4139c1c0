using System.Reflection;
using System.Windows;

namespace ZENVERO.Utils.Extensions
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Determines whether a window is opened modally.
        /// </summary>
        /// <param name="window">The window.</param>
        /// <returns>
        ///   <c>true</c> if the window is modal; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsModal(this Window window)
        {
            // Reads a private WPF field by reflection. This throws if the field is missing on the
            // running framework, because GetField then returns null.
            return (bool)typeof(Window).GetField("_showingAsDialog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
        }
    }
}
