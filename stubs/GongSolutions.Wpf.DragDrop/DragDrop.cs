// Part of a stand-in for GongSolutions.Wpf.DragDrop, which is not served; written from its callers.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// IsDragSource lets the items of an ItemsControl be dragged (the selected items together, when the
    /// pressed one is among several selected). IsDropTarget hands the drags over the element to its
    /// DropHandler, outer elements first: a handler that sets NotHandled leaves the drag to the inner ones.
    /// </summary>
    public static class DragDrop
    {
        private const string DataFormat = "GongSolutions.Wpf.DragDrop";

        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDropTargetChanged));

        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
            "DropHandler", typeof(IDropTarget), typeof(DragDrop));

        private static readonly DependencyProperty ShownAdornerProperty = DependencyProperty.RegisterAttached(
            "ShownAdorner", typeof(DropTargetAdorner), typeof(DragDrop));

        private static ItemsControl _pressedSource;
        private static object _pressedItem;
        private static Point _pressedPosition;
        private static bool _pressedInSelection;
        private static object _draggedData;

        public static bool GetIsDragSource(UIElement target) => (bool)target.GetValue(IsDragSourceProperty);

        public static void SetIsDragSource(UIElement target, bool value) => target.SetValue(IsDragSourceProperty, value);

        public static bool GetIsDropTarget(UIElement target) => (bool)target.GetValue(IsDropTargetProperty);

        public static void SetIsDropTarget(UIElement target, bool value) => target.SetValue(IsDropTargetProperty, value);

        public static IDropTarget GetDropHandler(UIElement target) => (IDropTarget)target.GetValue(DropHandlerProperty);

        public static void SetDropHandler(UIElement target, IDropTarget value) => target.SetValue(DropHandlerProperty, value);

        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Setting IsDragSource back to false leaves the mouse handlers hooked in this stub,
            // while GongSolutions unhooks them; the same holds for IsDropTarget.
            if (d is not UIElement element || !(bool)e.NewValue)
            {
                return;
            }
            element.PreviewMouseLeftButtonDown += SourceMouseDown;
            element.PreviewMouseMove += SourceMouseMove;
            element.PreviewMouseLeftButtonUp += SourceMouseUp;
        }

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not UIElement element || !(bool)e.NewValue)
            {
                return;
            }
            element.AllowDrop = true;
            element.PreviewDragEnter += TargetDragOver;
            element.PreviewDragOver += TargetDragOver;
            element.PreviewDragLeave += TargetDragLeave;
            element.PreviewDrop += TargetDrop;
        }

        private static void SourceMouseDown(object sender, MouseButtonEventArgs e)
        {
            _pressedSource = null;
            // Only an ItemsControl starts a drag in this stub; GongSolutions also drags from a
            // plain element, taking its DataContext as the dragged item.
            if (sender is not ItemsControl itemsControl || e.ClickCount > 1 || e.OriginalSource is not DependencyObject pressed
                || IsInControl(pressed, itemsControl)
                || ItemsControl.ContainerFromElement(itemsControl, pressed) is not DependencyObject container)
            {
                return;
            }

            _pressedSource = itemsControl;
            _pressedItem = itemsControl.ItemContainerGenerator.ItemFromContainer(container);
            _pressedPosition = e.GetPosition(itemsControl);
            // A press on one of several selected items would select it alone; that waits for the release,
            // so that the selection can be dragged.
            _pressedInSelection = itemsControl is ListBox listBox && listBox.SelectedItems.Count > 1
                && listBox.SelectedItems.Contains(_pressedItem) && Keyboard.Modifiers == ModifierKeys.None;
            e.Handled = _pressedInSelection;
        }

        private static void SourceMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_pressedInSelection && sender == _pressedSource && sender is ListBox listBox)
            {
                listBox.UnselectAll();
                listBox.SelectedItem = _pressedItem;
            }
            _pressedSource = null;
        }

        private static void SourceMouseMove(object sender, MouseEventArgs e)
        {
            if (sender != _pressedSource || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            var moved = e.GetPosition(_pressedSource) - _pressedPosition;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            var source = _pressedSource;
            _pressedSource = null;
            _draggedData = source is ListBox listBox && listBox.SelectedItems.Count > 1 && listBox.SelectedItems.Contains(_pressedItem)
                ? listBox.SelectedItems.Cast<object>().ToList()
                : _pressedItem;
            try
            {
                // The dragged items stay in _draggedData and the DataObject holds only the format
                // name, so a drop outside this process gets just that name; GongSolutions puts the
                // dragged data itself in the DataObject.
                System.Windows.DragDrop.DoDragDrop(source, new DataObject(DataFormat, DataFormat), DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
            }
            finally
            {
                _draggedData = null;
            }
        }

        /// <summary>
        /// True when the press is on a button, check box, text box or scroll bar inside the list, which keep the mouse.
        /// </summary>
        private static bool IsInControl(DependencyObject pressed, ItemsControl itemsControl)
        {
            for (var current = pressed; current != null && current != itemsControl; current = current is Visual ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current))
            {
                if (current is ButtonBase or TextBoxBase or ScrollBar)
                {
                    return true;
                }
            }
            return false;
        }

        private static DropInfo CreateDropInfo(object sender, DragEventArgs e)
        {
            var data = _draggedData != null && e.Data.GetDataPresent(DataFormat) ? _draggedData : e.Data;
            return new DropInfo((UIElement)sender, e, data);
        }

        private static void TargetDragOver(object sender, DragEventArgs e)
        {
            var target = (UIElement)sender;
            var handler = GetDropHandler(target);
            // With no DropHandler set, this stub ignores the drag, while GongSolutions falls back
            // to its default drop handler, which moves or copies items between collections.
            if (handler == null)
            {
                return;
            }

            var dropInfo = CreateDropInfo(sender, e);
            handler.DragOver(dropInfo);
            ShowAdorner(target, dropInfo.NotHandled ? null : dropInfo);
            // Left unhandled, the drag is refused unless an inner target takes it.
            e.Effects = dropInfo.Effects;
            e.Handled = !dropInfo.NotHandled;
        }

        private static void TargetDragLeave(object sender, DragEventArgs e)
        {
            // Also raised when the pointer goes from one inner element to another.
            var target = (UIElement)sender;
            if (!new Rect(target.RenderSize).Contains(e.GetPosition(target)))
            {
                ShowAdorner(target, null);
            }
        }

        private static void TargetDrop(object sender, DragEventArgs e)
        {
            var target = (UIElement)sender;
            ShowAdorner(target, null);
            var handler = GetDropHandler(target);
            if (handler == null)
            {
                return;
            }

            var dropInfo = CreateDropInfo(sender, e);
            handler.Drop(dropInfo);
            e.Effects = dropInfo.Effects;
            e.Handled = !dropInfo.NotHandled;
        }

        /// <summary>
        /// Shows over the target an adorner of the type the handler named, or removes it.
        /// </summary>
        private static void ShowAdorner(UIElement target, DropInfo dropInfo)
        {
            var shown = (DropTargetAdorner)target.GetValue(ShownAdornerProperty);
            if (shown != null && shown.GetType() != dropInfo?.DropTargetAdorner)
            {
                AdornerLayer.GetAdornerLayer(target)?.Remove(shown);
                target.ClearValue(ShownAdornerProperty);
                shown = null;
            }
            if (dropInfo?.DropTargetAdorner == null)
            {
                return;
            }

            if (shown == null)
            {
                var layer = AdornerLayer.GetAdornerLayer(target);
                if (layer == null)
                {
                    return;
                }
                shown = (DropTargetAdorner)Activator.CreateInstance(dropInfo.DropTargetAdorner, target, dropInfo);
                layer.Add(shown);
                target.SetValue(ShownAdornerProperty, shown);
            }
            shown.DropInfo = dropInfo;
            shown.InvalidateVisual();
        }
    }
}
