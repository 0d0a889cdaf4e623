/*
 * Backs the web-based manage links table shown in a ManageLinkDlg. It gathers the registered
 * external data manager servers and commands, builds the table, details and style descriptions
 * that the page requests as JSON, and turns the page's callbacks into document work. UpdateData
 * asks each enabled server for its items and gives each item a row key that is unique within its
 * server. It then swaps in a fresh data list and a server-to-key-to-id map under locks. getData
 * serves that list, while command, edit, thumbnail and menu callbacks use the map to turn row ids
 * of the form serverGuid|key back into numeric ids. Document work runs either synchronously on the
 * dialog's dispatcher or, for a modeless dialog, through ExternalEventsManager, and HandleEvent
 * pushes notifications such as DataChanged back to the page.
 */
using System.Collections.Generic;
using System.IO;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Text.RegularExpressions;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Newtonsoft.Json;

using Autodesk.UI.Windows.WebOnDesktop.Controls;

using Newtonsoft.Json.Linq;
using AddInJournalClient;
using AdpProduct = Autodesk.ADPDesktopSDK.Facets;
using UserInterfaceUtility.Framework.APIHandlers;


namespace ExternalDataMgrUI
{
    /// <summary>
    /// This class is used to control manage links interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class ExternalDataMgrBrowserHost : BrowserHost
    {
        /// <summary>
        /// Server ids that onCommand compares against to choose how a command runs: the
        /// place-instance command on the image or PDF server, and the topography and coordination
        /// model servers that run with BeginInvoke.
        /// </summary>
        static readonly Guid ImageLinkServerId = new Guid("d8f6dcb2-f031-4531-b9b4-557c7fb8f1a4");
        static readonly Guid PDFLinkServerId = new Guid("a17c032d-eac9-4baa-843a-f7d88a4d9292");
        static readonly Guid LinkTopoServerId = new Guid("238762ea-f491-4d6d-8f73-c1e08bdea27c");
        static readonly Guid CoordinationModelServerID = new Guid("aa717425-bb1f-429a-b5d4-9414da81cb8c");
        /// <summary>
        /// Written into the serialized table and details schemas as their schema ids.
        /// </summary>
        static readonly string DataReferencingSchemaID = "0997dcd9-30a5-472a-9f09-14a3a99caa9a";
        static readonly string DataReferencingDetailsSchemaID = "1f84d7e8-60fb-4589-b8d1-9afa6d692474";

        /// <summary>
        /// Current dialog and its browser control, both replaced by SetNewDialog. A null dialog
        /// makes onCommand, onCancel, getThumbnail, the tool and menu requests and
        /// RaiseUpdateDataEvent return early.
        /// </summary>
        ManageLinkDlg m_hostDlg;
        WebBrowserControl m_browserControl;
        /// <summary>
        /// Holds the image or PDF place-instance worker when onCommand closes a modal dialog
        /// instead of running it; this class never executes it from here.
        /// </summary>
        internal CommandHandlerWorker m_cmdWorker;

        private TableSchema m_tableSchema;
        private DetailSchema<RowDefinition> m_detailsSchema;

        /// <summary>
        /// Every server registered at construction, keyed by its server id; UpdateData, the tool
        /// and menu workers and GetServer look servers up here.
        /// </summary>
        private Dictionary<Guid, IExternalDataManagerServer> m_extServers = new Dictionary<Guid, IExternalDataManagerServer>();
        /// <summary>
        /// Every known command wrapped as an InternalCommand, keyed by command GUID; it supplies
        /// names, multi-item support and executability when tools and menus are built.
        /// </summary>
        private Dictionary<Guid, InternalCommand> m_allCommands = new Dictionary<Guid, InternalCommand>();
        /// <summary>
        /// Maps each add command's GUID to the server that offered it, so onCommand can route an
        /// add command even when no rows are picked.
        /// </summary>
        private Dictionary<Guid, Guid> m_addCommandServerIdMap = new Dictionary<Guid, Guid>();
        /// <summary>
        /// Element ids of the current selection. Nothing in this class assigns it, yet UpdateData
        /// walks it to mark picked rows, so it must hold a list before any update runs.
        /// </summary>
        internal IList<ElementId> m_selection;
        /// <summary>
        /// A fresh GUID for each host instance, used as the add-in id when analytics data is sent.
        /// </summary>
        public Guid Id { get; } = Guid.NewGuid();

        /// <summary>
        /// Points to the most recently constructed host; RaiseUpdateDataEvent marks this instance
        /// dirty.
        /// </summary>
        public static ExternalDataMgrBrowserHost Instance { get; private set; }

        /// <summary>
        /// Per-server row snapshot built by UpdateData and read by both getData overloads; it is
        /// replaced as a whole, never edited in place.
        /// </summary>
        private IList<ServerDataInfo> m_serverDataList = new List<ServerDataInfo>();
        /// <summary>
        /// Server id, then row key, then numeric data item id. It is rebuilt together with the data
        /// list, and every row id that comes from the page is resolved through it.
        /// </summary>
        private Dictionary<Guid, Dictionary<string, long>> m_serverNameToIdMap = new Dictionary<Guid, Dictionary<string, long>>();
        private bool m_isCommandRunning = false;

        /// <summary>
        /// Starts true, so the first UpdateData call without force still builds data; UpdateData
        /// clears it at the end and RaiseUpdateDataEvent sets it again.
        /// </summary>
        public bool IsDirty { get; set; } = true;
        private CustomizeStyle m_customizeStyle = new CustomizeStyle();

        /// <summary>
        /// One table row as serialized for the page. Id holds the row key that is unique within its
        /// server, not the document id; the other fields are copied from the server's item.
        /// </summary>
        internal class InternalExternalDataManagerDataItem
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string Path { get; set; }
            public int Size { get; set; }
            public LinkedFileStatus Status { get; set; }
            public string ReferenceType { get; set; }
            public string PathType { get; set; }
            public string Resolution { get; set; }
            public string Version { get; set; }
            public string LocalAlias { get; set; }
            public int Count { get; set; }
            public int PositionsNotSaved { get; set; }
        }

