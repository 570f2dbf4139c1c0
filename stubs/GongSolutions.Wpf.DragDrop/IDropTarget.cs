// Part of a stand-in for GongSolutions.Wpf.DragDrop, which is not served; written from its callers.
namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// The handler that DragDrop.DropHandler names: asked on each drag move, then on the drop.
    /// </summary>
    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);
    }
}
