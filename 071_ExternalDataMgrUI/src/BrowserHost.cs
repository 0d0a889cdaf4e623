/*
 * Answers calls from a browser page and runs Revit external-event work for the external data
 * manager UI. The COM-visible abstract BrowserHost gives default answers to script calls: JSON
 * strings for schemas and data, empty lists, no-op handlers, style flags, language and theme.
 * Three IExternalEventWorker classes do the work that touches the document when Revit runs them.
 * CommandHandlerWorker runs a server command on selected rows. ContentToolsUpdateWorker and
 * ContextMenuUpdateWorker fill a tool list that callers read with GetContentTools after Execute.
 * All three reach shared state through ExternalDataMgrBrowserHost.Instance and stop early, or skip
 * the server call, when it is null.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using AddInJournalClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.UI.Windows;
using UserInterfaceUtility.Framework.Locale;
using UserInterfaceUtility.Framework.APIHandlers;



namespace ExternalDataMgrUI
{
    /// <summary>
    /// Flags sent to the page by getCustomizeStyle; Newtonsoft writes the public fields under their
    /// declared lowercase names.
    /// </summary>
    public struct CustomizeStyle
    {
        public bool enableSnowmanButton;
        public bool enableCellDividerLine;
        public bool enableTypeFilter;
        public bool enableColumnSetting;
        public bool enableSidePanel;
        /// <summary>
        /// Determines whether the persistent error notification toast is enabled or not. This toast 
        /// is shown when the HandleUiEventResult function sets the returned UiEventResult object 
        /// error related property to not None value.
        /// </summary>
        public bool enableErrorNotification;

        /// <summary>
        /// Runs for new CustomizeStyle(), which gives all flags false except
        /// enableErrorNotification; default(CustomizeStyle) or an array element skips this
        /// constructor and leaves that flag false too.
        /// </summary>
        public CustomizeStyle()
        {
            enableSnowmanButton = false;
            enableCellDividerLine = false;
            enableTypeFilter = false;
            enableColumnSetting = false;
            enableSidePanel = false;
            enableErrorNotification = true;
        }
    }


    /// <summary>
    /// ComVisible(true) lets the script host reach the public methods through COM;
    /// ClassInterfaceType.None stops a class interface from being generated.
    /// </summary>
    [
        ClassInterface(ClassInterfaceType.None),
        ComVisible(true)
    ]
    public abstract class BrowserHost
    {
        #region functions javascript call
        /// <summary>
        /// The default schema is a freshly built TableSchema serialized as JSON; derived hosts
        /// override these members to supply real content.
        /// </summary>
        public virtual string getSchema()
        {
            return JsonConvert.SerializeObject(new TableSchema());
        }

        public virtual string getData()
        {
            return "[]";
        }

        /// <summary>
        /// Unlike the list-returning defaults, which give "[]", the base details schema is an empty
        /// string.
        /// </summary>
        public virtual string getDetailsSchema(string rowsJson)
        {
            return "";
        }

        public virtual string getDetailsData(string rowsJson)
        {
            return "[]";
        }

        public virtual void onCommand(string cmdId, string rowsJson)
        {
        }

        public virtual void onValueChange(string rowId, string columnId, string newValue)
        {
        }

        public virtual void onValuesChange(string rowsJson, string columnId, string newValue)
        {
        }

        /// <summary>
        /// The base class returns string.Empty for every row, column and value it is given.
        /// </summary>
        public virtual string onValidateValue(string rowId, string columnId, string newValue)
        {
            return string.Empty;
        }

        public virtual string getContentToolsConfig(string rowsJson)
        {
            return "[]";
        }

        public virtual void dataChangeUpdateFinished()
        {
        }

        public virtual void selectionChangeUpdateFinished()
        {
        }

        public virtual string getContextMenuConfig(string rowId)
        {
            return "[]";
        }

        /// <summary>
        /// With the default constructor this serializes to an object whose six flags are false
        /// except "enableErrorNotification": true, and it keeps the field names as declared because
        /// no camel-case resolver is set here.
        /// </summary>
        public virtual string getCustomizeStyle()
        {
            CustomizeStyle webStyle = new CustomizeStyle();
            return JsonConvert.SerializeObject(webStyle);
        }

        public virtual void logJournalComment(string jsonString)
        {
        }

        public virtual bool getIsLT()
        {
            return false;
        }

        public virtual string getLanguage()
        {
            return "en";
        }

        /// <summary>
        /// Gets the current UI theme.
        /// </summary>
        /// <returns>current UITheme.</returns>
        public virtual int getCurrentTheme()
        {
            // The base class always reports Dark, converted to its integer enum value for the
            // script side.
            UITheme theme = UITheme.Dark;
            return (int)theme;
        }

        #endregion

        #region help function
        /// <summary>
        /// Serializes a list with camel-cased property names, so a property named RowId is written
        /// as "rowId".
        /// </summary>
        public string List2Json<T>(IList<T> data)
        {
            // new json serializer
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };

            // A null list and an empty list both give "[]" without calling the serializer; Count
            // is never negative, so "<= 0" only matches zero.
            if (data == null || data.Count <= 0)
            {
                return "[]";
            }

            return JsonConvert.SerializeObject(data, settings);
        }
        #endregion
    }







    #region Event Handling Function
    /// <summary>
    /// Defines the event handler for running a command of an external data server.
    /// </summary>
    class CommandHandlerWorker : IExternalEventWorker
    {
        private readonly Document m_document;
        private readonly IExternalDataManagerServer m_server;
        private readonly ExternalDataManagerCommandId m_cmdId;
        private readonly IList<ExternalDataManagerDataItemId> m_dataIds;

        /// <summary>
        /// Private so that instances come only through Create, which checks the arguments first.
        /// </summary>
        private CommandHandlerWorker(Autodesk.Revit.DB.Document doc, Guid serverId, Guid cmdId, IList<long> rowIds)
        {
            m_document = doc;
            // If the host instance is null or has no server for this id, m_server stays null and
            // Execute skips the command call.
            m_server = ExternalDataMgrBrowserHost.Instance?.GetServer(serverId);
            m_cmdId = new ExternalDataManagerCommandId(cmdId);
            // Each long row id becomes one data item id, in the same order; an empty list is
            // accepted.
            m_dataIds = (from id in rowIds select new ExternalDataManagerDataItemId(id)).ToList();
        }

        /// <summary>
        /// Returns null for an empty server id, an empty command id or a null row list, and also
        /// when the constructor throws, so callers have to check the result; doc is not checked.
        /// </summary>
        public static CommandHandlerWorker Create(Autodesk.Revit.DB.Document doc, Guid serverId, Guid cmdId, IList<long> rowIds)
        {
            try
            {
                if (serverId == Guid.Empty) { return null; }
                if (cmdId == Guid.Empty) { return null; }
                if (rowIds == null) { return null; }
                return new CommandHandlerWorker(doc, serverId, cmdId, rowIds);
            }
            catch (Exception)
            {
            }
            return null;
        }

        public void Execute(UIApplication uiApp)
        {
            // The journal text is built before the lambda runs; with no host instance the name
            // concatenates as null, giving "ExternalDataMgr command  executed".
            JournalWriter.WriteAsyncEvent("ExternalDataMgr command " + ExternalDataMgrBrowserHost.Instance?.GetCommandName(m_cmdId.Guid) + " executed",
            () =>
            {
                var host = ExternalDataMgrBrowserHost.Instance;
                if (host == null) { return; }
                // Set before the server call so the host can tell that changes are coming from a
                // running command.
                host.IsCommandRunning = true;
                try
                {
                    m_server?.OnCommand(m_document, m_cmdId, m_dataIds);

                    // For built-in save position command, call event handler manually so that UI will be updated
                    if (m_cmdId.Guid == new Guid("4FE882D9-62B5-463B-B810-708C8B0D9BD7") /* SavePosition */ ||
                            m_cmdId.Guid == ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Reload.Guid)
                    {
                        // Other commands leave IsDirty unchanged here.
                        host.IsDirty = true;
                    }
                }
                finally
                {
                    // Cleared even if OnCommand throws, so later document changes are not deferred.
                    host.IsCommandRunning = false;
                }
                // Reached only when OnCommand returns normally; an exception leaves the lambda
                // after the finally block and the views are not updated.
                ExternalDataManagerUtils.UpdateAllViews(m_document);
            }
            );
        }

        public string GetName()
        {
            return "CommandHandlerWorker";
        }
    }



    /// <summary>
    /// Builds the toolbar list: first the "Add" dropdown, then either a divider or the content
    /// tools of the single selected server. Each Execute appends to the same list, which
    /// GetContentTools returns; before Execute it is empty.
    /// </summary>
    class ContentToolsUpdateWorker : IExternalEventWorker
    {
        private readonly Autodesk.Revit.DB.Document m_document;
        private readonly string m_rowsJson;
        private readonly Dictionary<Guid, IExternalDataManagerServer> m_extServers;
        private readonly Dictionary<Guid, InternalCommand> m_allCommands;
        // The content tools collected by Execute.
        private IList<InternalContentTool> m_toolsDefault = new List<InternalContentTool>();

        public ContentToolsUpdateWorker(Autodesk.Revit.DB.Document doc, string rowsJson,
            Dictionary<Guid, IExternalDataManagerServer> extServers, Dictionary<Guid, InternalCommand> allCommands)
        {
            m_document = doc;
            m_rowsJson = rowsJson;
            m_extServers = extServers;
            m_allCommands = allCommands;
        }

        public IList<InternalContentTool> GetContentTools()
        {
            return m_toolsDefault;
        }

        public void Execute(UIApplication uiApp)
        {
            if (ExternalDataMgrBrowserHost.Instance == null)
            {
                return;
            }

            try
            {
                // rowsJson is a JSON array of row id strings; getServerAndRows groups them into a
                // map from server id to that server's row ids.
                IList<string> rowIds = JsonConvert.DeserializeObject<IList<string>>(m_rowsJson);
                var selectedServers = ExternalDataMgrBrowserHost.Instance.getServerAndRows(rowIds);

                // Create the "Add" dropdown tool using language string
                InternalContentTool tool = new InternalContentTool("dropdown", Properties.Resource.String_Tool_Add,
                    AddCommandIds.BuiltInToolIcons[ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Add.Guid],
                    ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Add.Guid.ToString());
                
                List<InternalMenuItem> commandList = new List<InternalMenuItem>();
                foreach (var item in m_extServers)
                {
                    var server = item.Value;
                    IList<ExternalDataManagerCommandId> addCommands = server.GetCommandsForAdd();
                    // Servers with no add commands add nothing to the menu.
                    if (addCommands.Count == 1)
                    {// Put the single "Add xxx" command directly above the tools list
                        var menuItem = new InternalMenuItem(server.GetTitle(), addCommands[0].Guid.ToString());
                        // Enablement of an add command is checked with an empty item list, not the
                        // current selection.
                        if (!server.IsCommandEnabled(m_document, addCommands[0], new List<ExternalDataManagerDataItemId>()))
                        {
                            menuItem.disabled = true;
                        }
                        commandList.Add(menuItem);
                    }
                    else if (addCommands.Count > 1)
                    {// Put a sub-dropwdown list of Add commands above the tools list.
                        // The parent item has an empty id and its disabled flag is never set, so
                        // it counts as enabled in the check below even when every sub-item is
                        // disabled.
                        InternalMenuItem serverTool = new InternalMenuItem(server.GetTitle(), "");
                        IList<InternalMenuItem> subMenu = new List<InternalMenuItem>();
                        foreach (var cmdId in addCommands)
                        {
                            InternalCommand internalCmd;
                            // Add commands missing from m_allCommands are left out of the submenu.
                            if (m_allCommands.TryGetValue(cmdId.Guid, out internalCmd))
                            {
                                var menuItem = new InternalMenuItem(internalCmd.name, internalCmd.id.ToString());
                                if (!server.IsCommandEnabled(m_document, cmdId, new List<ExternalDataManagerDataItemId>()))
                                {
                                    menuItem.disabled = true;
                                }
                                subMenu.Add(menuItem);
                            }
                        }
                        serverTool.menu = subMenu;
                        commandList.Add(serverTool);
                    }
                }

                // Set the content/sub tools list
                tool.menu = commandList;
                // An empty Add command list, or disable all added commands.
                tool.disabled = commandList.Count < 1 || !commandList.Exists(item => !item.disabled);

                m_toolsDefault.Add(tool);

                // If rows of more than one server are selected, only a divider is added;
                // if rows of one server are selected, that server's content tools are added.
                if (selectedServers.Count > 1)
                {
                    // With no server selected, neither branch runs and the list holds only the Add
                    // dropdown.
                    m_toolsDefault.Add(new InternalContentTool("divider", "", "", ""));
                }
                else if (selectedServers.Count == 1)
                {
                    var server = selectedServers.Keys.First();
                    var rowIdList = selectedServers[server];
                    // Looked up by indexer, so a server id missing from m_extServers throws
                    // KeyNotFoundException, which the catch below does not handle.
                    var extServer = m_extServers[server];

                    var addedTools = extServer.GetContentTools(m_document);
                    // Create an ExternalDataManagerDataItemId list from the selected rows.
                    var itemIds = (from id in rowIdList select new ExternalDataManagerDataItemId(id)).ToList();
                    // The disabled-command list is computed once for all tools against the
                    // selected items, then applied to each tool during conversion.
                    var disabledCmds = ExternalDataMgrBrowserHost.Instance.CreateDisabledCommandsList(extServer, m_document, 
                        addedTools, itemIds);
                    
                    // For example, three selected rows give true and one row gives false.
                    bool isMultiItems = rowIdList.Count > 1;
                    foreach (var t in addedTools)
                    {
                        // Adding each individual content tool
                        var newInTool = ExternalDataMgrBrowserHost.Instance.ConvertToInternalTool(t, disabledCmds, isMultiItems);
                        m_toolsDefault.Add(newInTool);
                    }
                }
            }
            catch (Autodesk.Revit.Exceptions.ApplicationException e)
            {
                // Only Revit application exceptions are caught and journaled; tools added before
                // the exception stay in the list.
                App.UIApp.Application.WriteJournalComment(e.Message, false);
            }
        }

        public string GetName()
        {
            return "ContentToolsUpdateWorker";
        }
    }

    /// <summary>
    /// Builds the tool list for a right-clicked row from that row's server; the result is read with
    /// GetContentTools after Execute.
    /// </summary>
    class ContextMenuUpdateWorker : IExternalEventWorker
    {
        private readonly Autodesk.Revit.DB.Document m_document;
        private readonly string m_rowString;
        private readonly Dictionary<Guid, IExternalDataManagerServer> m_extServers;
        // The context menu tools collected by Execute.
        private IList<InternalContentTool> m_toolsDefault = new List<InternalContentTool>();

        public ContextMenuUpdateWorker(Autodesk.Revit.DB.Document doc, string rowsJson,
            Dictionary<Guid, IExternalDataManagerServer> extServers)
        {
            m_document = doc;
            m_rowString = rowsJson;
            m_extServers = extServers;
        }

        public IList<InternalContentTool> GetContentTools()
        {
            return m_toolsDefault;
        }

        public void Execute(UIApplication uiApp)
        {
            if (ExternalDataMgrBrowserHost.Instance == null)
            {
                return;
            }

            try
            {
                // The row string has the form "serverGuid|handle"; any other number of parts, such
                // as "a|b|c", leaves the list empty.
                string[] ids = m_rowString.Split('|');
                if (ids.Length == 2)
                {
                    // new Guid throws FormatException on a malformed first part, and that
                    // exception is not caught here.
                    Guid serverId = new Guid(ids[0]);
                    string serverHandle = ids[1];
                    long id;
                    // When the handle has no numeric id in the host's map, no tools are added.
                    if (ExternalDataMgrBrowserHost.Instance.GetIdFromServerNameToIdMap(serverId, serverHandle, out id))
                    {
                        // Create the context tools list
                        IExternalDataManagerServer server = m_extServers[serverId];
                        var addedTools = server.GetContentTools(m_document);
                        // Create an ExternalDataManagerDataItemId list, which currently support single row only.
                        var itemIds = new List<ExternalDataManagerDataItemId>() { new ExternalDataManagerDataItemId(id) };
                        var disabledCmds = ExternalDataMgrBrowserHost.Instance.CreateDisabledCommandsList(server, m_document,
                            addedTools, itemIds);

                        foreach (var t in addedTools)
                        {
                            // Adding each individual content tool
                            var newInTool = ExternalDataMgrBrowserHost.Instance.ConvertToInternalTool(t, disabledCmds, false);
                            m_toolsDefault.Add(newInTool);
                        }
                    }
                }

            }
            catch (Autodesk.Revit.Exceptions.ApplicationException e)
            {
                // Same handling as the content tools worker: the message is journaled and any
                // tools already added are kept.
                App.UIApp.Application.WriteJournalComment(e.Message, false);
            }
        }

        public string GetName()
        {
            return "ContextMenuUpdateWorker";
        }
    }


    #endregion


}
