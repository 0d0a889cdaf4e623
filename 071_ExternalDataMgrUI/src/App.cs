using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Linq;


namespace ExternalDataMgrUI
{
    /// <summary>
    /// Entry point of the add-in: replaces the manage-links command with the browser dialog and
    /// keeps the browser in step with document and theme changes.
    /// </summary>
    public class App : Autodesk.Revit.UI.IExternalApplication
    {
        #region Data Members
        #region Public Member
        /// <summary>
        /// Set only when the manage-links command runs, so it stays null until the dialog is first
        /// opened; handlers that log through it assume that has happened.
        /// </summary>
        public static Autodesk.Revit.UI.UIApplication UIApp { get; protected set; }
        /// <summary>
        /// Set first thing in OnStartup; GetCurrentUsersAddinsDataFolderPath dereferences it
        /// without a check, so it must not be called before startup.
        /// </summary>
        public static Autodesk.Revit.UI.UIControlledApplication UIControlApp { get; private set; }
        public static string Language { get; protected set; }
        #endregion
        #endregion





        #region Public Function
        /// <summary>
        /// Retrieve the path of CurrentUsersAddinsDataFolder.
        /// </summary>
        /// <returns>The path of CurrentUsersAddinsDataFolder</returns>
        public static string GetCurrentUsersAddinsDataFolderPath()
        {
            return UIControlApp.ControlledApplication.CurrentUsersAddinsDataFolderPath;
        }

        /// <summary>
        /// Get active document
        /// </summary>
        /// <returns></returns>
        public static Autodesk.Revit.DB.Document GetActiveDocument()
        {
            // Returns null when no application has been captured yet or no document is active.
            return UIApp?.ActiveUIDocument?.Document;
        }
        #endregion




