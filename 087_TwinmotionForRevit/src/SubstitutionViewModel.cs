/*
 * Drives the substitution picker: it builds a menu tree from the library's item paths, filters the
 * library by the selected menu and by search text, and tracks the selected substitution. Selecting
 * a menu or changing the search rebuilds FilteredSubstitutions and then raises
 * ScrollToSelectedItemRequested so the view can bring the selection into view. Selecting a menu
 * also rewrites the root menu's header and recomputes check marks across the whole tree. LoadMenu
 * must fill TopMenus before anything sets SelectedMenu, because that setter reads TopMenus[0].
 */
namespace TwinmotionForRevit
{
    using Autodesk.Revit.DB;
    using DatasmithRevitExporter;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;

    public class SubstitutionViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds a single root "ALL" item whose children are the library menus; SelectedMenu writes
        /// its header.
        /// </summary>
        private readonly ObservableCollection<PathMenuItem> m_topMenus = new ObservableCollection<PathMenuItem>();
        private ObservableCollection<RenderingSubstitutionObject> m_filteredSubstitutions;
        private SubstitutionLayoutType m_layoutType;
        private string m_searchText;
        private PathMenuItem m_selectedMenu;
        private RenderingSubstitutionObject m_renderingSubstitutionObject;
        private readonly RenderingSubstitutionData m_renderingSubstitutionData;

        /// <summary>
        /// Order matters here. Setting SelectedSubstitution first records SelectedItemGuid, and
        /// LoadMenu then sets SelectedMenu, which already filters. If the guid is Empty or not
        /// found, SelectedMenu may stay null, and the final FilterList then lists everything.
        /// </summary>
        public SubstitutionViewModel(Guid selectedGuid, ElementId catId, RenderingSubstitutionData renderingSubstitutionData)
        {
            m_renderingSubstitutionData = renderingSubstitutionData;

            SelectedSubstitution = renderingSubstitutionData.Data.FirstOrDefault(x => x.Guid == selectedGuid);

            this.LayoutType = SubstitutionLayoutType.Grid;

            LoadMenu(selectedGuid, catId);

            FilterList();
        }

        /// <summary>
        /// Maps a Revit category id to the library menu path opened by default when no substitution
        /// is preselected. For example, a Furniture element opens "/TXT_Objects/TXT_Home", but only
        /// if some library item produced that exact path. Categories not listed fall back to ALL.
        /// </summary>
        private Dictionary<long, string> CatSubPathMap = new Dictionary<long, string>()
        {
            {(long)BuiltInCategory.OST_Casework, "/TXT_Objects/TXT_Home/TXT_Kitchen"},
            {(long)BuiltInCategory.OST_Entourage, "/TXT_Characters"},
            {(long)BuiltInCategory.OST_Furniture, "/TXT_Objects/TXT_Home"},
            {(long)BuiltInCategory.OST_FurnitureSystems, "/TXT_Objects/TXT_Home"},
            {(long)BuiltInCategory.OST_Parking, "/TXT_Objects/TXT_Decals"},
            {(long)BuiltInCategory.OST_Planting, "/TXT_VegetationAndLandscape"},
            {(long)BuiltInCategory.OST_Roads, "/TXT_Objects/TXT_Decals"},
            {(long)BuiltInCategory.OST_Site, "/TXT_Objects/TXT_Decals"}
        };

        public ObservableCollection<RenderingSubstitutionObject> FilteredSubstitutions
        {
            get => m_filteredSubstitutions; 
            set
            {
                if (m_filteredSubstitutions == value) { return; }
                m_filteredSubstitutions = value;
                OnPropertyChanged(nameof(FilteredSubstitutions));
            }
        }

        public SubstitutionLayoutType LayoutType
        {
            get => m_layoutType; 
            set
            {
                if (m_layoutType == value) { return; }
                m_layoutType = value;
                OnPropertyChanged(nameof(LayoutType));
            }
        }

        /// <summary>
        /// The list is filtered before the change is announced, so the scroll request sees the new
        /// FilteredSubstitutions.
        /// </summary>
        public string SearchText
        {
            get => m_searchText;
            set
            {
                if (m_searchText == value) { return; }
                m_searchText = value;
                FilterList();
                OnPropertyChanged(nameof(SearchText));
                ScrollToSelectedItemRequested?.Invoke(this, EventArgs.Empty);
            }
        }

