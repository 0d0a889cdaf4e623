/*
 * Presents the coordination model links of a Revit document in the external data manager dialog,
 * acting as a server of the built-in external data manager service. GetData turns each BIM360
 * external data type in the document into one dialog row, deriving its name, path, size, instance
 * count, version, status and path type from the type's stored properties. RegisterCommands and
 * GetContentTools define the commands and how they are grouped, IsCommandEnabled decides which
 * commands are active for the current selection, and OnCommand routes a click by command Guid to a
 * private handler. The m_document field is set by GetData and GetContentTools and read by
 * IsCommandEnabled, so one of them must run before commands are evaluated. Path type changes
 * rewrite the stored ServerId and PathType properties as a pair.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using ExternalServices = Autodesk.Revit.DB.ExternalService.ExternalServices;
using Autodesk.Revit.UI;
using Autodesk.CoordinationModelDB;
using Autodesk.Revit.ApplicationServices;
using System.Reflection;

namespace Autodesk.CoordinationModelUI
{
    /// <summary>
    /// Implements the link manager, data manager and external server interfaces, so the dialog both
    /// asks it for rows and sends it command clicks.
    /// </summary>
    public class CoordinationModelDataProvider : IManageLinkServerBase, IExternalDataManagerServer, IExternalServer
    {
        List<NavisworksLinkStatus> Links = new List<NavisworksLinkStatus>();
        /// <summary>
        /// Last document passed to GetData or GetContentTools; IsCommandEnabled looks up link types
        /// through this field rather than through its own document argument.
        /// </summary>
        private Document m_document;
        /// <summary>
        /// Server identity returned by GetServerId, under which this class is registered with the
        /// external data manager service.
        /// </summary>
        public static readonly Guid CoordinationModelServerID = new Guid("AA717425-BB1F-429A-B5D4-9414DA81CB8C");
        /// <summary>
        /// Command Guids compared by IsCommandEnabled and OnCommand; PlaceInstanceMain is the
        /// parent of the O2O and SO placement commands in GetContentTools.
        /// </summary>
        public static readonly Guid AddLocal = new Guid("bc9b72db-b5fa-400a-b885-160c1f47f2fe");
        public static readonly Guid AddCloud = new Guid("b67c0516-f160-4ae6-9bef-eab087d055df");
        public static readonly Guid PlaceInstanceMain = new Guid("43D36E69-E40A-4DE8-A9D3-A5FE7B050DAD");
        public static readonly Guid PlaceInstanceO2O = new Guid("6ABEFFCA-8AF9-4852-B6AF-33FCE3C3BDDA");
        public static readonly Guid PlaceInstanceSO = new Guid("F249BF63-F045-44B8-8D13-9E36C8699226");

        /// <summary>
        /// Invariant identifiers exchanged with the dialog for editable path types; these differ
        /// from the stored property values "Relative" and "Absolute" that ConvertPathType maps them
        /// from.
        /// </summary>
        public static readonly string PATHTYPE_RELATIVE = "RelativePathType";    //Do not translate
        public static readonly string PATHTYPE_ABSOLUTE = "AbsolutePathType";    //Do not translate

        /// <summary>
        /// Chosen in OnCommand from the placement command Guid; Main leaves the link type's initial
        /// transform as it is.
        /// </summary>
        private enum PlacementType
        {
            Main,
            OriginToOrigin,
            SharedOrigin
        }

        /// <summary>
        /// Get a name for the external server.
        /// </summary>
        /// <returns> Returns the name of the external server.</returns>
        public string GetName()
        {
            return "Coordination Model Provider";
        }

        /// <summary>
        /// Get a description for the external server.
        /// </summary>
        /// <returns> Returns the description of the external server.</returns>
        public string GetDescription()
        {
            return "Coordination Model Server";
        }

        /// <summary>
        /// Get a vendor ID for the external server.
        /// </summary>
        /// <returns> Returns the vendor id of the external server.</returns>
        public string GetVendorId()
        {
            return "JALRANIX";
        }

        /// <summary>
        /// Gets a server ID of the server.
        /// </summary>
        /// <returns> Returns a unique id of a server.</returns>
        public Guid GetServerId()
        {
            return CoordinationModelServerID;
        }

        /// <summary>
        /// Get a external service ID for the external server.
        /// </summary>
        /// <returns> Returns the service id of the external server.</returns>
        public ExternalServiceId GetServiceId()
        {
            // Registering under the built-in external data manager service is what makes the
            // dialog call GetData, IsCommandEnabled and OnCommand on this class.
            return ExternalServices.BuiltInExternalServices.ExternalDataManagerService;
        }

        public string GetTitle()
        {
            return Properties.Resources.String_LinksManagementWindowTitle;
        }

        /// <summary>
        /// Registers all five custom commands; the placement commands share one command object,
        /// which is mutated and registered again for each variant.
        /// </summary>
        public static void RegisterCommands()
        {
            // The parent placement command is not executable because it only opens the flyout
            // holding the two placement variants.
            var placeInstanceCommand = new ExternalDataManagerCommand(new ExternalDataManagerCommandId(PlaceInstanceMain))
            {
                Executable = false,
                Name = Properties.Resources.String_PlaceInstanceCommand
            };
            ExternalDataManagerCommand.RegisterCommand(placeInstanceCommand);

            // Same object as above; only Id, Name and Executable are changed before the next
            // registration.
            placeInstanceCommand.Id = new ExternalDataManagerCommandId(PlaceInstanceO2O);
            placeInstanceCommand.Name = Properties.Resources.String_OriginToOriginPositioningText;
            placeInstanceCommand.Executable = true;
            ExternalDataManagerCommand.RegisterCommand(placeInstanceCommand);

            // Executable is still true from the origin-to-origin registration, so the
            // shared-origin command is executable as well.
            placeInstanceCommand.Id = new ExternalDataManagerCommandId(PlaceInstanceSO);
            placeInstanceCommand.Name = Properties.Resources.String_SharedPositioningText;
            ExternalDataManagerCommand.RegisterCommand(placeInstanceCommand);

            // The add commands keep the default Executable value because it is never set on them.
            var addLocalCommand = new ExternalDataManagerCommand(new ExternalDataManagerCommandId(AddLocal))
            {
                Name = Properties.Resources.String_AddLocal
            };
            ExternalDataManagerCommand.RegisterCommand(addLocalCommand);

            var addCloudCommand = new ExternalDataManagerCommand(new ExternalDataManagerCommandId(AddCloud))
            {
                Name = Properties.Resources.String_AddAutodeskDocs
            };
            ExternalDataManagerCommand.RegisterCommand(addCloudCommand);
        }

        /// <summary>
        /// Builds a new list on each call holding the local and cloud add commands, in that order.
        /// </summary>
        public IList<ExternalDataManagerCommandId> GetCommandsForAdd()
        {
            List<ExternalDataManagerCommandId> result =
            [
                new ExternalDataManagerCommandId(AddLocal),
                new ExternalDataManagerCommandId(AddCloud)
            ];

            return result;
        }

        /// <summary>
        /// It may be called multiple times during command UI construction phase, so it should not contain heavy logic
        /// </summary>
        public bool IsCommandEnabled(Document document, ExternalDataManagerCommandId commandId, IList<ExternalDataManagerDataItemId> dataIds)
        {
            // Without a document no command is enabled.
            if (document == null)
            {
                return false;
            }

            // The add commands are decided before any selection check, so they stay available with
            // nothing selected; cloud adding also depends on the application-wide cloud switch.
            if (commandId.Guid == AddCloud)
            {
                return !CoordinationModelUIApplication.GetDisableCloudFunctionality();
            }
            else if (commandId.Guid == AddLocal)
            {
                return true;
            }

            // Every other command needs at least one selected row.
            if (dataIds.Count == 0)
            {
                return false;
            }

            // Reload from, placement and Show act on a single link only, so a multiple selection
            // disables them, while Reload, Unload and Remove stay possible.
            if (dataIds.Count > 1)
            {
                if (commandId.Guid == ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.ReloadFrom.Guid ||
                    commandId.Guid == PlaceInstanceMain ||
                    commandId.Guid == PlaceInstanceO2O ||
                    commandId.Guid == PlaceInstanceSO ||
                    commandId.Guid == ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Show.Guid)
                {
                    return false;
                }
            }

            // Link types are read through m_document, the document last stored by GetData or
            // GetContentTools.
            IDictionary<ElementId, ExternalDataType> bim360linkEdts = ExternalDataTypeManager.GetExternalDataTypes(m_document, BIM360ExternalDataTypeServer.Id);
            bool hasLoadedLinks = false;

            // Selected ids that are not BIM360 link types are skipped; hasLoadedLinks becomes true
            // if any selected link reports Loaded.
            foreach (var item in dataIds)
            {
                var elemId = new ElementId(item.Id);
                if (bim360linkEdts.ContainsKey(elemId))
                {
                    ExternalDataTypeStatus status = BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer().GetStatus(m_document, elemId, bim360linkEdts[elemId]);
                    if (status == ExternalDataTypeStatus.Loaded)
                    {
                        hasLoadedLinks = true;
                    }

                    // For a single selection, Show needs a loaded link with at least one placed
                    // instance, and the placement commands need a loaded link; for example, one
                    // unloaded link gives false for both.
                    if (dataIds.Count == 1)
                    {
                        if (commandId.Guid == ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Show.Guid)
                        {
                            if (status != ExternalDataTypeStatus.Loaded)
                            {
                                return false;
                            }
                            List<ElementId> instances = ExternalDataTypeManager.GetInstancesOfExternalDataType(document, bim360linkEdts[elemId]).ToList();

                            return (instances != null && instances.Count > 0);
                        }
                        else if (commandId.Guid == PlaceInstanceMain ||
                                 commandId.Guid == PlaceInstanceO2O ||
                                 commandId.Guid == PlaceInstanceSO ||
                                 commandId.Guid == ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Show.Guid)
                        {
                            if (status != ExternalDataTypeStatus.Loaded)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            // Unload is enabled only when at least one selected link is loaded; selecting two
            // unloaded links returns false here.
            if (commandId.Guid == ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Unload.Guid)
            {
                return hasLoadedLinks;
            }
            else if (commandId.Guid == ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Reload.Guid ||
                    commandId.Guid == ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Remove.Guid ||
                    commandId.Guid == ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.ReloadFrom.Guid)
            {
                return true;                                
            }

            // Any command not rejected above, including Reload and Remove, is enabled.
            return true;
        }

        public IList<ExternalDataManagerDataItem> GetData(Document document)
        {
            // Stored so that IsCommandEnabled can later look up link types for the rows built
            // here.
            m_document = document;
            List<ExternalDataManagerDataItem> dataItems = new List<ExternalDataManagerDataItem>();

            // Names already emitted; the first link type with a given name becomes a row and later
            // ones with the same name are dropped with a debug warning.
            HashSet<string> processedList = new HashSet<string>();
            IDictionary<ElementId, ExternalDataType> link_types = ExternalDataTypeManager.GetExternalDataTypes(m_document, BIM360ExternalDataTypeServer.Id);
            foreach (var link_type in link_types)
            {
                // The row id carries the element id value of the link type, which the command
                // handlers turn back into an ElementId.
                ExternalDataManagerDataItemId itemId = new ExternalDataManagerDataItemId(link_type.Key.Value);
                ExternalDataManagerDataItem item = new ExternalDataManagerDataItem(itemId);

                var props = link_type.Value.GetPropertiesInformation();

                // Link types without a Name property produce no row at all.
                if (props.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.Name.ToString(), out string propValue))
                {
                    item.Name = propValue;

                    if (props.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.CentralModelName.ToString(), out propValue) &&
                        !string.IsNullOrEmpty(propValue))
                    {
                        // A central model name extends the display name as
                        // Name:ProjectName/CentralModelName, for example "Site:ProjA/Central";
                        // ProjectName is read with the indexer rather than TryGetValue.
                        item.Name += ":" + props[BIM360ExternalDataTypeServer.LinkProperties.ProjectName.ToString()] + "/" + propValue;
                    }

                    if (props.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.ServerId.ToString(), out propValue))
                    {
                        // The ServerId property serves as the row's path; for cloud links it
                        // receives a prefix further down.
                        item.Path = propValue;
                    }

                    // The stored size ends in the localized megabyte unit; the unit length plus
                    // one separator character is cut off and the remainder is parsed as megabytes.
                    if (props.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.FileSize.ToString(), out propValue) &&
                        !string.IsNullOrEmpty(propValue) && propValue.Length > Properties.Resources.String_Megabytes.Length)
                    {
                        // If the unit text were "MB", the value "12.5 MB" (7 characters) is cut to
                        // its first 7 - 1 - 2 = 4 characters, "12.5", giving 12.5 * 1048576 =
                        // 13107200 bytes.
                        var strFileSizes = propValue.Substring(0, propValue.Length - 1 - Properties.Resources.String_Megabytes.Length);
                        // If parsing fails, Size is left unset.
                        if (double.TryParse(strFileSizes, out var sizeInMB))
                        {
                            item.Size = (int)(sizeInMB * (1024 * 1024));
                        }
                    }

                    // Count is the number of placed instances of this link type in the document.
                    item.Count = ExternalDataTypeManager.GetInstancesOfExternalDataType(document, link_type.Value).ToList().Count;

                    if (props.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.CentralModelVersion.ToString(), out propValue))
                    {
                        item.Version = propValue;
                    }

                    // Status is taken from the BIM360 server and mapped onto the dialog's linked
                    // file status values.
                    var linkStatus = BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer().GetStatus(m_document, link_type.Key, link_type.Value);
                    item.Status = ConvertToLinkedFileStatus(linkStatus);

                    string pathTypeValue;
                    // Without a stored PathType, a valid Docs link is treated as "Cloud";
                    // otherwise a debug warning is posted and pathTypeValue stays null, which
                    // makes the link non-editable and its path type text empty.
                    if (!props.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.PathType.ToString(), out pathTypeValue))
                    {
                        if (!Utilities.IsValidAutodeskDocsLink(link_type.Value))
                        {
                            Application.PostInHouseDbgWarn("The model is missing the path type property.", "Alex Example", "June 2022");
                        }
                        else
                        {
                            pathTypeValue = "Cloud";
                        }
                    }
                    
                    // Cloud paths are shown with a Docs scheme prefix; an empty or blank path is
                    // left as it is.
                    if (pathTypeValue == "Cloud" && !string.IsNullOrWhiteSpace(item.Path))
                    {
                        item.Path = "Autodesk Docs://" + item.Path;
                    }

                    // Editability is decided first because ConvertPathType returns a different
                    // string for editable and non-editable path types.
                    var isEditable = GetPathTypeEditable(pathTypeValue, link_type.Value, document);
                    item.PathType = ConvertPathType(pathTypeValue, isEditable);

                    if (!processedList.Contains(item.Name))
                    {
                        processedList.Add(item.Name);
                        dataItems.Add(item);
                    }
                    else
                    {
                        Application.PostInHouseDbgWarn("Duplicate coordination model names.", "Sam Sample", "3/4/2025");
                    }
                }
            }

            return dataItems;
        }

        /// <summary>
        /// Cloud paths are never editable and relative paths always are; an absolute path is
        /// editable only when the link source and the saved document share a path root, for example
        /// both under "C:\". An empty DataSource, an unsaved document with an empty PathName, or an
        /// unknown or null path type gives false.
        /// </summary>
        private static bool GetPathTypeEditable(string pathType, ExternalDataType edt, Document document)
        {
            if (pathType == "Cloud")
            {
                return false;
            }
            else if (pathType == "Relative")
            {
                return true;
            }
            else if (pathType == "Absolute")
            {
                if (!string.IsNullOrEmpty(edt?.DataSource))
                {
                    if (!string.IsNullOrEmpty(document.PathName))
                    {
                        var inFold = System.IO.Path.GetPathRoot(edt?.DataSource);
                        var cpFold = System.IO.Path.GetPathRoot(document.PathName);
                        
                        return inFold == cpFold;
                    }
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Editable absolute and relative types map to the invariant PATHTYPE identifiers,
        /// non-editable ones to localized display text, cloud always to localized text, and
        /// anything else, null included, to an empty string.
        /// </summary>
        private static string ConvertPathType(string strPropValue, bool isEditable)
        {
            string strValue = "";

            switch (strPropValue)
            {
                case "Absolute":
                    strValue = isEditable ? PATHTYPE_ABSOLUTE : Autodesk.CoordinationModelUI.Properties.Resources.String_AbsolutePathTypeText;
                    break;

                case "Relative":
                    strValue = isEditable ? PATHTYPE_RELATIVE : Autodesk.CoordinationModelUI.Properties.Resources.String_RelativePathTypeText;
                    break;

                case "Cloud":
                    strValue = Autodesk.CoordinationModelUI.Properties.Resources.String_Cloud;
                    break;
            }

            return strValue;
        }

        /// <summary>
        /// Convert ExternalDataTypeStatus to LinkedFileStatus.
        /// </summary>
        /// <param name="edTypeStatus"> The status value of the external data. </param>
        /// <returns> The corresponding linked file status value. </returns>
        private static LinkedFileStatus ConvertToLinkedFileStatus(ExternalDataTypeStatus edTypeStatus)
        {
            // Problem maps to OpenErrOther, and None or any status not listed maps to Undefined.
            LinkedFileStatus status = LinkedFileStatus.Undefined;
            switch (edTypeStatus)
            {
                case ExternalDataTypeStatus.Loaded:
                    status = LinkedFileStatus.LoadedSuccessfully;
                    break;
                case ExternalDataTypeStatus.Unloaded:
                    status = LinkedFileStatus.Unloaded;
                    break;
                case ExternalDataTypeStatus.Missing:
                    status = LinkedFileStatus.Missing;
                    break;
                case ExternalDataTypeStatus.Problem:
                    status = LinkedFileStatus.OpenErrOther;
                    break;
                case ExternalDataTypeStatus.None:
                default:
                    status = LinkedFileStatus.Undefined;
                    break;
            }

            return status;
        }

        /// <summary>
        /// Called when a button in the tool bar or the context is clicked or else when a button of the flyout item is selected.
        /// </summary>
        /// <param name="document"> The current document </param>
        /// <param name="commandId"> The command id of the command. </param>
        /// <param name="dataIds"> The list of data ids of the already selected links. </param>
        public void OnCommand(Document document, ExternalDataManagerCommandId commandId, IList<ExternalDataManagerDataItemId> dataIds)
        {
            // Clicks without a document are ignored, as are command ids not matched below.
            if (document == null)
            {
                return;
            }

            if (commandId.Guid == AddCloud)
            {
                OnAddCloudCommand(document);
            }
            else if (commandId.Guid == AddLocal)
            {
                OnAddLocalCommand(document);
            }
            else if (commandId.Guid == ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Reload.Guid)
            {
                OnReloadCommand(document, dataIds);
            }
            else if (commandId.Guid == ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.ReloadFrom.Guid)
            {
                OnReloadFromCommand(document, dataIds);
            }
            else if (commandId.Guid == ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Unload.Guid)
            {
                OnUnloadCommand(document, dataIds);
            }
            else if (commandId.Guid == ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Remove.Guid)
            {
                OnRemoveCommand(document, dataIds);
            }
            else if (commandId.Guid == PlaceInstanceMain)
            {
                OnPlaceInstanceCommand(document, dataIds, PlacementType.Main);
            }
            else if (commandId.Guid == PlaceInstanceO2O)
            {
                OnPlaceInstanceCommand(document, dataIds, PlacementType.OriginToOrigin);
            }
            else if (commandId.Guid == PlaceInstanceSO)
            {
                OnPlaceInstanceCommand(document, dataIds, PlacementType.SharedOrigin);
            }
            else if (commandId.Guid == ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Show.Guid)
            {
                OnShowCommand(document, dataIds);
            }
        }

        /// <summary>
        /// Called when a button in all tool bars and context menus is clicked.
        /// </summary>
        /// <param name="document"> The current document </param>
        /// <param name="dataId"> The data id of the selected link. </param>
        /// <param name="newPathType"> The new path type needs to be set. </param>
        public void OnPathTypeChanged(Document document, ExternalDataManagerDataItemId dataId, string newPathType)
        {
            // Wraps the single id in a list so that one path handles both single and multiple
            // selections.
            var ids = new List<ExternalDataManagerDataItemId>();
            ids.Add(dataId);
            OnPathTypesChanged(document, ids, newPathType);
        }

        public void OnPathTypesChanged(Document document, IList<ExternalDataManagerDataItemId> dataIds, string newPathType)
        {
            // Only ids that match BIM360 link types are processed; the rest are skipped.
            IDictionary<ElementId, ExternalDataType> bim360LinkEdts = ExternalDataTypeManager.GetExternalDataTypes(document, BIM360ExternalDataTypeServer.Id);
            foreach (var dataId in dataIds)
            {
                var elemId = new ElementId(dataId.Id);
                if (bim360LinkEdts.TryGetValue(elemId, out var edt))
                {
                    // Converting with isEditable set to true yields the invariant identifiers, so
                    // the stored value can be compared with the identifier the dialog sends.
                    string currentPathTypeValue = ConvertPathType(edt.GetProperty(BIM360ExternalDataTypeServer.LinkProperties.PathType.ToString()), true);
                    if (newPathType != currentPathTypeValue)
                    {
                        // The relative path is stored only if the computed result is no longer
                        // rooted; otherwise ServerId and PathType are left unchanged.
                        if (newPathType == PATHTYPE_RELATIVE)
                        {
                            // Try to create a relative path now.
                            var tpath = PathUtilities.MakeRelativePathToDocument(document, edt.GetProperty(BIM360ExternalDataTypeServer.LinkProperties.ServerId.ToString()));
                            if (!System.IO.Path.IsPathRooted(tpath))
                            {
                                edt.SetProperty(BIM360ExternalDataTypeServer.LinkProperties.ServerId.ToString(), tpath);
                                edt.SetProperty(BIM360ExternalDataTypeServer.LinkProperties.PathType.ToString(), "Relative");
                            }
                        }
                        else if (newPathType == PATHTYPE_ABSOLUTE)
                        {
                            // The absolute path is stored only if the computed result is rooted,
                            // with PathType set to "Absolute" alongside it.
                            var apath = PathUtilities.MakeAbsolutePathFromDocument(document, edt.GetProperty(BIM360ExternalDataTypeServer.LinkProperties.ServerId.ToString()));
                            if (System.IO.Path.IsPathRooted(apath))
                            {
                                edt.SetProperty(BIM360ExternalDataTypeServer.LinkProperties.ServerId.ToString(), apath);
                                edt.SetProperty(BIM360ExternalDataTypeServer.LinkProperties.PathType.ToString(), "Absolute");
                            }
                        }
                        // Runs whenever the requested type differs from the current one, even if
                        // neither branch changed a property.
                        ExternalDataTypeManager.UpdateExternalDataTypeForLink(document, elemId, edt);
                    }
                }
            }
        }        

        /// <summary>
        /// No preview image is supplied: a zero pointer here and a null file path below.
        /// </summary>
        public IntPtr GetPreviewImage(Document document, ExternalDataManagerDataItemId dataId)
        {
            return IntPtr.Zero;
        }

        public string GetPreviewImageFile(Document document, ExternalDataManagerDataItemId dataId)
        {
            return null;
        }

        /// <summary>
        /// Returns the content tools available with in External data manager dialog content pane.
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        public IList<ExternalDataManagerTool> GetContentTools(Document document)
        {
            // Stored so that IsCommandEnabled can use the same document.
            m_document = document;
            // Reload is a tool with Reload from as its child command, mirroring how placement
            // below groups its two variants under the non-executable main placement command.
            var reloadContentTool = new ExternalDataManagerTool(ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Reload);
            IList<ExternalDataManagerCommandId> childCmds = new List<ExternalDataManagerCommandId>
            {
                ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.ReloadFrom
            };

            reloadContentTool.SetChildCommandIds(childCmds);

            var unloadContentTool = new ExternalDataManagerTool(ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Unload);
            var removeContentTool = new ExternalDataManagerTool(ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Remove);

            var PlaceInstanceContentTool = new ExternalDataManagerTool(new ExternalDataManagerCommandId(PlaceInstanceMain));
            IList<ExternalDataManagerCommandId> placeInstanceChildCmds = new List<ExternalDataManagerCommandId>
            {
                new ExternalDataManagerCommandId(PlaceInstanceO2O),
                new ExternalDataManagerCommandId(PlaceInstanceSO)
            };
            PlaceInstanceContentTool.SetChildCommandIds(placeInstanceChildCmds);

            var showContentTool = new ExternalDataManagerTool(ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Show);

            // The tools are returned in toolbar order: reload, unload, remove, place instance,
            // show.
            return new List<ExternalDataManagerTool>()
            {
                reloadContentTool,
                unloadContentTool,
                removeContentTool,
                PlaceInstanceContentTool,
                showContentTool
            };
        }

        /// <summary>
        /// Family documents get no coordination model data from this server.
        /// </summary>
        public bool IsEnabledInFamilyDocuments() { return false; }

        /// <summary>
        /// Both add handlers pass the same Guid; the final flag is false for the cloud source and
        /// true for the local source.
        /// </summary>
        private void OnAddCloudCommand(Document document)
        {
            ExternalDataTypeManager.OnAddLink_Click(document, new Guid("4ba88162-e72e-4901-b446-1e25081ad74a"), false);
        }

        private void OnAddLocalCommand(Document document)
        {
            ExternalDataTypeManager.OnAddLink_Click(document, new Guid("4ba88162-e72e-4901-b446-1e25081ad74a"), true);
        }

        /// <summary>
        /// Each selected link is reloaded first; for BIM360 link types a cloud link with an invalid
        /// login then shows the authentication error dialog, and a graphical update is requested
        /// for that link.
        /// </summary>
        private void OnReloadCommand(Document document, IList<ExternalDataManagerDataItemId> dataIds)
        {
            IDictionary<ElementId, ExternalDataType> bim360linkEdts = ExternalDataTypeManager.GetExternalDataTypes(document, BIM360ExternalDataTypeServer.Id);
            foreach (var item in dataIds)
            {
                var linkId = new ElementId(item.Id);
                ExternalDataTypeManager.ReloadLink(document, linkId, false);

                if (bim360linkEdts.ContainsKey(linkId))
                {
                    ExternalDataType edt = bim360linkEdts[linkId];
                    string pathType = edt.GetProperty(BIM360ExternalDataTypeServer.LinkProperties.PathType.ToString());

                    if (pathType == "Cloud" && !Authenticator.IsLoginValid())
                    {
                        CoordinationModelUIApplication.ShowAuthenticationErrorDialog();
                    }

                    var elemIds = new SortedSet<ElementId> { linkId };
                    LightboxClientManager.GetInstance().RequestGraphicalUpdateForElements(document, elemIds);
                }
            }
        }

        /// <summary>
        /// Same as Reload except that the reload flag is true, and no login check or graphical
        /// update follows.
        /// </summary>
        private void OnReloadFromCommand(Document document, IList<ExternalDataManagerDataItemId> dataIds)
        {
            foreach (var item in dataIds)
            {
                var linkId = new ElementId(item.Id);
                ExternalDataTypeManager.ReloadLink(document, linkId, true);
            }
        }

        /// <summary>
        /// Each selected id is passed to UnloadLink as is.
        /// </summary>
        private void OnUnloadCommand(Document document, IList<ExternalDataManagerDataItemId> dataIds)
        {
            foreach (var item in dataIds)
            {
                var linkId = new ElementId(item.Id);
                ExternalDataTypeManager.UnloadLink(document, linkId);
            }
        }

        /// <summary>
        /// Each selected id has its link type removed from the document.
        /// </summary>
        private void OnRemoveCommand(Document document, IList<ExternalDataManagerDataItemId> dataIds)
        {
            foreach (var item in dataIds)
            {
                var linkId = new ElementId(item.Id);
                ExternalDataTypeManager.RemoveLinkType(document, linkId);
            }
        }

        /// <summary>
        /// Sets the initial transform by placement type before adding an instance: identity for
        /// origin to origin, the project position transform for shared origin, and no change for
        /// Main. Ids that are not BIM360 link types are skipped.
        /// </summary>
        private void OnPlaceInstanceCommand(Document document, IList<ExternalDataManagerDataItemId> dataIds, PlacementType placementType)
        {
            IDictionary<ElementId, ExternalDataType> link_types = ExternalDataTypeManager.GetExternalDataTypes(document, BIM360ExternalDataTypeServer.Id);
            foreach (var item in dataIds)
            {
                var elmId = new ElementId(item.Id);
                if (link_types.ContainsKey(elmId))
                {
                    ExternalDataType link_type = link_types[elmId];
                    switch (placementType)
                    {
                        case PlacementType.OriginToOrigin:
                            link_type.SetInitialTransform(Transform.Identity);
                            break;
                        case PlacementType.SharedOrigin:
                            Transform xform = BIM360ExternalDataTypeServer.GetProjectPositionTransform(document);
                            link_type.SetInitialTransform(xform);
                            break;
                    }
                    ExternalDataTypeManager.AddLink(document, link_type);
                }
            }
        }

        /// <summary>
        /// Collects the placed instances of every selected link type into one set, so instances
        /// shared between types appear once; ids without a type or without results add nothing, and
        /// ShowElements is called even when the set is empty.
        /// </summary>
        private void OnShowCommand(Document document, IList<ExternalDataManagerDataItemId> dataIds)
        {
            HashSet<ElementId> instances = new HashSet<ElementId>();
            foreach (var item in dataIds)
            {
                var id = new ElementId(item.Id);
                var type = ExternalDataTypeManager.GetExternalDataType(document, id);
                if (type != null)
                {
                    var results = ExternalDataTypeManager.GetInstancesOfExternalDataType(document, type);
                    if (results != null)
                    {
                        instances = instances.Union(results).ToHashSet();
                    }
                }
            }
            CoordinationModelUIApplication.ShowElements(document, instances);
        }
    }
}
