// Part of a stand-in for GongSolutions.Wpf.DragDrop, which is not served; written from its callers.
namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Where the pointer is on the target item: its upper or lower half, and whether in its middle half.
    /// </summary>
    [Flags]
    public enum RelativeInsertPosition
    {
        BeforeTargetItem = 1,
        AfterTargetItem = 2,
        TargetItemCenter = 4
    }
}
