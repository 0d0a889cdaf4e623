/*
 * Drag feedback for a ListBox, split into managers that share one protocol: Start is called once
 * when a drag begins, Update on each drag-over, and Clear when the drag ends. The insert-indicator
 * manager draws a line above or below the hovered item. The ghost manager draws either a brush
 * copy of the single dragged item or a rounded count badge near the cursor. The opacity manager
 * dims the containers of the dragged items and then restores them. The adorner-based managers keep
 * their one live adorner in the shared _adorner field, and Update removes the old adorner before
 * adding a new one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Input;

namespace Autodesk.Revit.Addin.ViewSheetSetUI
{
    /// <summary>
    /// The default Clear detaches whatever adorner a subclass stored in _adorner from the layer of
    /// the element it decorates, then forgets it, so calling Clear twice does nothing the second
    /// time.
    /// </summary>
    public abstract class IAdornerManager
    {
        protected Adorner _adorner;
        public abstract void Start(ListBox listBox, MouseEventArgs e);
        public abstract void Update(ListBox listBox, DragEventArgs e);
        public virtual void Clear()
        {
            if (_adorner != null)
            {
                // The layer is looked up again from the adorned element rather than cached, and it
                // is null when that element has no adorner layer above it.
                var layer = AdornerLayer.GetAdornerLayer(_adorner.AdornedElement);
                layer?.Remove(_adorner);
                _adorner = null;
            }
        }
    }

    public class InsertIndicatorAdornerManager : IAdornerManager
    {
        public InsertIndicatorAdornerManager()
        {
            _adorner = null;
        }
        /// <summary>
        /// Nothing needs preparing here, because the indicator is rebuilt from scratch on every
        /// Update.
        /// </summary>
        public override void Start(ListBox listBox, MouseEventArgs e)
        {
        }
        public override void Update(ListBox listBox, DragEventArgs e)
        {
            // The previous indicator is removed first, so only one line shows at a time and no
            // line is left once the pointer leaves every item.
            Clear();
            if (listBox != null && e.Data.GetDataPresent(typeof(List<object>)))
            {
                // Indices are taken from the default view, so they follow the order the user sees
                // in the list.
                CollectionView collection = CollectionViewSource.GetDefaultView(listBox.ItemsSource) as CollectionView;
                List<object> dragItems = e.Data.GetData(typeof(List<object>)) as List<object>;
                object dragItem = null;
                // Only the first dragged item's index decides where the line goes; any further
                // dragged items play no part here.
                if (dragItems.Count != 0)
                {
                    dragItem = dragItems[0];
                }
                ListBoxItem hoverItem = DragDropUtilities.FindAncestor<ListBoxItem>(e.OriginalSource as DependencyObject);
                if (hoverItem == null) return;
                object hoverObj = listBox.ItemContainerGenerator.ItemFromContainer(hoverItem);
                if (dragItem != null && hoverObj != null)
                {
                    var insertIndicator = new InsertIndicatorAdorner(hoverItem);
                    insertIndicator.DragIdx = collection.IndexOf(dragItem);
                    insertIndicator.HoverIdx = collection.IndexOf(hoverObj);
                    var layer = AdornerLayer.GetAdornerLayer(hoverItem);
                    layer?.Add(insertIndicator);
                    _adorner = insertIndicator;
                }
            }
        }
    }

    /// <summary>
    /// Draws one horizontal line on the hovered item's edge where the dragged items would land. Hit
    /// testing is turned off so that the adorner does not take the drag events that feed it.
    /// </summary>
    public class InsertIndicatorAdorner : Adorner
    {
        public int DragIdx { get; set; }
        public int HoverIdx { get; set; }
        public Color IndicatorColor { get; set; }
        public double IndicatorThickness { get; set; }
        public InsertIndicatorAdorner(UIElement adornedElem)
            :base(adornedElem)
        {
            IsHitTestVisible = false;
            DragIdx = -1;
            HoverIdx = -1;
            IndicatorColor = (Color)ColorConverter.ConvertFromString("#FF38ABDF");
            IndicatorThickness = 2;
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            Pen insertIndicatorPen = new Pen(new SolidColorBrush(IndicatorColor), IndicatorThickness);
            // The line sits on the top edge when the hovered item comes before the dragged one,
            // and on the bottom edge otherwise. For example, DragIdx 5 with HoverIdx 2 draws a top
            // line, while HoverIdx 5 or 7 draws a bottom line.
            if (HoverIdx < DragIdx)
            {
                drawingContext.DrawLine(insertIndicatorPen, new Point(0, 0), new Point(AdornedElement.RenderSize.Width, 0));
            }
            else if (HoverIdx >= DragIdx)
            {
                drawingContext.DrawLine(insertIndicatorPen, new Point(0, AdornedElement.RenderSize.Height),
                new Point(AdornedElement.RenderSize.Width, AdornedElement.RenderSize.Height));
            }
        }
    }

    /// <summary>
    /// Start records the data the ghost needs. For a single selection it captures a VisualBrush of
    /// that item's container and the press point inside it, so the ghost keeps the same grab point.
    /// For several selected items it records a negative half-cursor offset, so the badge appears
    /// below and to the right of the pointer.
    /// </summary>
    public class GhostElementAdornerManager : IAdornerManager
    {
        private Vector _offset;
        private Brush _singleGhostBrush;
        public GhostElementAdornerManager()
        {
            _adorner = null;
            _offset = new Vector();
            _singleGhostBrush = null;
        }
        public override void Start(ListBox listBox, MouseEventArgs e)
        {
            if (listBox != null)
            {
                if (listBox.SelectedItems.Count == 1)
                {
                    UIElement element = listBox.ItemContainerGenerator.ContainerFromItem(listBox.SelectedItems[0]) as UIElement;
                    if(element != null)
                    {
                        _singleGhostBrush = new VisualBrush(element);
                        // Subtracting the origin turns the press Point into a Vector. A press at
                        // (12, 8) inside the item gives an offset of (12, 8), and Update later
                        // places the ghost's top-left at the cursor minus (12, 8).
                        _offset = Point.Subtract(e.GetPosition(element), new Point(0, 0));
                    }
                }
                else if (listBox.SelectedItems.Count > 1)
                {
                    _offset.X = 0 - SystemParameters.CursorWidth / 2;
                    _offset.Y = 0 - SystemParameters.CursorHeight / 2;
                }
            }
        }
        public override void Update(ListBox listBox, DragEventArgs e)
        {
            if (listBox != null && e.Data.GetDataPresent(typeof(List<object>)))
            {
                Clear();
                List<object> dragItems = e.Data.GetData(typeof(List<object>)) as List<object>;
                ListBoxItem sourceItem = DragDropUtilities.FindAncestor<ListBoxItem>(e.OriginalSource as DependencyObject);
                Adorner adorner = null;
                // A ghost can only be attached to a ListBoxItem, so a pointer over empty list
                // space shows none.
                if (dragItems.Count == 0 || sourceItem == null) return;
                // The kind of ghost is chosen by the number of dragged items. The single ghost
                // reuses the brush that Start captured.
                if (dragItems.Count == 1)    //Single select item
                {
                    // e.GetPosition is measured against the hovered item, which is also the
                    // adorned element, so MousePosition is already in the adorner's own
                    // coordinates.
                    adorner = new SingleSelectGhostElementAdorner(sourceItem, _singleGhostBrush);
                    ((SingleSelectGhostElementAdorner)adorner).MousePosition = Point.Subtract(e.GetPosition(sourceItem), _offset);
                }
                else    //Multi select items
                {
                    // The badge takes its font from the hovered item so that it matches the list
                    // text.
                    adorner = new MultiSelectGhostElementAdorner(sourceItem, dragItems.Count, sourceItem.FontFamily, sourceItem.FontSize);
                    ((MultiSelectGhostElementAdorner)adorner).MousePosition = Point.Subtract(e.GetPosition(sourceItem), _offset);
                }
                if (sourceItem != null && adorner != null)
                {
                    var layer = AdornerLayer.GetAdornerLayer(sourceItem);
                    layer?.Add(adorner);
                    _adorner = adorner;
                }
            }
        }
    }
    /// <summary>
    /// Paints the captured brush as a rectangle the size of the hovered item, with its top-left
    /// corner at MousePosition.
    /// </summary>
    public class SingleSelectGhostElementAdorner : Adorner
    {
        private Brush _ghostBrush;
        public Point MousePosition { get; set; }

        public double GhostOpacity { get; set; }
        public SingleSelectGhostElementAdorner(UIElement adornedElem, Brush ghostBrush)
            : base(adornedElem)
        {
            IsHitTestVisible = false;
            MousePosition = new Point();
            GhostOpacity = 1;
            _ghostBrush = ghostBrush;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // The brush came from the manager and is shared by every single-item ghost created
            // during the drag, so this opacity is set on that shared instance.
            _ghostBrush.Opacity = GhostOpacity;
            drawingContext.DrawRectangle(_ghostBrush, null, new Rect(MousePosition, AdornedElement.RenderSize));
        }
    }

    /// <summary>
    /// Draws a pill-shaped badge at MousePosition showing how many items are being dragged.
    /// </summary>
    public class MultiSelectGhostElementAdorner : Adorner
    {
        private int _itemNum;
        public Point MousePosition { get; set; }
        public double ShadowDirection { get;set; }
        public double BorderThickness { get; set; }
        private FontFamily _fontFamily;
        private double _fontSize;
        public MultiSelectGhostElementAdorner(UIElement adornedElem, int itemNum, FontFamily fontFamily, double fontSize)
            :base(adornedElem)
        {
            IsHitTestVisible = false;
            MousePosition = new Point();
            ShadowDirection = -30;
            BorderThickness = 0.3;
            _itemNum = itemNum;
            _fontFamily = fontFamily;
            _fontSize = fontSize;
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Errors from looking up the font or formatting the text leave the badge undrawn
            // instead of failing the render pass.
            try
            {
                if (_fontFamily == null) { return; }
                string itemNum = string.Format("{0}", _itemNum);
                string emptySpace = "  ";
                // Two spaces on each side pad the number inside the pill, so 3 items give "  3  ".
                // WidthIncludingTrailingWhitespace keeps the trailing spaces in the measured
                // width.
                itemNum = emptySpace + itemNum + emptySpace;
                FormattedText formattedText = new FormattedText(
                itemNum,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(_fontFamily, System.Windows.FontStyles.Normal, FontWeights.Bold, System.Windows.FontStretches.Normal),
                _fontSize,
                Brushes.Black,
                VisualTreeHelper.GetDpi(this).PixelsPerDip);
                DropShadowEffect shadowEffect = new DropShadowEffect()
                {
                    Color = Colors.Gainsboro,
                    Direction = ShadowDirection,
                };
                // The shadow is set as an effect on the whole adorner rather than drawn, so it
                // follows everything this adorner renders.
                this.Effect = shadowEffect;
                // Setting both corner radii to half the text height rounds the short ends of the
                // rectangle into semicircles.
                drawingContext.DrawRoundedRectangle(Brushes.GhostWhite, new Pen(Brushes.Black, BorderThickness),
                    new Rect(MousePosition, new Size(formattedText.WidthIncludingTrailingWhitespace, formattedText.Height)),
                    formattedText.Height / 2, formattedText.Height / 2);
                drawingContext.DrawText(formattedText, MousePosition);
            }
            catch (System.Windows.ResourceReferenceKeyNotFoundException) { }
            catch (ArgumentNullException) { }
            catch (System.FormatException) { }
        }
    }

    /// <summary>
    /// Fades the containers of the items that were selected when the drag started, and restores
    /// them at the end. Unlike the other managers it uses no adorner. Start takes a snapshot of the
    /// ListBox and its selection, Update applies DragOpacity again on each drag-over, and Clear
    /// puts back OriginOpacity and forgets both.
    /// </summary>
    public class  DragItemOpacityManager : IAdornerManager
    {
        private ListBox _listBox;
        private List<object> _dragItems;
        public double DragOpacity { get; set; }
        public double OriginOpacity { get; set; }
        public DragItemOpacityManager()
        {
            DragOpacity = 0.3;
            OriginOpacity = 1;
            _dragItems = new List<object>();
        }

        public override void Start(ListBox listBox, MouseEventArgs e)
        {
            if (listBox != null)
            {
                _listBox = listBox;
                foreach (var item in listBox.SelectedItems)
                {
                    // Items are appended here, and only Clear empties the list, so Clear must run
                    // between two drags.
                    _dragItems.Add(item);
                }
            }
        }

        public override void Update(ListBox listBox, DragEventArgs e)
        {
            SetVisibleDragItemsOpacity(DragOpacity);
        }
        
        public override void Clear()
        {
            // Clear sets OriginOpacity on each container, not the opacity that container had
            // before.
            SetVisibleDragItemsOpacity(OriginOpacity);
            _listBox = null;
            _dragItems.Clear();
        }

        /// <summary>
        /// Only items that currently have a generated container are changed. ContainerFromItem
        /// gives null for the others, and they are skipped. Because Update calls this on every
        /// drag-over, containers that come into view while scrolling get dimmed as well.
        /// </summary>
        private void SetVisibleDragItemsOpacity(double opacity)
        {
            if (_listBox != null && _dragItems != null)
            {
                foreach (var dragItem in _dragItems)
                {
                    UIElement element = _listBox.ItemContainerGenerator.ContainerFromItem(dragItem) as UIElement;
                    if (element != null)
                    {
                        element.Opacity = opacity;
                    }
                }
            }
        }
    }
}