        /// <summary>
        /// Servers and commands are registered first because menu building and command routing read
        /// those maps. Instance is assigned last, after the schemas and the dialog are set.
        /// </summary>
        public ExternalDataMgrBrowserHost(ManageLinkDlg dlg, WebBrowserControl browserControl)
        {
            var servers = ExternalDataManagerUtils.GetServers();
            foreach (IManageLinkServerBase server in servers)
            {
                // A later server with the same id overwrites an earlier one. The cast requires
                // each registered server to implement IExternalDataManagerServer, or construction
                // throws.
                m_extServers[server.GetServerId()] = (IExternalDataManagerServer)server;
                var cmds = ((IExternalDataManagerServer)server).GetCommandsForAdd();
                foreach (var cmdId in cmds)
                {
                    // If two servers list the same add command, the last one processed owns it.
                    m_addCommandServerIdMap[cmdId.Guid] = server.GetServerId();
                }
            }
            var allCmds = ExternalDataManagerUtils.GetAllCommands();
            foreach (var cmd in allCmds)
            {
                // Only the id, name, multi-item flag and executable flag are kept from each
                // command.
                m_allCommands[cmd.Id.Guid] = new InternalCommand(cmd.Id.Guid, cmd.Name, cmd.SupportMultiItems, cmd.Executable);
            }

            // The schemas call getIsLT, which returns false when App.UIApp or its Application is
            // null, so in that case the positions-not-saved field is included.
            setTableSchema();
            setDetailsSchema();
            setCustomizeStyle();

            SetNewDialog(dlg, browserControl);
            Instance = this;
        }

        /// <summary>
        /// Builds the grid columns in display order: the name tree column, status icon, reference
        /// type, saved path, path type, size, the optional positions-not-saved column, count,
        /// resolution, version and local alias.
        /// </summary>
        private void setTableSchema()
        {
            IList<ColumnDefinition> columnsDefinition = new List<ColumnDefinition>();
            // The name column's id is the tree grouping key rather than an item property, and it
            // is the only text column that can be sorted.
            ColumnDefinition nameColumn = new ColumnDefinition("__tree_data_group__", Properties.Resource.String_Column_Name);
            nameColumn.width = 256;
            nameColumn.maxWidth = 600;
            nameColumn.minWidth = 136;
            nameColumn.sortable = true;
            nameColumn.dataType = BrowserDataType.String;
            columnsDefinition.Add(nameColumn);

            ColumnDefinition statusColumn = new ColumnDefinition("status", Properties.Resource.String_Column_Status);
            statusColumn.width = 64;
            statusColumn.maxWidth = 64;
            statusColumn.minWidth = 64;
            statusColumn.sortable = true;
            statusColumn.textAlign = "center";
            statusColumn.dataType = BrowserDataType.Icon;
            statusColumn.enableTooltip = true;
            columnsDefinition.Add(statusColumn);

            ColumnDefinition referenceTypeColumn = new ColumnDefinition("referenceType", Properties.Resource.String_Column_Reference_Type);
            referenceTypeColumn.width = 152;
            referenceTypeColumn.maxWidth = 160;
            referenceTypeColumn.minWidth = 136;
            referenceTypeColumn.sortable = true;
            referenceTypeColumn.dataType = BrowserDataType.Choice;
            // Each pair maps a stored value to its localized label; the reference type and path
            // type choices here match those in the details schema.
            referenceTypeColumn.choiceList = new List<IList<KeyValuePair<string, string>>>
            {
                new List<KeyValuePair<string,string>>()
                {
                    new KeyValuePair<string,string>("OverlayReferenceType", Properties.Resource.String_Reference_Type_Overlay),
                    new KeyValuePair<string,string>("AttachmentReferenceType", Properties.Resource.String_Reference_Type_Attachment)
                }
            };
            columnsDefinition.Add(referenceTypeColumn);

            ColumnDefinition fileNameColumn = new ColumnDefinition("path", Properties.Resource.String_Column_Saved_Path);
            fileNameColumn.width = 184;
            fileNameColumn.maxWidth = 600;
            fileNameColumn.minWidth = 136;
            fileNameColumn.dataType = BrowserDataType.String;
            fileNameColumn.enableTooltip = true;
            columnsDefinition.Add(fileNameColumn);

            ColumnDefinition pathTypeColumn = new ColumnDefinition("pathType", Properties.Resource.String_Column_Path_Type);
            pathTypeColumn.width = 152;
            pathTypeColumn.maxWidth = 160;
            pathTypeColumn.minWidth = 136;
            pathTypeColumn.dataType = BrowserDataType.Choice;
            pathTypeColumn.choiceList = new List<IList<KeyValuePair<string, string>>>
            {
                new List<KeyValuePair<string,string>>()
                {
                    new KeyValuePair<string,string>("AbsolutePathType", Properties.Resource.String_Path_Type_Absolute),
                    new KeyValuePair<string,string>("RelativePathType", Properties.Resource.String_Path_Type_Relative)
                }
            };
            columnsDefinition.Add(pathTypeColumn);

            ColumnDefinition fileSizeColumn = new ColumnDefinition("size", Properties.Resource.String_Column_File_Size);
            fileSizeColumn.width = 88;
            fileSizeColumn.maxWidth = 160;
            fileSizeColumn.minWidth = 64;
            fileSizeColumn.textAlign = "right";
            fileSizeColumn.dataType = BrowserDataType.Number;
            columnsDefinition.Add(fileSizeColumn);

            // When license is LT, hide positions not saved column
            if (!getIsLT())
            {
                // setDetailsSchema repeats the same license check, so the grid and the side panel
                // leave out this field together.
                ColumnDefinition positionsNotSavedColumn = new ColumnDefinition("positionsNotSaved", Properties.Resource.String_Column_Positions_Not_Saved);
                positionsNotSavedColumn.width = 152;
                positionsNotSavedColumn.maxWidth = 160;
                positionsNotSavedColumn.minWidth = 88;
                positionsNotSavedColumn.textAlign = "center";
                positionsNotSavedColumn.dataType = BrowserDataType.Boolean;
                columnsDefinition.Add(positionsNotSavedColumn);
            }

            ColumnDefinition countColumn = new ColumnDefinition("count", Properties.Resource.String_Column_Count);
            countColumn.width = 88;
            countColumn.maxWidth = 160;
            countColumn.minWidth = 64;
            countColumn.textAlign = "right";
            countColumn.dataType = BrowserDataType.Number;
            // Marks -1 as the invalid value for the count, so it can be told apart from a real
            // count.
            countColumn.invalidValue = "-1";
            columnsDefinition.Add(countColumn);

            ColumnDefinition resolutionColumn = new ColumnDefinition("resolution", Properties.Resource.String_Column_Resolution);
            resolutionColumn.width = 88;
            resolutionColumn.maxWidth = 160;
            resolutionColumn.minWidth = 64;
            resolutionColumn.textAlign = "right";
            resolutionColumn.dataType = BrowserDataType.String;
            columnsDefinition.Add(resolutionColumn);

            ColumnDefinition versionColumn = new ColumnDefinition("version", Properties.Resource.String_Column_Version);
            versionColumn.width = 88;
            versionColumn.maxWidth = 160;
            versionColumn.minWidth = 64;
            versionColumn.textAlign = "right";
            versionColumn.dataType = BrowserDataType.String;
            columnsDefinition.Add(versionColumn);

            ColumnDefinition localAliasColumn = new ColumnDefinition("localAlias", Properties.Resource.String_Column_Local_Alias);
            localAliasColumn.width = 152;
            localAliasColumn.maxWidth = 200;
            localAliasColumn.minWidth = 136;
            localAliasColumn.textAlign = "right";
            localAliasColumn.dataType = BrowserDataType.String;
            columnsDefinition.Add(localAliasColumn);

            // Assigned last, once all columns have been collected.
            m_tableSchema.schemaId = DataReferencingSchemaID;
            m_tableSchema.columnsDefinition = columnsDefinition;
        }

