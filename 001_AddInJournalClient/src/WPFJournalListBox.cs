/*
 * Records selection changes and drag-and-drop reorders in a ListBox, and reapplies them through
 * the methods whose names are passed to Record. A selection is recorded as flat (index, text)
 * pairs. When it is reapplied, GetSelectedIndex prefers the item whose text is unique and falls
 * back to the stored index. A drop is recorded as the dragged items' indexes followed by the
 * target's index. DragDropItems turns those back into items for DragDropSortAlgo, which reorders
 * the bound source collection through reflected Move and IndexOf calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections;
using System.Windows.Controls.Primitives;

namespace AddInJournalClient
{
    [JournalControlAttribute(typeof(ListBox))]
    public class WPFJournalListBox : WPFJournalControl
    {
        /***********************************************************************************************************/

        public override void AddEventHandlers()
        {
            AddEventHandler(ListBox.SelectionChangedEvent, "OnSelectionChanged");
            AddEventHandler(ListBox.MouseLeftButtonUpEvent, "OnMouseLeftButtonUp");
            AddEventHandler(ListBox.KeyDownEvent, "OnKeyDownEvent");
			AddEventHandler(ListBox.DropEvent, "OnDrop");
        }

        /// <summary>
        /// Finds an item by its ToString text. If exactly one item matches, that item's current
        /// index is used, so the right item is found even if it has moved. If no item matches, or
        /// more than one does, the stored index text is parsed instead. For example, with items A,
        /// B, A and text "A", two matches are found, so selectedIndexString is used.
        /// </summary>
        protected int GetSelectedIndex(ItemCollection collection, string selectedIndexString, string selectedString)
        {
            object oItem = null;
            int selIndex = -1;
            foreach (var e in collection)
            {
                if (selectedString == e.ToString())
                {
                    if (oItem == null)
                    {
                        oItem = e;
                    }
                    else
                    {
                        // A second match means the text is ambiguous, so the candidate is dropped
                        // and the search stops.
                        oItem = null;
                        break;
                    }
                }

            }
            if (oItem != null)	// item is unique 
            {
                selIndex = collection.IndexOf(oItem);
            }
            else
            {

                // int.Parse throws FormatException if the stored index is not a number.
                selIndex = int.Parse(selectedIndexString);
            }
            return selIndex;
        }
        public void OnSelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsControlFocused(false))
                {
                    ListBox lb = Get<ListBox>();
                    object[] val;
                    // Two slots per selected item: its index, then its text. For example,
                    // selecting "Red" at 0 and "Blue" at 3 records [0, "Red", 3, "Blue"].
                    val = new object[2 * lb.SelectedItems.Count];
                    int z = 0;
                    for (int i = 0; i < lb.SelectedItems.Count; i++)
                    {
                        // IndexOf returns the first position whose item equals the selected one.
                        int index = lb.Items.IndexOf(lb.SelectedItems[i]);
                        string selSt = lb.SelectedItems[i].ToString();
                        val[z++] = index;
                        val[z++] = selSt;
                    }
                    Record("SelectItems", val);
                }
            }
            catch (Exception e1)
            {
                JournalWriter.WriteComment(e1.ToString());
            }

        }

        public void SelectItems(params string[] items)
        {
            ListBox lb = Get<ListBox>();
            // In Single mode only the first pair is read. A call with no items clears the
            // selection by setting SelectedIndex to -1.
            if (lb.SelectionMode == SelectionMode.Single)
            {
                if (items.Length > 0)
                {
                    int index = GetSelectedIndex(lb.Items, items[0], items[1]);
                    lb.SelectedIndex = index;
                }
                else
                    lb.SelectedIndex = -1;                
            }
            else
            {
                // In Multiple or Extended mode, the old selection is cleared first. Each pair is
                // then resolved and added, so ["0","Red","3","Blue"] selects the items at 0 and 3
                // when both texts are unique.
                lb.SelectedItems.Clear();
                for (int i = 0; i < items.Length; i = i + 2)
                {
                    int index = GetSelectedIndex(lb.Items, items[i], items[i + 1]);
                    lb.SelectedItems.Add(lb.Items[index]);

                    if (i >= items.Length - 1)
                        break;
                }
            }            
        }

        /// <summary>
        /// Sets the selection by index alone, with no text lookup. int.Parse throws on non-numeric
        /// text.
        /// </summary>
        public void ChangeSelection(string index)
        {
            int ind = int.Parse(index);
            ListBox lb = Get<ListBox>();
            lb.SelectedIndex = ind;
        }

        public void OnMouseLeftButtonUp(object sender, MouseEventArgs e)
        {

        }

        public void MouseLeftButtonUp(params string[] items)
        {            
        }

        public void OnKeyDownEvent(object sender, KeyEventArgs e)
        {

        }

        public void KeyDownEnter(params string[] items)
        {

        }
		
        public void OnDrop(object sender, DragEventArgs e)
        {
            try
            {
                ListBox lb = Get<ListBox>();
                // A drop is recorded only when the drag data carries a List<object>.
                if (e.Data.GetDataPresent(typeof(List<object>)))
                {
                    List<object> data = e.Data.GetData(typeof(List<object>)) as List<object>;
                    object[] val;
                    // One slot per selected item, plus a final slot for the drop target. For
                    // example, dragging the items at 1 and 2 onto the item at 5 records [1, 2, 5].
                    val = new object[lb.SelectedItems.Count + 1];

                    for (int i = 0; i < lb.SelectedItems.Count; i++)
                    {
                        // The payload is read for as many entries as the list box has selected
                        // items. Each entry is stored as its index in Items.
                        val[i] = lb.Items.IndexOf(data[i]);
                    }

                    // Walks up from the element under the pointer to its ListBoxItem container.
                    // ItemFromContainer then maps that container to its data item.
                    ListBoxItem targetItem = FindAncestor<ListBoxItem>(e.OriginalSource as DependencyObject);
                    object targetData = lb.ItemContainerGenerator.ItemFromContainer(targetItem);

                    val[lb.SelectedItems.Count] = lb.Items.IndexOf(targetData);
                    Record("DragDropItems", val);
                }
            }
            catch (Exception e1)
            {
                JournalWriter.WriteComment(e1.ToString());
            }
        }

        /// <summary>
        /// Every entry but the last is a dragged index, and the last is the drop index. All are
        /// resolved against Items before any reordering, so ["1","2","5"] drags Items[1] and
        /// Items[2] onto Items[5].
        /// </summary>
        public void DragDropItems(params string[] items)
        {
            ListBox lb = Get<ListBox>();
            List<object> dragItems = new List<object>();

            for (int i = 0; i < items.Length - 1; i++)
            {
                int index = int.Parse(items[i]);
                dragItems.Add(lb.Items[index]);
            }
            int dropIndex = int.Parse(items[items.Length - 1]);
            object dropItem = lb.Items[dropIndex];

            DragDropSortAlgo(dragItems, dropItem);
        }

        /// <summary>
        /// Checks current itself, then follows visual parents only. Returns null when none of them
        /// is a T.
        /// </summary>
        private T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            while (current != null)
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            };

            return null;
        }

        /// <summary>
        /// Gathers the dragged items into a contiguous block around the drop item inside the
        /// ItemsSource's collection. It uses reflected Move(from, to) and IndexOf, so it acts only
        /// on collections that expose both. Any ArgumentException, NullReferenceException or
        /// AmbiguousMatchException ends the method, and moves already made stay in place. The
        /// method is virtual, so a subclass can replace the ordering rule.
        /// </summary>
        public virtual void DragDropSortAlgo(List<object> dragItems, object dropItem)
        {
            try
            {
                ListBox listboxControl = this.Get<ListBox>();
                // An empty drag list or a null drop item ends the method through the
                // ArgumentException catch below, and nothing is moved.
                if (dragItems is null || dragItems.Count == 0)
                {
                    throw new System.ArgumentException();
                }
                else if (dropItem is null)
                {
                    throw new System.ArgumentException();
                }

                // The ?. yields null when there is no default view. A missing view or source
                // collection is turned into the NullReferenceException caught below.
                IEnumerable source = CollectionViewSource.GetDefaultView(listboxControl.ItemsSource)?.SourceCollection;

                if (source is null)
                    throw new NullReferenceException();


                System.Reflection.MethodInfo MoveMethod = source.GetType().GetMethod("Move");
                System.Reflection.MethodInfo IndexOfMethod = source.GetType().GetMethod("IndexOf");

                // Not all lists support moves.  Bind to lists that do.
                if (MoveMethod is null || IndexOfMethod is null)
                {
                    return;
                }
                else if (dragItems.Count == listboxControl.Items.Count)
                {
                    return;
                }

                // The reflected IndexOf returns -1 when the drop item is not in the source, and
                // that case is rejected as an ArgumentException.
                int targetIndex = (int)IndexOfMethod.Invoke(source, new object[] { dropItem });

                if (targetIndex == -1)
                {
                    throw new System.ArgumentException();
                }

                //  Track down to the top.
                int toIndex = targetIndex;
                // i is the next slot to fill going up. It starts at the target, and each dragged
                // item found above it is moved there. For example, with [A,B,C,D,E], dragging
                // {A,E} onto C gives Move(0,2) and the list becomes [B,C,A,D,E].
                int i = toIndex;
                while (toIndex >= 0)
                {
                    if (dragItems.Contains(source.Cast<object>().ElementAt(toIndex)))
                    {
                        if (toIndex != i)
                        {
                            MoveMethod.Invoke(source, new object[] { toIndex, i });
                        }
                        i--;
                    }
                    toIndex--;
                }

                //  Track down to the bottom.
                int toIndex2 = targetIndex;
                // i2 is the next slot to fill going down, starting at the target again. Continuing
                // the example, A now sits at 2, so it needs no move. E is found at 4, and
                // Move(4,3) gives [B,C,A,E,D].
                int i2 = toIndex2;
                // The count and ElementAt are re-read from the source on each pass, because every
                // Move changes the positions.
                while (toIndex2 < source.Cast<object>().Count())
                {
                    if (dragItems.Contains(source.Cast<object>().ElementAt(toIndex2)))
                    {
                        if (toIndex2 != i2)
                        {
                            MoveMethod.Invoke(source, new object[] { toIndex2, i2 });
                        }
                        i2++;
                    }
                    toIndex2++;
                }
            }
            catch (System.ArgumentException)
            {
            }
            catch (System.NullReferenceException)
            {
            }
            catch (System.Reflection.AmbiguousMatchException)
            {
            }
        }

        /***********************************************************************************************************/
    }
}
