/*
 * Wraps a Revit view for display in a bindable list. Each ViewEntity exposes the view's type icon
 * and title, its names, its sheet data and its UI state, and computes whether it passes the
 * current filters. The filter settings (2D, 3D, sheet collections, search text and the
 * include-only switch) are static, so every entity shares them, and they must be set before
 * Visible is read. Changes to inclusion and active state bump a version counter and raise
 * PropertyChanged, which can be held back while Suspended is true for batch updates.
 * ViewEntitySequenceComparer gives these entities a fixed order.
 */
using Autodesk.Revit.Addin.ViewSheetSetUI.Controller;
using Autodesk.Revit.Addin.ViewSheetSetUI.Properties;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Media;

namespace Autodesk.Revit.Addin.ViewSheetSetUI.Model
{
    // Compare by ViewType, ViewTitle and then ElementID for deterministic sorting
    public class ViewEntitySequenceComparer : IComparer<ViewEntity>
    {
        /// <summary>
        /// Orders by the view type enum first, then by title using string comparison, and only when
        /// both tie falls back to the element id, so two views with the same type and title still
        /// get a fixed order.
        /// </summary>
        public int Compare(ViewEntity x, ViewEntity y)
        {
            var compareContext = x.ViewType.CompareTo(y.ViewType);

            if (compareContext == 0)
            {
                compareContext = x.ViewTitle.CompareTo(y.ViewTitle);
            }

            if (compareContext == 0)
            {
                compareContext = x.Id.Compare(y.Id);
            }

            return compareContext;
        }
    }
  
    public class ViewEntity : INotifyPropertyChanged
    {
        /// <summary>
        /// Whether the user has put this view into the set. When EnableVisble is true, only
        /// included entities are visible.
        /// </summary>
        private bool _included;
        private View _view; // invariant : should be readonly but can't guarantee for binding
        private bool _active; // UI states relatd. 
        private bool _is2DView;
        private bool _is3DView;
        private bool _isSheet; // filterable attributes
        /// <summary>
        /// While this is true, EmitPropertyChanged raises nothing, but Touch still bumps the
        /// version.
        /// </summary>
        private bool _suspended; // for batch update
        /// <summary>
        /// Bumped by Touch on each state change and exposed as Version, giving bindings one value
        /// that changes whenever the entity's display state does.
        /// </summary>
        private int _version; // for GUI update
        
        #region Initialization

        // 1. static definitions: entity management and Gui binding
        private static Dictionary<ViewType, Tuple<string, string>> ViewTypeToIconTitleMap {
            get; set;
        }
        
        public static bool Show2DViews {
            get; set;
        }
        
        public static bool Show3DViews {
            get; set;
        }
        
        public static bool? ShowAllSheets {
            get; set;
        }
        
        /// <summary>
        /// Keyed by sheet collection id. Visible indexes it directly for sheets when ShowAllSheets
        /// is not true, so the collection id of every listed sheet must be present or the lookup
        /// throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<ElementId, bool> ShowCollectionSheets {
            get; set;
        }
        
        private static string _searchString;
        
        public static string SearchString {
            get {return _searchString;}
            // Rebuilds the search pattern from the new text. The value must not be null because
            // Split is called on it.
            set {
                _searchString = value;
                List<char> charList = new List<char>();
                charList.Add(' ');
                char[] delimiterChars = charList.ToArray();
                // Splits on spaces and drops empty pieces, so repeated spaces do not create empty
                // terms.
                string[] space = _searchString.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
                _regString = string.Empty;
                for (int i = 0; i < space.Length; i++)
                {
                    // Each term becomes an escaped lookahead, so all terms must appear somewhere
                    // in the text, in any order. For example, 'floor 1' yields
                    // (?=.*?floor)(?=.*?1), which matches 'Floor Plan Level 1'.
                    _regString += "(?=.*?" + Regex.Escape(space[i]) + ")"; // Regex injection shouldn't be problematic here
                }
            }
        } // reversely initiated through UI input
        
        private static string _regString;

