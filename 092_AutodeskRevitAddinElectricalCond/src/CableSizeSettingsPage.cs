/*
 * Shows every cable size in the active Revit document as an editable table and writes the user's
 * edits back to the document. setUpColumnSchema builds ten columns, and the four conductor size
 * columns share one list of conductor size names. setUpRowData turns each cable size into a
 * CableSizeData row and hands the rows over as one JSON array. onCommand creates, deletes or
 * duplicates sizes, onValidateValue checks typed counts and names, and onValueChange applies a
 * single cell edit. Every handler finds its element through m_rowIdElemNameMap, which maps a row
 * id to an element name, and each change that goes through sets m_dirty and usually queues a row
 * in m_rowIdsToFocusAfterEditing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using ExternalDataMgrUI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

using res = Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties.Resources;

namespace Autodesk.Revit.Addin.ElectricalConductorCableUI
{
    /// <summary>
    /// Settings page for cable sizes; the row map, the server data list, the dirty flag and the
    /// focus list it uses come from SettingsPageBase.
    /// </summary>
    class CableSizeSettingsPage : SettingsPageBase
    {
        #region Constructors
        /// <summary>
        /// All state is set up by the base class from the browser host; m_host later supplies the
        /// circuits for the in-use check.
        /// </summary>
        public CableSizeSettingsPage(CableSettingsBrowserHost host) : base(host)
        {
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Rebuilds the column schema from scratch; column positions follow the numbered comments,
        /// 0 to 9, and the size choices are read from the document when this runs.
        /// </summary>
        public override void setUpColumnSchema()
        {
            // One fixed schema id is stamped on the table schema and passed to every column so the
            // columns belong to this page.
            String settingsPageSchemaId = "E81D69E5-48CA-43C1-B18F-394278FFD1C4";
            m_tableSchema.schemaId = settingsPageSchemaId;
            // Cleared first so that calling this again replaces the columns instead of appending a
            // second set.
            m_tableSchema.columnsDefinition.Clear();

            // 0 -- Name
            ColumnDefinition columnName = Utils.createColumnSchema(settingsPageSchemaId, Model.Constants.NameColumnId, res.String_Name, BrowserDataType.String);
            m_tableSchema.columnsDefinition.Add(columnName);

            // 1 -- Comments
            ColumnDefinition columnComments = Utils.createColumnSchema(settingsPageSchemaId, CableSizeData.CommentsColumnId, res.String_Comments, BrowserDataType.String);
            columnComments.invalidValue = null;
            m_tableSchema.columnsDefinition.Add(columnComments);

            // 2 -- Number of Hot Conductors
            ColumnDefinition columnNumberOfHotConductor = Utils.createColumnSchema(settingsPageSchemaId, CableSizeData.NumberOfHotConductorsColumnId, res.String_NumberOfHotConductor, BrowserDataType.Number);
            m_tableSchema.columnsDefinition.Add(columnNumberOfHotConductor);

            // 3 -- Hot Conductor Size
            ColumnDefinition columnHotConductorSize = Utils.createColumnSchema(settingsPageSchemaId, CableSizeData.HotConductorSizeColumnId, res.String_HotConductorSize, BrowserDataType.Choice);
            // Each choice uses the conductor size name as both key and label, so the cell value is
            // the name itself.
            List<KeyValuePair<String, String>> conductorSizes = new List<KeyValuePair<String, String>>();
            // The None entry comes first so a size can be cleared; getConductorSizeIdByName turns
            // it back into InvalidElementId.
            conductorSizes.Add(new KeyValuePair<String, String>(res.String_None, res.String_None));
            // Only sizes that exist when the schema is built are offered; a conductor size added
            // later does not appear until this method runs again.
            foreach (var conductorSize in ConductorSize.GetConductorSizes(ServerApp.Instance.ActiveDocument))
            {
                if (conductorSize != null)
                    conductorSizes.Add(new KeyValuePair<String, String>(conductorSize.Name, conductorSize.Name));
            }
            // The choice list holds one inner list, and this same object is handed to the other
            // three size columns.
            columnHotConductorSize.choiceList = new List<IList<KeyValuePair<String, String>>> { conductorSizes };
            m_tableSchema.columnsDefinition.Add(columnHotConductorSize);

            // 4 -- Number of Neutral Conductors
            ColumnDefinition columnNumberOfNeutralConductor = Utils.createColumnSchema(settingsPageSchemaId, CableSizeData.NumberOfNeutralConductorsColumnId, res.String_NumberOfNeutralConductor, BrowserDataType.Number);
            m_tableSchema.columnsDefinition.Add(columnNumberOfNeutralConductor);

            // 5 -- Neutral Conductor Size
            ColumnDefinition columnNeutralConductorSize = Utils.createColumnSchema(settingsPageSchemaId, CableSizeData.NeutralConductorSizeColumnId, res.String_NeutralConductorSize, BrowserDataType.Choice);
            // Assigns the hot size list object itself, so neutral, ground and other offer exactly
            // the same names as hot.
            columnNeutralConductorSize.choiceList = columnHotConductorSize.choiceList;
            m_tableSchema.columnsDefinition.Add(columnNeutralConductorSize);

            // 6 -- Number of Ground Conductors
            ColumnDefinition columnNumberOfGroundConductor = Utils.createColumnSchema(settingsPageSchemaId, CableSizeData.NumberOfGroundConductorsColumnId, res.String_NumberOfGroundConductor, BrowserDataType.Number);
            m_tableSchema.columnsDefinition.Add(columnNumberOfGroundConductor);

            // 7 -- Ground Conductor Size
            ColumnDefinition columnGroundConductorSize = Utils.createColumnSchema(settingsPageSchemaId, CableSizeData.GroundConductorSizeColumnId, res.String_GroundConductorSize, BrowserDataType.Choice);
            columnGroundConductorSize.choiceList = columnHotConductorSize.choiceList;
            m_tableSchema.columnsDefinition.Add(columnGroundConductorSize);

            // 8 -- Number of Other Conductors
            ColumnDefinition columnNumberOfOtherConductor = Utils.createColumnSchema(settingsPageSchemaId, CableSizeData.NumberOfOtherConductorsColumnId, res.String_NumberOfOtherConductor, BrowserDataType.Number);
            m_tableSchema.columnsDefinition.Add(columnNumberOfOtherConductor);

            // 9 -- Other Conductor Size
            ColumnDefinition columnOtherConductorSize = Utils.createColumnSchema(settingsPageSchemaId, CableSizeData.OtherConductorSizeColumnId, res.String_OtherConductorSize, BrowserDataType.Choice);
            columnOtherConductorSize.choiceList = columnHotConductorSize.choiceList;
            m_tableSchema.columnsDefinition.Add(columnOtherConductorSize);
        }

        /// <summary>
        /// Turns a stored conductor size id into the choice key shown in a size cell; an invalid id
        /// or an id with no conductor size behind it both give the None key, matching the first
        /// choice entry.
        /// </summary>
        private String getConductorSizeChoiceId(ElementId sizeId)
        {
            if (sizeId == ElementId.InvalidElementId)
            {
                return res.String_None;
            }

            var conductorSize = ConductorSize.GetConductorSize(ServerApp.Instance.ActiveDocument, sizeId);
            if (conductorSize == null)
            {
                return res.String_None;
            }

            return conductorSize.Name;
        }

        /// <summary>
        /// Rebuilds the row data from the document on each call, one CableSizeData per non-null
        /// cable size, all serialized into a single ServerDataInfo.
        /// </summary>
        public override void setUpRowData()
        {
            m_serverDataList.Clear();

            List<CableSizeData> dataList = new List<CableSizeData>();
            // An empty map means nothing has been loaded yet, so the cached-id lookup is skipped
            // and every size gets a new row id.
            var isInit = m_rowIdElemNameMap.Count == 0;
            foreach (var size in CableSize.GetCableSizes(ServerApp.Instance.ActiveDocument))
            {
                if (size != null)
                {
                    // Counts are copied directly; each size column is an empty string when its
                    // count is zero, otherwise the conductor size name or None, as given by
                    // getConductorSizeChoiceId.
                    CableSizeData typeData = new CableSizeData();

                    // 0 -- Name
                    typeData.name = size.Name;

                    // 1 -- Comments
                    typeData.comments = size.Comments;

                    // Row Id
                    string cachedRowId = isInit ? string.Empty : getCachedRowIdByElemName(size.Name);
                    // A size already in the map keeps its row id across refreshes; a size with no
                    // cached id gets a fresh id, which is recorded so the edit and delete handlers
                    // can find it by name later.
                    if (cachedRowId == string.Empty)
                    {
                        typeData.id = createUniqueRowId(size.Name);
                        m_rowIdElemNameMap[typeData.id] = size.Name;
                    }
                    else
                    {
                        typeData.id = cachedRowId;
                    }

                    // 2 -- Number of Hot Conductors
                    typeData.numberOfHotConductors = size.NumberOfHotConductors;

                    // 3 -- Hot Conductor Size
                    typeData.hotConductorSize = size.NumberOfHotConductors == 0 ? String.Empty : getConductorSizeChoiceId(size.HotConductorSize);

                    // 4 -- Number of Neutral Conductors
                    typeData.numberOfNeutralConductors = size.NumberOfNeutralConductors;

                    // 5 -- Neutral Conductor Size
                    typeData.neutralConductorSize = size.NumberOfNeutralConductors == 0 ? String.Empty : getConductorSizeChoiceId(size.NeutralConductorSize);

                    // 6 -- Number of Ground Conductors
                    typeData.numberOfGroundConductors = size.NumberOfGroundConductors;

                    // 7 -- Ground Conductor Size
                    typeData.groundConductorSize = size.NumberOfGroundConductors == 0 ? String.Empty : getConductorSizeChoiceId(size.GroundConductorSize);

                    // 8 -- Number of Other Conductors
                    typeData.numberOfOtherConductors = size.NumberOfOtherConductors;

                    // 9 -- Other Conductor Size
                    typeData.otherConductorSize = size.NumberOfOtherConductors == 0 ? String.Empty : getConductorSizeChoiceId(size.OtherConductorSize);

                    // Rows keep the order in which CableSize.GetCableSizes returns them.
                    dataList.Add(typeData);
                }
            }

            // The whole list becomes one JSON array carried by a single ServerDataInfo.
            var jsonStr = this.List2Json(dataList);
            ServerDataInfo serverData = new ServerDataInfo(Guid.Empty, "", jsonStr);
            m_serverDataList.Add(serverData);
        }

        /// <summary>
        /// Dispatches on the command id: the first id creates a cable size, the second deletes the
        /// selected rows, the third duplicates the first selected row. Early returns leave m_dirty
        /// unchanged; reaching the end marks the page dirty.
        /// </summary>
        public override void onCommand(string cmdId, string rowsJson)
        {
            if ("D209751B-F092-4087-93D7-CA0A88B1BA74" == cmdId)
            {
                // A null result means nothing was created, so the method returns before setting
                // m_dirty.
                var createdCableSize = CableSize.Create(ServerApp.Instance.ActiveDocument);
                if (createdCableSize == null)
                {
                    return;
                }
                // Queues the new size's row for focus, using a row id built from its name.
                m_rowIdsToFocusAfterEditing.Add(new KeyValuePair<string, string>(Guid.Empty.ToString(), createUniqueRowId(createdCableSize.Name)));
            }
            else if ("6578B791-BABC-4713-AD7C-14AFD58BDCFC" == cmdId)
            {
                // rowsJson is a JSON array of row ids; each one goes through Utils.getRawRowId
                // before the map lookup.
                IList<string> rowIdsToRemove = JsonConvert.DeserializeObject<IList<string>>(rowsJson);
                bool deleteFailed = false;
                bool anyCableSizeIsDeleted = false;
                // Rows missing from the map or whose name no longer resolves to an element are
                // skipped. Sizes in use are left in place and flagged. The rest are deleted, and
                // their map entries are removed so stale ids do not resolve.
                foreach (var rowId in rowIdsToRemove)
                {
                    var rawRowId = Utils.getRawRowId(rowId);
                    if (m_rowIdElemNameMap.ContainsKey(rawRowId))
                    {
                        var cableSizeId = CableSize.GetCableSizeIdByName(ServerApp.Instance.ActiveDocument, m_rowIdElemNameMap[rawRowId]);
                        if (ElementId.InvalidElementId != cableSizeId)
                        {
                            // Checked before Delete so that a cable size used by a circuit is
                            // never removed.
                            if (isCableSizeInUse(cableSizeId))
                            {
                                deleteFailed = true;
                            }
                            else
                            {
                                ServerApp.Instance.ActiveDocument.Delete(cableSizeId);
                                m_rowIdElemNameMap.Remove(rawRowId);
                                anyCableSizeIsDeleted = true;
                            }
                        }
                    }
                }
                // The dialog is shown once, however many rows were refused.
                if (deleteFailed)
                {
                    Utils.showInUseDialog();
                }
                // For example, if both selected rows are in use, the dialog appears and the method
                // returns without setting m_dirty, because the document did not change.
                if (!anyCableSizeIsDeleted)
                {
                    return;
                }
            }
            else if ("0003843D-FAB2-43BC-8080-CAD7748401E9" == cmdId)
            {
                // Only the first selected id is duplicated; an empty selection falls through and
                // still sets m_dirty.
                IList<string> idsToDuplicate = JsonConvert.DeserializeObject<IList<string>>(rowsJson);
                if (idsToDuplicate.Count > 0)
                {
                    var rawRowId = Utils.getRawRowId(idsToDuplicate[0]);
                    if (!m_rowIdElemNameMap.ContainsKey(rawRowId))
                    {
                        return;
                    }
                    var sizeId = CableSize.GetCableSizeIdByName(ServerApp.Instance.ActiveDocument, m_rowIdElemNameMap[rawRowId]);
                    if (ElementId.InvalidElementId == sizeId)
                    {
                        return;
                    }
                    var cableSize = CableSize.GetCableSize(ServerApp.Instance.ActiveDocument, sizeId);
                    if (cableSize == null)
                    {
                        return;
                    }

                    // Duplicate returns the new cable size, whose name is used for the focus row
                    // id; a null result ends the command without marking the page dirty.
                    var duplicatedSize = cableSize.Duplicate();
                    if (duplicatedSize == null)
                    {
                        return;
                    }

                    m_rowIdsToFocusAfterEditing.Add(new KeyValuePair<string, string>(Guid.Empty.ToString(), createUniqueRowId(duplicatedSize.Name)));
                }
            }

            m_dirty = true;
        }

        /// <summary>
        /// Inverse of getConductorSizeChoiceId: the None key gives InvalidElementId, and any other
        /// name is looked up among the document's conductor sizes. The name must not be null,
        /// because Equals is called on it.
        /// </summary>
        private ElementId getConductorSizeIdByName(string name)
        {
            if (name.Equals(res.String_None))
            {
                return ElementId.InvalidElementId;
            }

            return ConductorSize.GetConductorSizeIdByName(ServerApp.Instance.ActiveDocument, name);
        }

        /// <summary>
        /// Applies one edited cell to its cable size. Row to name comes from the map, and name to
        /// element comes from the document; if any step fails the edit is dropped silently. Each
        /// branch returns early when the value is unchanged, so no focus or dirty flag is set.
        /// </summary>
        public override void onValueChange(string rowId, string columnId, string value)
        {
            var rawRowId = Utils.getRawRowId(rowId);
            if (!m_rowIdElemNameMap.ContainsKey(rawRowId))
            {
                return;
            }
            var sizeId = CableSize.GetCableSizeIdByName(ServerApp.Instance.ActiveDocument, m_rowIdElemNameMap[rawRowId]);
            if (ElementId.InvalidElementId == sizeId)
            {
                return;
            }
            var cableSize = CableSize.GetCableSize(ServerApp.Instance.ActiveDocument, sizeId);
            if (cableSize == null)
            {
                return;
            }

            // Count values must be integers, as onValidateValue checks first; int.Parse throws on
            // anything else.
            if (columnId == CableSizeData.NumberOfHotConductorsColumnId)
            {
                // Number of hot conductors
                int numberOfHotConductors = int.Parse(value);
                if (cableSize.NumberOfHotConductors == numberOfHotConductors)
                {
                    return;
                }
                cableSize.NumberOfHotConductors = numberOfHotConductors;
                // A zero count also clears the size, matching setUpRowData. For example, hot going
                // from 3 to 0 sets HotConductorSize to InvalidElementId, and the next refresh
                // shows an empty hot size cell.
                if (numberOfHotConductors == 0)
                {
                    cableSize.HotConductorSize = ElementId.InvalidElementId;
                }
            }
            else if (columnId == CableSizeData.HotConductorSizeColumnId)
            {
                // Hot conductor size
                var conductorSizeId = getConductorSizeIdByName(value);
                // The name is turned back into an id before comparing, so choosing the size
                // already set, or None when none is set, is a no-op.
                if (cableSize.HotConductorSize == conductorSizeId)
                {
                    return;
                }
                cableSize.HotConductorSize = conductorSizeId;
            }
            else if (columnId == CableSizeData.NumberOfNeutralConductorsColumnId)
            {
                // Number of neutral conductors
                int numberOfNeutralConductors = int.Parse(value);
                if (cableSize.NumberOfNeutralConductors == numberOfNeutralConductors)
                {
                    return;
                }
                cableSize.NumberOfNeutralConductors = numberOfNeutralConductors;
                if (numberOfNeutralConductors == 0)
                {
                    cableSize.NeutralConductorSize = ElementId.InvalidElementId;
                }
            }
            else if (columnId == CableSizeData.NeutralConductorSizeColumnId)
            {
                // Neutral conductor size
                var conductorSizeId = getConductorSizeIdByName(value);
                if (cableSize.NeutralConductorSize == conductorSizeId)
                {
                    return;
                }
                cableSize.NeutralConductorSize = conductorSizeId;
            }
            else if (columnId == CableSizeData.NumberOfGroundConductorsColumnId)
            {
                // Number of ground conductors
                int numberOfGroundConductors = int.Parse(value);
                if (cableSize.NumberOfGroundConductors == numberOfGroundConductors)
                {
                    return;
                }
                cableSize.NumberOfGroundConductors = numberOfGroundConductors;
                if (numberOfGroundConductors == 0)
                {
                    cableSize.GroundConductorSize = ElementId.InvalidElementId;
                }
            }
            else if (columnId == CableSizeData.GroundConductorSizeColumnId)
            {
                // Ground conductor size
                var conductorSizeId = getConductorSizeIdByName(value);
                if (cableSize.GroundConductorSize == conductorSizeId)
                {
                    return;
                }
                cableSize.GroundConductorSize = conductorSizeId;
            }
            else if (columnId == CableSizeData.NumberOfOtherConductorsColumnId)
            {
                // Number of other conductors
                int numberOfOtherConductors = int.Parse(value);
                if (cableSize.NumberOfOtherConductors == numberOfOtherConductors)
                {
                    return;
                }
                cableSize.NumberOfOtherConductors = numberOfOtherConductors;
                if (numberOfOtherConductors == 0)
                {
                    cableSize.OtherConductorSize = ElementId.InvalidElementId;
                }
            }
            else if (columnId == CableSizeData.OtherConductorSizeColumnId)
            {
                // Other conductor size
                var conductorSizeId = getConductorSizeIdByName(value);
                if (cableSize.OtherConductorSize == conductorSizeId)
                {
                    return;
                }
                cableSize.OtherConductorSize = conductorSizeId;
            }
            else if (columnId == Model.Constants.NameColumnId)
            {
                // Name
                if (cableSize.Name == value)
                {
                    return;
                }
                // The map entry is updated right after the rename; otherwise later lookups would
                // search for the old name and fail to find this element.
                cableSize.Name = value;
                m_rowIdElemNameMap[rawRowId] = value;
            }
            else if (columnId == CableSizeData.CommentsColumnId)
            {
                // Comments
                if (cableSize.Comments == value)
                {
                    return;
                }
                cableSize.Comments = value;
            }

            // Reached only when something changed: refocuses the edited row and marks the page
            // dirty.
            m_rowIdsToFocusAfterEditing.Add(new KeyValuePair<string, string>(Guid.Empty.ToString(), rawRowId));
            m_dirty = true;
        }

        /// <summary>
        /// Returns an empty string when the value is acceptable, or an error message from the
        /// resources otherwise. Rows missing from the map, and columns other than counts and name,
        /// are always accepted.
        /// </summary>
        public override String onValidateValue(String rowId, String columnId, String value)
        {
            var rawRowId = Utils.getRawRowId(rowId);
            if (!m_rowIdElemNameMap.ContainsKey(rawRowId))
            {
                return String.Empty;
            }

            if (columnId == CableSizeData.NumberOfHotConductorsColumnId ||
            columnId == CableSizeData.NumberOfNeutralConductorsColumnId ||
            columnId == CableSizeData.NumberOfGroundConductorsColumnId ||
            columnId == CableSizeData.NumberOfOtherConductorsColumnId)
            {
                // Number should be an integer and not negative
                int numberOfConductors;
                // Accepts only non-negative whole numbers: "2" passes, while "-1", "2.5" and ""
                // all fail.
                bool isValueValid = int.TryParse(value, out numberOfConductors) && numberOfConductors >= 0;
                if (!isValueValid)
                {
                    return res.String_ErrorInvalidNumber;
                }
            }
            else if (columnId == Model.Constants.NameColumnId)
            {
                // Name should not be empty and not duplicate
                value = value?.Trim();
                // Trimming happens before the check, so "   " counts as empty; the trimmed value
                // is used only for validation here.
                if (string.IsNullOrEmpty(value))
                {
                    return res.String_ErrorNameEmpty;
                }

                // The character rule itself lives in Utils.isStringInValid.
                if (Utils.isStringInValid(value))
                {
                    return res.String_ErrorContainInvalidCharacter;
                }

                // If the edited row's element can no longer be found, there is nothing to compare
                // against, so the name is accepted.
                var sizeId = CableSize.GetCableSizeIdByName(ServerApp.Instance.ActiveDocument, m_rowIdElemNameMap[rawRowId]);
                if (ElementId.InvalidElementId == sizeId)
                {
                    return string.Empty;
                }

                var newSizeId = CableSize.GetCableSizeIdByName(ServerApp.Instance.ActiveDocument, value);
                // Rejects only a name held by another cable size; keeping a row's own name passes
                // because both ids match.
                if (newSizeId != ElementId.InvalidElementId && newSizeId != sizeId)
                {
                    return res.String_ErrorNameDuplicate;
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// Enables the duplicate tool and leaves the delete tool enabled; the rows JSON is passed
        /// through to the base class builder.
        /// </summary>
        public override String getContentToolsConfig(String rowsJson)
        {
            ContentToolOptions contentToolOptions = new ContentToolOptions { hasDuplicateTool = true, disableDeleteTool = false };
            return createContentToolsConfig(rowsJson, contentToolOptions);
        }

        #endregion

        #region Private methods
        /// <summary>
        /// A cable size counts as in use when any host circuit of CircuitType.Circuit refers to it;
        /// circuits of other types do not block deletion.
        /// </summary>
        private bool isCableSizeInUse(ElementId cableSizeId)
        {
            if (m_host.AllCircuits.Any(circuit => circuit.CircuitType == CircuitType.Circuit && circuit.CableSize == cableSizeId))
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
