// Part of a stand-in for GongSolutions.Wpf.DragDrop, which is not served; written from its callers.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    public class DropInfo : IDropInfo
    {
        /// <summary>
        /// Reads the pointer position over the drop target and, for an ItemsControl, the item under it.
        /// </summary>
        internal DropInfo(UIElement visualTarget, DragEventArgs e, object data)
        {
            Data = data;
            VisualTarget = visualTarget;
            DropPosition = e.GetPosition(visualTarget);
            if (visualTarget is not ItemsControl itemsControl)
            {
                return;
            }

            TargetCollection = itemsControl.ItemsSource ?? itemsControl.Items;
            InsertIndex = itemsControl.Items.Count;
            var hit = itemsControl.InputHitTest(DropPosition) as DependencyObject;
            if (hit == null || ItemsControl.ContainerFromElement(itemsControl, hit) is not UIElement container)
            {
                return;
            }

            VisualTargetItem = container;
            TargetItem = itemsControl.ItemContainerGenerator.ItemFromContainer(container);
            InsertIndex = itemsControl.Items.IndexOf(TargetItem);
            var y = e.GetPosition(container).Y;
            var height = container.RenderSize.Height;
            InsertPosition = y < height / 2 ? RelativeInsertPosition.BeforeTargetItem : RelativeInsertPosition.AfterTargetItem;
            if (InsertPosition == RelativeInsertPosition.AfterTargetItem)
            {
                InsertIndex++;
            }
            if (y > height / 4 && y < height * 3 / 4)
            {
                InsertPosition |= RelativeInsertPosition.TargetItemCenter;
            }

            for (var current = VisualTreeHelper.GetParent(container); current != null && current != itemsControl; current = VisualTreeHelper.GetParent(current))
            {
                if (current is GroupItem groupItem)
                {
                    TargetGroup = groupItem.DataContext as CollectionViewGroup;
                    break;
                }
            }
        }

        public object Data { get; }

        public DragDropEffects Effects { get; set; } = DragDropEffects.None;

        public string EffectText { get; set; }

        public Type DropTargetAdorner { get; set; }

        public object TargetItem { get; }

        /// <summary>
        /// The container of TargetItem.
        /// </summary>
        public UIElement VisualTargetItem { get; }

        /// <summary>
        /// The index a dropped item would take: TargetItem's, one more after it, the item count when no item is hit.
        /// </summary>
        public int InsertIndex { get; }

        public RelativeInsertPosition InsertPosition { get; }

        public CollectionViewGroup TargetGroup { get; }

        public IEnumerable TargetCollection { get; }

        public UIElement VisualTarget { get; }

        /// <summary>
        /// The pointer position relative to VisualTarget.
        /// </summary>
        public Point DropPosition { get; }

        public bool NotHandled { get; set; }
    }
}
