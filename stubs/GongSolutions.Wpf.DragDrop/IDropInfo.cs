// Part of a stand-in for GongSolutions.Wpf.DragDrop, which is not served; written from its callers.
using System.Collections;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// What a drop target is told about a drag, and what it answers (Effects, EffectText, the adorner
    /// type to show, NotHandled to leave the event to the elements inside).
    /// </summary>
    public interface IDropInfo
    {
        /// <summary>
        /// The dragged item, a List&lt;object&gt; of the selected items, or the IDataObject of a drag from
        /// outside (files from the explorer).
        /// </summary>
        object Data { get; }

        DragDropEffects Effects { get; set; }

        string EffectText { get; set; }

        Type DropTargetAdorner { get; set; }

        object TargetItem { get; }

        RelativeInsertPosition InsertPosition { get; }

        IEnumerable TargetCollection { get; }

        UIElement VisualTarget { get; }

        Point DropPosition { get; }

        bool NotHandled { get; set; }
    }
}