        public ObservableCollection<PathMenuItem> TopMenus => this.m_topMenus;

        /// <summary>
        /// Replaces the root item's header with the selected menu's header, refilters, and re-marks
        /// the tree. A null value is only harmless while no menu has been set, because of the early
        /// return.
        /// </summary>
        public PathMenuItem SelectedMenu
        {
            get => m_selectedMenu; 
            set
            {
                if (m_selectedMenu == value) { return; }
                m_selectedMenu = value;

                TopMenus[0].Header = m_selectedMenu.Header;
                FilterList();
                SetupCheckedStatus(TopMenus[0]);
                OnPropertyChanged(nameof(SelectedMenu));
                ScrollToSelectedItemRequested?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Assigning null leaves SelectedItemGuid unchanged, which lets FilterList reselect the
        /// same item once it appears in a filtered result again.
        /// </summary>
        public RenderingSubstitutionObject SelectedSubstitution
        {
            get => m_renderingSubstitutionObject;
            set
            {
                if (m_renderingSubstitutionObject == value) { return; }
                m_renderingSubstitutionObject = value;
                if(value != null)
                {
                    SelectedItemGuid = m_renderingSubstitutionObject.Guid;
                }

                OnPropertyChanged(nameof(SelectedSubstitution));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event EventHandler ScrollToSelectedItemRequested;
        /// <summary>
        /// A plain field with no change notification; it records the last non-null selection's
        /// guid.
        /// </summary>
        public Guid SelectedItemGuid = Guid.Empty;

        /// <summary>
        /// The menu filter is a substring test on Path, with "/" meaning no filter. For example,
        /// "/TXT_Objects/TXT_Home" keeps items under "/TXT_Objects/TXT_Home/TXT_Kitchen" too. The
        /// search is a case-insensitive substring test on Name; null skips it, and an empty string
        /// matches every name. A new collection is built each time, so FilteredSubstitutions always
        /// notifies.
        /// </summary>
        private void FilterList()
        {
            var substitutionList = m_renderingSubstitutionData.Data;
            if (SelectedMenu != null && SelectedMenu.Path != "/")
            {
                substitutionList = substitutionList.Where(d => d.Path.Contains(this.SelectedMenu.Path)).ToList();
            }

            if (this.SearchText != null)
            {
                substitutionList = substitutionList.Where(d => d.Name.IndexOf(this.SearchText, StringComparison.CurrentCultureIgnoreCase) >= 0).ToList();
            }

            this.FilteredSubstitutions = new ObservableCollection<RenderingSubstitutionObject>(substitutionList);

            // Restores the remembered selection when it is present in the new result; if it is
            // absent, Find returns null and the selection stays empty.
            if (SelectedSubstitution == null && SelectedItemGuid != Guid.Empty)
            {
                SelectedSubstitution = substitutionList.Find(s => s.Guid == this.SelectedItemGuid);
            }
        }

        /// <summary>
        /// Builds one menu item per distinct path prefix. For example,
        /// "/TXT_Objects/TXT_Home/TXT_Kitchen" yields items "/TXT_Objects", "/TXT_Objects/TXT_Home"
        /// and "/TXT_Objects/TXT_Home/TXT_Kitchen", with headers "Objects", "Home" and "Kitchen".
        /// </summary>
        private void LoadMenu(Guid selectedGuid, ElementId catId)
        {
            ObservableCollection<PathMenuItem> libraryMenu = new ObservableCollection<PathMenuItem>();
            var list = m_renderingSubstitutionData.Data;

            // The menu whose accumulated path equals the preselected item's full path becomes the
            // initial selection.
            var selectedPath = list.Find(x => x.Guid == selectedGuid)?.Path;
            PathMenuItem rootItemToSelect = null;

            var categoryDefaultPath = CatSubPathMap.TryGetValue(catId.Value, out var catPath) ? catPath : null;
            PathMenuItem defaultPathForCat = null;

            Dictionary<string, PathMenuItem> pathMenuMap = new Dictionary<string, PathMenuItem>();

            foreach (var item in list)
            {
                string itemPath = "";

                PathMenuItem parentMenu = null;

                // Empty segments are dropped, so leading, trailing or doubled slashes do not
                // create extra levels.
                var itemPathArray = item.Path.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
                foreach (var subPath in itemPathArray)
                {
                    itemPath += $"/{subPath}";

                    PathMenuItem m;

                    // Prefixes shared by several items reuse the same menu item, and a child is
                    // attached to its parent only when it is first created, so no duplicate
                    // children appear.
                    if (pathMenuMap.TryGetValue(itemPath, out m) == false)
                    {
                        m = new PathMenuItem(
                            itemPath,
                            subPath.Replace(TMLibraryPrefix, ""),
                            m => SelectedMenu = m,
                            false);

                        if (itemPath == selectedPath)
                        {
                            rootItemToSelect = m;
                        }

                        if(itemPath == categoryDefaultPath)
                        {
                            defaultPathForCat = m;
                        }

                        parentMenu?.SubMenuItems.Add(m);

                        pathMenuMap.Add(itemPath, m);
                    }

                    // First-level segments become library menus; the Contains check stops a reused
                    // item from being added again.
                    if (parentMenu == null)
                    {
                        if (libraryMenu.Contains(m) == false) { libraryMenu.Add(m); }
                    }

                    parentMenu = m;
                }
            }

            var rootMenu = new PathMenuItem(
                "/", 
                "ALL",
                m => SelectedMenu = m, 
                true);

            // A second "ALL" item with the same "/" path is placed first among the children, so
            // that level also offers the unfiltered view.
            var cloneMenu = new PathMenuItem(
                "/",
                "ALL",
                m => SelectedMenu = m,
                false);

            libraryMenu.Insert(0, cloneMenu);

            rootMenu.SubMenuItems = libraryMenu;

            // TopMenus must hold the root before SelectedMenu is assigned below, since that setter
            // writes TopMenus[0].Header.
            TopMenus.Add(rootMenu);

            // With no preselected substitution, the category's default menu is chosen, or ALL when
            // the category has none in the library; otherwise the preselected item's own menu is
            // chosen.
            if (selectedGuid == Guid.Empty)
            {
                SelectedMenu = defaultPathForCat ?? cloneMenu;
            }
            else
            {
                SelectedMenu = rootItemToSelect;
            }
        }

        /// <summary>
        /// Recursively sets IsChecked over the tree. When ALL is selected, only the "/" items are
        /// checked. Otherwise each item whose path is a substring of the selected path is checked:
        /// selecting "/TXT_Objects/TXT_Home" checks "/TXT_Objects" and itself, but not
        /// "/TXT_Objects/TXT_Home/TXT_Kitchen", and not the "/" items.
        /// </summary>
        private void SetupCheckedStatus(PathMenuItem parentMenu)
        {
            if (SelectedMenu.Path == "/")
            {
                parentMenu.IsChecked = parentMenu.Path == SelectedMenu.Path;
            }
            else if (SelectedMenu.Path.Contains(parentMenu.Path) && parentMenu.Path != "/")
            {
                parentMenu.IsChecked = true;
            }
            else
            {
                parentMenu.IsChecked = false;
            }

            if(parentMenu.SubMenuItems == null || parentMenu.SubMenuItems.Count==0)
            {
                return;
            }

            for (int i = 0; i < parentMenu.SubMenuItems.Count; i++)
            {
                SetupCheckedStatus(parentMenu.SubMenuItems[i]);
            }
        }

        /// <summary>
        /// The segment text stripped from menu headers.
        /// </summary>
        public const string TMLibraryPrefix = "TXT_";

        /// <summary>
        /// Orientation, StretchItems and MouseWheelDeltaItem are change-notifying settings for the
        /// view; nothing in this class reads them.
        /// </summary>
        private System.Windows.Controls.Orientation m_Orientation = System.Windows.Controls.Orientation.Vertical;
        public System.Windows.Controls.Orientation Orientation { get => m_Orientation;
            set {
                if (m_Orientation == value)
                {
                    return;
                }
                m_Orientation = value;
                OnPropertyChanged(nameof(Orientation));
            }
        }

        private bool m_StretchItems = false;
        public bool StretchItems { get => m_StretchItems;
            set
            {
                if(m_StretchItems == value)
                {
                    return;
                }
                m_StretchItems = value;
                OnPropertyChanged(nameof(StretchItems));
            }
        }

        private int m_MouseWheelDeltaItem = 1;
        public int MouseWheelDeltaItem {
            get => m_MouseWheelDeltaItem;
            set
            {
                if(m_MouseWheelDeltaItem == value)
                {
                    return;
                }
                m_MouseWheelDeltaItem = value;
                OnPropertyChanged(nameof(MouseWheelDeltaItem));
            }
        }
    }
}