        /// <summary>
        /// Builds the side panel description as a list control. It reuses the grid's field ids and
        /// labels in a different order and sets no widths.
        /// </summary>
        private void setDetailsSchema()
        {
            IList<RowDefinition> itemsDefinition = new List<RowDefinition>();
            // Status
            RowDefinition statusRow = new RowDefinition("status", Properties.Resource.String_Column_Status);
            statusRow.dataType = BrowserDataType.String;
            itemsDefinition.Add(statusRow);

            // Size
            RowDefinition fileSizeRow = new RowDefinition("size", Properties.Resource.String_Column_File_Size);
            fileSizeRow.dataType = BrowserDataType.Number;
            itemsDefinition.Add(fileSizeRow);

            // Reference Type
            RowDefinition referenceTypeRow = new RowDefinition("referenceType", Properties.Resource.String_Column_Reference_Type);
            referenceTypeRow.dataType = BrowserDataType.Choice;
            referenceTypeRow.choiceList = new List<IList<KeyValuePair<string, string>>>
            {
                new List<KeyValuePair<string,string>>()
                {
                    new KeyValuePair<string,string>("OverlayReferenceType", Properties.Resource.String_Reference_Type_Overlay),
                    new KeyValuePair<string,string>("AttachmentReferenceType", Properties.Resource.String_Reference_Type_Attachment)
                }
            };
            itemsDefinition.Add(referenceTypeRow);

            // Resolution
            RowDefinition resolutionRow = new RowDefinition("resolution", Properties.Resource.String_Column_Resolution);
            resolutionRow.dataType = BrowserDataType.String;
            itemsDefinition.Add(resolutionRow);

            // When license is LT, hide positions not saved column
            if (!getIsLT())
            {
                RowDefinition positionsNotSavedRow = new RowDefinition("positionsNotSaved", Properties.Resource.String_Column_Positions_Not_Saved);
                positionsNotSavedRow.dataType = BrowserDataType.Boolean;
                itemsDefinition.Add(positionsNotSavedRow);
            }

            // Version
            RowDefinition versionRow = new RowDefinition("version", Properties.Resource.String_Column_Version);
            versionRow.dataType = BrowserDataType.String;
            itemsDefinition.Add(versionRow);

            // Local Alias
            RowDefinition localAliasRow = new RowDefinition("localAlias", Properties.Resource.String_Column_Local_Alias);
            localAliasRow.dataType = BrowserDataType.String;
            itemsDefinition.Add(localAliasRow);

            // Count
            RowDefinition countRow = new RowDefinition("count", Properties.Resource.String_Column_Count);
            countRow.dataType = BrowserDataType.Number;
            // Same invalid marker as the grid's count column.
            countRow.invalidValue = "-1";
            itemsDefinition.Add(countRow);

            // Path Type
            RowDefinition pathTypeRow = new RowDefinition("pathType", Properties.Resource.String_Column_Path_Type);
            pathTypeRow.dataType = BrowserDataType.Choice;
            pathTypeRow.choiceList = new List<IList<KeyValuePair<string, string>>>
            {
                new List<KeyValuePair<string,string>>()
                {
                    new KeyValuePair<string,string>("AbsolutePathType", Properties.Resource.String_Path_Type_Absolute),
                    new KeyValuePair<string,string>("RelativePathType", Properties.Resource.String_Path_Type_Relative)
                }
            };
            itemsDefinition.Add(pathTypeRow);

            // Path
            RowDefinition pathRow = new RowDefinition("path", Properties.Resource.String_Column_Saved_Path);
            pathRow.dataType = BrowserDataType.String;
            pathRow.enableTooltip = true;
            itemsDefinition.Add(pathRow);

            m_detailsSchema.detailsSchemaId = DataReferencingDetailsSchemaID;
            m_detailsSchema.controlType = DetailContolType.List;
            m_detailsSchema.itemsDefinition = itemsDefinition;
        }

        /// <summary>
        /// Turns on the page's snowman button, column settings, side panel and type filter;
        /// getCustomizeStyle serializes this object unchanged.
        /// </summary>
        private void setCustomizeStyle()
        {
            m_customizeStyle.enableSnowmanButton = true;
            m_customizeStyle.enableColumnSetting = true;
            m_customizeStyle.enableSidePanel = true;
            m_customizeStyle.enableTypeFilter = true;
        }

        /// <summary>
        /// Swaps the dialog and browser control the host talks to. A null dialog means the window
        /// is gone: the cached rows and the id map are emptied so old row ids stop resolving, and
        /// ExternalDataManagerUtils.OnClose is called.
        /// </summary>
        public void SetNewDialog(ManageLinkDlg dlg, WebBrowserControl browserControl)
        {
            m_hostDlg = dlg;
            m_browserControl = browserControl;
            if (dlg == null)
            {
                lock (m_serverDataList)
                {
                    m_serverDataList.Clear();
                }
                lock (m_serverNameToIdMap)
                {
                    m_serverNameToIdMap.Clear();
                }
                ExternalDataManagerUtils.OnClose();
            }
        }

        public override string getSchema()
        {
            // Serialized on every call from the object built in the constructor.
            return JsonConvert.SerializeObject(m_tableSchema);
        }

        /// <summary>
        /// Returns the rows cached by the last UpdateData without refreshing. A count mismatch,
        /// such as a server skipped in a family document or one whose GetData failed, is only
        /// journaled.
        /// </summary>
        public override string getData()
        {
            lock (m_serverDataList)
            {
                if (m_serverDataList.Count != m_extServers.Count)
                {
                    App.UIApp.Application.WriteJournalComment($"Data list count does not match server count!", true);
                }
                return List2Json(m_serverDataList);
            }
        }

        /// <summary>
        /// Called when the page finishes applying new data. Invoke marshals the journal event onto
        /// the dialog thread and waits, and the empty callback means nothing follows it.
        /// </summary>
        public override void dataChangeUpdateFinished()
        {
            m_hostDlg.Dispatcher.Invoke(() =>
            {
                JournalWriter.WriteAsyncEvent("ExternalDataMgr UI update completed.", () => { });
            });
        }

