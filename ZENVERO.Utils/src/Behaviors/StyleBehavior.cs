using System.Windows;

namespace ZENVERO.Utils.Behaviors
{
    /// <summary>
    /// Base of the behaviours that attach to a <typeparamref name="TElement"/> through attached
    /// properties, so that they can also be set from a style.
    /// </summary>
    public abstract class StyleBehavior<TElement, TBehavior>
        where TElement : DependencyObject
        where TBehavior : StyleBehavior<TElement, TBehavior>
    {
    }
}
