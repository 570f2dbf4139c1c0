/*
 * Draws drag-and-drop feedback over a list during a GongSolutions drag. It shows a floating label
 * near the cursor, made of a red count bubble and the effect text, plus either a rectangle around
 * the hovered item or a horizontal insertion line between items. OnRender chooses which of these
 * to draw from the DropInfo effects, insert position, target and payload, then calls the private
 * helpers. The label's colours come from the static colour strings and its count from the static
 * count field. These statics are read on every label render and shared by all instances.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using ZENVERO.Models.Models;

using GongSolutions.Wpf.DragDrop;

namespace ZENVERO.Utils.Adorners
{
    public class ListViewDragInAdorner : DropTargetAdorner
    {
        /// <summary>
        /// Layout constants for the label: deltaIcon shifts the label right of the cursor, deltaNb
        /// raises the bubble, margeNb pads the count and margeRect pads the text inside the
        /// rectangle.
        /// </summary>
        private readonly double deltaIcon = 20;
        private readonly double deltaNb = 3;
        private readonly double margeNb = 2;
        private readonly double margeRect = 3;

        private readonly Pen _pen;
        private readonly Brush _brush;
        private readonly Typeface _typeface;
        private readonly Pen _penOver;

        private Brush _brushOver;
        private Brush _brushText;
        private readonly Brush _brushCircle;
        /// <summary>
        /// Colour strings parsed with ColorTranslator.FromHtml each time the label is drawn, so a
        /// change shows on the next render.
        /// </summary>
        public static string background;

        public static string foreGround;

        /// <summary>
        /// Number drawn inside the bubble, formatted with the current culture.
        /// </summary>
        public static int nbToBeMoved;

        /// <summary>
        /// Fixed pens and brushes are frozen once here so every render reuses them unchanged.
        /// </summary>
        public ListViewDragInAdorner(UIElement adornedElement, DropInfo dropInfo)
            : base(adornedElement, dropInfo)
        {
            var c = System.Drawing.ColorTranslator.FromHtml("#E94F3D");
            _brushCircle = new SolidColorBrush(Color.FromArgb(c.A, c.R, c.G, c.B));
            _brushCircle.Freeze();

            _penOver = new Pen(Brushes.Black, 0);
            _penOver.Freeze();

            c = System.Drawing.ColorTranslator.FromHtml("#4CABF2");
            _pen = new Pen(new SolidColorBrush(Color.FromArgb(c.A, c.R, c.G, c.B)), 1.5);
            _pen.Freeze();
            _brush = new SolidColorBrush(Colors.Transparent);
            _brush.Freeze();
            SetValue(SnapsToDevicePixelsProperty, true);

            _typeface = new Typeface(new FontFamily("Effra"), FontStyles.Normal, FontWeights.Normal,
                FontStretches.Normal);
        }

        /// <summary>
        /// The background and text brushes are rebuilt on every call from the current static
        /// strings. The rectangle's top-left sits at the cursor shifted right by deltaIcon.
        /// </summary>
        private void DrawMovedTextAdorner(string text, DrawingContext drawingContext)
        {
            var c = System.Drawing.ColorTranslator.FromHtml(background);
            _brushOver = new SolidColorBrush(Color.FromArgb(c.A, c.R, c.G, c.B));

            c = System.Drawing.ColorTranslator.FromHtml(foreGround);
            _brushText = new SolidColorBrush(Color.FromArgb(c.A, c.R, c.G, c.B));

            var formattedNb = new FormattedText(nbToBeMoved.ToString(), System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight, _typeface, 11, Brushes.White, null, TextFormattingMode.Display, 1);

            var formattedText = new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                _typeface, 14, _brushText, null, TextFormattingMode.Display, 1);

            var origin = DropInfo.DropPosition;
            origin.Offset(deltaIcon, 0);

            // When the drop is refused, the label is lifted 8 units.
            if (DropInfo.Effects == DragDropEffects.None)
            {
                origin.Offset(0, -8);
            }

            var positionCircle = origin;
            positionCircle.Offset(-deltaNb, -deltaNb - (formattedNb.Height / 2));

            // Width sums the text, count width and paddings. For example, text 50 and count 7 give
            // 50 + 7 + 4 - 3 + 6 = 64, and the height is the text height plus 6.
            var r = new Rect(origin, new Size(
                formattedText.Width + formattedNb.Width + margeNb * 2 - deltaNb + margeRect * 2,
                formattedText.Height + margeRect * 2));

            drawingContext.DrawRectangle(_brushOver, _penOver, r);

            var positionNb = origin;
            // The bubble is centred on the rectangle's top-left corner. For example, a count 6
            // wide gives a radius of 3 + 4 = 7.
            var radius = formattedNb.Width / 2 + margeNb * 2;

            drawingContext.DrawEllipse(_brushCircle, _penOver, positionNb, radius, radius);

            positionCircle = positionNb;
            // Moves back by half the count's size so the number is centred in the bubble.
            positionCircle.Offset(-formattedNb.Width / 2, -formattedNb.Height / 2);

            drawingContext.DrawText(formattedNb, positionCircle);

            var positionText = origin;
            positionText.Offset(formattedNb.Width + margeRect, margeRect);
            drawingContext.DrawText(formattedText, positionText);
        }

        /// <summary>
        /// Outlines the target in adorned-element coordinates, inset 1 unit at top-left and shrunk
        /// by margeWidth in width and by 2 in height.
        /// </summary>
        private void DrawMoveInsideAdorner(UIElement visualTarget, DrawingContext drawingContext, int margeWidth = 2)
        {
            var visualTargetPosition = visualTarget.TranslatePoint(new Point(0, 0), AdornedElement);
            visualTargetPosition.Offset(1, 1);

            var r = new Rect(visualTargetPosition, new Size(visualTarget.RenderSize.Width - margeWidth,
                visualTarget.RenderSize.Height - 2));

            drawingContext.DrawRectangle(_brush, _pen, r);
        }

        private void DrawMoveBetweenAdorner(ItemsControl itemsControl, DrawingContext drawingContext)
        {
            ItemsControl? effectiveItemsControl;
            if (DropInfo.VisualTargetItem != null)
            {
                // Uses the control that actually owns the hovered container, so the index below
                // refers to its own Items.
                effectiveItemsControl = ItemsControl.ItemsControlFromItemContainer(DropInfo.VisualTargetItem);
            }
            else
            {
                effectiveItemsControl = itemsControl;
            }

            if (effectiveItemsControl == null)
            {
                return;
            }

            var itemsCount = effectiveItemsControl.Items.Count;
            // InsertIndex can equal the item count, meaning append, and has no container, so it is
            // clamped to the last item. For example, with 5 items and InsertIndex 5, index 4 is
            // used.
            var insertIndex = Math.Min(DropInfo.InsertIndex, itemsCount - 1);

            var editLast = false;
            // Handles a drop after the last item of a bottom-level group.
            if (DropInfo.TargetGroup is { IsBottomLevel: true } &&
                DropInfo.InsertPosition.HasFlag(RelativeInsertPosition.AfterTargetItem))
            {
                editLast = DropInfo.TargetGroup.Items.IndexOf(DropInfo.TargetItem) == DropInfo.TargetGroup.ItemCount - 1;
                if (editLast && DropInfo.InsertIndex != itemsCount)
                {
                    // InsertIndex then points at the next group's first item, so it steps back to
                    // the group's last item and the line goes below it.
                    insertIndex--;
                }
            }

            var element = (UIElement)effectiveItemsControl.ItemContainerGenerator.ContainerFromIndex(insertIndex);
            if (element != null)
            {
                var r = new Rect(element.TranslatePoint(new Point(0, 0), AdornedElement), element.RenderSize);
                
                // For an append or a group's last item, the line moves to the container's bottom
                // edge instead of its top.
                if (DropInfo.InsertIndex == itemsCount || editLast)
                {
                    if (itemsCount > 0)
                    {
                        r.Y += element.RenderSize.Height;
                    }
                    else
                    {
                        r.Y += Pen.Thickness;
                    }
                }

                var horizontalEndLine = r.Right; 
                // Clamps the line start at 0 so it does not begin left of the adorned element.
                var horizontalStartLine = r.X < 0 ? 0 : r.X;
                var startPoint = new Point(horizontalStartLine, r.Y);
                var endPoint = new Point(horizontalEndLine, r.Y);

                drawingContext.DrawLine(_pen, startPoint, endPoint);
            }
        }

        /// <summary>
        /// Nothing is drawn without a hovered item. The label appears whenever effect text exists,
        /// while outlines and lines are drawn only for Move.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            var visualTarget = DropInfo.VisualTargetItem;
            if (visualTarget == null)
            {
                return;
            }

            var text = DropInfo.EffectText;
            if (!string.IsNullOrEmpty(text))
            {
                DrawMovedTextAdorner(text, drawingContext);
            }

            if (DropInfo.Effects == DragDropEffects.Move)
            {
                if (DropInfo.InsertPosition.HasFlag(RelativeInsertPosition.TargetItemCenter))
                {
                    // A Plan target receiving a DataObject payload gets no outline.
                    if (DropInfo.TargetItem as Localisation is Plan && DropInfo.Data is DataObject)
                    {
                        return;
                    }

                    DrawMoveInsideAdorner(visualTarget, drawingContext, 2);
                }
                else
                {
                    if (DropInfo.VisualTarget is ScrollViewer) // If dropping on empty space of ScrollViewer
                    {
                        // Empty ScrollViewer space is outlined as a whole, with a wider width
                        // reduction of 6.
                        DrawMoveInsideAdorner(DropInfo.VisualTarget, drawingContext, 6);
                    }
                    else if (DropInfo.VisualTarget is ItemsControl itemsControl)
                    {
                        // DataObject payloads get no insertion line.
                        if (DropInfo.Data is DataObject)
                        {
                            return;
                        }
                        DrawMoveBetweenAdorner(itemsControl, drawingContext);
                    }
                }
            }
        }
    }
}