        /// <summary>
        /// Same pattern as dataChangeUpdateFinished, for the end of a selection update on the page.
        /// </summary>
        public override void selectionChangeUpdateFinished()
        {
            m_hostDlg.Dispatcher.Invoke(() =>
            {
                JournalWriter.WriteAsyncEvent("ExternalDataMgr selection changed.", () => { });
            });
        }

        /// <summary>
        /// The rows are ignored, so every selection gets the same details schema.
        /// </summary>
        public override string getDetailsSchema(string rowsJson)
        {
            return JsonConvert.SerializeObject(m_detailsSchema);
        }

        /// <summary>
        /// Takes a JSON array of server GUIDs and returns only those servers' cached rows;
        /// duplicate GUIDs collapse in the hash set.
        /// </summary>
        public string getData(string serverListJson)
        {
            IList<Guid> servers = JsonConvert.DeserializeObject<IList<Guid>>(serverListJson);
            return GetData(servers.ToHashSet());
        }

        /// <summary>
        /// Runs a toolbar or menu command for the picked rows. Rows are resolved to one server and
        /// its numeric ids, add commands are rerouted to their own server, and
        /// CommandHandlerWorker.Create builds the work. The dialog's modality and the server then
        /// decide whether it runs inline, is deferred or is handed back by closing the dialog.
        /// </summary>
        public override void onCommand(string cmdId, string rowsJson)
        {
            if (m_hostDlg == null)
            {
                return;
            }
            if (String.IsNullOrEmpty(cmdId) || String.IsNullOrEmpty(rowsJson))
            {
                return;
            }
            // Rows that no longer resolve through the id map are dropped by getServerAndRows, so
            // an outdated selection can yield an empty map.
            IList<string> rowIds = JsonConvert.DeserializeObject<IList<string>>(rowsJson);
            Dictionary<Guid, IList<long>> serverToDataIdMap = getServerAndRows(rowIds);
            // A command works on one server at a time; a selection spanning two servers is ignored
            // without feedback.
            if (serverToDataIdMap.Count > 1)
            {
                return;
            }
            Guid serverId = Guid.Empty;
            IList<long> dataIds = new List<long>();
            // With no resolved rows, the server id stays empty and the id list stays empty, which
            // is what an add command with nothing picked receives.
            if (serverToDataIdMap.Count == 1)
            {
                serverId = serverToDataIdMap.Keys.First();
                dataIds = serverToDataIdMap[serverId];
            }
            // Guid.Parse throws on a malformed id. An add command then replaces the server id with
            // the server that registered it, whatever rows are picked.
            Guid cmdGuid = Guid.Parse(cmdId);
            if (m_addCommandServerIdMap.TryGetValue(cmdGuid, out Guid newServerId))
            {
                serverId = newServerId;
            }
            // A null worker ends the command without any message.
            var worker = CommandHandlerWorker.Create(App.GetActiveDocument(), serverId, cmdGuid, dataIds);
            if(worker == null)
            {
                return;
            }

            // True only for the place-instance command on the image or PDF link server.
            var isImageOrPdfLink = (serverId == ImageLinkServerId || serverId == PDFLinkServerId) && Autodesk.Revit.UI.ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.PlaceInstance.Guid == cmdGuid;
            // A modal dialog runs workers on its own dispatcher; the modeless branch hands
            // ordinary commands to ExternalEventsManager instead.
            if (m_hostDlg.IsModal)
            {
                if (isImageOrPdfLink)
                {
                    // The worker is not run here. It is kept in m_cmdWorker and the modal dialog
                    // is closed.
                    m_cmdWorker = worker;
                    m_hostDlg.Dispatcher.Invoke(() =>
                    {
                        m_hostDlg.Close();
                    });
                    return;
                }


                if (serverId == LinkTopoServerId || serverId == CoordinationModelServerID)
                {
                    // For LinkTopo the messages on the progress bar need to be updated (from analysing model to 
                    //  importing topography). Starting lock the UI when the progress bar is done, doesn't work, 
                    //  the messages are not updated. BeginInvoke allows the process to continue while the UI is 
                    //  updating, but won't lock it. So the UI locks after the progress bar is closed. 
                    //  The CoordinationModel addin is also using the progress bar to hold the UI
                    m_hostDlg.Dispatcher.BeginInvoke(() =>
                    {
                        worker.Execute(App.UIApp);
                    });
                }
                else
                {
                    // Invoke blocks the caller until the command finishes on the dialog thread.
                    m_hostDlg.Dispatcher.Invoke(() =>
                    {
                        worker.Execute(App.UIApp);
                    });
                }
            }
            else
            {
                // Even in a modeless dialog, image or PDF placement runs directly on the
                // dispatcher rather than through the external event queue.
                if (isImageOrPdfLink)
                {
                    m_hostDlg.Dispatcher.Invoke(() =>
                    {
                        worker.Execute(App.UIApp);
                    });
                    return;
                }

                // Queued through ExternalEventsManager, so the command runs later and this call
                // returns at once.
                ExternalEventsManager.Instance.Execute(worker);
            }
        }

        /// <summary>
        /// Handles an edit to one cell. Only pathType and referenceType are acted on, and other
        /// columns or rows that no longer resolve are ignored. A path type change goes to the row's
        /// own server; a reference type change goes to ExternalDataManagerUtils without a server.
        /// </summary>
        public override void onValueChange(string rowId, string columnId, string newValue)
        {
            if (String.IsNullOrEmpty(rowId) || String.IsNullOrEmpty(columnId))
            {
                return;
            }

            (Guid serverId, string name) = ExtractServerIdAndName(rowId);
            if (GetIdFromServerNameToIdMap(serverId, name, out long dataId))
            {
                string dataIdStr = dataId.ToString();

                if (columnId == "pathType")
                {
                    onPathTypeChanged(serverId.ToString(), dataIdStr, newValue);
                }
                if (columnId == "referenceType")
                {
                    onReferenceTypeChanged(dataIdStr, newValue);
                }
            }
        }

