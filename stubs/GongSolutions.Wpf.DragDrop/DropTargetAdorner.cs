// Part of a stand-in for GongSolutions.Wpf.DragDrop, which is not served; written from its callers.
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Base of the adorners that a drop handler names in IDropInfo.DropTargetAdorner; DragDrop shows one
    /// over the drop target while the pointer is on it.
    /// </summary>
    public abstract class DropTargetAdorner : Adorner
    {
        protected DropTargetAdorner(UIElement adornedElement, DropInfo dropInfo)
            : base(adornedElement)
        {
            DropInfo = dropInfo;
            IsHitTestVisible = false;
            AllowDrop = false;
        }

        public DropInfo DropInfo { get; set; }

        public Pen Pen { get; set; } = new Pen(Brushes.Gray, 2);
    }
}