        #region override
        public Autodesk.Revit.UI.Result OnStartup(Autodesk.Revit.UI.UIControlledApplication uiApp)
        {
            UIControlApp = uiApp;

            // Everything below is skipped when the old dialog is enabled, so the old command stays
            // in place and no handlers are attached.
            if (!Autodesk.Revit.UI.ExternalDataManagerUtils.IsOldManageLinksDlgEnabled())
            {
                // Binding the built-in command id routes the existing ribbon command to this
                // add-in instead of the old dialog.
                AddInCommandBinding lookup = uiApp.CreateAddInCommandBinding(RevitCommandId.LookupCommandId("ID_LINKED_DWG"));
                lookup.Executed += new EventHandler<Autodesk.Revit.UI.Events.ExecutedEventArgs>(OnManageLinkExecute);
                lookup.CanExecute += new EventHandler<Autodesk.Revit.UI.Events.CanExecuteEventArgs>(CanManageLinkExecute);
                // The document and theme handlers are attached here and detached in OnShutdown
                // under the same condition, so attach and detach stay paired.
                uiApp.ControlledApplication.DocumentChanged += new EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs>(AppDocumentChanged);
                uiApp.ThemeChanged += new EventHandler<Autodesk.Revit.UI.Events.ThemeChangedEventArgs>(ThemeChanged);
                // Language is only set when the browser replaces the old dialog; otherwise it
                // stays null.
                Language = UserInterfaceUtility.Framework.Locale.LocaleHelper.convertLanguage(uiApp.ControlledApplication.Language.ToString());
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        #endregion




        #region override
        public Autodesk.Revit.UI.Result OnShutdown(Autodesk.Revit.UI.UIControlledApplication uiApp)
        {
            // Must test the same condition as OnStartup, or it would detach handlers that were
            // never attached.
            if (!Autodesk.Revit.UI.ExternalDataManagerUtils.IsOldManageLinksDlgEnabled())
            {
                // Removing a freshly created delegate still works because delegates for the same
                // method and target compare equal.
                uiApp.ControlledApplication.DocumentChanged -= new EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs>(AppDocumentChanged);
                uiApp.ThemeChanged -= new EventHandler<Autodesk.Revit.UI.Events.ThemeChangedEventArgs>(ThemeChanged);
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        #endregion

        /// <summary>
        /// Trigger Update event after document changes
        /// </summary>
        public void AppDocumentChanged(object sender, Autodesk.Revit.DB.Events.DocumentChangedEventArgs args)
        {
            try
            {
                // Nothing to refresh when the browser is not open.
                if (ExternalDataMgrBrowserHost.Instance != null)
                {
                    // A refresh during a running command is deferred by marking the host dirty
                    // instead of raising the update right away.
                    if (ExternalDataMgrBrowserHost.Instance.IsCommandRunning)
                    {
                        // If it is executing one command and the document is changed at the same time, post it later.
                        ExternalDataMgrBrowserHost.Instance.IsDirty = true;
                    }
                    else
                    {
                        ExternalDataMgrBrowserHost.Instance.RaiseUpdateDataEvent();
                    }
                }
            }
            catch (Autodesk.Revit.Exceptions.ApplicationException e)
            {
                // UIApp is null if the command was never run, so this logging line relies on the
                // browser having been opened through OnManageLinkExecute.
                UIApp.Application.WriteJournalComment("Failed to post event in DocumentChanged: " + e.Message, false);
            }
        }

        /// <summary>
        /// Trigger Update event after theme changed
        /// </summary>
        public void ThemeChanged(object sender, Autodesk.Revit.UI.Events.ThemeChangedEventArgs args)
        {
            try
            {
                UITheme activeTheme = UIThemeManager.CurrentTheme;
                // The theme is passed to the browser as a two-element array: an event name, then
                // the new theme.
                ExternalDataMgrBrowserHost.Instance?.HandleEvent(new object[] { "ThemeChanged", activeTheme });
            }
            catch (Autodesk.Revit.Exceptions.ApplicationException e)
            {
                UIApp.Application.WriteJournalComment("Failed to get CurrentTheme in ThemeChanged: " + e.Message, false);
            }
        }

        #region Private Function
		private void CanManageLinkExecute(object sender, Autodesk.Revit.UI.Events.CanExecuteEventArgs e)
		{
            UIApplication app = sender as UIApplication;
            if (app == null)
            {
                throw new System.Exception("Invalid UIApplication.");
            }
            Autodesk.Revit.DB.Document doc = app.ActiveUIDocument?.Document;
            // Disabled when there is no active document, when the document is read-only, or when
            // link commands are turned off for it.
            e.CanExecute = doc != null && !doc.IsReadOnly && !ExternalDataManagerUtils.IsLinkCommandDisabledInDocument(doc);
        }
        

        private void OnManageLinkExecute(object sender, Autodesk.Revit.UI.Events.ExecutedEventArgs e)
        {
            UIApplication app = sender as UIApplication;
            if (app == null)
            {
                throw new System.Exception("Invalid UIApplication.");
            }
            // The selection is read before the dialog opens so the browser can pre-select those
            // elements; it is null when no document is active.
            List<ElementId> ids = app.ActiveUIDocument?.Selection.GetElementIds()?.ToList<ElementId>();
            // Captures the application on each run so that static helpers and the event handlers
            // can reach it.
            UIApp = app;
            Autodesk.Revit.DB.Document doc = app.ActiveUIDocument?.Document;
            if (doc != null)
            {
                // Runs before the dialog is shown so any editing still in progress is completed
                // first.
                ExternalDataManagerUtils.CompleteDocEditing(doc);
            }
            ManageLinkDlg.ShowDialog(app, ids);
        }
        #endregion

        /// <summary>
        /// Returns true only when the key for debugMode in section ExternalDataMgr of a debug.ini
        /// file is exactly "1"; any other value or a missing file gives false.
        /// </summary>
        public static bool IsDebugModeEnabled(string debugMode)
        {
            // If UIControlledApplication doesn't exist, enable a debug mode doesn't make sense.
            if (UIControlApp == null)
            {
                return false;
            }

            // The location of the project is same as the recording file.
            string projectFolder = Path.GetDirectoryName(UIControlApp.ControlledApplication.RecordingJournalFilename);
            // First looks for debug.ini next to the journal being recorded.
            string debugFilePathName = Path.Combine(projectFolder, "debug.ini");
            // If it doesn't exist, try to find it in the current directory.
            if (!File.Exists(debugFilePathName))
            {
                string currentDir = System.Environment.CurrentDirectory;
                // Falls back to the process working directory when the journal folder has no
                // debug.ini.
                debugFilePathName = Path.Combine(currentDir, "debug.ini");
                if (!File.Exists(debugFilePathName))
                {
                    return false;
                }
            }

            // Retrieve the flag for a debug mode.
            const int bufferSize = 255;
            StringBuilder debugKey = new StringBuilder(bufferSize);
            // Reads at most 255 characters; the empty default means a missing key compares unequal
            // to "1".
            GetPrivateProfileString("ExternalDataMgr", debugMode, "", debugKey, bufferSize, debugFilePathName);
            // Only if the mode is set to 1 in the debug file, it will return true.
            return debugKey.ToString() == "1";
        }



        #region WIN 32 API Support
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        #endregion
    }


    /// <summary>
    /// Table layout sent to the browser: a schema id plus the column list.
    /// </summary>
    public struct TableSchema
    {
        // Supported columns in the table
        public string schemaId;
        public IList<ColumnDefinition> columnsDefinition;

        public TableSchema(string schemaIdValue, IList<ColumnDefinition> columnsDefinitionValue)
        {
            schemaId = schemaIdValue;
            columnsDefinition = columnsDefinitionValue;
        }
    }

    /// <summary>
    /// Layout of one details section, holding the items together with their control type.
    /// </summary>
    public struct DetailSchema<T>
    {
        // Schema for details sections
        public string detailsSchemaId;
        public DetailContolType controlType;
        public IList<T> itemsDefinition;

        public DetailSchema(string detailsSchemaIdValue, DetailContolType controlTypeValue, IList<T> itemsDefinitionValue)
        {
            detailsSchemaId = detailsSchemaIdValue;
            controlType = controlTypeValue;
            itemsDefinition = itemsDefinitionValue;
        }
    }

    public struct ColumnDefinition
    {
        // Supported columns in the table
        public string field; // The value of "field" is the unique key of column
        public string headerName; // Readonly, display name for grid column header
        public int width; // Optional, initial width of the column
        public int maxWidth; // Optional, max width of column
        public int minWidth; // Optional, min width of column
        public bool sortable; // Optional, enable sort for current column, default is false
        public bool enableTooltip; // Optional, if set to true, a tooltip will be shown on hover over corresponding table cell, default is false
        public string textAlign; // Optional, text alignment for values in table cells, default is "left", available for table cells only (not for headers), available values: "left", "right", center"
        public bool isEditor; // Optional, enable editing for current column, default is false
        public BrowserDataType dataType; // Optional, used for validation and/or type conversion, default is BrowserDataType.String
        public IList<IList<System.Collections.Generic.KeyValuePair<string, string>>> choiceList; // Optional, list of available values for current column (required for BrowserDataType.Enum)
        public string invalidValue; // Optional, value that is treated as invalid (for visual indication in browser)

        /// <summary>
        /// Defaults: width 100, minWidth 50, no upper limit on width, left-aligned, not sortable,
        /// not editable, String type and no choices.
        /// </summary>
        public ColumnDefinition(string fieldValue, string headerValue)
        {
            field = fieldValue;
            headerName = headerValue;
            width = 100;
            maxWidth = int.MaxValue;
            minWidth = 50;
            sortable = false;
            enableTooltip = false;
            textAlign = "left";
            isEditor = false;
            dataType = BrowserDataType.String;
            choiceList = null;
            invalidValue = "";
        }
    }

    public struct RowDefinition
    {
        // Supported rows in the details section
        public string field;
        public string headerName;
        public bool isEditor;
        public bool enableTooltip;
        public BrowserDataType dataType; // Optional, used for validation and/or type conversion, default is BrowserDataType.String
        public IList<IList<System.Collections.Generic.KeyValuePair<string, string>>> choiceList;    // Optional, list of available values for current column (required for BrowserDataType.Enum)
        public string invalidValue; // Optional, value that is treated as invalid (for visual indication in browser)
        /// <summary>
        /// Same defaults as ColumnDefinition apart from the width settings, which rows do not have.
        /// </summary>
        public RowDefinition(string fieldValue, string headerValue)
        {
            field = fieldValue;
            headerName = headerValue;
            enableTooltip = false;
            isEditor = false;
            dataType = BrowserDataType.String;
            invalidValue = "";
            choiceList = null;
        }
    }



    /// <summary>
    /// Payload for one server in the browser; preSelect defaults to an empty string when not given.
    /// </summary>
    public struct ServerDataInfo
    {
        public Guid serverId;
        public string serverName;

        public string data;
        public string preSelect;

        public ServerDataInfo(Guid serverIdValue, string serverNameValue, string dataValue, string preSelectValue)
        {
            serverId = serverIdValue;
            serverName = serverNameValue;
            data = dataValue;
            preSelect = preSelectValue;
        }

        public ServerDataInfo(Guid serverIdValue, string serverNameValue, string dataValue)
            : this(serverIdValue, serverNameValue, dataValue, "")
        {
        }

    }

    public struct InternalMenuItem
    {
        public string text;
        public string command;
        public bool disabled;
        /// <summary>
        /// Holds a nested submenu; null means the item has no children.
        /// </summary>
        public IList<InternalMenuItem> menu;

        public InternalMenuItem(string textValue, string commandValue)
        {
            text = textValue;
            command = commandValue;
            disabled = false;
            menu = null;
        }
    }

    public struct InternalContentTool
    {
        public string type;
        public string text;
        public string icon;
        public string command;
        /// <summary>
        /// Starts enabled; workers set it to true when the command cannot run.
        /// </summary>
        public bool disabled;
        public IList<InternalMenuItem> menu;

        public InternalContentTool(string typeValue, string textValue, string iconValue, string commandValue)
        {
            type = typeValue;
            text = textValue;
            icon = iconValue;
            command = commandValue;
            disabled = false;
            menu = null;
        }
    }
}