        // 2. GUI updating related
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is subscribed and the entity is not
        /// suspended. Notifications dropped while suspended are not queued.
        /// </summary>
        public void EmitPropertyChanged(string property)
        {
            if (PropertyChanged != null && !Suspended)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        private static string ProduceIconUri(string iconName)
        {
            AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();
            return @"pack://application:,,,/" + assemblyName.Name + ";component/Resources/Icons/" + iconName;
        }

        // 3. constructor: filterable settings regarding general attributes
        static ViewEntity()
        {
            // These defaults show every view and sheet and turn search off. Assigning SearchString
            // here also initializes the pattern field to an empty string.
            EnableVisble = true; // user can enable or disable this 
            Show2DViews = true;
            Show3DViews = true;
            ShowAllSheets = true; //true = allow collectionsheet checks, false = non-collection sheet only
            SearchString = string.Empty;

            // Only these fourteen view types can be wrapped; any other type makes the instance
            // constructor throw.
            ViewTypeToIconTitleMap = new Dictionary<ViewType, Tuple<string, string>>();
            ViewTypeToIconTitleMap[ViewType.FloorPlan] = new Tuple<string, string>
                (ProduceIconUri("plan_view_create.ico"), Resources.STR_ViewType_FloorPlan);
            ViewTypeToIconTitleMap[ViewType.CeilingPlan] = new Tuple<string, string>
                (ProduceIconUri("ceiling_plan_view_create.ico"), Resources.STR_ViewType_CeilingPlan);
            ViewTypeToIconTitleMap[ViewType.Elevation] = new Tuple<string, string>
                (ProduceIconUri("view_elevation_create.ico"), Resources.STR_ViewType_Elevation);
            ViewTypeToIconTitleMap[ViewType.ThreeD] = new Tuple<string, string>
                (ProduceIconUri("view_3d_orthographic_create.ico"), Resources.STR_ViewType_ThreeD);

            ViewTypeToIconTitleMap[ViewType.DrawingSheet] = new Tuple<string, string>
                (ProduceIconUri("sheet.ico"), Resources.STR_ViewType_DrawingSheet);
            ViewTypeToIconTitleMap[ViewType.DraftingView] = new Tuple<string, string>
                (ProduceIconUri("view_2d_drafting_create.ico"), Resources.STR_ViewType_DraftingView);

            ViewTypeToIconTitleMap[ViewType.EngineeringPlan] = new Tuple<string, string>
                (ProduceIconUri("structural_plan_view_create.ico"), Resources.STR_ViewType_EngineeringPlan);
            ViewTypeToIconTitleMap[ViewType.AreaPlan] = new Tuple<string, string>
                (ProduceIconUri("area_scheme_create.ico"), Resources.STR_ViewType_AreaPlan);
            ViewTypeToIconTitleMap[ViewType.Section] = new Tuple<string, string>
                (ProduceIconUri("view_section_create.ico"), Resources.STR_ViewType_Section);
            ViewTypeToIconTitleMap[ViewType.Detail] = new Tuple<string, string>
                (ProduceIconUri("view_2d_callout_create.ico"), Resources.STR_ViewType_Detail);
            ViewTypeToIconTitleMap[ViewType.Rendering] = new Tuple<string, string>
                (ProduceIconUri("ViewType_Rendering_16x16.png"), Resources.STR_ViewType_Rendering);
            ViewTypeToIconTitleMap[ViewType.ColumnSchedule] = new Tuple<string, string>
                (ProduceIconUri("graphical_column_schedule_create.ico"), Resources.STR_ViewType_ColumnSchedule);
            ViewTypeToIconTitleMap[ViewType.Legend] = new Tuple<string, string>
                (ProduceIconUri("legends_access.ico"), Resources.STR_ViewType_Legend);
            ViewTypeToIconTitleMap[ViewType.Walkthrough] = new Tuple<string, string>
                (ProduceIconUri("walkthrough_export.ico"), Resources.STR_ViewType_Walkthrough);
        }
        #endregion

        public ViewEntity(View view)
        {
            // Rejecting unsupported types here guarantees that the map lookups in ViewTypeIconUri
            // and ViewTypeTitle never miss.
            if (!ViewTypeToIconTitleMap.ContainsKey(view.ViewType))
            {
                throw new NotSupportedException();
            }

            // Setting Suspended runs Touch, so a new entity starts at version 1. No event fires
            // yet because no handler is attached.
            Suspended = false;
            _included = false;
            _view = view;
            _active = false;
            _is3DView = view is View3D;
            _isSheet = view is ViewSheet;

            // Anything that is neither a 3D view nor a sheet counts as 2D, such as plans, sections
            // and drafting views.
            _is2DView = !_is3DView && !_isSheet;
        }

        /// <summary>
        /// When true, Visible also requires the entity to be Included. When false, the included
        /// state does not affect visibility.
        /// </summary>
        public static bool EnableVisble { get; set; }

        public ElementId Id
        {
            get
            {
                return _view.Id;

            }
        }

        public string ViewTypeIconUri
        {
            get
            {
                return ViewTypeToIconTitleMap[_view.ViewType].Item1;
            }
        }

        public ViewType ViewType
        {
            get
            {
                return _view.ViewType;
            }
        }

        public string ViewTypeTitle
        {
            get
            {
                return ViewTypeToIconTitleMap[_view.ViewType].Item2;
            }
        }
        
        public string ViewTitle
        {
            get
            {
                return _view.Title;
            }
        }
        
        public string ViewName
        {
            get
            {
                return ViewSheetSetUtility.GetViewName(_view);
            }
        }

        public string SheetCollectionName
        {
            get
            {
                return ViewSheetSetUtility.GetSheetCollectionName(_view);
            }
        }

        public string SheetNumber
        {
            get
            {
                return ViewSheetSetUtility.GetSheetNumber(_view);
            }
        }

        public string SheetRevision
        {
            get
            {
                return ViewSheetSetUtility.GetSheetRevision(_view);
            }
        }

        public View View
        {
            get
            {
                return _view;
            }
        }

        /// <summary>
        /// Active views are drawn black and others blue. The Active setter raises change
        /// notifications for this property and for FontWeight.
        /// </summary>
        public Brush Color {
            get
            {
                return Active ? Brushes.Black : Brushes.Blue;
            }
        }

        public FontWeight FontWeight {
            get
            {
                // 800 gives an extra-bold weight for the active view; 400 is normal weight.
                return FontWeight.FromOpenTypeWeight(Active ? 800 : 400);
            }
        }

        public int Version {
            get
            {
                return _version;
            }
        }

        /// <summary>
        /// Applies the filters in order and returns false at the first one that fails: hidden 2D or
        /// 3D kinds, then sheet collections, then the search text, and finally the inclusion
        /// requirement.
        /// </summary>
        public bool Visible
        {
            get
            {
                if (!Show2DViews && _is2DView)
                {
                    return false;
                }

                if (!Show3DViews && _is3DView)
                {
                    return false;
                }

                // A null or false ShowAllSheets means sheets are filtered by collection. Views
                // that are not sheets skip this check.
                if (!ShowAllSheets.HasValue || !ShowAllSheets.Value)
                {
                    if (_isSheet) // sheet has slightly different expectation regarding show all sheets and show collection sheets.
                    {
                        ViewSheet targetSheet = _view as ViewSheet;

                        if (targetSheet == null)
                        {
                            throw new ArgumentException("Unexpected Null View Sheet.");
                        }

                        if (!ShowCollectionSheets[targetSheet.SheetCollectionId])
                        {
                            return false;

                        }
                    }
                }

                if (!string.IsNullOrWhiteSpace(SearchString))
                {
                    // Searches one space-joined string made of the type title, collection name,
                    // sheet number, view name and revision, so a term can match any of those
                    // fields, ignoring case.
                    Match result = Regex.Match(string.Join(" ", new string[] { ViewTypeTitle, SheetCollectionName, SheetNumber, ViewName, SheetRevision }),
                        _regString, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

                    if (!result.Success)
                    {
                        return false;
                    }
                }

                // Example: with EnableVisble true, an entity that passed every filter but has
                // Included false is hidden.
                return !EnableVisble || _included;
            }
        }

        /// <summary>
        /// Setting this to false after a batch runs Touch while not suspended, so one Version
        /// notification signals the accumulated changes. Setting it to true bumps the version
        /// without notifying.
        /// </summary>
        internal bool Suspended {
            get
            {
                return _suspended;
            }
            set
            {
                _suspended = value;
                Touch();
            }
        }

        public bool Included
        {
            get
            {
                return _included;
            }
            set
            {
                // Only real changes bump the version and notify, so assigning the same value again
                // raises nothing.
                if (_included != value)
                {
                    _included = value;
                    Touch();
                    EmitPropertyChanged("Included");
                    // Visible is announced again because it depends on Included when EnableVisble
                    // is true.
                    EmitPropertyChanged("Visible");
                }
            }
        }

        public bool Active {
            get
            {
                return _active;
            }
            set
            {
                if (_active != value)
                {
                    _active = value;
                    Touch();
                    EmitPropertyChanged("Color");
                    EmitPropertyChanged("FontWeight");
                }
            }
        }

        public void Touch()
        {
            // Interlocked keeps increments from being lost if Touch runs on more than one thread.
            Interlocked.Increment(ref _version);
            EmitPropertyChanged("Version");
        }
    }

}
