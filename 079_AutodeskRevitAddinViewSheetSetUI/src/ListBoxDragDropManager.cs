/*
 * Lets the user reorder a WPF ListBox by dragging its items. The constructor hooks mouse and drag
 * events on the list. The mouse-down and mouse-up handlers keep a multi-selection intact so that
 * it can be dragged. MouseMove collects the selected items in source order and starts a Move drag.
 * DragOver drives the adorner managers and auto-scrolling, and Drop regroups the dragged items
 * around the target by calling the items source's own Move and IndexOf methods through reflection.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;

namespace Autodesk.Revit.Addin.ViewSheetSetUI
{
    public class ListBoxDragDropManager
    {
        private ListBox _listBox = null;
        /// <summary>
        /// Each manager gets Start before the drag begins, Update on every DragOver and Clear after
        /// the drag ends, in list order; null entries are skipped.
        /// </summary>
        public IList<IAdornerManager> AdornerManagers { get; private set; }
        #region Internal event
        /// <summary>
        /// Raised with the drop's event args only when a drop lands on an item and the dragged list
        /// is non-empty, after the reorder has run.
        /// </summary>
        public event EventHandler<DragEventArgs> PostDrop;
        #endregion

        #region Public property
        public bool Enabled { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Throws ArgumentNullException for a null list box; otherwise it enables dragging, allows
        /// drops and installs the three default adorner managers.
        /// </summary>
        public ListBoxDragDropManager(ListBox listBox)
        {
            _listBox = listBox;
            if (_listBox != null)
            {
                Enabled = true;
                _listBox.AllowDrop = true;
                _listBox.PreviewMouseLeftButtonDown += ListBox_PreviewMouseLeftButtonDown;
                _listBox.PreviewMouseLeftButtonUp += ListBox_PreviewMouseLeftButtonUp;
                _listBox.MouseMove += ListBox_MouseMove;
                _listBox.Drop += ListBox_Drop;
                _listBox.DragOver += ListBox_DragOver;
                AdornerManagers = new List<IAdornerManager>();
                AdornerManagers.Add(new InsertIndicatorAdornerManager());
                AdornerManagers.Add(new GhostElementAdornerManager());
                AdornerManagers.Add(new DragItemOpacityManager());
            }
            else
            {
                throw new ArgumentNullException("listBox");
            }
        }
        #endregion

        #region Public method
        /// <summary>
        /// Removes the five event handlers; AllowDrop and the adorner manager list are left
        /// unchanged.
        /// </summary>
        public void Dispose()
        {
            if (_listBox != null)
            {
                _listBox.PreviewMouseLeftButtonDown -= ListBox_PreviewMouseLeftButtonDown;
                _listBox.PreviewMouseLeftButtonUp -= ListBox_PreviewMouseLeftButtonUp;
                _listBox.MouseMove -= ListBox_MouseMove;
                _listBox.Drop -= ListBox_Drop;
                _listBox.DragOver -= ListBox_DragOver;
            }
        }
        #endregion

        #region Internal method
        /// <summary>
        /// In a multi-select list, a plain click on an already selected item would collapse the
        /// selection to that item. Marking it handled keeps the whole selection so it can be
        /// dragged. Clicks on buttons inside the item are let through so they still work. A click
        /// outside any item gives ItemFromContainer a null container, and the resulting
        /// ArgumentNullException is swallowed by the ArgumentException catch.
        /// </summary>
        protected virtual void ListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!Enabled) return;
            try
            {
                if (_listBox != null)
                {
                    //Find ListBoxItem
                    ListBoxItem listBoxItem = DragDropUtilities.FindAncestor<ListBoxItem>(e.OriginalSource as DependencyObject);
                    object sourceItem = _listBox.ItemContainerGenerator.ItemFromContainer(listBoxItem);
                    //Mouse down on a selected item and no modifier keys pressed
                    if (_listBox.SelectionMode != SelectionMode.Single
                        && (Keyboard.Modifiers & ModifierKeys.Shift) == 0
                        && (Keyboard.Modifiers & ModifierKeys.Control) == 0
                        && !DragDropUtilities.IsObjectSubClassOfTypeInPartOfVisualTree(e.OriginalSource as DependencyObject, e.Source as DependencyObject, typeof(System.Windows.Controls.Primitives.ButtonBase))
                        && _listBox.SelectedItems.Contains(sourceItem))
                    {
                        //Mark the event as handled, so the item doesn't get deselected
                        e.Handled = true;
                    }
                }
            }
            catch (ArgumentException) { }
        }

        /// <summary>
        /// Finishes the click that mouse-down suppressed when no drag followed. For example, with
        /// three items selected, pressing and releasing on one of them leaves only that one
        /// selected.
        /// </summary>
        protected virtual void ListBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!Enabled) return;
            try
            {
                if (_listBox != null)
                {
                    //Find ListBoxItem
                    ListBoxItem listBoxItem = DragDropUtilities.FindAncestor<ListBoxItem>(e.OriginalSource as DependencyObject);
                    object sourceItem = _listBox.ItemContainerGenerator.ItemFromContainer(listBoxItem);
                    //Mouse up on a selected item and no modifier keys pressed
                    if (_listBox.SelectionMode != SelectionMode.Single
                       && (Keyboard.Modifiers & ModifierKeys.Shift) == 0
                       && (Keyboard.Modifiers & ModifierKeys.Control) == 0
                       && _listBox.SelectedItems.Contains(sourceItem)
                       && _listBox.SelectedItems.Count != 1)
                    {
                        //Select only the current element
                        _listBox.SelectedItems.Clear();
                        // Single mode is set briefly so that assigning SelectedItem selects just
                        // this item, then the original mode is restored.
                        SelectionMode backupSelectionMode = _listBox.SelectionMode;
                        _listBox.SelectionMode = SelectionMode.Single;
                        _listBox.SelectedItem = sourceItem;
                        _listBox.SelectionMode = backupSelectionMode;
                    }
                }
            }
            catch (ArgumentException) { }
        }

        /// <summary>
        /// Starts a drag only while the left button is held. Any null among the selected items
        /// aborts it.
        /// </summary>
        protected virtual void ListBox_MouseMove(object sender, MouseEventArgs e)
        {
            if (!Enabled) return;

            //Get the drag data from the DragSource
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                try
                {
                    if (_listBox == null) return;
                    var data = new List<object>();
                    //Single select
                    if (_listBox.SelectionMode == SelectionMode.Single)
                    {
                        if (_listBox.SelectedItem == null) return;
                        data.Add(_listBox.SelectedItem);
                    }
                    else
                    {
                        //Multi select
                        foreach (var item in _listBox.SelectedItems)
                        {
                            if (item == null) return;
                            data.Add(item);
                        }
                    }
                    // The items are sorted by their position in the source collection, not by
                    // selection order. For example, selecting D and then A yields [A, D], so the
                    // dropped group keeps its original relative order.
                    var itemsSource = CollectionViewSource.GetDefaultView(_listBox.ItemsSource)?.SourceCollection.OfType<object>().ToList();
                    if(itemsSource == null) return;
                    data = data.OrderBy(o => itemsSource.IndexOf(o)).ToList();

                    var pressedContainer = DragDropUtilities.FindAncestor<ListBoxItem>(e.OriginalSource as DependencyObject);
                    var pressedItem = _listBox.ItemContainerGenerator.ItemFromContainer(pressedContainer);
                    // A drag starts only when the pointer is over one of the selected items, so
                    // moving from elsewhere with the button down does nothing.
                    if (!data.Contains(pressedItem)) return;

                    //Initialize the drag & drop operation
                    if (AdornerManagers != null)
                    {
                        foreach (var AdornerManager in AdornerManagers)
                        {
                            AdornerManager?.Start(_listBox, e);
                        }
                    }

                    // DoDragDrop blocks until the drop or cancel, so the managers are cleared only
                    // after the whole operation has ended.
                    DragDrop.DoDragDrop(_listBox, data, DragDropEffects.Move);
                    if (AdornerManagers != null)
                    {
                        foreach (var AdornerManager in AdornerManagers)
                        {
                            AdornerManager?.Clear();
                        }
                    }
                }
                catch (ArgumentException) { }
                catch (InvalidOperationException) { }
            }
        }

        /// <summary>
        /// Reads the data back as List&lt;object&gt;, the type MouseMove passes, so data from other
        /// drag sources comes back null and is ignored. A drop outside any item ends in a swallowed
        /// ArgumentException from ItemFromContainer.
        /// </summary>
        protected virtual void ListBox_Drop(object sender, DragEventArgs e)
        {
            try
            {
                //Get drag data
                List<object> dragItems = e.Data.GetData(typeof(List<object>)) as List<object>;

                //Get drop point on ListBoxItem
                ListBoxItem item = DragDropUtilities.FindAncestor<ListBoxItem>(e.OriginalSource as DependencyObject);
                object dropItem = _listBox.ItemContainerGenerator.ItemFromContainer(item);

                if (dragItems != null && dragItems.Count != 0 && dropItem != null)
                {
                    DragDropSortAlgo(dragItems, dropItem);
                    e.Effects = DragDropEffects.Move;
                    _listBox.ScrollIntoView(dropItem);
                    //Post drop event
                    PostDrop?.Invoke(this, e);
                }
            }
            catch (ArgumentException) { }
        }

        protected virtual void ListBox_DragOver(object sender, DragEventArgs e)
        {
            if (!Enabled) return;

            //Custom animation
            if (AdornerManagers != null)
            {
                foreach (var AdornerManager in AdornerManagers)
                {
                    AdornerManager?.Update(_listBox, e);
                }
            }
            //Update highlight position
            var item = DragDropUtilities.FindAncestor<ListBoxItem>(e.OriginalSource as DependencyObject);
            if (item != null)
            {
                e.Effects = DragDropEffects.Move;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;

            DragScrolling(e);
        }

        /// <summary>
        /// Gathers the dragged items into one run around the drop item, using Move(from, to) and
        /// IndexOf found by reflection on the source collection. Without both methods it does
        /// nothing, and dragging every item leaves the order unchanged. Bad input, a missing source
        /// collection or overloaded method names end silently through the catches.
        /// </summary>
        public virtual void DragDropSortAlgo(List<object> dragItems, object dropItem)
        {
            //this method will involved reflection. 
            try
            {
                if (dragItems == null || dragItems.Count == 0)
                { 
                    throw new ArgumentException();
                }
                if (dropItem == null)
                {
                    throw new ArgumentException();
                }

                var collection = CollectionViewSource.GetDefaultView(_listBox.ItemsSource)?.SourceCollection;
                if (collection == null) { throw new NullReferenceException(); }

                var move = collection.GetType().GetMethod("Move");
                var indexOf = collection.GetType().GetMethod("IndexOf");

                if (move == null || indexOf == null) { return; }

                if (dragItems.Count == _listBox.Items.Count) { return; }

                // IndexOf returns -1 when the drop item is not in the source collection, which
                // aborts the reorder.
                int dropIdx = (int)indexOf.Invoke(collection, new[] { dropItem });

                if (dropIdx == -1) { throw new ArgumentException(); }

                // Walks upward from the drop index; each dragged item found is moved down to k,
                // packing them just at and above the drop position. Trace for [A,B,C,D,E],
                // dragging A and D onto C (index 2): A at 0 moves to 2, giving [B,C,A,D,E].
                for (int i = dropIdx, k = dropIdx; i >= 0; i--)
                {
                    if (dragItems.Contains(collection.Cast<object>().ElementAt(i)))
                    {
                        if (i != k)
                        {
                            move.Invoke(collection, new object[] { i, k });
                        }
                        k--;
                    }
                }

                // Walks downward from the drop index, packing dragged items below into consecutive
                // slots. Continuing the trace, A at 2 and D at 3 already match k, so the result
                // stays [B,C,A,D,E]. The count is re-read each pass, but Move does not change it.
                for (int i = dropIdx, k = dropIdx; i < collection.Cast<object>().Count(); i++)
                {
                    if (dragItems.Contains(collection.Cast<object>().ElementAt(i)))
                    {
                        if (i != k)
                        {
                            move.Invoke(collection, new object[] { i, k });
                        }
                        k++;
                    }
                }
            }
            catch (ArgumentException) { }
            catch (NullReferenceException) { }
            catch (System.Reflection.AmbiguousMatchException) { }
        }

        /// <summary>
        /// Scrolls while the pointer sits in the top or bottom tenth of the list. The zero-height
        /// check avoids dividing by zero.
        /// </summary>
        protected virtual void DragScrolling(DragEventArgs e)
        {
            if (_listBox == null || _listBox.ActualHeight == 0) return;
            ScrollViewer sv = DragDropUtilities.FindFirstVisualChild<ScrollViewer>(_listBox);
            if (sv == null) return;
            var dragScrollArea = _listBox.ActualHeight / 10;
            var dragPoint = e.GetPosition(_listBox).Y;
            //Scroll up
            if (dragPoint < dragScrollArea)
            {
                // The factor (height / zone) is always 10, so the step equals how deep the pointer
                // is inside the zone. For example, with height 300 the zone is 30, and a pointer
                // at Y=10 scrolls up by 10 * 20 / 10 = 20.
                var scroll = (_listBox.ActualHeight / dragScrollArea) * (dragScrollArea - dragPoint) / 10;
                sv.ScrollToVerticalOffset(sv.VerticalOffset - scroll);
            }
            //Scroll down
            else if (dragPoint > (_listBox.ActualHeight - dragScrollArea))
            {
                // Mirrors the upward case. With height 300, a pointer at Y=290 is 10 from the
                // bottom, 20 inside the zone, so it scrolls down by 20.
                var scroll = (_listBox.ActualHeight / dragScrollArea) * (dragScrollArea - (_listBox.ActualHeight - dragPoint)) / 10;
                sv.ScrollToVerticalOffset(sv.VerticalOffset + scroll);
            }
        }
        #endregion
    }
}
