/*
 * Shared base for the settings table pages. It holds the table schema, the row data sent to the
 * browser, and a cache mapping row ids to element names that lets subclasses keep row ids stable
 * across rebuilds. Subclasses fill the schema and rows, and the host reads them through getSchema
 * and getData. updateRowData rebuilds the rows only after a change has marked the page dirty. Row
 * id creation, cached id lookup and the JSON for the add, duplicate and delete tools are built
 * here for every page.
 */
using ExternalDataMgrUI;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties;

namespace Autodesk.Revit.Addin.ElectricalConductorCableUI
{
    internal abstract class SettingsPageBase
    {
        protected IList<ServerDataInfo> m_serverDataList = new List<ServerDataInfo>();
        // <row id, elem name>
        protected IDictionary<string, string> m_rowIdElemNameMap = new Dictionary<string, string>();
        /// <summary>
        /// Pairs of data-entry key and row id that the host reads after an edit to pick the row to
        /// focus; subclasses add to it, and this class does not clear it.
        /// </summary>
        protected IList<KeyValuePair<string, string>> m_rowIdsToFocusAfterEditing = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Starts true so the first updateRowData builds the rows.
        /// </summary>
        protected bool m_dirty = true;
        protected TableSchema m_tableSchema;
        protected DetailSchema<ColumnDefinition> m_detailsSchema;
        protected CableSettingsBrowserHost m_host;

        protected SettingsPageBase(CableSettingsBrowserHost host)
        {
            m_host = host; 
            // The column list is created up front so setUpColumnSchema can clear and refill it.
            m_tableSchema.columnsDefinition = new List<ColumnDefinition>();
        }

        public IList<KeyValuePair<string, string>> RowIdsToFocusAfterEditing
        {
            get { return m_rowIdsToFocusAfterEditing; }
        }
        public string getSchema()
        {
            return JsonConvert.SerializeObject(m_tableSchema);
        }

        public string getData()
        {
            return List2Json(m_serverDataList);
        }

        public string getDetailsSchema()
        {
            return JsonConvert.SerializeObject(m_detailsSchema);
        }

        public virtual string getDetailsData(string rowsJson)
        {
            return "[]";
        }

        public abstract void setUpColumnSchema();

        public abstract void setUpRowData();

        public virtual void setUpDetailsSchema()
        {
        }

        public void updateRowData(bool forceUpdate = false)
        {
            // The non-short-circuit | on two bools acts like ||: rebuild when dirty or forced,
            // then clear the flag.
            if (m_dirty | forceUpdate)
            {
                setUpRowData();
                m_dirty = false;
            }
        }

        public void clearCachedData()
        {
            // An empty cache makes the next setUpRowData give fresh ids to all rows.
            m_rowIdElemNameMap.Clear();
        }

        public void onClose()
        {
            m_tableSchema.columnsDefinition.Clear();
            m_serverDataList.Clear();
            // The details list is checked for null because no details schema is set up by default.
            if (null != m_detailsSchema.itemsDefinition)
            { m_detailsSchema.itemsDefinition.Clear(); }
            // Cleared so a later updateRowData without force does not rebuild after closing.
            m_dirty = false;
        }

        public virtual void onCommand(string cmdId, string rowsJson)
        {
        }

        public virtual void onValueChange(string rowsId, string columnId, string newValue)
        {
        }

        public virtual string onValidateValue(string rowsId, string columnId, string newValue)
        {
            return string.Empty;
        }

        public virtual string getContentToolsConfig(string rowsJson)
        {
            return "";
        }

        public virtual string getContextMenuConfig(string rowString)
        {
            return "";
        }

        public virtual void logJournalComment(string jsonString)
        {
        }

        protected string List2Json<T>(IList<T> data)
        {
            return m_host.List2Json(data);
        }

        /// <summary>
        /// Returns the name itself when no row id equals it; otherwise it appends " 0", " 1" and so
        /// on until an id is free. For example, with "Copper" and "Copper 0" cached, "Copper"
        /// yields "Copper 1". The suffixes tried run from 0 to the cache count, more candidates
        /// than there are clashing ids, so a free id is always found. The result is not cached
        /// here; callers add it.
        /// </summary>
        protected string createUniqueRowId(string elemName)
        {
            if (!m_rowIdElemNameMap.ContainsKey(elemName))
            { return elemName; }

            int count = 0;
            string result = elemName + " " + count;
            while (count < m_rowIdElemNameMap.Count + 1)
            {
                if (!m_rowIdElemNameMap.ContainsKey(result))
                {
                    break;
                }
                count++;
                result = elemName + " " + count;
            }
            return result;
        }

        protected string getCachedRowIdByElemName(string elemName)
        {
            // Returns the first cached id whose name matches, or an empty string when none does,
            // because the default pair's key is null.
            return m_rowIdElemNameMap.FirstOrDefault(item => item.Value == elemName).Key ?? string.Empty;
        }

        protected string createContentToolsConfig(string rowsJson, ContentToolOptions options)
        {
            IList<InternalContentTool> contentTools = new List<InternalContentTool>();
            contentTools.Add(new InternalContentTool("default", Resources.String_Add, "ADD_16", CommandId.AddRow.ToString()));
            var rowIds = JsonConvert.DeserializeObject<List<string>>(rowsJson);
            // With no rows selected only Add is offered; a selection adds a divider, an optional
            // Duplicate that is disabled for more than one row, and Delete.
            if (rowIds.Count > 0)
            {
                contentTools.Add(new InternalContentTool("divider", "", "", ""));
                if (options.hasDuplicateTool)
                {
                    var tool = new InternalContentTool("default", Resources.String_Duplicate, "DUPLICATE_16",
                    CommandId.DuplicateRow.ToString());
                    tool.disabled = rowIds.Count > 1;
                    contentTools.Add(tool);
                }
                InternalContentTool deleteCmd = new InternalContentTool("default", Resources.String_Delete, "REMOVE_16",
                    CommandId.RemoveRow.ToString());
                deleteCmd.disabled = options.disableDeleteTool;
                contentTools.Add(deleteCmd);
            }


            return List2Json(contentTools);
        }
    }
}
