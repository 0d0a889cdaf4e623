/*
 * Shows the conductor sizes of the active Revit document as a table with a name column and a
 * diameter column, and writes table edits back to the ConductorSize elements. setUpRowData builds
 * one ConductorSizeData per size, formats its diameter in the document's wire-diameter units, and
 * serializes the list into a single data group. Rows are tied to elements only through the base
 * class map from row id to size name: onCommand, onValueChange and onValidateValue resolve a row's
 * element by that name with ConductorSize.GetConductorSizeIdByName. Changes that reach the
 * document set m_dirty and queue the edited row for focus.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using ExternalDataMgrUI;
using Newtonsoft.Json;

namespace Autodesk.Revit.Addin.ElectricalConductorCableUI
{
    /// <summary>
    /// Row shape sent to the grid; diameter holds the formatted text that is shown, not the raw
    /// number.
    /// </summary>
    struct ConductorSizeData
    {
        public string id;
        public string name;
        public string diameter;

        /// <summary>
        /// The column id is obtained from the diameter field through Utils.GetFieldName, which ties
        /// the column to that row member.
        /// </summary>
        public static readonly string DiameterColumnId = Utils.GetFieldName<ConductorSizeData>(data => data.diameter);
    }

    internal class ConductorSizeSettingsPage : SettingsPageBase
    {
        public ConductorSizeSettingsPage(CableSettingsBrowserHost host): base(host)
        {
        }

        public override void setUpColumnSchema()
        {
            // Fixed schema identifier, shared by both column definitions.
            string schemaId = "9864B9BD-A0FB-4D1F-8F5A-57037E0E0BA9";
            m_tableSchema.schemaId = schemaId;
            m_tableSchema.columnsDefinition.Clear();

            ColumnDefinition nameColumn = Utils.createColumnSchema(schemaId, Model.Constants.NameColumnId, Resources.String_Name, BrowserDataType.TEXTMULTI);
            m_tableSchema.columnsDefinition.Add(nameColumn);
            // Diameter uses a single-line text column; edits are parsed back with the document's
            // units.
            ColumnDefinition diameterColumn = Utils.createColumnSchema(schemaId, ConductorSizeData.DiameterColumnId, Resources.String_Diameter, BrowserDataType.TEXTSINGLE);
            m_tableSchema.columnsDefinition.Add(diameterColumn);
        }

        public override void setUpRowData()
        {
            m_serverDataList.Clear();
            List<ConductorSizeData> cableSizes = new List<ConductorSizeData>();
            // Same cache rule as for names: with an empty map every size gets a new row id;
            // otherwise a size whose name is already mapped keeps its id.
            bool bRefreshCache = m_rowIdElemNameMap.Count == 0;
            Units units = ServerApp.Instance.ActiveDocument.GetUnits();

            foreach (ConductorSize conductorSize in ConductorSize.GetConductorSizes(ServerApp.Instance.ActiveDocument))
            {
                // Null entries from the collection are skipped.
                if (null == conductorSize)
                { continue; }
                ConductorSizeData data = default(ConductorSizeData);
                data.id = string.Empty;
                string rowId = bRefreshCache? string.Empty: getCachedRowIdByElemName(conductorSize.Name);
                if (string.Empty == rowId)
                {
                    data.id = createUniqueRowId(conductorSize.Name);
                    m_rowIdElemNameMap[data.id] = conductorSize.Name;
                }
                else
                {
                    data.id = rowId;
                }
                data.name = conductorSize.Name;
                // Formatted for editing in the document's wire-diameter units, the same units
                // TryParse uses when a value is validated or changed.
                data.diameter = UnitFormatUtils.Format(units, SpecTypeId.WireDiameter, conductorSize.Diameter, true);

                cableSizes.Add(data);
            }

            // All sizes go out as one JSON list under Guid.Empty, which is also the group key of
            // the focus entries.
            string ss = List2Json<ConductorSizeData>(cableSizes);
            ServerDataInfo dataRow = new ServerDataInfo(Guid.Empty, string.Empty, ss);
            m_serverDataList.Add(dataRow);
        }

        public override void onCommand(string cmdId, string rowsJson)
        {
            if (CommandId.AddRow.ToString() == cmdId)
            {
                ConductorSize conductorSize = ConductorSize.Create(ServerApp.Instance.ActiveDocument);
                // A failed create returns before m_dirty is set.
                if (null == conductorSize)
                { return; }

                // Only the focus list gets this id; the map is left unchanged here, and
                // setUpRowData adds the new size's entry.
                m_rowIdsToFocusAfterEditing.Add(new KeyValuePair<string, string>(Guid.Empty.ToString(), createUniqueRowId(conductorSize.Name)));

            }
            else if(CommandId.RemoveRow.ToString() == cmdId)
            {
                // rowsJson is a JSON array of row ids, each reduced by getRawRowId to a map key;
                // unknown ids and names that no longer resolve are skipped.
                IList<string> rowIds = JsonConvert.DeserializeObject<List<string>>(rowsJson);
                foreach (var rowId in rowIds)
                {
                    string uniqueId = Utils.getRawRowId(rowId);
                    if (m_rowIdElemNameMap.ContainsKey(uniqueId))
                    {
                        ElementId slectedSizeId = ConductorSize.GetConductorSizeIdByName(ServerApp.Instance.ActiveDocument, m_rowIdElemNameMap[uniqueId]);
                        if (ElementId.InvalidElementId == slectedSizeId)
                        { continue; }

                        ServerApp.Instance.ActiveDocument.Delete(slectedSizeId);
                        // The mapping is dropped only after the delete call.
                        m_rowIdElemNameMap.Remove(uniqueId);
                    }
                }
            }

            // Set for any command that doesn't return early, including unrecognized ids.
            m_dirty = true;
        }

        public override void onValueChange(string rowId, string columnId, string value)
        {
            string uniqueId = Utils.getRawRowId(rowId);

            if (!m_rowIdElemNameMap.ContainsKey(uniqueId))
            { return; }

            // The element is found by the name stored for the row, so both branches below act on
            // the size that the row showed.
            ElementId sizeId = ConductorSize.GetConductorSizeIdByName(ServerApp.Instance.ActiveDocument, m_rowIdElemNameMap[uniqueId]);
            if (ElementId.InvalidElementId == sizeId)
            { return; }

            ConductorSize selectedConductorSize = ConductorSize.GetConductorSize(ServerApp.Instance.ActiveDocument, sizeId);
            if (null == selectedConductorSize)
            { return; }

            if (columnId == ConductorSizeData.DiameterColumnId)
            {
                Units units = ServerApp.Instance.ActiveDocument.GetUnits();
                double actualValue;
                // Text that doesn't parse in the document's units is ignored without marking the
                // page dirty.
                if (!UnitFormatUtils.TryParse(units, SpecTypeId.WireDiameter, value, out actualValue))
                { return; }

                // Double.Epsilon is the smallest positive double, so only an exactly equal
                // diameter skips the write.
                if (Math.Abs(selectedConductorSize.Diameter - actualValue) < Double.Epsilon)
                { return; }

                selectedConductorSize.Diameter = actualValue;
            }
            else if(columnId == Model.Constants.NameColumnId)
            {
                // An unchanged name returns early; a new name updates both the element and the
                // map, so later lookups by name still find this row.
                if (selectedConductorSize.Name == value)
                { return; }

                selectedConductorSize.Name = value;
                m_rowIdElemNameMap[uniqueId] = value;
            }

            // Any other column id of a known row also reaches here and marks the page dirty.
            m_rowIdsToFocusAfterEditing.Add(new KeyValuePair<string, string>(Guid.Empty.ToString(), uniqueId));
            m_dirty = true;
        }

        /// <summary>
        /// Returns empty text for an accepted value or for a row not in the map, otherwise a
        /// localized error message.
        /// </summary>
        public override string onValidateValue(string rowId, string columnId, string value)
        {
            string uniqueId = Utils.getRawRowId(rowId);

            if (!m_rowIdElemNameMap.ContainsKey(uniqueId))
            { return string.Empty; }

            if (columnId == ConductorSizeData.DiameterColumnId)
            {
                Units units = ServerApp.Instance.ActiveDocument.GetUnits();
                double actualValue;
                // The value must parse, be finite and be greater than minus Double.Epsilon, which
                // admits zero. Example: "0" passes, "-0.5" fails, and text that doesn't parse
                // fails.
                bool valid = (UnitFormatUtils.TryParse(units, SpecTypeId.WireDiameter, value, out actualValue)) && (actualValue > -Double.Epsilon) &&
                            (!Double.IsNaN(actualValue)) && (!Double.IsInfinity(actualValue));

                if (!valid)
                { return Resources.String_ErrorInvalidNumber; }
            }
            else if (columnId == Model.Constants.NameColumnId)
            {
                // Trimmed before the checks, so a whitespace-only name fails as empty.
                value = value?.Trim() ?? null;
                if (string.IsNullOrEmpty(value))
                { return Resources.String_ErrorNameEmpty; }

                if (Utils.isStringInValid(value))
                { return Resources.String_ErrorContainInvalidCharacter; }

                ElementId sizeId = ConductorSize.GetConductorSizeIdByName(ServerApp.Instance.ActiveDocument, m_rowIdElemNameMap[uniqueId]);
                // If the row's stored name no longer resolves, no duplicate check is made and the
                // value is accepted.
                if (ElementId.InvalidElementId == sizeId)
                { return string.Empty; }

                ElementId anotherSizeId = ConductorSize.GetConductorSizeIdByName(ServerApp.Instance.ActiveDocument, value);
                // Another size already holding the name is a duplicate; the row's own current name
                // is allowed.
                if (ElementId.InvalidElementId != anotherSizeId && anotherSizeId != sizeId)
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
