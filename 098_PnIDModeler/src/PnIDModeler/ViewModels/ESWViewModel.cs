/*
 * Hosts the modeling window's pages and switches between them. The constructor creates four page
 * view models in a fixed order: drawing selection at index 0, viewer panel at 1, welcome or
 * message at 2 and project sync at 3. The code here addresses pages by those indices. Child pages
 * ask for navigation by raising a PropertyChanged named MoveToNextScreen or MoveToHomeScreen, and
 * the handlers here turn that into a CurrentPage change. The part helpers read the parts list from
 * the viewer panel's second panel.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Generic;
using System;
using Autodesk.Revit.UI;
using Autodesk.ProcessPower.P360.Data;
using PnIDModeler.Resources;
using PnIDModeler.Models;
using Autodesk.ProcessPower.ProjectManager;
using System.Linq;
using Autodesk.Revit.DB;
using System.Windows;
using Autodesk.UI.Windows;
using Autodesk.ProcessPower.DataObjects;
using System.Linq.Expressions;
using Autodesk.Plant.Projects.Client.Models;

namespace PnIDModeler.ViewModels
{
    public class ESWViewModel : ModelingViewModel
    {
        #region Public Methods
        /// <summary>
        /// Pages of this Esw Ui.
        /// </summary>
        public ObservableCollection<ModelingViewModel> Pages { get { return _Pages; } }

        public ModelingViewModel CurrentPage
        {
            get
            { return _CurrentPage; }
            set
            { _CurrentPage = value; RaisePropertyChanged("CurrentPage"); }
        }

        public void SetCurrentPageByIndex(int index)
        {
            // Out-of-range indices are ignored and the current page stays. With four pages, both 4
            // and -1 change nothing.
            if (index < 0 | index >= _Pages.Count)
            {
                return;
            }
            else
            {
                CurrentPage = _Pages[index];
            }
        }

        public ESWViewModel()
        {
            _Pages = new ObservableCollection<ModelingViewModel>();

            _DrawingSelectionViewModel = new DrawingSelectionViewModel();
            _DrawingSelectionViewModel.PropertyChanged += drawingSelectionViewModel_PropertyChanged;
            _Pages.Add(_DrawingSelectionViewModel);

            _ViewerPanelViewModel = new ViewerPanelViewModel();
            _ViewerPanelViewModel.PropertyChanged += viewerPanelViewModel_PropertyChanged;
            _Pages.Add(_ViewerPanelViewModel);
            _WelcomeOrMessageViewModel = new WelcomeOrMessageViewModel();
            _Pages.Add(_WelcomeOrMessageViewModel);

            _PnIdProjectSyncViewModel = new PnIdProjectSyncViewModel();
            _Pages.Add(_PnIdProjectSyncViewModel);
           
            // The drawing selection page is shown first.
            CurrentPage = _Pages[0];
        }

        /// <summary>
        /// An event indicates that another View should come forward and take the place of this View.
        /// </summary>        
        private void viewerPanelViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Property names are compared ignoring case, and any exception while switching
                // pages is caught and ignored.
                if (string.Compare(e.PropertyName, "MoveToHomeScreen", true) == 0)
                {
                    CurrentPage = _Pages[0];
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// An event indicates that another View should come forward and take the place of this View.
        /// </summary>  
        private void drawingSelectionViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (string.Compare(e.PropertyName, "MoveToNextScreen", true) == 0)
                {
                    // Moving to the viewer also resets it to its first panel.
                    CurrentPage = _Pages[1];
                    _ViewerPanelViewModel.SetCurrentPanelByIndex(0);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns null when the viewer's second panel is not a PartsListViewModel. It also returns
        /// null, not an empty list, when that panel has no parts, and it skips null entries.
        /// </summary>
        public List<Row> GetAllInLinePartRows()
        {
            List<Row> partRows = null;
            var partsListViewModel = _ViewerPanelViewModel.Panels[1] as PartsListViewModel;                                    
            if (partsListViewModel == null)
            {
                return null;
            }
            
            if (partsListViewModel.PartsList.Count > 0)
            {
                partRows = new List<Row>();
                foreach (PartInfoViewModel part in partsListViewModel.PartsList)
                {
                    if (part != null)
                        partRows.Add(part.PartRow);
                }
            }
            return partRows;
        }

        /// <summary>
        /// Orders the result as start part, inline parts, then end part, adding each only if it is
        /// non-null. Start and end are included only when PartsList has at least one entry; for
        /// example, start S, parts A and B and no end give S, A, B.
        /// </summary>
        public List<PartInfoViewModel> GetCurrentPartInfoViewModels()
        {
            List<PartInfoViewModel> partInfoLst = null;
            var partsListViewModel = _ViewerPanelViewModel.Panels[1] as PartsListViewModel;
            if (partsListViewModel == null)
            {
                return null;
            }

            if (partsListViewModel.PartsList.Count > 0)
            {
                partInfoLst = new List<PartInfoViewModel>();
                if (partsListViewModel.StartPart != null)
                    partInfoLst.Add(partsListViewModel.StartPart);
                foreach (PartInfoViewModel part in partsListViewModel.PartsList)
                {
                    if (part != null)
                        partInfoLst.Add(part);
                }
                if (partsListViewModel.EndPart != null)
                    partInfoLst.Add(partsListViewModel.EndPart);
            }
            return partInfoLst;
        }

        public override void MoveToNextScreen(object obj)
        {
            //No use here.
        }

        public override void MoveToHomeScreen(object obj)
        {
            //No use here.
        }

        public override void MoveToLinesScreen(object obj)
        {
            // no use here
        }
        public override void InvalidateView()
        {
            // do nothing
        }

        #endregion

        #region Fields
        private DrawingSelectionViewModel _DrawingSelectionViewModel;
        private ViewerPanelViewModel _ViewerPanelViewModel;
        private WelcomeOrMessageViewModel _WelcomeOrMessageViewModel;
        private PnIdProjectSyncViewModel _PnIdProjectSyncViewModel;

        /// <summary>
        /// Fixed at construction; the navigation handlers and part helpers depend on its index
        /// positions.
        /// </summary>
        private readonly ObservableCollection<ModelingViewModel> _Pages;
        private ModelingViewModel _CurrentPage;

        #endregion
    }
}
