// Stand-in for the host's API: one item of the project browser's tree (the root, a folder, a view or a sheet).
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public class ProjectBrowserItem
    {
        /// <summary>Item types: 0 the root, 1 a folder, 2 a view, 3 a sheet.</summary>
        public const int Root = 0, Folder = 1, ViewItem = 2, SheetItem = 3;

        internal ProjectBrowserItem(int index, int parentIndex, int itemType, string name, string key, ProjectBrowserTabType tab, ElementId viewId)
        {
            Index = index;
            ParentIndex = parentIndex;
            ItemType = itemType;
            Name = name;
            Key = key;
            Tab = tab;
            ViewId = viewId;
        }

        internal int Index { get; }
        internal int ParentIndex { get; }
        internal int ItemType { get; }
        internal string Name { get; }
        /// <summary>What the item shows, the same after the tree is built again: "folder:..." or "view:id".</summary>
        internal string Key { get; }
        internal ProjectBrowserTabType Tab { get; }
        /// <summary>The view or sheet the item shows; null for the root and folders.</summary>
        internal ElementId ViewId { get; }

        public string GetName() => Name;
        public int GetIndex() => Index;
        public int GetItemType() => ItemType;
        public int GetParentIndex() => ParentIndex;

        /// <summary>1 when the item's view is the document's active view (shown bold), else 0.</summary>
        public int GetStateImgIndex(Document document) => ViewId != null && ProjectBrowserDataProvider.ActiveView(document)?.Id == ViewId ? 1 : 0;

        /// <summary>The view's type for its icon; -1 for the root and folders.</summary>
        public int GetTypeForImage(Document document) => ViewId == null ? -1 : (int)((View)document.GetElement(ViewId)).ViewType;

        public bool CanExpandByDoubleClick() => ViewId == null;

        /// <summary>Whether the item's label is being edited (F2).</summary>
        public bool IsEdited(Document document) => ProjectBrowserDataProvider.State(document).Editing == Key;

        public override bool Equals(object obj) => obj is ProjectBrowserItem other && other.Key == Key && other.Name == Name && other.Index == Index && other.ParentIndex == ParentIndex;

        public override int GetHashCode() => Key.GetHashCode();
    }
}
