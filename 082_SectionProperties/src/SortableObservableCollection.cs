using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SectionProperties
{
    /// <summary>
    /// ObservableCollection that sorts in place by moving items, so bound views receive Move
    /// notifications rather than a reset.
    /// </summary>
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
        public SortableObservableCollection()
        { }

        public SortableObservableCollection(List<T> list)
            : base(list)
        { }

        public SortableObservableCollection(IEnumerable<T> collection)
            : base(collection)
        { }

        /// <summary>
        /// Sorts items using the given sort key selector.
        /// </summary>
        /// <typeparam name="TKey">The expected key type.</typeparam>
        /// <param name="keySelector">The selector function for the sort key.</param>
        /// <param name="direction">Whether the sort order should be ascending or descending.</param>
        /// <returns>True if sorting was applied, false otherwise.</returns>
        public bool Sort<TKey>(Func<T, TKey> keySelector, System.ComponentModel.ListSortDirection direction)
        {
            // Any other direction value leaves the order untouched and returns false.
            switch (direction)
            {
                case System.ComponentModel.ListSortDirection.Ascending:
                    return ApplySort(Items.OrderBy(keySelector));
                case System.ComponentModel.ListSortDirection.Descending:
                    return ApplySort(Items.OrderByDescending(keySelector));
            }

            return false;
        }

        /// <summary>
        /// Sorts items using the given sort key selector and sorting comparer.
        /// </summary>
        /// <typeparam name="TKey">The expected key type.</typeparam>
        /// <param name="keySelector">The selection key function for the sorting.</param>
        /// <param name="comparer">The comparer to be used for sorting.</param>
        /// <returns>True if sorting was applied, false otherwise.</returns>
        public bool Sort<TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer)
        {
            return ApplySort(Items.OrderBy(keySelector, comparer));
        }

        /// <summary>
        /// Applies the needed collection changes for sorting.
        /// </summary>
        /// <param name="sortedItems">The sorted items IEnumerable.</param>
        /// <returns>True if any sorting was applied, false if the collection was already sorted.</returns>
        private bool ApplySort(IEnumerable<T> sortedItems)
        {
            bool isSortingApplied = false;
            // Snapshot of the target order, because the loop looks up positions in it while the
            // collection itself is being moved.
            var sortedItemsList = sortedItems.ToList();

            // Remove items in old indexes as done by OrderBy.
            // This avoids and index out of range exception when moving to new indexes
            // in case the new index is greater or equal to the number of items.
            // This is because Move fist removes the item from its place and then 
            // checks if the new index is valid.

            foreach (var item in sortedItemsList)
            {
                // Items are placed front to back. When item k is handled, positions 0..k-1 already
                // hold their final items, so moving it to k stays in range. Example: [c,a,b]
                // becomes [a,c,b] when a moves from 1 to 0, then [a,b,c] when b moves from 2 to 1;
                // c is then already in place.
                int oldIndex = this.IndexOf(item);
                int newIndex = sortedItemsList.IndexOf(item);

                if (oldIndex != newIndex)
                {
                    this.Move(oldIndex, newIndex);
                    isSortingApplied = true;
                }
            }

            // False means the order was already correct. Callers use this to tell whether the view
            // changed.
            return isSortingApplied;
        }


    }
}