        /// <summary>
        /// Applies one new value to several rows at once. Row ids that do not resolve are dropped,
        /// and nothing happens if none remain.
        /// </summary>
        public override void onValuesChange(string rowsJson, string columnId, string newValue)
        {
            if (String.IsNullOrEmpty(rowsJson) || String.IsNullOrEmpty(columnId))
                return;

            List<string> rowIds = null;
            try
            {
                rowIds = JsonConvert.DeserializeObject<List<string>>(rowsJson);
            }
            catch
            {
                return;
            }

            if (rowIds == null || rowIds.Count == 0)
                return;

            var resolved = new List<(Guid serverId, string name, long dataId)>();
            foreach (string rowId in rowIds)
            {
                (Guid serverId, string name) = ExtractServerIdAndName(rowId);
                if (GetIdFromServerNameToIdMap(serverId, name, out long dataId))
                {
                    resolved.Add((serverId, name, dataId));
                }
            }

            if (resolved.Count == 0)
                return;

            if (columnId == "pathType")
            {
                // Group by server - last access state must match the server
                var byServer = resolved.GroupBy(t => t.serverId);
                // All per-server path changes share one transaction group named Change Path Types.
                // Assimilate merges them into a single undo step, while any exception rolls back
                // every server's change and is rethrown.
                using (TransactionGroup aTransGroup = new TransactionGroup(App.UIApp.ActiveUIDocument.Document, "Change Path Types"))
                {
                    aTransGroup.Start();
                    try
                    {
                        foreach (var group in byServer)
                        {
                            string serverGuid = group.Key.ToString();
                            var dataIds = group.Select(t => t.dataId.ToString()).ToList();
                            onPathTypesChanged(serverGuid, dataIds, newValue);
                        }
                        aTransGroup.Assimilate();
                    }
                    catch
                    {
                        aTransGroup.RollBack();
                        throw;
                    }
                }
            }
            else if (columnId == "referenceType")
            {
                // Reference type changes are not grouped by server; all resolved ids go out in one
                // call.
                var dataIds = resolved.Select(t => t.dataId.ToString()).ToList();
                onReferenceTypesChanged(dataIds, newValue);
            }
        }

        /// <summary>
        /// BeginInvoke closes the window asynchronously, so this call returns before the dialog
        /// goes away.
        /// </summary>
        public void onCancel()
        {
            if (m_hostDlg == null)
            {
                return;
            }
            m_hostDlg.Dispatcher.BeginInvoke(() =>
            {
                m_hostDlg.Close();
            });
        }

