/*
 * Hosts a grid of the document's linked models for one external data server, and lets the user
 * add, remove, reload, unload and place instances of them and switch their path type. Rows are
 * ExternalDataUI objects whose Properties dictionary feeds every column:
 * ProcessExternalDataInstanceProperties fills it once, and the smaller update methods overwrite
 * single keys after an action. Because plain dictionary changes do not notify the grid, each
 * handler ends by calling updateDataGrid to refresh it. Rows are rebuilt by removing the old row
 * and rescanning all link types, which adds only types not already shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Autodesk.Revit.DB;
using Autodesk.CoordinationModelDB;
using Iop = System.IO.Path;

namespace Autodesk.CoordinationModelUI.LinksManagement
{
    /// <summary>
    /// Interaction logic for BIM360ExternalDataManagementWindow.xaml
    /// </summary>
    public partial class BIM360ExternalDataManagementWindow : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Column descriptions from the external data server; each entry becomes one grid column,
        /// and its KeyName is also the Properties key the column reads.
        /// </summary>
        private IList<ExternalDataPropertyInfo> _propertiesInfo = null;
        private Document _doc = null;
        /// <summary>
        /// Identifies the external data server whose link types and column set this control shows;
        /// every manager call here is scoped by it.
        /// </summary>
        private Guid _serverId;

        /// <summary>
        /// Choices offered in the path type cell; Name holds the value stored on the link
        /// ("Absolute" or "Relative"), and DisplayedName is the localized text shown.
        /// </summary>
        public List<PathType> PathTypeList { get; set; }
        /// <summary>
        /// Rows of the grid; updateDataGridItems may swap this for the collection already set as
        /// the grid's ItemsSource, so both refer to the same rows.
        /// </summary>
        public ObservableCollection<ExternalDataUI> ExternalDataItems { get; set; } = new ObservableCollection<ExternalDataUI>();

        public System.Windows.Media.FontFamily FFButtons { get; set; } = new System.Windows.Media.FontFamily();
        /// <summary>
        /// Height of button text, recomputed in the constructor from the dialog font.
        /// </summary>
        public double ButtonTextHeight { get; set; } = 18;

        public BIM360ExternalDataManagementWindow(Document doc, Guid serverId)
        {
            System.Windows.Media.FontFamilyConverter ffc = new System.Windows.Media.FontFamilyConverter();
            FFButtons = ffc.ConvertFromString(System.Drawing.SystemFonts.DialogFont.Name) as System.Windows.Media.FontFamily;
            // Worked example: a font with LineSpacing 1.2 gives 1.2 * 32 / 3 = 12.8, which rounds
            // to 13, plus 4 makes 17.
            ButtonTextHeight = Math.Round(FFButtons.LineSpacing * 32 / 3) + 4;

            // Filled before InitializeComponent so the list already exists when the XAML is
            // loaded.
            PathTypeList = new List<PathType>()
            {
                new PathType() { Name = "Absolute", DisplayedName = Properties.Resources.String_AbsolutePathTypeText },
                new PathType() { Name = "Relative", DisplayedName = Properties.Resources.String_RelativePathTypeText }
            };

            // Must run before the column loop, which looks up "PathTypeTemplateSelector" in
            // Resources, and before dgItems is used.
            InitializeComponent();

            _doc = doc;
            _serverId = serverId;
            IExternalDataTypeServer serverInstance = ExternalDataTypeManager.GetExternalDataTypeServer(_serverId);
            _propertiesInfo = serverInstance?.GetTypePropertiesNames();

            // Add columns to the table
            foreach (var curr in _propertiesInfo)
            {
                DataGridColumn column;
                var name = curr.KeyName;
                // The path type column gets a template selector so its cell can show a chooser;
                // its SortMemberPath lets it still sort on the stored text.
                if (name == BIM360ExternalDataTypeServer.LinkProperties.PathType.ToString())
                {
                    column = new DataGridTemplateColumn()
                    {
                        CellTemplateSelector = (System.Windows.Controls.DataTemplateSelector)Resources["PathTypeTemplateSelector"],
                        SortMemberPath = ".Properties[PathType]"
                    };
                }
                else
                {
                    column = new DataGridTextColumn()
                    {
                        Binding = new System.Windows.Data.Binding(".Properties[" + name + "]"),
                    };
                    // File name and path get twice the share of the star columns. For example,
                    // with star widths 2, 2, 1 and 1, each wide column gets 2/6 of the width left
                    // to star columns.
                    if (name == BIM360ExternalDataTypeServer.LinkProperties.FileName.ToString() ||
                        name == BIM360ExternalDataTypeServer.LinkProperties.Path.ToString())
                        column.Width = new DataGridLength(2, DataGridLengthUnitType.Star);
                    else
                        column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                }
                
                column.Header = curr.DisplayName;
                dgItems.Columns.Add(column);
            }

            // Adds a default ascending sort on the file name key only when no sort exists yet, so
            // any existing sort is kept.
            if (dgItems.Items?.SortDescriptions != null && dgItems.Items.SortDescriptions.Count == 0)
            {
                dgItems.Items.SortDescriptions.Add(new SortDescription(".Properties[" + BIM360ExternalDataTypeServer.LinkProperties.FileName.ToString() + "]", ListSortDirection.Ascending));
            }

            // Shows the ascending arrow on the first column's header.
            dgItems.Columns.First().SortDirection = ListSortDirection.Ascending;

            updateDataGridItems();

            // Set last, so bindings to this control resolve against properties that are already
            // filled.
            DataContext = this;
        }

        /// <summary>
        /// All five action buttons follow whether a row is selected. Unload and place are then
        /// turned off for a link that is not loaded, and keyboard focus moves to the Add button if
        /// it was on a button that just became disabled, or if nothing is selected.
        /// </summary>
        private void DgItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var ed = dgItems.SelectedItem as ExternalDataUI;
            btnRemove.IsEnabled = ed != null;
            btnReload.IsEnabled = ed != null;
            btnUnload.IsEnabled = ed != null;
            btnReloadFrom.IsEnabled = ed != null;
            btnPlaceInstance.IsEnabled = ed != null;

            bool nextFocus = false;
            if(ed != null)
            {
                bool isLoaded = BIM360ExternalDataTypeServer.IsLinkLoaded(_doc, ed.HandleTypeId);
                if(!isLoaded)
                {
                    btnUnload.IsEnabled = false;
                    btnPlaceInstance.IsEnabled = false;

                    if(btnUnload.IsKeyboardFocused || btnPlaceInstance.IsKeyboardFocused)
                    {
                        nextFocus = true;
                    }
                }
            }
            else if(!btnAdd.IsKeyboardFocused)
            {
                nextFocus = true;
            }
            
            if(nextFocus)
            {
                btnAdd.Focus();
            }
        }

        /// <summary>
        /// A click whose original source is the ScrollViewer landed on empty grid space rather than
        /// a row, so the selection is cleared, which in turn disables the row buttons.
        /// </summary>
        private void DgItems_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var source = e.OriginalSource;
            if (source is ScrollViewer)
            {
                ((DataGrid)sender).UnselectAll();
            }
        }

        /// <summary>
        /// Keeps keyboard focus off the grid itself. A ComboBox in the path type cell may take
        /// focus; focus arriving from nowhere goes to Add; focus arriving from a button is sent
        /// back to that button.
        /// </summary>
        private void DgItems_GotKbFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            if (e.NewFocus is ComboBox)
                return;

            if(e.OldFocus == null)
            {
                btnAdd.Focus();
                return;
            }

            var oldFocus = e.OldFocus as Button;
            if(oldFocus != null)
            {
                oldFocus.Focus();
            }
        }

        /// <summary>
        /// Refreshes one row. The old row is dropped first so its EDT id is no longer among the
        /// existing ids, which makes the rescan build it again with fresh properties; a null row
        /// just triggers the rescan.
        /// </summary>
        private void updateDataGridItem(ExternalDataUI ed)
        {
            if (ed != null)
            {
                //remove the elements (if any) which were processed
                removeDataGridItem(ed);
            }

            updateDataGridItems();
        }

        private void updateDataGridItems()
        {
            // Reuses the grid's own ObservableCollection when one is bound, so additions below
            // show up in the grid; otherwise it starts a new collection.
            ExternalDataItems = dgItems.ItemsSource == null ?
                new ObservableCollection<ExternalDataUI>() : dgItems.ItemsSource as ObservableCollection<ExternalDataUI>;

            // Ids of the external data types already shown; rows with a null EDT are skipped.
            HashSet<Guid> alreadyExistedIds = dgItems.ItemsSource == null ? new HashSet<Guid>() :
                dgItems.ItemsSource.Cast<ExternalDataUI>().Where(ed => ed?.EDT != null).Select(ed => ed.EDT.Id).ToHashSet();

            IDictionary<ElementId, ExternalDataType> dict = ExternalDataTypeManager.GetExternalDataTypes(_doc, _serverId);
            Dictionary<Guid, ExternalDataUI> newItems = new Dictionary<Guid, ExternalDataUI>();
            foreach (KeyValuePair<ElementId, ExternalDataType> entry in dict)
            {
                ExternalDataUI edUI = null;
                // Skips types already shown and types already collected in this pass. For example,
                // two handle ids whose types share one Guid yield one row, keeping the handle id
                // met first.
                if (!alreadyExistedIds.Contains(entry.Value.Id) && !newItems.TryGetValue(entry.Value.Id, out edUI))
                {
                    edUI = new ExternalDataUI();
                    edUI.HandleTypeId = entry.Key;
                    edUI.EDT = entry.Value;
                    newItems[entry.Value.Id] = edUI;
                }
            }

            // New rows are fully filled before being added, and the path type flag needs
            // Properties, so ProcessExternalDataInstanceProperties must run first.
            foreach (var newItem in newItems)
            {
                ProcessExternalDataInstanceProperties(newItem.Value);
                newItem.Value.AllowPathTypeChange = CanPathTypeBeChanged(newItem.Value);
                ExternalDataItems.Add(newItem.Value);
            }

            updateDataGrid();
        }

        private void removeDataGridItem(ExternalDataUI ed)
        {
            ExternalDataItems.Remove(ed);
            updateDataGrid();
        }

        /// <summary>
        /// Dispatcher.Invoke runs the refresh on the UI thread and waits for it; Refresh re-reads
        /// cells, since edits to a row's Properties dictionary raise no change notice.
        /// </summary>
        private void updateDataGrid()
        {
            Dispatcher.Invoke(() =>
            {
                dgItems.Items.Refresh();
                dgItems.UpdateLayout();
            });
        }

        /// <summary>
        /// Builds a row's display values from the link type. It loads the raw properties, then adds
        /// status and instance count, merges the version into the file name, and for cloud links
        /// prefixes the path for display. A row with no EDT, or with no properties returned, ends
        /// up with an empty dictionary, so later key writes have a dictionary to work on.
        /// </summary>
        private void ProcessExternalDataInstanceProperties(ExternalDataUI ed)
        {
            if (ed == null)
            {
                return;
            }
            
            if (ed != null && ed.EDT != null)
            {
                ed.Properties = ed.EDT.GetPropertiesInformation();
                if (ed.Properties != null)
                {
                    updateStatus(ed);
                    updateInstancesCount(ed);

                    // The shown file name is built from the file name and version values, so both
                    // keys must be present in the returned properties.
                    ed.Properties[BIM360ExternalDataTypeServer.LinkProperties.FileName.ToString()] =
                        BIM360ExternalDataTypeServer.GetLinkModelNameDisplayString(
                            ed.Properties[BIM360ExternalDataTypeServer.LinkProperties.FileName.ToString()],
                            ed.Properties[BIM360ExternalDataTypeServer.LinkProperties.Version.ToString()]);

                    var bim360path = ed.Properties[BIM360ExternalDataTypeServer.LinkProperties.Path.ToString()];

                    // When the link carries no path type, a valid Autodesk Docs link is treated as
                    // "Cloud". Otherwise a debug warning is posted and linkPathType stays null, so
                    // no prefix is added below.
                    if(!ed.Properties.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.PathType.ToString(), out string linkPathType))
                    {
                        if(Utilities.IsValidAutodeskDocsLink(ed.EDT))
                        {
                            // Fall back to the AutodeskDocs constant.
                            linkPathType = "Cloud";
                        }
                        else
                        {
                            Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn("The model is missing the path type property.", "Jordan Smith", "June 2022", 307, "F:\\Ship26.4\\2026_px64\\RevitAdditions\\Source\\Addins\\CoordinationModel\\CoordinationModelUI\\LinksManagement\\BIM360ExternalDataManagementWindow.xaml.cs");
                        }
                    }

                    // For a cloud model, show the path with the cloud prefix
                    if (linkPathType == "Cloud" && !string.IsNullOrWhiteSpace(bim360path))
                    {
                        ed.Properties[BIM360ExternalDataTypeServer.LinkProperties.Path.ToString()] = "Autodesk Docs://" + bim360path;
                    }
                }
            }
            
            if(ed.Properties == null)
                ed.Properties = new Dictionary<string, string>();
        }

        /// <summary>
        /// Asks the server for the link's current state and writes its localized text under the
        /// Status key; the raw status is returned so callers can act on it, such as reloading the
        /// size only when the link is loaded.
        /// </summary>
        private ExternalDataTypeStatus updateStatus(ExternalDataUI ed)
        {
            BIM360ExternalDataTypeServer server = BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer();
            ExternalDataTypeStatus status = server.GetStatus(_doc, ed.HandleTypeId, ed.EDT);
            
            ed.Properties[BIM360ExternalDataTypeServer.LinkProperties.Status.ToString()] = getStatusStringFromStatus(status);

            return status;
        }

        /// <summary>
        /// Any status not listed maps to an empty string, so the cell shows blank.
        /// </summary>
        private string getStatusStringFromStatus(ExternalDataTypeStatus status)
        {
            switch(status)
            {
                case ExternalDataTypeStatus.Loaded:
                    return Properties.Resources.String_LinkStatusLoaded;
                case ExternalDataTypeStatus.Unloaded:
                    return Properties.Resources.String_LinkStatusUnloaded;
                case ExternalDataTypeStatus.NotFound:
                    return Properties.Resources.String_LinkStatusNotFound;
                case ExternalDataTypeStatus.ErrorOpening:
                    return Properties.Resources.String_LinkStatusErrorOpening;
                default:
                    return "";
            };
        }

        /// <summary>
        /// Stores the link's instance ids on the row and writes their count as text. It returns 0
        /// when there is no EDT, and BtnRemove_Click uses a 0 result to drop the row.
        /// </summary>
        private int updateInstancesCount(ExternalDataUI ed)
        {
            int instancesCount = 0;
            if (ed?.EDT != null)
            { 
                ed.InstanceIds = ExternalDataTypeManager.GetInstancesOfExternalDataType(_doc, ed.EDT).ToList();
                if (ed.InstanceIds != null)
                {
                    instancesCount = ed.InstanceIds.Count;
                }

                ed.Properties[BIM360ExternalDataTypeServer.LinkProperties.InstancesCount.ToString()] = instancesCount.ToString();
            }

            return instancesCount;
        }

        /// <summary>
        /// Re-reads the raw path and path type from the link type, which drops any display-only
        /// value written into the row, such as a reverted path type.
        /// </summary>
        private void updatePath(ExternalDataUI ed)
        {
            if (ed?.EDT != null)
            {
                ed.Properties[BIM360ExternalDataTypeServer.LinkProperties.Path.ToString()] = ed.EDT.GetProperty(BIM360ExternalDataTypeServer.LinkProperties.Path.ToString());
                ed.Properties[BIM360ExternalDataTypeServer.LinkProperties.PathType.ToString()] = ed.EDT.GetProperty(BIM360ExternalDataTypeServer.LinkProperties.PathType.ToString());
            }
        }

        private void updateSize(ExternalDataUI ed)
        {
            if (ed?.EDT != null)
            {
                // The size comes from the link's data source location, formatted by Utilities.
                ed.Properties[BIM360ExternalDataTypeServer.LinkProperties.FileSize.ToString()] = Utilities.GetFormattedFileSize(ed.EDT.DataSource);
            }
        }

        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {
            AddToManager(false);
        }

        private void BtnAddLocal_Click(object sender, RoutedEventArgs e)
        {
            AddToManager(true);
        }

        /// <summary>
        /// Opens the add-link flow for a cloud link (local false) or a local file (local true). The
        /// new element's type id is matched against existing rows, so re-adding a link already
        /// shown refreshes that row; if none matches, the rescan adds it as a new row.
        /// </summary>
        private void AddToManager(bool local)
        {
            var id = ExternalDataTypeManager.OnAddLink_Click(_doc, _serverId, local);

            var el = _doc.GetElement(id);
            if (el != null)
            {
                var handleTypeId = el.GetTypeId();
                // An element with no type yields InvalidElementId, and then the grid is left as it
                // is.
                if (ElementId.InvalidElementId != handleTypeId)
                {
                    ExternalDataUI ed = ExternalDataItems?.SingleOrDefault(ed => ed.HandleTypeId == handleTypeId);
                    updateDataGridItem(ed);
                }
            }
        }

        /// <summary>
        /// Removes the link type through the manager, then recounts instances; the row is dropped
        /// only when none remain and otherwise stays with its new count.
        /// </summary>
        private void BtnRemove_Click(object sender, RoutedEventArgs e)
        {
            var ed = dgItems.SelectedItem as ExternalDataUI;
            if (ed != null)
            {
                ExternalDataTypeManager.RemoveLinkType(_doc, ed.HandleTypeId);

                if (updateInstancesCount(ed) == 0)
                {
                    removeDataGridItem(ed);
                }
            }
        }

        /// <summary>
        /// Reloads the selected link without asking for a new source (false). Cloud links need a
        /// valid login to rebuild the row, and an error dialog is shown otherwise. Other links only
        /// refresh status, plus size when loaded. Links with no path type have their row rebuilt
        /// instead.
        /// </summary>
        private void BtnReload_Click(object sender, RoutedEventArgs e)
        {
            var ed = dgItems.SelectedItem as ExternalDataUI;
            if(ed != null)
            {
                ExternalDataTypeManager.ReloadLink(_doc, ed.HandleTypeId, false);
                
                if (ed.Properties.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.PathType.ToString(), out string linkPathType))
                { 
                    // Check for BIM360 and login only the available cloud links
                    if (linkPathType == "Cloud")
                    {
                        // In this case we should have a valid AutodeskDocs token, 
                        // but if not then we check and show the login error dialog for the user
                        if (Authenticator.IsLoginValid())
                        {
                            updateDataGridItem(ed);
                        }
                        else
                        {
                            CoordinationModelUIApplication.ShowAuthenticationErrorDialog();
                        }
                    }
                    else
                    {
                        var status = updateStatus(ed);
                        if(status == ExternalDataTypeStatus.Loaded)
                        {
                            updateSize(ed);
                        }
                        updateDataGrid();
                    }

                    // required to update the highlighting of this link instances.
                    SortedSet<ElementId> ids = new SortedSet<ElementId>();
                    ids.Add(ed.HandleTypeId);
                    Autodesk.Revit.DB.LightboxClientManager.GetInstance().RequestGraphicalUpdateForElements(_doc, ids);
                }
                else
                {
                    updateDataGridItem(ed);
                }
            }
        }

        /// <summary>
        /// Reloads with true, letting the user pick a new source; the row is then rebuilt, since
        /// name, path and size may all change.
        /// </summary>
        private void BtnReloadFrom_Click(object sender, RoutedEventArgs e)
        {
            var ed = dgItems.SelectedItem as ExternalDataUI;
            if (ed != null)
            {
                ExternalDataTypeManager.ReloadLink(_doc, ed.HandleTypeId, true);
                updateDataGridItem(ed);
            }
        }

        private void BtnUnload_Click(object sender, RoutedEventArgs e)
        {
            var ed = dgItems.SelectedItem as ExternalDataUI;
            if(ed != null)
            {
                // Only the status changes on unload, so only that key is refreshed before the
                // redraw.
                ExternalDataTypeManager.UnloadLink(_doc, ed.HandleTypeId);
                updateStatus(ed);
                updateDataGrid();
            }
        }

        /// <summary>
        /// Decides if the path type cell may be changed. Cloud links never can, Relative links
        /// always can, and Absolute links only when both the link source and the saved document
        /// have paths on the same root. For example, D:\models\a.rvt with the document at
        /// C:\proj\b.rvt gives roots "D:\" and "C:\", so false. An unsaved document, whose PathName
        /// is empty, also gives false, as does any other path type.
        /// </summary>
        private bool CanPathTypeBeChanged(ExternalDataUI link)
        {
            if(link.Properties.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.PathType.ToString(), out string linkPathType))
            {
                // Cannot change cloud models from the UI.
                if (linkPathType == "Cloud")
                {
                    return false;
                }

                // Relative paths can always be made absolute.
                if (linkPathType == "Relative")
                {
                    return true;
                }

                if (linkPathType == "Absolute")
                {
                    var otherLocation = link.EDT?.DataSource;
                    if (!string.IsNullOrEmpty(otherLocation) && !string.IsNullOrEmpty(_doc.PathName))
                    {
                        // Relative paths cannot be made on other drives.
                        return Iop.GetPathRoot(otherLocation) == Iop.GetPathRoot(_doc.PathName);
                    }
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs when a path type cell's selection changes; both an added and a removed item are
        /// required, so an initial selection with nothing removed is ignored.
        /// </summary>
        private void OnPathTypeChanged(object sender, SelectionChangedEventArgs args)
        {            
            if (args.AddedItems.Count > 0 && args.RemovedItems.Count > 0)
            {
                // Don't handle the event if the UI isn't in sync wth the data.                  
                if (args.AddedItems[0].Equals(args.RemovedItems[0]))
                {
                    return;
                }           

                // The cell's DataContext is the row, which gives both the displayed path and the
                // link type to update.
                var ed = (sender as System.Windows.FrameworkElement)?.DataContext as ExternalDataUI;
                if (ed?.EDT != null)
                {
                    PathType selected = args.AddedItems.Cast<PathType>().First();

                    // Tries to make the shown path relative to the document. If the result is
                    // still rooted, as for a file on another drive, nothing is saved to the link;
                    // otherwise the new path and type are written to the link type and pushed to
                    // the link.
                    if (selected.Name == "Relative")
                    {
                        var stringRP = PathUtilities.MakeRelativePathToDocument(_doc, ed.Properties[BIM360ExternalDataTypeServer.LinkProperties.Path.ToString()]);
                        if (PathUtilities.IsPathRooted(stringRP))
                        {
                            // If it wasn't relative, then turn it into absolute.
                            ed.Properties[BIM360ExternalDataTypeServer.LinkProperties.PathType.ToString()] = "Absolute";
                        }
                        else
                        {
                            ed.EDT.SetProperty(BIM360ExternalDataTypeServer.LinkProperties.Path.ToString(), stringRP);
                            ed.EDT.SetProperty(BIM360ExternalDataTypeServer.LinkProperties.PathType.ToString(), "Relative");

                            ExternalDataTypeManager.UpdateExternalDataTypeForLink(_doc, ed.HandleTypeId, ed.EDT);
                        }
                    }
                    else
                    {
                        // The reverse case: if no rooted path can be built, nothing is saved to
                        // the link; otherwise the absolute path and type are stored and pushed the
                        // same way.
                        var stringAP = PathUtilities.MakeAbsolutePathFromDocument(_doc, ed.Properties[BIM360ExternalDataTypeServer.LinkProperties.Path.ToString()]);
                        if (!PathUtilities.IsPathRooted(stringAP))
                        {
                            // If it wasn't absolute, then revert it to relative.
                            ed.Properties[BIM360ExternalDataTypeServer.LinkProperties.PathType.ToString()] = "Relative";
                        }
                        else
                        {
                            ed.EDT.SetProperty(BIM360ExternalDataTypeServer.LinkProperties.Path.ToString(), stringAP);
                            ed.EDT.SetProperty(BIM360ExternalDataTypeServer.LinkProperties.PathType.ToString(), "Absolute");

                            ExternalDataTypeManager.UpdateExternalDataTypeForLink(_doc, ed.HandleTypeId, ed.EDT);
                        }
                    }

                    // Re-reads path and path type from the link type, so the cell shows what was
                    // actually stored whether or not the change was saved.
                    updatePath(ed);
                    updateDataGrid();
                }
            }
        }

        /// <summary>
        /// Toggles the button's context menu: a visible menu is closed; otherwise it is placed
        /// under the button and opened.
        /// </summary>
        private void BtnDropDown_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as System.Windows.FrameworkElement;
            if(btn != null)
            {
                if(btn.ContextMenu.IsVisible)
                {
                    btn.ContextMenu.IsOpen = false;
                    return;
                }

                btn.ContextMenu.PlacementTarget = btn;
                // When MenuDropAlignment is set, the menu is placed to the Left, with a placement
                // rectangle at the button's bottom edge so it still opens below the button.
                if(!System.Windows.SystemParameters.MenuDropAlignment)
                {
                    btn.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                }
                else
                {
                    btn.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
                    btn.ContextMenu.PlacementRectangle = new System.Windows.Rect(0, btn.ActualHeight, 0, 0);
                }

                btn.ContextMenu.IsOpen = true;
            }
        }

        private void BtnPlaceInstanceOrigin_Click(object sender, RoutedEventArgs e)
        {
            var ed = dgItems.SelectedItem as ExternalDataUI;
            if(ed != null)
            {
                // An identity transform places the new instance with no offset or rotation, before
                // AddInstanceToManager creates it.
                ed.EDT.SetInitialTransform(Transform.Identity);
                AddInstanceToManager(ed);
            }
        }

        private void BtnPlaceInstanceSharedCoord_Click(object sender, RoutedEventArgs e)
        {
            var ed = dgItems.SelectedItem as ExternalDataUI;
            if(ed != null)
            {
                // The transform from the document's project position is set before adding, so the
                // new instance is placed by shared coordinates.
                var transform = BIM360ExternalDataTypeServer.GetProjectPositionTransform(_doc);
                ed.EDT.SetInitialTransform(transform);
                AddInstanceToManager(ed);
            }
        }

        /// <summary>
        /// Adds an instance of the selected link type, then refreshes its instance count cell.
        /// </summary>
        private void AddInstanceToManager(ExternalDataUI ed)
        {
            ExternalDataTypeManager.AddLink(_doc, ed.EDT);
            updateInstancesCount(ed);
            updateDataGrid();
        }

        private void UserControl_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if(e.Key == System.Windows.Input.Key.Escape)
            {
                // While either context menu is open, Escape is left alone here and the window
                // stays open.
                if(ctxMenuPlaceInst.IsVisible || ctxMenuAdd.IsVisible)
                {
                    return;
                }

                // The control's own window handle is two parent levels below the hosting window,
                // so the handle walks up twice, and stops if that yields a zero handle.
                var src = System.Windows.PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
                if(src != null)
                {
                    var hwnd = src.Handle;
                    hwnd = Autodesk.UI.Windows.Win32Api.GetParent(hwnd);
                    hwnd = Autodesk.UI.Windows.Win32Api.GetParent(hwnd);
                    if(hwnd != System.IntPtr.Zero)
                    {
                        // Close the hosting window.
                        Autodesk.UI.Windows.Win32Api.SendMessage(hwnd, 0x0010u, System.IntPtr.Zero, System.IntPtr.Zero);
                    }
                }
            }
        }
    }
}
