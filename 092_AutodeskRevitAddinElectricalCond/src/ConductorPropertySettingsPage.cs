/*
 * Presents the conductor materials, temperature ratings or insulation materials of the active
 * Revit document, chosen by the type passed in, as a one-column table of names, and applies table
 * edits back to the document. setUpColumnSchema defines the Name column, and setUpRowData rebuilds
 * a single data group from Utils.getConductorPropertyDatas, giving each row an id. The base class
 * map from row id to element name is the shared state: setUpRowData fills it, and onCommand,
 * onValueChange and onValidateValue use it to find the element behind a row by its current name.
 * Edits that reach the document set m_dirty and queue the edited row for focus.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using ExternalDataMgrUI;
using Newtonsoft.Json;

namespace Autodesk.Revit.Addin.ElectricalConductorCableUI
{
    internal class ConductorPropertySettingsPage : SettingsPageBase
    {
        /// <summary>
        /// Selects which property kind every lookup, creation and deletion on this page works on;
        /// it is fixed at construction.
        /// </summary>
        private ConductorPropertyType m_type;

        public ConductorPropertySettingsPage(CableSettingsBrowserHost host, ConductorPropertyType type) : base (host)
        {
            m_type = type;
        }

        public override void setUpColumnSchema()
        {
            // Fixed identifier for this table's schema, passed again to the column definition so
            // the column belongs to it.
            string schemaId = "E9924114-2E7E-4FC1-9E66-6940BAC85835";
            m_tableSchema.schemaId = schemaId;
            // Cleared first so repeated calls don't append a second Name column.
            m_tableSchema.columnsDefinition.Clear();

            ColumnDefinition nameColumn = Utils.createColumnSchema(schemaId, Model.Constants.NameColumnId, Resources.String_Name, BrowserDataType.TEXTMULTI);
            m_tableSchema.columnsDefinition.Add(nameColumn);
        }

        public override void setUpRowData()
        {
            m_serverDataList.Clear();
            // An empty map means no ids were handed out yet, so every row gets a new id; otherwise
            // rows keep the id already mapped to their name, which keeps row ids stable across
            // refreshes.
            bool bRefreshCache = m_rowIdElemNameMap.Count == 0;
            IList<ConductorPropertyData> conductorPropertyDatas = Utils.getConductorPropertyDatas(m_type);

            foreach (ConductorPropertyData data in conductorPropertyDatas)
            {
                string rowId = bRefreshCache ? string.Empty : getCachedRowIdByElemName(data.name);
                // A name with no cached id gets a fresh id that is recorded in the map. Example:
                // map {r1: Copper}, data Copper and Aluminum gives Copper the id r1 and Aluminum a
                // new id.
                if (string.Empty == rowId)
                {
                    data.id = createUniqueRowId(data.name);
                    m_rowIdElemNameMap[data.id] = data.name;
                }
                else
                {
                    data.id = rowId;
                }
            }

            // All rows go out as one JSON list under Guid.Empty, the same group key used for the
            // focus entries.
            ServerDataInfo dataRow = new ServerDataInfo(Guid.Empty, string.Empty, List2Json(conductorPropertyDatas));
            m_serverDataList.Add(dataRow);
        }

        public override void onCommand(string cmdId, string rowsJson)
        {
            if (CommandId.AddRow.ToString() == cmdId)
            {
                string newName = string.Empty;
                switch (m_type)
                {
                    case ConductorPropertyType.Material:
                        ConductorMaterial material = ConductorMaterial.Create(ServerApp.Instance.ActiveDocument);
                        // A failed create returns before m_dirty is set.
                        if (null == material)
                        { return; }
                        newName = material.Name;
                        break;
                    case ConductorPropertyType.TemperatureRating:
                        TemperatureRating temperatureRating = TemperatureRating.Create(ServerApp.Instance.ActiveDocument);
                        if (null == temperatureRating)
                        { return; }
                        newName = temperatureRating.Name;
                        break;
                    case ConductorPropertyType.InsulationMaterial:
                        InsulationMaterial insulationMaterial = InsulationMaterial.Create(ServerApp.Instance.ActiveDocument);
                        if (null == insulationMaterial)
                        { return; }
                        newName = insulationMaterial.Name;
                        break;
                    default:
                        break;
                }
                // An unlisted property type leaves the name empty, so nothing is queued.
                if (string.Empty == newName)
                { return; }

                // Only the focus list gets this id; unlike removal and renaming, this branch
                // leaves m_rowIdElemNameMap unchanged, and setUpRowData adds the new element's
                // entry.
                m_rowIdsToFocusAfterEditing.Add(new KeyValuePair<string, string>(Guid.Empty.ToString(), createUniqueRowId(newName)));
            }
            else if (CommandId.RemoveRow.ToString() == cmdId)
            {
                // rowsJson is a JSON array of row ids; getRawRowId reduces each one to the key
                // used by the map.
                IList<string> rowIds = JsonConvert.DeserializeObject<List<string>>(rowsJson);
                foreach (var rowId in rowIds)
                {
                    string uniqueId = Utils.getRawRowId(rowId);
                    if (m_rowIdElemNameMap.ContainsKey(uniqueId))
                    {
                        ElementId elemId = Utils.getConductorPropertyIdByName(m_type, m_rowIdElemNameMap[uniqueId]);
                        // A stored name that no longer resolves to an element is skipped, and its
                        // map entry is kept.
                        if (ElementId.InvalidElementId == elemId)
                        { continue; }

                        ServerApp.Instance.ActiveDocument.Delete(elemId);
                        // The entry is removed only after the delete call, so the map stops
                        // pointing at the deleted element.
                        m_rowIdElemNameMap.Remove(uniqueId);
                    }
                }
            }

            // Set for every command that gets this far, including unrecognized ids.
            m_dirty = true;
        }

        public override void onValueChange(string rowId, string columnId, string value)
        {
            string uniqueId = Utils.getRawRowId(rowId);

            if (!m_rowIdElemNameMap.ContainsKey(uniqueId))
            { return; }

            if (columnId == Model.Constants.NameColumnId)
            {
                // The lookup uses the old name from the map, so it must run before the map is
                // updated below.
                ElementId elemId = Utils.getConductorPropertyIdByName(m_type, m_rowIdElemNameMap[uniqueId]);
                Element elem = ServerApp.Instance.ActiveDocument.GetElement(elemId);
                if (null == elem)
                { return; }
                // An unchanged name returns early, leaving m_dirty and the focus list untouched.
                if (elem.Name == value)
                { return; }

                elem.Name = value;
                // Keeping the map in step with the new name lets later lookups and setUpRowData
                // find the same row id.
                m_rowIdElemNameMap[uniqueId] = value;
            }

            // Edits to any other column of a known row still queue focus and mark the page dirty.
            m_rowIdsToFocusAfterEditing.Add(new KeyValuePair<string, string>(Guid.Empty.ToString(), uniqueId));
            m_dirty = true;
        }

        /// <summary>
        /// Returns an empty string when the value is accepted, otherwise a localized error message;
        /// rows not in the map are not checked.
        /// </summary>
        public override string onValidateValue(string rowId, string columnId, string value)
        {
            string uniqueId = Utils.getRawRowId(rowId);

            if (!m_rowIdElemNameMap.ContainsKey(uniqueId))
            { return string.Empty; }

            if (columnId == Model.Constants.NameColumnId)
            {
                // Trimmed before the checks, so a whitespace-only name fails as empty.
                value = value?.Trim() ?? null;
                if (string.IsNullOrEmpty(value))
                { return Resources.String_ErrorNameEmpty; }

                if (Utils.isStringInValid(value))
                { return Resources.String_ErrorContainInvalidCharacter; }

                ElementId elemId = Utils.getConductorPropertyIdByName(m_type, m_rowIdElemNameMap[uniqueId]);
                ElementId anotherElemId = Utils.getConductorPropertyIdByName(m_type, value);
                // A name already used by a different element of this kind is a duplicate; keeping
                // the row's own current name is allowed.
                if (ElementId.InvalidElementId != anotherElemId && anotherElemId != elemId)
                { return Resources.String_ErrorNameDuplicate; }
            }

            return string.Empty;
        }

        public override string getContentToolsConfig(string rowsJson)
        {
            // Hides the duplicate tool and leaves the delete tool enabled.
            ContentToolOptions options = new ContentToolOptions()
            {
                hasDuplicateTool = false,
                disableDeleteTool = false
            };
            return createContentToolsConfig(rowsJson, options);
        }
    }
}
