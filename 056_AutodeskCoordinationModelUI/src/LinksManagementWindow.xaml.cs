using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Autodesk.Revit.UI;
using Autodesk.UI.Windows;
using Autodesk.CoordinationModelDB;

namespace Autodesk.CoordinationModelUI
{
    /// <summary>
    /// LinksManagementWindow dialog
    /// 
    /// Represents UI for the "Coordinate Files" feature. In this feature a
    /// user may link or unlink exterior navisworks files into a Revit 
    /// project. "Coordinating" a set of files means that those files will
    /// display together at proper spatial locations.
    /// </summary>
    public partial class LinksManagementWindow : ChildWindow
    {
        private string m_contextualHelpId;

        #region Public methods
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewModel">View model object</param>
        /// <param name="contextualHelpId">Help id</param>
        public LinksManagementWindow(ILinksManagementViewModel viewModel, string contextualHelpId)
        {
            // The help id is stored before InitializeComponent so it is available to the help
            // handler.
            m_contextualHelpId = contextualHelpId;
            // DataContext must be set before InitializeComponent so that the XAML bindings to
            // Links resolve right away.
            DataContext = viewModel;

            InitializeComponent();
        }

        #endregion

        private ILinksManagementViewModel ViewModel => (ILinksManagementViewModel)DataContext;

        #region Callbacks for buttons
        private void OnAddClick(object sender, RoutedEventArgs e)
        {
            // Takes the positioning from the combo box, which always has a value because it starts
            // at SelectedIndex 0.
            ViewModel.AddFile((NavisworksLinkPositionType)InstancePosition.SelectedValue);
        }

        private void OnRemoveClick(object sender, RoutedEventArgs e)
        {
            // This casting never fails, because navisworks link is the only type we add to the grid's ItemSource.
            ViewModel.RemoveFiles(LinkFilesGrid.SelectedItems.OfType<NavisworksLink>().ToList());
        }

        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            // save and close
            ViewModel.Save();
            // Setting DialogResult closes the window; this happens only after the changes have
            // been saved.
            DialogResult = true;
        }

        /// <summary>
        /// Cancel closes the window through IsCancel, so nothing is saved here.
        /// </summary>
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            // Close without saving
        }

        private void OnApplyClick(object sender, RoutedEventArgs e)
        {
            // Save link settings to document
            ViewModel.Save();
            // Update buttons depending on selection
            updateButtons();
        }

        /// <summary>
        /// Callback to update the SavedPath and AbsolutePath properties when
        /// the row's SavedPathType changes.
        /// </summary>
        private void OnSavedPathChanged(object sender, SelectionChangedEventArgs args)
        {
            // Reacts only to a real change from one value to another. This skips the initial
            // binding, where there is no removed item, and skips cases where the same value is
            // selected again. It also skips the revert done by the view model, where the value
            // changes back and the old type reappears as a new change, which would otherwise send
            // the conversion a second time.
            if (args.AddedItems.Count > 0 &&
                args.RemovedItems.Count > 0 &&
                !args.AddedItems[0].Equals(args.RemovedItems[0]))
            {
                ViewModel.OnSavedPathTypeChanged(
                    LinkFilesGrid.CurrentItem as NavisworksLink,
                    args.AddedItems.Cast<NavisworksLinkPathType>().First());
            }
            // Marks the event handled so that the combo box's SelectionChanged does not bubble up
            // to OnGridSelectionChanged.
            args.Handled = true;
        }
        #endregion

        /// <summary>
        /// Update the PlaceInstance, Unload, and ReloadFrom button contexts when
        /// the selection doesn't change
        /// </summary>
        private void updateButtons()
        {
            IEnumerable<NavisworksLink> selectedLinks = LinkFilesGrid.SelectedItems.OfType<NavisworksLink>();
            NavisworksLink selectedLink = null;
            // The per-link actions are enabled only when exactly one row is selected; zero or
            // several selected rows disable them.
            if (selectedLinks.Count() == 1)
            {
                selectedLink = selectedLinks.ElementAt(0);
            }

            ReloadFromButton.IsEnabled = selectedLink != null;
            // Unload and Place Instance require a loaded link, while Reload From works in any
            // status.
            UnloadButton.IsEnabled = selectedLink != null && selectedLink.Status == NavisworksLinkStatusType.Loaded;
            PlaceInstanceButton.IsEnabled = selectedLink != null && selectedLink.Status == NavisworksLinkStatusType.Loaded;
        }

        /// <summary>
        /// Callback when the data grid's selection changes
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="args">Event arguments</param>
        private void OnGridSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            // Select only the objects of the correct type to be enabled/disabled (NavisworksLink type)
            updateButtons();
            args.Handled = true;
        }

        private void OnReloadClick(object sender, RoutedEventArgs e)
        {
            var selectedLinks = LinkFilesGrid.SelectedItems.OfType<NavisworksLink>();
            // Reload does nothing unless exactly one row is selected, even though its button stays
            // enabled.
            if (selectedLinks.Count() == 1)
            {
                ViewModel.Reload(selectedLinks.ElementAt(0));
            }
            // Refreshes the buttons because reloading can change the row's status to or from
            // Loaded.
            updateButtons();
        }

        private void OnReloadFromClick(object sender, RoutedEventArgs e)
        {
            var selectedLinks = LinkFilesGrid.SelectedItems.OfType<NavisworksLink>();
            if (selectedLinks.Count() == 1)
            {
                ViewModel.ReloadFrom(selectedLinks.ElementAt(0));
            }
            updateButtons();
        }

        private void OnUnloadClick(object sender, RoutedEventArgs e)
        {
            var selectedLinks = LinkFilesGrid.SelectedItems.OfType<NavisworksLink>();
            if (selectedLinks.Count() == 1)
            {
                ViewModel.Unload(selectedLinks.ElementAt(0));
            }
            updateButtons();
        }

        private void OnPlaceInstanceClick(object sender, RoutedEventArgs e)
        {
            var selectedLinks = LinkFilesGrid.SelectedItems.OfType<NavisworksLink>();
            if (selectedLinks.Count() == 1)
            {
                ViewModel.PlaceInstance(selectedLinks.ElementAt(0), (NavisworksLinkPositionType)InstancePosition.SelectedValue);
            }
        }

        /// <summary>
        /// Help button handler
        /// </summary>
        /// <returns></returns>
        protected override bool OnContextHelp()
        {
            ContextualHelp contextHelp = new ContextualHelp(ContextualHelpType.ChmFile, m_contextualHelpId);
            contextHelp.Launch();
            return true;
        }
    }
}
