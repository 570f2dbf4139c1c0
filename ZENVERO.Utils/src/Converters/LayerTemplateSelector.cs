using ZENVERO.Models.Models;
using System.Windows;
using System.Windows.Controls;

namespace ZENVERO.Utils.Converters
{
    public class LayerTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Select the template according to the current level.
        /// </summary>
        /// <param name="item">The data object for which to select the template.</param>
        /// <param name="container">The data-bound object.</param>
        /// <returns>Returns a DataTemplate or null. The default value is null.</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Assumes the container is a FrameworkElement; otherwise this is null and the lookups
            // below fail.
            var frameworkElement = container as FrameworkElement;
            if (item is MasterLayer)
            {
                return frameworkElement.FindResource("MasterLayerTemplate") as DataTemplate;
            }
            else if (item is SecondaryLayer)
            {
                return frameworkElement.FindResource("SecondLayerTemplate") as DataTemplate;
            }
            else
            {
                // Any item that is neither a master nor a secondary layer, null included, falls
                // back to this template. FindResource throws if a key is not found.
                return frameworkElement.FindResource("ButtonLayerTemplate") as DataTemplate;
            }
        }
    }
}
