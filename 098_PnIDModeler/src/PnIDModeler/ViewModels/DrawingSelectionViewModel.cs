/*
 * View model for the drawing selection screen: it picks which drawing list, search result and
 * button views show, using two flags, IsSearching and ListViewType. Drawings come from the
 * PnIdModelerContext singleton, keyed by the selected project's id. On the first read,
 * DrawingsList fills the context's cache and logs download timestamps through PnIDWaypoint.
 * LineCollection merges the searched lines of every drawing into one view sorted by LineTag. The
 * exporter properties wrap the items of these views, or of the raw list, for export. The setters
 * raise property-changed for every computed property that reads the changed field, so bindings
 * refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Newtonsoft.Json.Linq;
using PnIDModeler.Models;
using Autodesk.ProcessPower.ProjectManager;
using PnIDModeler.Resources;
using Autodesk.UI.Windows;
using Color = System.Windows.Media.Color;
using Autodesk.Plant.Projects.Client.Models;
using Autodesk.Revit.DB;
using AddInJournalClient;
using System.Diagnostics.CodeAnalysis;

namespace PnIDModeler.ViewModels
{
    /// <summary>
    /// Screen in the modeling flow. Only MoveToNextScreen does anything; the home and lines
    /// navigation overrides are empty.
    /// </summary>
    public class DrawingSelectionViewModel : ModelingViewModel
    {
        #region Public members

        #region Controls

        public DrawingSelectionViewModel()
        {
            // The backing field already defaults to Thumbnail, the enum's first member, so the
            // setter's equality check returns early here and raises no notifications.
            ListViewType = DrawListViewType.Thumbnail;
        }

        public Visibility DrawingListVisibilit_Thumbnail
        {
            get
            {
                // Together with the next two properties, exactly one list area is visible at a
                // time: search results while searching, otherwise the thumbnail or list view,
                // chosen by ListViewType.
                return (IsSearching == false && ListViewType == DrawListViewType.Thumbnail) ?
                    Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility DrawingListVisibilit_List
        {
            get
            {
                return (IsSearching == false && ListViewType == DrawListViewType.List) ?
                    Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility SearchResultVisibilit
        {
            get
            {
                return (IsSearching == true) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility NextButtonVisibilit
        {
            get
            {
                // Shown only when not searching and a drawing is selected.
                return (IsSearching == true) ? Visibility.Collapsed :
                    ((SelectedDrawing == null) ? Visibility.Collapsed : Visibility.Visible);
            }
        }

        public Visibility ListViewTypeButtonVisibility
        {
            get
            {
                return (IsSearching == true) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public DrawListViewType ListViewType
        {
            get
            {
                return _DrawListViewType;
            }
            set
            {
                // Skipping an unchanged value avoids a burst of needless binding refreshes.
                if (_DrawListViewType.Equals(value))
                {
                    return;
                }
                _DrawListViewType = value;
                // These are the computed properties that read ListViewType.
                // ListViewTypeButtonVisibility is absent because it depends only on IsSearching.
                RaisePropertyChanged("DrawingListVisibilit_Thumbnail");
                RaisePropertyChanged("DrawingListVisibilit_List");
                RaisePropertyChanged("SearchResultVisibilit");
                RaisePropertyChanged("ButtonImage_Thumbnail");
                RaisePropertyChanged("ButtonImage_List");
                RaisePropertyChanged("SelectedDrawing");
                
            }
        }
                        
        public bool IsSearching
        {
            get { return _isSearching; }
            set
            {
                if (_isSearching.Equals(value))
                {
                    return;
                }

                _isSearching = value;
                // Notifies every visibility that reads IsSearching, plus both button images.
                RaisePropertyChanged("DrawingListVisibilit_Thumbnail");
                RaisePropertyChanged("DrawingListVisibilit_List");
                RaisePropertyChanged("SearchResultVisibilit");
                RaisePropertyChanged("ButtonImage_Thumbnail");
                RaisePropertyChanged("ButtonImage_List");
                RaisePropertyChanged("ListViewTypeButtonVisibility");
                RaisePropertyChanged("NextButtonVisibilit");
            }
        }

        #endregion

        #region Images

        public BitmapSource ButtonImage_Thumbnail
        {
            get
            {
                // A new BitmapImage is built on every read. UriSource must be set between
                // BeginInit and EndInit, so each branch ends initialization before returning.
                BitmapImage bitmapImage = null;
                bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                if (ListViewType == DrawListViewType.Thumbnail)
                {
                    bitmapImage.UriSource = new Uri("../Resources/Thumbnail_on.png",
                        UriKind.RelativeOrAbsolute);
                    bitmapImage.EndInit();
                    return bitmapImage;
                }
                else
                {
                    bitmapImage.UriSource = new Uri("../Resources/Thumbnail_off.png",
                        UriKind.RelativeOrAbsolute);
                    bitmapImage.EndInit();
                    return bitmapImage;
                }
            }
        }
        
        public BitmapSource ButtonImage_List
        {
            get
            {
                BitmapImage bitmapImage = null;
                bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // The list button uses its "on" image only in List mode, mirroring the thumbnail
                // button above.
                if (ListViewType == DrawListViewType.List)
                {
                    bitmapImage.UriSource = new Uri("../Resources/list_on.png",
                        UriKind.RelativeOrAbsolute);
                    bitmapImage.EndInit();
                    return bitmapImage;
                }
                else
                {
                    bitmapImage.UriSource = new Uri("../Resources/list_off.png",
                        UriKind.RelativeOrAbsolute);
                    bitmapImage.EndInit();
                    return bitmapImage;
                }
            }
        }

        #endregion

        #region ModelProperties

        public ObservableCollection<DrawingInfoViewModel> DrawingsList
        {
            get
            {
                // Returns null when there is no context or no selected project. Callers below
                // check for null before using the list.
                PnIdModelerContext Context = PnIdModelerContext.getPnIdModelerContext();
                if (Context == null || Context.SelectedProject == null)
                {
                    return null;
                }

                // InvalidateView builds its key the same way, so both read the same cache entry.
                PnIDKey pnidKey = PnIDKey.NewProjectIdKey(Context.SelectedProject.Id, null);

                try
                {
                    // On a cache hit the list is returned at once. Otherwise the cache is built,
                    // with UTC start and end times taken in the sortable 's' pattern (for example
                    // 2020-01-31T09:05:00) and passed to collectADPData.
                    ObservableCollection<DrawingInfoViewModel> drawingInfoList = Context.getDrawingInfoList(pnidKey);
                    if (drawingInfoList != null)
                    {
                        return drawingInfoList;
                    }
                    Dictionary<string, string> PDInfo = new Dictionary<string, string>();
                    PDInfo.Add(PnIDWaypoint.att_downloadDrawingInfoStartTS, DateTime.UtcNow.GetDateTimeFormats('s')[0].ToString());
                        
                    Context.createDrawingInfoListCache(Context.SelectedProject.Region, pnidKey);
                    PDInfo.Add(PnIDWaypoint.att_downloadDrawingInfoEndTS, DateTime.UtcNow.GetDateTimeFormats('s')[0].ToString());
                    PnIDWaypoint.Instance.collectADPData(PDInfo);
                }
                catch (Exception)
                {
                    if (ClientApp.HostApp != null)
                    {
                        ClientApp.HostApp.ReportError(ResourceMain.IDS_FAILED_OPEN_PROJECT, "");
                    }
                }
                // Re-reads the cache after it has been built, so a successful build returns the
                // new list.
                return Context.getDrawingInfoList(pnidKey);
            }
        }

        public ICollectionView LineCollection
        {
            get
            {
                ObservableCollection<LineInfoViewModel> lineInfoViewModelCollection = new ObservableCollection<LineInfoViewModel>();
                if (DrawingsList == null || DrawingsList.Count < 1)
                {
                    return null;
                }
                
                // Gathers lines from every drawing. A line already in the collection, as judged by
                // Contains, is skipped, so a line under several drawings appears once.
                foreach (DrawingInfoViewModel drawingInfoViewModel in DrawingsList)
                {
                    foreach(var line in drawingInfoViewModel.SearchedLineList)
                    {
                        if (!lineInfoViewModelCollection.Contains(line))
                        {
                            lineInfoViewModelCollection.Add(line);
                        }
                    }
                }

                // SourceCollection is only an IEnumerable, so its items are counted by hand.
                int countOfLineInfoViewModels = 0;
                if (_LineCollection != null)
                {
                    foreach (var item in _LineCollection.SourceCollection)
                    {
                        countOfLineInfoViewModels++;
                    }
                }
                // The view is rebuilt only when there is none yet or the line count differs. With
                // the same count, for example 5 cached and 5 gathered, the existing view and its
                // sorting or selection state are kept.
                if (_LineCollection == null || countOfLineInfoViewModels != lineInfoViewModelCollection.Count)
                {
                    ObservableCollection<LineInfoViewModel> orderedCollection = new ObservableCollection<LineInfoViewModel>();
                    IEnumerable<LineInfoViewModel> lineInfoViewModels = lineInfoViewModelCollection.OrderBy(tt => tt.LineTag);
                    
                    foreach (var item in lineInfoViewModels)
                    {                                                       
                        orderedCollection.Add(item);
                    }                    

                    // An empty result does not replace the field, so the previous view, or null,
                    // is returned.
                    if (orderedCollection.Count > 0)
                    {
                        _LineCollection = new ListCollectionView(orderedCollection);
                    }
                }
                return _LineCollection;
            }
            set
            {
                // Only a ListCollectionView is stored. Any other ICollectionView sets the field to
                // null.
                _LineCollection = value as ListCollectionView;
                RaisePropertyChanged("LineCollection");
            }
        }

        public ObservableCollection<LineInfoViewModelExporter> LineCollectionExporter
        {
            get
            {
                ObservableCollection<LineInfoViewModelExporter> lineInfoViewModelExporterCollection = 
                    new ObservableCollection<LineInfoViewModelExporter>();
                ListCollectionView LineCollectionListView = LineCollection as ListCollectionView;
                                      
                // Walks the view through Count and GetItemAt, so the export follows the view's
                // order, which is sorted by LineTag when built here.
                for (int i = 0; LineCollectionListView != null && i < LineCollectionListView.Count; ++i)
                {                                  
                        lineInfoViewModelExporterCollection.Add(new LineInfoViewModelExporter(LineCollectionListView.GetItemAt(i) as LineInfoViewModel));                   
                }
                return lineInfoViewModelExporterCollection;
            }
        }

        public ICollectionView DrawingCollection
        {
            get
            {
                // The view is created lazily, once, and only after DrawingsList is available.
                if (_DrawingCollection == null
                    && DrawingsList != null)
                {
                    _DrawingCollection = new ListCollectionView(DrawingsList);
                    _DrawingCollection.Filter = (o) =>
                    {
                        bool bReallyMatched = false;
                        return bReallyMatched;
                    };
                }
                return _DrawingCollection;
            }
            set
            {
                // As with LineCollection, any value that is not a ListCollectionView is stored as
                // null.
                _DrawingCollection = value as ListCollectionView;
                RaisePropertyChanged("DrawingCollection");
            }
        }

        public ObservableCollection<DrawingInfoViewModelExporter> DrawingCollectionExporter
        {
            get
            {
                ObservableCollection<DrawingInfoViewModelExporter> drawingInfoViewModelCollection = 
                    new ObservableCollection<DrawingInfoViewModelExporter>();
                ListCollectionView DrawingCollectionListView = DrawingCollection as ListCollectionView;                

                // Counts only the items that pass the view's filter, so the export holds what the
                // view shows.
                for (int i = 0; DrawingCollectionListView != null && i < DrawingCollectionListView.Count; i++)
                {
                    drawingInfoViewModelCollection.Add(new DrawingInfoViewModelExporter
                        (DrawingCollectionListView.GetItemAt(i) as DrawingInfoViewModel));                    
                }
                return drawingInfoViewModelCollection;
            }
        }

        public ObservableCollection<DrawingInfoViewModelExporter> DrawingsListExporter
        {
            get
            {
                ObservableCollection<DrawingInfoViewModelExporter> drawingInfoViewModelCollection =
                    new ObservableCollection<DrawingInfoViewModelExporter>();

                // Uses the unfiltered list. A null list is treated as empty, so the result is
                // never null.
                foreach (DrawingInfoViewModel drawingInfoViewModel in DrawingsList ?? new ObservableCollection<DrawingInfoViewModel>())
                {
                    drawingInfoViewModelCollection.Add(new DrawingInfoViewModelExporter(drawingInfoViewModel));
                }
                return drawingInfoViewModelCollection;
            }
        }

        public LineInfoViewModel SelectedLine
        {
            get
            {
                PnIdModelerContext Context = PnIdModelerContext.getPnIdModelerContext();
                // The selection is held by the shared context, not by this view model.
                return (Context == null) ? null : Context.SelectedLineInfo;
            }
            set
            {
                PnIdModelerContext Context = PnIdModelerContext.getPnIdModelerContext();
                // With no context, the value is dropped and no notification is raised.
                if (Context == null)
                    return;
                Context.SelectedLineInfo = value;                
                RaisePropertyChanged("SelectedLine");
            }
        }

        #endregion

        #region Methods

        public override void MoveToNextScreen(object obj)
        {
            // Navigation is signalled as a property-changed event named MoveToNextScreen. Whatever
            // listens for that name performs the move.
            RaisePropertyChanged("MoveToNextScreen");
        }

        public override void MoveToHomeScreen(object obj)
        {
            // do nothing
        }

        public override void MoveToLinesScreen(object obj)
        {
            // do nothing
        }

        public override void InvalidateView()
        {
            // Only reads an existing cache. If the project's drawings were never loaded, nothing
            // is refreshed, and no download starts.
            PnIdModelerContext Context = PnIdModelerContext.getPnIdModelerContext();
            if (Context == null || Context.SelectedProject == null)
            {
                return;
            }

            PnIDKey pnidKey = PnIDKey.NewProjectIdKey(Context.SelectedProject.Id, null);
            ObservableCollection<DrawingInfoViewModel> drawingInfoList = Context.getDrawingInfoList(pnidKey);
            if (drawingInfoList == null)
            {
                return;
            }
            foreach (DrawingInfoViewModel DrawingInfo in drawingInfoList)
            {
                // Raising ThumbnailImage on each drawing makes bindings re-read its thumbnail
                // without rebuilding the list.
                DrawingInfo.RaisePropertyChanged("ThumbnailImage");
            }
        }

        #endregion

        #endregion

        #region Fields

        /// <summary>
        /// Defaults to Thumbnail, the enum's first member.
        /// </summary>
        private DrawListViewType _DrawListViewType;

        private bool _isSearching;

        /// <summary>
        /// Cached line view, rebuilt by the LineCollection getter when the line count changes.
        /// </summary>
        private ListCollectionView _LineCollection;

        private ListCollectionView _DrawingCollection;
        
        #endregion

        #region Enums
        
        /// <summary>
        /// The two layouts of the drawing list. ListViewType switches between them, and they drive
        /// the matching visibilities and button images.
        /// </summary>
        public enum DrawListViewType
        {
            Thumbnail,
            List,
        }

        #endregion
    }
}
