using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using PnIDModeler.Models;
namespace PnIDModeler.ViewModels
{
    /// <summary>
    /// The View Model for the viewer panel.
    /// </summary>
    public class ViewerPanelViewModel : ModelingViewModel
    {
        #region Navigation
        /// <summary>
        /// Moves to the next screen
        /// </summary>
        public override void MoveToNextScreen(object obj)
        {
        }

        /// <summary>
        /// Moves to the home screen
        /// </summary>
        public override void MoveToHomeScreen(object obj)
        {
            // Returns to panel 0 only when more than one panel exists, first clearing the parts
            // list's branch selection. The notification is raised even when no switch happens.
            if (Panels != null && Panels.Count() > 1)
            {
                if (CurrentPanel is PartsListViewModel)
                    ((PartsListViewModel)CurrentPanel).SelectedBranchID = null;
                CurrentPanel = Panels[0];
            }
            this.RaisePropertyChanged("MoveToHomeScreen");

        }
        /// <summary>
        /// Moves to the lines screen
        /// </summary>
        public override void MoveToLinesScreen(object obj)
        {
        }
        #endregion

        /// <summary>
        /// Invalidates the view of the current panel.
        /// </summary>
        public override void InvalidateView()
        {
            if (CurrentPanel != null)
            {
                CurrentPanel.InvalidateView();
            }
        }

        #region Private Member Variables

        /// <summary>
        /// The Line Selection View Model object.
        /// </summary>
        LineSelectionViewModel _LineSelectionViewModel;

        /// <summary>
        /// The Parts List View Model object.
        /// </summary>
        PartsListViewModel _PartsListViewModel;

        private JavaScriptInteractionObj _JavaScriptInteractionObj;

        /// <summary>
        /// Gets the interactonobj.
        /// </summary>
        public JavaScriptInteractionObj JavaScriptInteractor
        {
            get
            {
                // Created lazily around _PartsListViewModel, so the first access must come after
                // that field is set.
                if (_JavaScriptInteractionObj == null)
                    _JavaScriptInteractionObj = new JavaScriptInteractionObj(_PartsListViewModel);
                return _JavaScriptInteractionObj;
            }
        }




        /// <summary>
        /// The backing collection object for the Panels property.
        /// </summary>
        readonly ObservableCollection<ModelingViewModel> _Panels;

        /// <summary>
        /// The backing object for the Current Panel Property.
        /// </summary>
        ModelingViewModel _CurrentPanel;
        /// <summary>
        /// The DrawingInfo of the current displayed drawing.
        /// </summary>
        DrawingInfoViewModel _DisplayedDrawing;

        #endregion // Private Member Variables

        #region Public Properties

        /// <summary>
        /// Gets the collection of Panels.
        /// </summary>
        public ObservableCollection<ModelingViewModel> Panels
        {
            get { return _Panels; }
        }

        /// <summary>
        /// Gets or sets the Current Panel View Model.
        /// </summary>
        public ModelingViewModel CurrentPanel
        {
            get
            {
                return _CurrentPanel;
            }
            set
            {
                _CurrentPanel = value;
                RaisePropertyChanged("CurrentPanel");
            }
        }

        /// <summary>
        /// Sets current panel by index.
        /// </summary>
        public void SetCurrentPanelByIndex(int index)
        {
            // Out-of-range indexes are ignored and the current panel is kept.
            if (index < 0 || index >= this._Panels.Count)
                return;

            CurrentPanel = _Panels[index];

            // Switching panels also shows SelectedDrawing, when one is selected.
            if (SelectedDrawing != null)
                DisplayedDrawing = SelectedDrawing;
        }
        /// <summary>
        /// Gets the Dispalyed Drawing.
        /// </summary>
        public DrawingInfoViewModel DisplayedDrawing
        {
            get { return _DisplayedDrawing;}
            set { _DisplayedDrawing = value; RaisePropertyChanged("DisplayedDrawing"); }
        }


        #endregion // Public Properties

        #region Construction

        /// <summary>
        /// Initialize a new instance of the ViewerPanelViewModel class.
        /// </summary>
        public ViewerPanelViewModel()
        {
            // Panel order is fixed here and relied on elsewhere: index 0 is line selection, index
            // 1 the parts list.
            _Panels = new ObservableCollection<ModelingViewModel>();

            // Create Line Selection View Model... 
            _LineSelectionViewModel = new LineSelectionViewModel();

            // Subscribe for LineSelectionViewModel PropertyChanged events.
            _LineSelectionViewModel.PropertyChanged += new PropertyChangedEventHandler(LineSelectionViewModel_PropertyChanged);

            // Add available pages
            Panels.Add(_LineSelectionViewModel);

            // Create Parts List View Model...
            _PartsListViewModel = new PartsListViewModel();

            // Subscribe for PartsListViewModel PropertyChanged events.
            _PartsListViewModel.PropertyChanged += new PropertyChangedEventHandler(PartsListViewModel_PropertyChanged);
            // Must follow the creation of _PartsListViewModel, because the lazy getter builds the
            // interactor around that field. Both view models then share one interactor.
            _PartsListViewModel.JavaScriptInteractor = JavaScriptInteractor;
            // Add available pages
            Panels.Add(_PartsListViewModel);


            // Set current panel
            CurrentPanel = Panels[0];
            
        }
        #endregion // Construction

        #region Private Methods

        /// <summary>
        /// Handle changes to the Line Selection VM property.
        /// </summary>
        void LineSelectionViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Property names are matched case-insensitively. Before the panel switches, the
                // parts list takes the selected line and the viewer zooms to its line group.
                // Exceptions are swallowed, so a failure before the switch leaves the current
                // panel unchanged.
                if (string.Compare(e.PropertyName, "MoveToNextScreen", true) == 0)
                {
                    // Navigate to Parts List View...

                    // Update parts list view Layout.
                    _PartsListViewModel.SelectedLine = _LineSelectionViewModel.SelectedLine;

                    JavaScriptInteractor.zoomToNode(_PartsListViewModel.getLineGroupHandlers());

                    CurrentPanel = Panels[1];
                }
                else if (string.Compare(e.PropertyName, "SelectedLine", true) == 0)
                {
                        // A new line selection updates the parts list and the viewer zoom without
                        // changing panel.
                        _PartsListViewModel.SelectedLine = _LineSelectionViewModel.SelectedLine;
                        JavaScriptInteractor.zoomToNode(_PartsListViewModel.getLineGroupHandlers());
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handle changes to the Parts List View Model property.
        /// </summary>
        void PartsListViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Only MoveToLinesScreen is acted on. Other notifications from the parts list,
                // including MoveToHomeScreen, are ignored here.
                if (string.Compare(e.PropertyName, "MoveToLinesScreen", true) == 0)
                {
                    // Navigate to Line Selection View...
                    CurrentPanel = Panels[0];
                }
            }
            catch
            {
            }

        }

        #endregion // Private Methods
    }
}