        /// <summary>
        /// Produces a preview image for one row. The worker runs synchronously on the dialog
        /// thread, and its result is read only after Invoke returns.
        /// </summary>
        public string getThumbnail(string rowIdIn)
        {
            if (m_hostDlg == null)
            {
                return String.Empty;
            }
            if (String.IsNullOrEmpty(rowIdIn))
            {
                return String.Empty;
            }

            (Guid serverId, string name) = ExtractServerIdAndName(rowIdIn);
            if (GetIdFromServerNameToIdMap(serverId, name, out long dataId))
            {
                ThumbnailUpdateWorker thumbnailUpateWorker = new ThumbnailUpdateWorker(dataId.ToString());
                m_hostDlg.Dispatcher.Invoke(() =>
                {
                    thumbnailUpateWorker.Execute(App.UIApp);
                });
                // An unresolved row or an empty thumbnail gives a bare empty string. Otherwise the
                // base64 PNG is wrapped as a data URL and serialized, so the page receives a
                // quoted JSON string.
                var thumbnail = thumbnailUpateWorker.GetImageThumbnail();
                if (thumbnail != String.Empty)
                {
                    return JsonConvert.SerializeObject($"data:image/png;base64,{thumbnailUpateWorker.GetImageThumbnail()}");
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Builds the toolbar for the picked rows, returning "[]" when there is no dialog or no
        /// rows. In a family document only servers enabled there are offered. The worker runs
        /// synchronously, so its tools are ready when read.
        /// </summary>
        public override string getContentToolsConfig(string rowsJson)
        {
            if (m_hostDlg == null || string.IsNullOrEmpty(rowsJson))
            {
                return "[]";
            }
            var document = App.UIApp.ActiveUIDocument.Document;
            Dictionary<Guid, IExternalDataManagerServer> servers = document.IsFamilyDocument ? m_extServers.Where(s => s.Value.IsEnabledInFamilyDocuments()).ToDictionary(s => s.Key, s => s.Value) : m_extServers;
            var worker = new ContentToolsUpdateWorker(document, rowsJson, servers, m_allCommands);
            m_hostDlg.Dispatcher.Invoke(() =>
            {
                worker.Execute(App.UIApp);
            });
            IList<InternalContentTool> internalContentTools = worker.GetContentTools();
            return List2Json(internalContentTools);
        }

        /// <summary>
        /// Builds the context menu for one row. Unlike the toolbar, all servers are passed with no
        /// family-document filter.
        /// </summary>
        public override string getContextMenuConfig(string rowId)
        {
            if (m_hostDlg == null || string.IsNullOrEmpty(rowId))
            {
                return "[]";
            }
            var document = App.UIApp.ActiveUIDocument.Document;
            var worker = new ContextMenuUpdateWorker(document, rowId, m_extServers);
            m_hostDlg.Dispatcher.Invoke(() =>
            {
                worker.Execute(App.UIApp);
            });
            IList<InternalContentTool> internalContentTools = worker.GetContentTools();
            return List2Json(internalContentTools);
        }

        public override string getCustomizeStyle()
        {
            return JsonConvert.SerializeObject(m_customizeStyle);
        }

        public void onHelp(string contextID)
        {
            ContextualHelp help = new ContextualHelp(ContextualHelpType.ChmFile, contextID);
            help.Launch();
        }

        /// <summary>
        /// Parses a JSON object from the page and forwards its top-level properties as string
        /// attributes. For example, {"action":"open","count":2} becomes action=open and count=2,
        /// and nested objects become their JSON text. Invalid JSON is journaled and dropped.
        /// </summary>
        public override void logJournalComment(string jsonString)
        {
            UIControlledApplication uiApp = App.UIControlApp;
            if (uiApp == null || jsonString == null)
            {
                return;
            }
            
            JObject attributes = null;
            try
            {
                attributes = JObject.Parse(jsonString);
            }
            catch (JsonReaderException jsonException)
            {
                uiApp.ControlledApplication.WriteJournalComment(String.Format("Invalid json is sent to ADP: {0}", jsonException.Message), true);
            }
            catch (Exception ex)
            {
                uiApp.ControlledApplication.WriteJournalComment(String.Format("Collect ADP analytical data failed: {0}", ex.Message), true);
            }
            
            if (attributes == null)
            {
                return;
            }
            Dictionary<string, string> attributesMap = new Dictionary<string, string>();
            foreach (KeyValuePair<String, JToken> pair in attributes)
            {
                if (pair.Value != null)
                {
                    attributesMap[pair.Key] = pair.Value.ToString();
                }
            }
            logJournalComment(attributesMap);
        }
        
        /// <summary>
        /// Packs the attributes into an ADP core with document, feature tool and framework scope
        /// and a component named by the constants below. It is sent under this host's Id, and any
        /// failure is journaled rather than thrown.
        /// </summary>
        private void logJournalComment(Dictionary<string, string> attributes)
        {
            UIControlledApplication uiApp = App.UIControlApp;
            AddInId aDPClientAddInId = new AddInId(Id);
            if (uiApp == null || uiApp.ControlledApplication == null || aDPClientAddInId == null || attributes == null)
            {
                return;
            }
            try
            {
                AdpProduct.Core core = new AdpProduct.Core(null)
                {
                    Scope = AdpProduct.Core.ScopeEnum.ScopeDocument |
                            AdpProduct.Core.ScopeEnum.ScopeFeatureTool |
                            AdpProduct.Core.ScopeEnum.ScopeFramework,
                    Type = AdpProduct.Core.TypeEnum.TypeFramework
                };
                var component = core.Facet<Autodesk.ADPDesktopSDK.Facets.Component>();
                component.ComponentName = dataRefrenceComponentName;
                component.ComponentType = dataRefrenceComponentType;
                foreach (KeyValuePair<string, string> pair in attributes)
                {
                    component.SetComponentAttribute(pair.Key, pair.Value);
                }
                uiApp.ControlledApplication.SendAdpData(aDPClientAddInId, core);
            }
            catch (Exception ex)
            {
                uiApp.ControlledApplication.WriteJournalComment(String.Format("Collect Data Referencing ADP analytical data failed: {0}", ex.Message), true);
            }

        }
        /// <summary>
        /// Component name and type attached to every analytics payload sent by logJournalComment.
        /// </summary>
        private const string dataRefrenceComponentName = "Rvt.DataReference";
        private const string dataRefrenceComponentType = "waypoint";

        /// <summary>
        /// "pathType" changed
        /// </summary>
        private void onPathTypeChanged(string serverGuid, string rowId, string pathType)
        {
            // Wraps the single id, so single and bulk edits share one code path.
            List<string> rowIds = new List<string>() { rowId };
            onPathTypesChanged(serverGuid, rowIds, pathType);
        }

        /// <summary>
        /// "pathType" changed
        /// </summary>
        private void onPathTypesChanged(string serverGuid, List<string> rowIds, string pathType)
        {
            // Runs on the dialog's dispatcher and waits. Ids that do not parse as long are
            // skipped. Servers are fetched again and matched by their GUID strings, which both
            // come from Guid.ToString, so the formats agree; with no match, nothing is changed.
            m_hostDlg.Dispatcher.Invoke(() =>
            {
                var doc = App.UIApp.ActiveUIDocument.Document;
                var dataIds = new List<ExternalDataManagerDataItemId>();
                foreach (var rowId in rowIds)
                {
                    if (long.TryParse(rowId, out var id))
                    {
                        dataIds.Add(new ExternalDataManagerDataItemId(id));
                    }
                }

                var servers = ExternalDataManagerUtils.GetServers();
                foreach (var server in servers)
                {
                    if(serverGuid == server.GetServerId().ToString())
                    {
                        server.OnPathTypesChanged(doc, dataIds, pathType);
                    }
                }

            });
        }

        /// <summary>
        /// "referenceType" changed
        /// </summary>
        private void onReferenceTypeChanged(string rowId, string referenceType)
        {
            List<string> rowIds = new List<string>() { rowId };
            onReferenceTypesChanged(rowIds, referenceType);
        }

        /// <summary>
        /// "referenceType" changed
        /// </summary>
        private void onReferenceTypesChanged(List<string> rowIds, string referenceType)
        {
            // Runs on the dialog's dispatcher and waits. Unparseable ids are skipped, and the
            // remaining ids go to ExternalDataManagerUtils together, with no server involved.
            m_hostDlg.Dispatcher.Invoke(() =>
            {
                var doc = App.UIApp.ActiveUIDocument.Document;
                var dataIds = new List<long>();
                foreach (var rowId in rowIds)
                {
                    if (long.TryParse(rowId, out var id))
                    {
                        dataIds.Add(id);
                    }
                }
                ExternalDataManagerUtils.OnReferenceTypesChanged(doc, dataIds, referenceType);
            });
        }

        /// <summary>
        /// Returns the document's text for a field that varies across a multi-selection: the custom
        /// text when the custom option is set, otherwise the built-in value. It is empty when the
        /// document has no such settings.
        /// </summary>
        public string getVariesValue()
        {
            var doc = App.UIApp.ActiveUIDocument.Document;
            string retVal = String.Empty;
            var varyingVal = MultipleValuesIndicationSettings.GetMultipleValuesIndicationSettings(doc);
            if (varyingVal != null)
            {
                if (varyingVal.Custom)
                {
                    retVal = varyingVal.CustomValue;
                }
                else
                {
                    retVal = varyingVal.Value;
                }
            }

            return retVal;
        }

        /// <summary>
        /// False whenever the application is not available, which shows the full set of fields.
        /// </summary>
        public override bool getIsLT()
        {
            return App.UIApp != null && App.UIApp.Application != null && App.UIApp.Application.Product == ProductType.LT;
        }

        public override string getLanguage()
        {
            return App.Language;
        }

        /// <summary>
        /// Falls back to Light if the theme manager throws an ApplicationException; the page
        /// receives the enum's numeric value.
        /// </summary>
        public override int getCurrentTheme()
        {
            UITheme currentTheme = UITheme.Light;
            try
            {
                currentTheme = UIThemeManager.CurrentTheme;
            }
            catch (Autodesk.Revit.Exceptions.ApplicationException exc)
            {
                App.UIApp.Application.WriteJournalComment("Failed to getCurrentTheme: " + exc.Message, false);
            }
            return (int)currentTheme;
        }
        
        /// <summary>
        /// Only a change from true to false, while IsDirty is set, triggers a refresh, so updates
        /// flagged during a command wait until it ends. Setting the same value again does nothing.
        /// </summary>
        public bool IsCommandRunning
        {
            get => m_isCommandRunning;
            set
            {
                if (m_isCommandRunning != value)
                {
                    m_isCommandRunning = value;
                    // If exiting command, and dirty flag is set - update data.
                    if(!value && IsDirty)
                    {
                        RaiseUpdateDataEvent();
                    }
                }
            }
        }

        /// <summary>
        /// Handle events
        /// </summary>
        /// <param name="parameters">The parameters should consist of the following:
        /// string eventArg, such as BEGIN_TRANSACTION
        /// string documentTitle, such as filename of the root document
        /// other paramenters, optional
        /// </param>
        public void HandleEvent(params object[] parameters)
        {
            const string regionName = "Owner of external data manager";
            const string version = "2024/05/31";

            // The parameters are serialized as one JSON array, so HandleEvent("DataChanged") posts
            // ["DataChanged"]. Without a browser control the event is dropped, and an
            // InvalidOperationException from posting becomes a debug warning instead of
            // propagating.
            if (m_browserControl != null)
            {
                try
                {
                    string str = JsonConvert.SerializeObject(parameters);
                    m_browserControl.PostWebMessage(str);
                }
                catch (System.InvalidOperationException e)
                {
                    Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn("Error when executing js callback: " + e.Message, regionName, version);
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown server id.
        /// </summary>
        internal IExternalDataManagerServer GetServer(Guid serverId)
        {
            if (m_extServers.ContainsKey(serverId))
            {
                return m_extServers[serverId];
            }
            return null;
        }

        /// <summary>
        /// Returns an empty string for an unknown command id.
        /// </summary>
        internal string GetCommandName(Guid cmdId)
        {
            if (m_allCommands.ContainsKey(cmdId))
            {
                return m_allCommands[cmdId].name;
            }
            return String.Empty;
        }
        /// <summary>
        /// Marks Instance dirty and then runs an UpdateDataWorker: synchronously on the dispatcher
        /// for a modal dialog, or through ExternalEventsManager otherwise. With no dialog it does
        /// nothing, not even mark the flag.
        /// </summary>
        internal void RaiseUpdateDataEvent()
        {
            if (m_hostDlg == null)
            {
                return;
            }
            Instance.IsDirty = true;
            var worker = new UpdateDataWorker();
            if (m_hostDlg.IsModal)
            {
                m_hostDlg.Dispatcher.Invoke(() =>
                {
                    worker.Execute(App.UIApp);
                });
            }
            else
            {
                ExternalEventsManager.Instance.Execute(worker);
            }
        }
        /// <summary>
        /// Copies the matching cached rows while the lock is held, then serializes the copy outside
        /// it.
        /// </summary>
        private string GetData(HashSet<Guid> servers)
        {
            IList<ServerDataInfo> data = new List<ServerDataInfo>();
            lock (m_serverDataList)
            {
                if (m_serverDataList.Count != m_extServers.Count)
                {
                    App.UIApp.Application.WriteJournalComment($"Data list count does not match server count!", true);
                }
                foreach (var item in m_serverDataList)
                {
                    if (servers.Contains(item.serverId))
                    {
                        data.Add(item);
                    }
                }
            }
            return JsonConvert.SerializeObject(data);
        }

        /// <summary>
        /// Rebuilds every row from the servers. A call without force returns at once while the data
        /// is clean. A forced call also sends picked rows and skips the DataChanged notice.
        /// </summary>
        internal void UpdateData(bool force)
        {
            if(!IsDirty && !force)
            {
                return;
            }
            // Both shared structures are emptied before the rebuild, so callbacks arriving
            // meanwhile see no rows and resolve no ids.
            lock (m_serverDataList)
            {
                m_serverDataList.Clear();
            }
            lock (m_serverNameToIdMap)
            {
                m_serverNameToIdMap.Clear();
            }
            IList<ServerDataInfo> serverDataList = new List<ServerDataInfo>();
            var document = App.UIApp.ActiveUIDocument.Document;
            var selectedTypeIds = new List<ElementId>();
            // Selected image, import and DirectShape elements contribute their type ids, which are
            // later compared with data item ids to decide which rows appear picked.
            foreach(var elementId in m_selection)
            {
                var elem = document.GetElement(elementId);
                if(elem is ImageInstance || elem is ImportInstance || elem is DirectShape)
                {
                    selectedTypeIds.Add(elem.GetTypeId());
                }
            }
            var serverNameToIdMap = new Dictionary<Guid, Dictionary<string, long>>();
            foreach (var server in m_extServers)
            {
                var externalServer = server.Value;
                // Servers disabled for family documents are skipped there, which leaves fewer
                // entries than m_extServers holds.
                if(document.IsFamilyDocument && !externalServer.IsEnabledInFamilyDocuments())
                {
                    continue;
                }
                IList<ExternalDataManagerDataItem> dataItems;
                try
                {
                    dataItems = externalServer.GetData(document);
                }
                catch (Autodesk.Revit.Exceptions.ApplicationException exc)
                {
                    App.UIApp.Application.WriteJournalComment($"GetData in ExternalDataMgrBrowserHost.UpdateData failed: { exc.Message }", true);
                    continue;
                }
                IList < InternalExternalDataManagerDataItem > newDataItems = new List<InternalExternalDataManagerDataItem>();
                var nameToIdMap = new Dictionary<string, long>();
                var pickedRowIds = new List<string>();
                foreach (var dataItem in dataItems)
                {
                    var newDataItem = new InternalExternalDataManagerDataItem()
                    {
                        Name = dataItem.Name,
                        Path = dataItem.Path,
                        Size = dataItem.Size,
                        Status = dataItem.Status,
                        ReferenceType = dataItem.ReferenceType,
                        PathType = dataItem.PathType,
                        Resolution = dataItem.Resolution,
                        Version = dataItem.Version,
                        LocalAlias = dataItem.LocalAlias,
                        Count = dataItem.Count,
                        PositionsNotSaved = dataItem.PositionsNotSaved
                    };
                    string itemKey = dataItem.Name;
                    // Parentheses, dots, commas and backslashes become underscores; for example,
                    // "A (1).rvt" becomes the key "A _1__rvt".
                    itemKey = itemKey.Replace('(', '_').Replace(')', '_').Replace('.', '_').Replace(',', '_').Replace('\\', '_');
                    int loop = 1;
                    // A duplicate key gets a numbered suffix added to the raw name: a second "A
                    // (1).rvt" gets "A (1).rvt_1" and a third gets "A (1).rvt_2".
                    while (nameToIdMap.ContainsKey(itemKey))
                    {
                        itemKey = $"{dataItem.Name}_{loop}";
                        loop++;
                    }
                    newDataItem.Id = itemKey;
                    newDataItems.Add(newDataItem);
                    // The row key resolves back to this item's numeric id through the map.
                    nameToIdMap[itemKey] = dataItem.GetId().Id;
                    // The row counts as picked when its item id equals the type id of a selected
                    // element.
                    if (selectedTypeIds.Contains(new ElementId(dataItem.GetId().Id)))
                    {
                        pickedRowIds.Add(newDataItem.Id);
                    }
                }

                serverNameToIdMap[server.Key] = nameToIdMap;
                string dataItemsJson = List2Json(newDataItems);
                // Only a forced update carries the picked row ids; other updates send no
                // selection.
                var serverDataInfo = force ? new ServerDataInfo(externalServer.GetServerId(), externalServer.GetTitle(), dataItemsJson, JsonConvert.SerializeObject(pickedRowIds)) : new ServerDataInfo(externalServer.GetServerId(), externalServer.GetTitle(), dataItemsJson);
                serverDataList.Add(serverDataInfo);
            }
            // The finished list and map replace the old ones under their locks, so readers see
            // either the old set or the new one.
            lock (m_serverDataList)
            {
                m_serverDataList = serverDataList;
            }

            lock (m_serverNameToIdMap)
            {
                m_serverNameToIdMap = serverNameToIdMap;
            }
            App.UIApp.Application.WriteJournalComment("Manage Links Data Updated.", true);
            IsDirty = false;
            // Forced updates do not post DataChanged to the page; other updates do.
            if(!force)
            {
                HandleEvent("DataChanged");
            }
        }

        /// <summary>
        /// Turns one server tool into the page's toolbar item. A tool with children becomes "split"
        /// when its own command is executable and "dropdown" when it is not; a tool without
        /// children stays "default". Unknown command ids keep an empty label.
        /// </summary>
        internal InternalContentTool ConvertToInternalTool(
            ExternalDataManagerTool tool, 
            IList<ExternalDataManagerCommandId> disabledCommandIds, 
            bool isMultiSelected)
        {
            var internalTool = new InternalContentTool("default", "", this.GetIconForTool(tool.CommandId.Guid), "");
            if (m_allCommands.TryGetValue(tool.CommandId.Guid, out var cmd))
            {
                internalTool.text = cmd.name;
                internalTool.command = cmd.id.ToString();
                if (tool.GetChildCommandIds().Count > 0)
                {
                    if(!cmd.executable)
                    {
                        internalTool.type = "dropdown";
                    }
                    else
                    {
                        internalTool.type = "split";
                    }                    
                }
                // Disabled when the server disabled the command, or when several rows are picked
                // and the command accepts only one item.
                if (disabledCommandIds.Contains(tool.CommandId))
                {
                    internalTool.disabled = true;
                }
                else if (!cmd.supportMultiItems & isMultiSelected)
                {
                    internalTool.disabled = true;
                }
            }
            // Child commands become menu entries under the same two disabling rules; child ids
            // missing from m_allCommands are skipped.
            var childCmdIds = tool.GetChildCommandIds();
            IList<InternalMenuItem> internalMenuItems = new List<InternalMenuItem>();
            foreach (var childId in childCmdIds)
            {
                if (m_allCommands.TryGetValue(childId.Guid, out var childCmd))
                {
                    var internalMenu = new InternalMenuItem(childCmd.name, childCmd.id.ToString());
                    if (disabledCommandIds.Contains(childId))
                    {
                        internalMenu.disabled = true;
                    }
                    else if (!childCmd.supportMultiItems & isMultiSelected)
                    {
                        internalMenu.disabled = true;
                    }
                    internalMenuItems.Add(internalMenu);
                }
            }
            internalTool.menu = internalMenuItems;
            return internalTool;
        }

        /// <summary>
        /// Asks the server about each tool and each of its children for the given items, and
        /// collects every command it reports as not enabled.
        /// </summary>
        internal IList<ExternalDataManagerCommandId> CreateDisabledCommandsList(
            IExternalDataManagerServer server,
            Document document,
            IList<ExternalDataManagerTool> tools,
            IList<ExternalDataManagerDataItemId> dataIds)
        {
            IList<ExternalDataManagerCommandId> disabledCmds = new List<ExternalDataManagerCommandId>();
            foreach(var tool in tools)
            {
                if (!server.IsCommandEnabled(document, tool.CommandId, dataIds))
                {
                    disabledCmds.Add(tool.CommandId);
                }
                // A tool may report no child list at all, so null is checked before iterating.
                if(tool.GetChildCommandIds() != null)
                {
                    foreach(var childCmdId in tool.GetChildCommandIds())
                    {
                        if (!server.IsCommandEnabled(document, childCmdId, dataIds))
                        {
                            disabledCmds.Add(childCmdId);
                        }
                    }
                }
            }
            return disabledCmds;
        }

        /// <summary>
        /// Built-in tools get their registered icon; anything else gets DEFAULT_16.
        /// </summary>
        private string GetIconForTool(Guid cmdId)
        {
            if ((AddCommandIds.BuiltInToolIcons as IDictionary<Guid, string>).TryGetValue(cmdId, out String icon))
            {
                return icon;
            }
            return @"DEFAULT_16";
        }

        /// <summary>
        /// Gets the external data manager servers and the corresponding id lists from rIds.
        /// </summary>
        /// <returns>A collection of servers to their pickable data Ids</returns>
        public Dictionary<Guid, IList<long>> getServerAndRows(IList<string> pickedRowIds)
        {
            // Groups resolved rows by server; for example, rows g1|A, g1|B and g2|C give g1 with
            // the ids of A and B, and g2 with the id of C. Rows that do not resolve are skipped.
            Dictionary<Guid, IList<long>> serverToDataIds = new Dictionary<Guid, IList<long>>();
            if (pickedRowIds == null)
            {
                return serverToDataIds;
            }
            foreach (var pickedRow in pickedRowIds)
            {
                (Guid serverId, string name) = ExtractServerIdAndName(pickedRow);
                if (GetIdFromServerNameToIdMap(serverId, name, out long id))
                {
                    if (serverToDataIds.ContainsKey(serverId))
                    {
                        serverToDataIds[serverId].Add(id);
                    }
                    else
                    {
                        IList<long> ids = new List<long>() { id };
                        serverToDataIds.Add(serverId, ids);
                    }
                }
            }
            return serverToDataIds;
        }

        /// <summary>
        /// Row ids must contain exactly one '|'. A missing or extra separator, including a '|'
        /// inside the key, gives Guid.Empty and an empty name, and an unparseable GUID part gives
        /// Guid.Empty with the name kept.
        /// </summary>
        private (Guid, string) ExtractServerIdAndName(string rowId)
        {
            string[] str = rowId.Split('|');
            if (str.Length == 2)
            {
                Guid serverId = Guid.Empty;
                Guid.TryParse(str[0], out serverId);
                return (serverId, str[1]);
            }
            return (Guid.Empty, String.Empty);
        }


        /// <summary>
        /// Reads the current map without taking its lock, and sets the id to -1 when either the
        /// server or the key is not found.
        /// </summary>
        public bool GetIdFromServerNameToIdMap(Guid serverId, string name, out long idValue)
        {
            if (m_serverNameToIdMap.TryGetValue(serverId, out var namesToId)
            && namesToId.TryGetValue(name, out idValue))
            {
                return true;
            }
            idValue = -1;
            return false;
        }
    }

}
