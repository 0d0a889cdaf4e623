using Autodesk.AnalyticalAutomationTools.Logic;
using Autodesk.AnalyticalAutomationTools.ViewModel;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using DynamoPlayer;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.AnalyticalAutomationTools.UI
{
    public partial class AnalyticalQualityChecks : Page, IDockablePaneProvider
    {
        #region [Members]

        /// <summary>
        /// Define DockablePaneId to easy access dockable pane context.
        /// </summary>
        public static readonly DockablePaneId DockablePaneId = new DockablePaneId(new Guid("CCFAB9CB-EED3-4E70-B453-BAA4D7040F1A"));

        private UIControlledApplication ControlledApplication;
        private UIApplication UIApp;
        private GenericModelessUIManager UIManager;
        /// <summary>
        /// Requests queued from UI handlers and drained in order by AccessGranted; a Run or Update
        /// queues LoadDynamoPlayer before RunScript so the completion handler is attached before
        /// the script starts.
        /// </summary>
        private List<RequestType> RequestTypes = new List<RequestType>();
        private JObject JsonObject;
        /// <summary>
        /// Refreshed only by UpdateModelSelection; RunScript uses this snapshot, so it must be
        /// current before Run is pressed.
        /// </summary>
        private ICollection<ElementId> SelectedElementsIds = new List<ElementId>();

        #endregion

        #region [Constructors]

        /// <summary>
        /// The constructor.
        /// </summary>
        public AnalyticalQualityChecks(UIControlledApplication controlledApplication)
        {
            ControlledApplication = controlledApplication;
            UIApp = ControlledApplication.getUIApplication();
            InitializeComponent();

            // Handlers are attached before any RegisterUI call, so no access or selection event
            // can arrive without them.
            UIManager = new GenericModelessUIManager();
            UIManager.OnAccessGranted += AccessGranted;
            UIManager.OnSelectionChanged += SelectionChanged;

            modelSelection.View.RunCommand = new Weave.Wpf.Commands.RelayCommand<object>(OnRunCommand);
            modelSelection.View.CancelCommand = new Weave.Wpf.Commands.RelayCommand<object>(OnCancelCommand);
            modelSelection.View.RequestNavigateCommand = new Weave.Wpf.Commands.RelayCommand<object>(OnRequestNavigate);

            modelConnectivity.View.BackCommand = new Weave.Wpf.Commands.RelayCommand<object>(OnBackCommand);
            modelConnectivity.View.UpdateCommand = new Weave.Wpf.Commands.RelayCommand<object>(OnUpdateCommand);
            modelConnectivity.View.TreeView.SelectedItemChangedCommand = new Weave.Wpf.Commands.RelayCommand<RoutedPropertyChangedEventArgs<object>>(OnSelectedItemChangedCommand);
        }

        #endregion

        #region [Public Methods]

        /// <summary>
        /// Register the dockable pane and its document closing, view activated, visibility and theme events.
        /// </summary>
        public void Register()
        {
            // Guard keeps a second Register call from registering the pane twice or attaching the
            // application events a second time.
            if (!DockablePane.PaneIsRegistered(DockablePaneId))
            {
                ControlledApplication.RegisterDockablePane(DockablePaneId, Properties.Resources.R101, this);
                ControlledApplication.ControlledApplication.DocumentClosing += DocumentClosing;
                ControlledApplication.ViewActivated += ViewActivated;
                ControlledApplication.DockableFrameVisibilityChanged += DockableFrameVisibilityChanged;
                ControlledApplication.ThemeChanged += ThemeChanged;
            }
        }

        /// <summary>
        /// Unregister document closing, view activated, visibility and theme events.
        /// </summary>
        public void Unregister()
        {
            // Unregister events
            ControlledApplication.ControlledApplication.DocumentClosing -= DocumentClosing;
            ControlledApplication.ViewActivated -= ViewActivated;
            ControlledApplication.DockableFrameVisibilityChanged -= DockableFrameVisibilityChanged;
            ControlledApplication.ThemeChanged -= ThemeChanged;
        }

        /// <summary>
        /// Called when pane is shown first time or after close. 
        /// Implement this method to set FrameworkElement that represents UI pane and initial configuration.
        /// </summary>
        /// <param name="data"></param>
        public void SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = this;
            data.InitialState.DockPosition = DockPosition.Right;
            data.InitialState.MinimumWidth = 300;
            data.VisibleByDefault = false;
        }

        #endregion

        #region [Methods]

        /// <summary>
        /// Initialize and reset user interface controls when document is closed or dockable frame visibility changed.
        /// </summary>
        private void InitDefaults()
        {
            // Clearing the result keeps a later RunCompleted from showing data from a previous
            // run.
            JsonObject = null;
            modelSelection.Visibility = Visibility.Visible;
            modelConnectivity.Visibility = Visibility.Collapsed;

            modelSelection.View.InitDefaults();
            modelConnectivity.View.InitDefaults();
        }

        /// <summary>
        /// Called when check analytical model is started to ask access to request a new transaction.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void OnRunCommand(object parameter)
        {
            // Cleared before the run so a failed or empty script result is not mixed with an
            // earlier one.
            JsonObject = null;
            modelSelection.View.IsRunning = true;

            // LoadDynamoPlayer runs on every Run and keeps a single Completed handler on the
            // shared player instance.
            RequestTypes.Add(RequestType.LoadDynamoPlayer);
            RequestTypes.Add(RequestType.RunScript);
            UIManager.RequestAccess();
        }

        /// <summary>
        /// Called when task is cancelled to hide current pane.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void OnCancelCommand(object parameter)
        {
            var dockPane = GetDockPane(UIApp);
            dockPane?.Hide();
        }

        /// <summary>
        /// Called when tool help is requested to show help website.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void OnRequestNavigate(object parameter)
        {
            if (parameter is System.Windows.Documents.Hyperlink hyperlink)
            {
                var url = hyperlink.NavigateUri?.ToString();
                if (!string.IsNullOrEmpty(url))
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
                }
            }
        }

        /// <summary>
        /// Called when back command is requested.
        /// </summary>
        /// <param name="parameter"></param>
        private void OnBackCommand(object parameter)
        {
            InitDefaults();
            UpdateModelSelection();
        }

        /// <summary>
        /// Called when update command is requested.
        /// </summary>
        /// <param name="parameter"></param>
        private void OnUpdateCommand(object parameter)
        {
            // Same request pair as Run, but the pane stays on the results view until RunCompleted
            // rebuilds it.
            RequestTypes.Add(RequestType.LoadDynamoPlayer);
            RequestTypes.Add(RequestType.RunScript);
            UIManager.RequestAccess();
        }

        /// <summary>
        /// Called when selection is changed to update the number of selected elements.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectionChanged(object sender, EventArgs e)
        {
            // The count is only refreshed while the selection view is up and the pane is shown; a
            // hidden pane keeps its old snapshot until it is shown again.
            if (modelSelection.IsVisible)
            {
                var dockPane = GetDockPane(UIApp);
                if (dockPane != null && dockPane.IsShown())
                {
                    UpdateModelSelection();
                }
            }
        }

        /// <summary>
        /// Called when elements are selected in the Tree to request a selection event.
        /// </summary>
        /// <param name="e"></param>
        private void OnSelectedItemChangedCommand(RoutedPropertyChangedEventArgs<object> e)
        {
            // An empty tree selection queues nothing, so clearing the tree selection leaves the
            // model selection as it is.
            if (modelConnectivity.View.TreeView.SelectedItems.Count > 0)
            {
                RequestTypes.Add(RequestType.HighlightElements);
                UIManager.RequestAccess();
            }
        }

        /// <summary>
        /// When a view is activated we need to reset the pane and refresh the selection.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewActivated(object sender, ViewActivatedEventArgs e)
        {
            var dockPane = GetDockPane(UIApp);
            if (dockPane != null && dockPane.IsShown())
            {
                // Switching views re-registers the UI and discards any shown results, returning to
                // the selection view with the new view's selection.
                UIManager.RegisterUI();
                ThemeChanged(null, null);
                InitDefaults();
                UpdateModelSelection();
            }
        }

        /// <summary>
        /// When document is closed we need to cancel the current operation.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            UIManager.UnRegisterUI();
        }

        /// <summary>
        /// Update UI Background when theme is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThemeChanged(object sender, ThemeChangedEventArgs e)
        {
            try
            {
                var color = UIThemeManager.GetCurrentFrameBackgroundColor();
                this.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(color.Red, color.Green, color.Blue));

                var theme = UIThemeManager.CurrentTheme == UITheme.Dark ? Weave.Wpf.Utils.ThemeId.Dark : Weave.Wpf.Utils.ThemeId.Light;
                Weave.Wpf.ElementProperties.FrameworkElementProperties.SetWeaveTheme(this, theme);
            }
            catch (Exception ex)
            {
                UIFrameworkServices.JournalService.outputComment("Failed to Update " + this.Name + " Background: " + ex.Message);
            }
        }

        /// <summary>
        /// Called when dockable pane is shown or hidden to set access to UI.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DockableFrameVisibilityChanged(object sender, DockableFrameVisibilityChangedEventArgs e)
        {
            // This event fires for every dockable pane in the application, so other panes are
            // ignored.
            if (e.PaneId.Guid != DockablePaneId.Guid)
                return;

            if (e.DockableFrameShown)
            {
                UIManager.RegisterUI();
                ThemeChanged(null, null);
            }
            else
            {
                UIManager.UnRegisterUI();
            }
            // Reset runs on both show and hide, so reopening the pane always starts at the
            // selection view; the selection count is read only when shown.
            InitDefaults();
            if (e.DockableFrameShown)
            {
                UpdateModelSelection();
            }
        }

        /// <summary>
		/// This event is invoked only in the context of Revit external event and can be used to do API transactions.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void AccessGranted(object sender, EventArgs args)
        {
            // Nothing runs while a journal is replaying.
            if (ControlledApplication.ControlledApplication.IsJournalPlaying())
                return;

            // The queue is copied and cleared first so requests added while this loop runs are
            // kept for the next access grant instead of changing the list being iterated.
            var requestsCopy = new List<RequestType>(RequestTypes);
            RequestTypes.Clear();
            var document = UIApp?.ActiveUIDocument?.Document;

            foreach (var request in requestsCopy)
            {
                switch (request)
                {
                    case RequestType.LoadDynamoPlayer:
                        //Register DynamoCompleted event
                        DynamoScriptPlayer.Instance.Completed -= DynamoScript_Completed;
                        DynamoScriptPlayer.Instance.Completed += DynamoScript_Completed;
                        break;
                    case RequestType.RunScript:
                        // Without a document or selection the run is skipped, IsRunning is reset
                        // and the remaining requests in this batch are still handled.
                        if (document == null || SelectedElementsIds.Count == 0)
                        {
                            modelSelection.View.IsRunning = false;
                            break;
                        }
                        var scriptName = modelSelection.View.CurrentModelType.GetScriptName();
                        var nodeId = modelSelection.View.CurrentModelType.GetInputNodeId();
                        var scripInput = new ResourceDynamoScriptInput(scriptName, SelectedElementsIds, nodeId, null);

                        try
                        {
                            // Exceptions thrown at start-up are logged and the running state is
                            // reset; no completion request is queued from this path.
                            DynamoScriptPlayer.Instance.RunScriptAsynchronusly(document, scripInput);
                        }
                        catch (Exception ex)
                        {
                            modelSelection.View.IsRunning = false;
                            UIFrameworkServices.JournalService.outputComment("Failed to run " + scriptName + ": " + ex.Message);
                        }
                        break;
                    case RequestType.RunCompleted:
                        modelSelection.View.IsRunning = false;

                        modelSelection.Visibility = Visibility.Collapsed;
                        modelConnectivity.Visibility = Visibility.Visible;
                        // JsonObject may be null here when the script failed or produced fewer
                        // than two outputs; JObjectConverter receives it as is.
                        modelConnectivity.InitModelView(document, new JObjectConverter(JsonObject));
                        break;
                    case RequestType.HighlightElements:
                        if (modelConnectivity.View.TreeView.SelectedItems.Count > 0)
                        {
                            // Rechecked because the tree selection may have changed between
                            // queuing and access being granted.
                            ShowElements(modelConnectivity.View.TreeView.SelectedItems);
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Handle the DynamoScript Completed event of the DynamoScriptPlayer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="AsyncCompletedEventArgs"/> instance containing the event data.</param>
        private void DynamoScript_Completed(object sender, AsyncCompletedEventArgs e)
        {
            JsonObject = null;
            try
            {
                if (sender != null)
                {
                    // The script result arrives as the sender object, as a JSON string; any other
                    // sender type leaves JsonObject null.
                    string jsonString = sender as string;

                    if (jsonString != null)
                    {
                        var result = GraphResult.FromJson(jsonString);
                        // The connectivity data is read from the second output only, so a result
                        // with one output (Count 1) yields no data.
                        if (result != null && result.Info != null && result.Info.Outputs.Count > 1)
                        {
                            JsonObject = JObject.FromObject(result.Info.Outputs[1].Value);
                        }
                    }
                }
            }
            catch (Exception)
            {
                JsonObject = null;
            }

            // Completion is raised outside the API context, so showing results is deferred to the
            // next access grant.
            RequestTypes.Add(RequestType.RunCompleted);
            UIManager.RequestAccess();
        }

        /// <summary>
        /// Update view model number of elements selected.
        /// </summary>
        private void UpdateModelSelection()
        {
            if (UIApp is null)
            {
                return;
            }
            var uiDoc = UIApp.ActiveUIDocument;
            if (uiDoc is null || uiDoc.Document is null)
            {
                return;
            }
            var selection = uiDoc.Selection;
            if (selection is null)
            {
                return;
            }
            // Stores the live selection so RunScript uses exactly what the count on screen
            // reports.
            SelectedElementsIds = selection.GetElementIds();
            modelSelection.View.SelectedElements = SelectedElementsIds.Count;
        }

        #endregion

        #region [Public Static Methods]

        /// <summary>
        /// Returns dock pane from Id that is used to register it.
        /// </summary>
        /// <param name="uIApplication">The UIApplication</param>
        /// <returns>The dockable pane</returns>
        public static DockablePane GetDockPane(UIApplication uIApplication)
        {
            if (uIApplication == null)
            {
                return null;
            }
            DockablePane pane = null;
            try
            {
                // Lookup can throw if the pane is not registered yet; every failure is mapped to
                // null so callers need only a null check.
                pane = uIApplication.GetDockablePane(DockablePaneId);
            }
            catch (Autodesk.Revit.Exceptions.ArgumentException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
            return pane;
        }

        /// <summary>
        /// Highlight elements show a list of elements into Revit.
        /// </summary>
        /// <param name="items"></param>
        private void ShowElements(ObservableCollection<BaseItem> items)
        {
            var document = UIApp?.ActiveUIDocument?.Document;
            if (items.Count > 0 && document != null)
            {
                var list = new List<ElementId>();
                foreach (var item in items)
                {
                    // Items from all selected tree nodes are merged; ids are not de-duplicated
                    // before selecting and zooming.
                    var elementIds = item.GetSelectedItems(document);
                    if (elementIds.Count > 0)
                    {
                        list.AddRange(elementIds);
                    }
                }

                if (list.Count > 0)
                {
                    // Sets the model selection first, then shows the same ids in the view.
                    UIApp?.ActiveUIDocument?.Selection.SetElementIds(list);
                    UIApp?.ActiveUIDocument.ShowElements(list);
                }
            }
        }

        #endregion
    }
}
