// Stand-in for the host's API: the host's project browser over a document, as the add-in that shows it in its own pane reads and
// drives it: a tree of views by type and of sheets, with its selection, expanded folders, label edit and drag.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public static class ProjectBrowserDataProvider
    {
        internal class BrowserState
        {
            public IList<ProjectBrowserItem> Items = new List<ProjectBrowserItem>();
            public HashSet<string> Selected = new HashSet<string>();
            public HashSet<string> Expanded = new HashSet<string>();
            public HashSet<string> ExpandedInSearch = new HashSet<string>();
            public string Editing;
        }

        private static readonly ConditionalWeakTable<Document, BrowserState> s_states = new ConditionalWeakTable<Document, BrowserState>();
        private static List<string> s_dragged = new List<string>();

        internal static BrowserState State(Document document) => s_states.GetValue(document, d => new BrowserState());

        /// <summary>Stand-in plumbing: an add-in's pane took the place of the browser's own (set when it registers under the browser's id).</summary>
        internal static bool AddinPaneRegistered { get; set; }

        /// <summary>Stand-in plumbing: whether the browser's pane is shown.</summary>
        internal static bool PaneShown { get; set; }

        /// <summary>Stand-in plumbing: the user's option to show the browser in tabs (off unless a run or a test sets it).</summary>
        public static bool TabsEnabled { get; set; }

        /// <summary>Stand-in plumbing: what the host's own user interface did for the browser (context menus, drops), newest last.</summary>
        public static IList<string> HostActions { get; } = new List<string>();

        public static bool IsAddinPBEnable() => AddinPaneRegistered;

        public static bool IsTabEnable() => TabsEnabled;

        /// <summary>The browser is refreshed only while its pane is shown.</summary>
        public static bool ShouldRefreshProjectBrowser() => PaneShown;

        /// <summary>The tree as the document stands now: the root, the views by type, then the sheets.</summary>
        internal static IList<ProjectBrowserItem> BuildItems(Document document)
        {
            var items = new List<ProjectBrowserItem> { new ProjectBrowserItem(0, -1, ProjectBrowserItem.Root, document.Title, "root", ProjectBrowserTabType.Views, null) };
            var views = document.AllElements.OfType<View>().Where(v => !v.IsTemplate).ToList();
            var viewsFolder = AddFolder(items, 0, "Views", "folder:Views", ProjectBrowserTabType.Views);
            foreach (var group in views.Where(v => !(v is ViewSheet)).GroupBy(v => v.ViewType).OrderBy(g => g.Key))
            {
                var folder = AddFolder(items, viewsFolder, group.Key.ToString(), "folder:Views/" + group.Key, ProjectBrowserTabType.Views);
                foreach (var view in group.OrderBy(v => v.Name, StringComparer.CurrentCultureIgnoreCase))
                {
                    items.Add(new ProjectBrowserItem(items.Count, folder, ProjectBrowserItem.ViewItem, view.Name, "view:" + view.Id.Value, ProjectBrowserTabType.Views, view.Id));
                }
            }
            var sheetsFolder = AddFolder(items, 0, "Sheets", "folder:Sheets", ProjectBrowserTabType.Sheets);
            foreach (var sheet in views.OfType<ViewSheet>().OrderBy(s => s.SheetNumber, StringComparer.Ordinal))
            {
                items.Add(new ProjectBrowserItem(items.Count, sheetsFolder, ProjectBrowserItem.SheetItem, $"{sheet.SheetNumber} - {sheet.Name}", "view:" + sheet.Id.Value, ProjectBrowserTabType.Sheets, sheet.Id));
            }
            return items;
        }

        private static int AddFolder(List<ProjectBrowserItem> items, int parent, string name, string key, ProjectBrowserTabType tab)
        {
            items.Add(new ProjectBrowserItem(items.Count, parent, ProjectBrowserItem.Folder, name, key, tab, null));
            return items.Count - 1;
        }

        /// <summary>Whether the tree the browser holds is the document's as it stands.</summary>
        public static bool IsBrowserDataClean(Document document) => State(document).Items.SequenceEqual(BuildItems(document));

        /// <summary>Builds the tree again when it is not clean; true when it did.</summary>
        public static bool UpdateBrowserData(Document document)
        {
            if (IsBrowserDataClean(document))
            {
                return false;
            }
            var state = State(document);
            state.Items = BuildItems(document);
            // What no longer stands in the tree is no longer selected or expanded.
            var keys = new HashSet<string>(state.Items.Select(item => item.Key));
            state.Selected.IntersectWith(keys);
            state.Expanded.IntersectWith(keys);
            state.ExpandedInSearch.IntersectWith(keys);
            return true;
        }

        public static IList<ProjectBrowserItem> GetAllBrowserItems(Document document) => State(document).Items;

        private static IList<int> Indexes(Document document, Func<ProjectBrowserItem, bool> predicate) =>
            State(document).Items.Where(predicate).Select(item => item.Index).ToList();

        public static IList<int> GetAllSelectedItemsIndex(Document document) => Indexes(document, item => State(document).Selected.Contains(item.Key));

        /// <summary>The items of the active view.</summary>
        public static IList<int> GetAllActiveItemsIndex(Document document) => Indexes(document, item => item.ViewId != null && item.ViewId == ActiveView(document)?.Id);

        public static IList<int> GetAllExpandedItemsIndex(Document document) => Indexes(document, item => State(document).Expanded.Contains(item.Key));

        public static IList<int> GetAllExpandedItemsIndexInSearch(Document document) => Indexes(document, item => State(document).ExpandedInSearch.Contains(item.Key));

        private static ProjectBrowserItem Item(Document document, int index)
        {
            var items = State(document).Items;
            if (index < 0 || index >= items.Count)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException($"The browser has no item {index}.");
            }
            return items[index];
        }

        /// <summary>The document whose tree the browser shows: the active one.</summary>
        private static Document ActiveDocument() => ActiveUIDocumentProvider?.Invoke()?.Document;

        /// <summary>The active view of the document when it is the active one, else null.</summary>
        internal static View ActiveView(Document document)
        {
            var uiDocument = ActiveUIDocumentProvider?.Invoke();
            return uiDocument?.Document == document ? uiDocument.ActiveView : null;
        }

        /// <summary>Stand-in plumbing: the host's active document, as its user interface shows it.</summary>
        internal static Func<UIDocument> ActiveUIDocumentProvider { get; set; }

        public static void SelectBrowserItems(IList<int> indexes)
        {
            var document = ActiveDocument();
            if (document == null)
            {
                return;
            }
            var state = State(document);
            state.Selected = new HashSet<string>(indexes.Select(index => Item(document, index).Key));
        }

        public static void ExpandOrCollapse(Document document, IList<int> indexes, bool expand)
        {
            var state = State(document);
            foreach (var key in indexes.Select(index => Item(document, index).Key))
            {
                if (expand)
                {
                    state.Expanded.Add(key);
                }
                else
                {
                    state.Expanded.Remove(key);
                }
            }
        }

        /// <summary>The folders the search results show open: the list replaces the last one.</summary>
        public static void ExpandInSearch(Document document, IList<int> indexes) =>
            State(document).ExpandedInSearch = new HashSet<string>(indexes.Select(index => Item(document, index).Key));

        /// <summary>A folder opens or closes; a view or sheet becomes the active view.</summary>
        public static void OnDoubleClick(Document document, int index)
        {
            var item = Item(document, index);
            if (item.ViewId == null)
            {
                ExpandOrCollapse(document, new[] { index }, !State(document).Expanded.Contains(item.Key));
                return;
            }
            var uiDocument = ActiveUIDocumentProvider?.Invoke();
            if (uiDocument?.Document == document)
            {
                uiDocument.ActiveView = (View)document.GetElement(item.ViewId);
            }
        }

        /// <summary>F2: the selected view or sheet's label opens for editing.</summary>
        public static void Rename()
        {
            var document = ActiveDocument();
            var state = document == null ? null : State(document);
            var item = state?.Items.FirstOrDefault(i => state.Selected.Contains(i.Key) && i.ViewId != null);
            if (item != null)
            {
                state.Editing = item.Key;
            }
        }

        /// <summary>The label edit ends: the view or sheet takes the new name, in a transaction of its own; a folder keeps its name.</summary>
        public static void EndLabelEdit(Document document, int index, string newLabel)
        {
            var state = State(document);
            state.Editing = null;
            var item = Item(document, index);
            if (item.ViewId == null || string.IsNullOrWhiteSpace(newLabel) || newLabel == item.Name)
            {
                return;
            }
            var view = (View)document.GetElement(item.ViewId);
            using (var transaction = new Transaction(document, "Rename View"))
            {
                transaction.Start();
                view.Name = newLabel.Trim();
                transaction.Commit();
            }
        }

        /// <summary>Dragging starts with the selected items.</summary>
        public static void BeginDragTreeItem()
        {
            var document = ActiveDocument();
            s_dragged = document == null ? new List<string>() : State(document).Items.Where(i => State(document).Selected.Contains(i.Key)).Select(i => i.Name).ToList();
        }

        /// <summary>The dragged items are dropped on an item: the host's own drop (e.g. a view onto a sheet) takes them.</summary>
        public static void DropTreeItem(int dropItemIndex)
        {
            var document = ActiveDocument();
            if (document == null || s_dragged.Count == 0)
            {
                return;
            }
            HostActions.Add($"drop {string.Join(", ", s_dragged)} on {Item(document, dropItemIndex).Name}");
            s_dragged = new List<string>();
        }

        /// <summary>The host's context menu for the selected items (the search results' one in search mode).</summary>
        public static void CreateContextMenu(Document document, bool isInSearchMode)
        {
            var state = State(document);
            var selected = state.Items.Where(i => state.Selected.Contains(i.Key)).ToList();
            var commands = selected.Count == 0 ? new[] { "Search" }
                : selected.All(i => i.ViewId != null) ? new[] { "Open", "Rename", "Delete", "Duplicate View" }
                : new[] { "Expand All", "Collapse All" };
            HostActions.Add($"context menu{(isInSearchMode ? " (search)" : string.Empty)} for {(selected.Count == 0 ? "nothing" : string.Join(", ", selected.Select(i => i.Name)))}: {string.Join(", ", commands)}");
        }

        /// <summary>The tab the browser shows; a number of no tab is ignored.</summary>
        public static void SetActiveTab(Document document, int webTabType)
        {
            if (document != null && Enum.IsDefined(typeof(ProjectBrowserTabType), webTabType))
            {
                ProjectBrowserTabInfo.GetProjectBrowserTabInfo(document).ActiveTabType = (ProjectBrowserTabType)webTabType;
            }
        }
    }
}
