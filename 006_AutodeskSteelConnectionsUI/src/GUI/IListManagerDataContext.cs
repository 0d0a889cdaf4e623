/*
 * Contract for a data context managing a list of named string items: add, remove, rename and
 * duplicate each return a bool result, with a selectable current item and property-change
 * notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Autodesk.SteelConnectionsUI.GUI
{
    public interface IListManagerDataContext : INotifyPropertyChanged
    {
        /// <summary>
        /// Delivers a collection of item names to subscribers.
        /// </summary>
        event EventHandler<IEnumerable<string>> FlaggedItemsChanged;
        IEnumerable<string> Items { get; }
        string FlaggedItemMessage { get; }

        bool AddItem(string itemName);
        bool RemoveItem(string itemName);
        bool RenameItem(string itemName, string newItemName);
        bool DuplicateItem(string srcItemName, string newItemName);

        string SelectedItem { get; set; }
    }
}
