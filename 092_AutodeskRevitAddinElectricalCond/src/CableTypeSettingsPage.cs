/*
 * Shows the active document's cable types as rows in a settings browser table, with a side-panel
 * checklist of cable sizes for the selected types. setUpColumnSchema and setUpRowData build the
 * table columns and the row JSON. Each row id is mapped to an element name in m_rowIdElemNameMap,
 * and later callbacks use that map to find the CableType again by name. getDetailsData records the
 * selected types in m_selectedCableTypeIds, which onValueChange then uses for checkbox edits, so
 * the details must be fetched before those edits take effect. Create, delete, duplicate and value
 * edits change the document, queue a row to focus and set m_dirty; deleting or unchecking
 * something in use is refused with a dialog.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ExternalDataMgrUI;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB;
using System.Linq;

namespace Autodesk.Revit.Addin.ElectricalConductorCableUI
{
    /// <summary>
    /// Settings page for cable types, driven by the host through the overridden schema, data,
    /// command and validation callbacks.
    /// </summary>
    internal class CableTypeSettingsPage : SettingsPageBase
    {
        /// <summary>
        /// Element id values (as long) of the cable types resolved by the most recent
        /// getDetailsData call; onValueChange applies side-panel checkbox changes to each of them.
        /// </summary>
        private IList<long> m_selectedCableTypeIds = new List<long>();
        public CableTypeSettingsPage(CableSettingsBrowserHost host):base(host) 
        { 
        }

        /// <summary>
        /// Builds the main table columns in a fixed order: name, comments, conductor material,
        /// temperature rating, insulation material and core type.
        /// </summary>
        public override void setUpColumnSchema()
        {
            // Fixed schema id; it is passed to every column created below so they all belong to
            // this table.
            string schemaId = "D350C94E-6C29-45F7-9BA0-AF34524EAA49";
            m_tableSchema.schemaId = schemaId;
            m_tableSchema.columnsDefinition.Clear();

            ColumnDefinition nameDef = Utils.createColumnSchema(schemaId, Model.Constants.NameColumnId, Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties.Resources.String_Name, BrowserDataType.String);
            m_tableSchema.columnsDefinition.Add(nameDef);

            ColumnDefinition commentsDef = Utils.createColumnSchema(schemaId, CableTypeData.CommentsColumnId, Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties.Resources.String_Comments, BrowserDataType.String);
            // Only the comments column sets invalidValue to null; the other columns keep whatever
            // createColumnSchema assigns.
            commentsDef.invalidValue = null;
            m_tableSchema.columnsDefinition.Add(commentsDef);

            ColumnDefinition cduMaterialDef = Utils.createColumnSchema(schemaId, CableTypeData.ConductorMaterialColumnId, Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties.Resources.String_ConductorMaterial, BrowserDataType.Option);
            List<KeyValuePair<string, string>> cduMaterialOptionList = new List<KeyValuePair<string, string>>();
            // The None option goes first, followed by the document's materials. Display text and
            // value are both the name, so onValueChange receives a name and maps it back with
            // getConductorPropertyIdByName.
            cduMaterialOptionList.Add(new KeyValuePair<string, string>(Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties.Resources.String_None, Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties.Resources.String_None));
            foreach (var material in ConductorMaterial.GetConductorMaterials(ServerApp.Instance.ActiveDocument))
            {
                cduMaterialOptionList.Add(new KeyValuePair<string, string>(material.Name, material.Name));
            }
            // choiceList holds a list of option lists; this column supplies a single list.
            cduMaterialDef.choiceList = new List<IList<KeyValuePair<string, string>>> { cduMaterialOptionList };
            m_tableSchema.columnsDefinition.Add(cduMaterialDef);

            ColumnDefinition tempRatingDef = Utils.createColumnSchema(schemaId, CableTypeData.TemperatureRatingColumnId, Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties.Resources.String_TemperatureRating, BrowserDataType.Option);
            List<KeyValuePair<string, string>> tempRatingOptionList = new List<KeyValuePair<string, string>>();
            // Same pattern as conductor material: None first, then every temperature rating name
            // in the active document.
            tempRatingOptionList.Add(new KeyValuePair<string, string>(Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties.Resources.String_None, Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties.Resources.String_None));
            foreach (var tempRating in TemperatureRating.GetTemperatureRatings(ServerApp.Instance.ActiveDocument))
            {
                tempRatingOptionList.Add(new KeyValuePair<string, string>(tempRating.Name, tempRating.Name));
            }
            tempRatingDef.choiceList = new List<IList<KeyValuePair<string, string>>> { tempRatingOptionList };
            m_tableSchema.columnsDefinition.Add(tempRatingDef);

            ColumnDefinition insulationMaterialDef = Utils.createColumnSchema(schemaId, CableTypeData.InsulationMaterialColumnId, Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties.Resources.String_InsulationMaterial, BrowserDataType.Option);
            List<KeyValuePair<string, string>> insulationMaterialOptionList = new List<KeyValuePair<string, string>>();
            // Same pattern again for insulation materials.
            insulationMaterialOptionList.Add(new KeyValuePair<string, string>(Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties.Resources.String_None, Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties.Resources.String_None));
            foreach (var insulationMaterial in InsulationMaterial.GetInsulationMaterials(ServerApp.Instance.ActiveDocument))
            {
                insulationMaterialOptionList.Add(new KeyValuePair<string, string>(insulationMaterial.Name, insulationMaterial.Name));
            }
            insulationMaterialDef.choiceList = new List<IList<KeyValuePair<string, string>>> { insulationMaterialOptionList };
            m_tableSchema.columnsDefinition.Add(insulationMaterialDef);

            ColumnDefinition cableCoreTypeDef = Utils.createColumnSchema(schemaId, CableTypeData.CableCoreTypeColumnId, Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties.Resources.String_CoreType, BrowserDataType.Option);
            // Core type offers exactly two fixed choices taken from resources. onValueChange
            // compares against ToResourceString and converts back with ToCoreType, so these
            // strings must match what those helpers use.
            cableCoreTypeDef.choiceList = new List<IList<KeyValuePair<string, string>>>
            {
                new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties.Resources.String_Single_Core, Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties.Resources.String_Single_Core),
                    new KeyValuePair<string, string>(Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties.Resources.String_Multi_Core, Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties.Resources.String_Multi_Core)                
                }
            };
            m_tableSchema.columnsDefinition.Add(cableCoreTypeDef);
        }

        /// <summary>
        /// Rebuilds the rows from the document each time and packs them all into a single
        /// ServerDataInfo.
        /// </summary>
        public override void setUpRowData()
        {
            m_serverDataList.Clear();
            List<CableTypeData> rowDataList = new List<CableTypeData>();

            // On the first load the map is empty, so the name lookup is skipped and every type
            // gets a new row id. On later loads, names already cached keep their row ids, so
            // selection and focus stay stable across refreshes.
            bool isInitialRowIdNameMapEmpty = m_rowIdElemNameMap.Count == 0;
            foreach (ElementId cableTypeId in CableType.GetCableTypeIds(ServerApp.Instance.ActiveDocument))
            {
                // Ids that no longer resolve to a CableType are skipped rather than producing an
                // empty row.
                if (ServerApp.Instance.ActiveDocument.GetElement(cableTypeId) is not CableType cableType)
                    continue;

                CableTypeData rowData = new CableTypeData();
                rowData.name = cableType.Name; 
                var commentsPara = cableType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_COMMENTS);
                // A missing comments parameter or a null value becomes an empty string.
                rowData.comments = commentsPara?.AsString() ?? string.Empty;

                string rowId = isInitialRowIdNameMapEmpty ? string.Empty : getCachedRowIdByElemName(cableType.Name);
                // An empty rowId means the name was not found in the cache. The row then gets a
                // fresh id, and that id is recorded against the name so later callbacks can
                // resolve it.
                if (string.Empty == rowId)
                {
                    rowData.id = createUniqueRowId(cableType.Name);
                    m_rowIdElemNameMap[rowData.id] = cableType.Name;                                  
                }
                else
                {
                    rowData.id = rowId;
                }

                rowData.conductorMaterial = Utils.getConductorPropertyName(cableType.ConductorMaterial);
                rowData.temperatureRating = Utils.getConductorPropertyName(cableType.TemperatureRating);
                rowData.insulationMaterial = Utils.getConductorPropertyName(cableType.InsulationMaterial);
                // Core type is sent as the localized resource string, the same text offered by the
                // core type column choices.
                rowData.cableCoreType = Utils.ToResourceString(cableType.CoreType);

                rowDataList.Add(rowData);
            }

            string rowsJson = List2Json(rowDataList);
            // All rows travel in one entry with an empty Guid and empty string; m_serverDataList
            // was cleared at the start, so it holds only this entry.
            ServerDataInfo info = new ServerDataInfo(Guid.Empty, string.Empty, rowsJson);
            m_serverDataList.Add(info);
        }

        /// <summary>
        /// Defines the side panel as a checkbox list with a read-only cable size name and a usable
        /// flag.
        /// </summary>
        public override void setUpDetailsSchema()
        {
            string detailsSchemaId = "B51013EF-C998-4986-898F-FA22ACDDC0AE";
            m_detailsSchema.detailsSchemaId = detailsSchemaId;
            m_detailsSchema.itemsDefinition = new List<ColumnDefinition>();

            ColumnDefinition nameDef = Utils.createColumnSchema(detailsSchemaId, Model.Constants.NameColumnId, Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties.Resources.String_CableSize, BrowserDataType.String);
            // The size name is display only; only the usable column can be edited.
            nameDef.isEditor = false;
            m_detailsSchema.itemsDefinition.Add(nameDef);

            ColumnDefinition usableDef = Utils.createColumnSchema(detailsSchemaId, CableSizeUsableData.CableSizeUsableColumnId, Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties.Resources.String_Usable, BrowserDataType.Boolean);
            m_detailsSchema.itemsDefinition.Add(usableDef);

            m_detailsSchema.controlType = DetailContolType.CheckBox; 
        }

        /// <summary>
        /// rowsJson is a JSON array of row id strings. The result is a JSON array whose elements
        /// are themselves JSON strings, because each CableSizeUsableData is serialized on its own
        /// before the list is serialized.
        /// </summary>
        public override string getDetailsData(string rowsJson)
        {
            // Cleared on every call so the selection reflects only this request, even when the
            // method returns early with "[]".
            m_selectedCableTypeIds.Clear();
            IList<string> rowIdList = JsonConvert.DeserializeObject<IList<string>>(rowsJson);

            foreach (string rowId in rowIdList)
            {
                string id = Utils.getRawRowId(rowId);
                if (m_rowIdElemNameMap.ContainsKey(id))
                {
                    // Rows are resolved by the cached element name. Rows whose name no longer
                    // matches a cable type are dropped from the selection.
                    ElementId cableTypeId = CableType.GetCableTypeId(ServerApp.Instance.ActiveDocument, m_rowIdElemNameMap[id]);
                    if (cableTypeId != ElementId.InvalidElementId)
                    {
                        m_selectedCableTypeIds.Add(cableTypeId.Value);
                    }
                }
            }

            if (m_selectedCableTypeIds.Count == 0)
            {
                // No resolvable selection gives an empty list, and m_selectedCableTypeIds stays
                // empty, so later checkbox edits do nothing.
                return "[]";
            }

            // Find first selected CableType for reference cable type sizes
            CableType firstSelectedCableType = null;
            IList<CableType> selectedCableTypes = new List<CableType>();

            // Second pass turns the stored id values back into elements; any id that no longer
            // resolves to a CableType is skipped.
            foreach (long cableTypeId in m_selectedCableTypeIds)
            {
                var cableType = ServerApp.Instance.ActiveDocument.GetElement(new ElementId(cableTypeId)) as CableType;
                if (cableType == null)
                    continue;

                if (firstSelectedCableType == null)
                {
                    firstSelectedCableType = cableType;
                }

                selectedCableTypes.Add(cableType);
            }

            if (firstSelectedCableType == null)
            {
                return "[]";
            }

            // Use first cable type's sizes, and mark each as usable/mixed/unusable
            IList<string> detailsDataList = new List<string>();
            // Every cable size in the document gets one checkbox entry, whether or not any
            // selected type currently allows it.
            foreach (CableSize cableSize in CableSize.GetCableSizes(ServerApp.Instance.ActiveDocument))
            {
                CableSizeUsableData detailsData = new CableSizeUsableData();
                // Entry id is the first selected type's name and the size name joined by '|'.
                detailsData.id = $"{firstSelectedCableType.Name}|{cableSize.Name}";
                detailsData.name = cableSize.Name;
                
                // Determine usable value based on all selected cable types
                bool firstUsable = firstSelectedCableType.IsCableSizeUsable(cableSize.Id);
                // 0 means unusable and 1 means usable, taken from the first selected type.
                detailsData.usable = Convert.ToInt32(firstUsable);

                // Check if there's any mixed state among selected cable types
                foreach (CableType cableType in selectedCableTypes)
                {
                    // The loop includes the first type, which always matches itself. Example:
                    // three types where a size is usable in the first two but not the third gives
                    // 1, then 1, then a mismatch, so usable becomes 2.
                    if (cableType.IsCableSizeUsable(cableSize.Id) != firstUsable)
                    {
                        detailsData.usable = 2; // Mixed state
                        break;
                    }
                }

                detailsDataList.Add(JsonConvert.SerializeObject(detailsData));
            }

            return JsonConvert.SerializeObject(detailsDataList);
        }
   
        /// <summary>
        /// Dispatches three command ids: the first creates a cable type, the second deletes the
        /// selected ones, the third duplicates the first selected one. Any other id falls through
        /// to setting m_dirty.
        /// </summary>
        public override void onCommand(string cmdId, string rowsJson)
        {
            if ("D209751B-F092-4087-93D7-CA0A88B1BA74" == cmdId)
            {
                // A null result ends the command without marking the page dirty.
                var cableType = CableType.Create(ServerApp.Instance.ActiveDocument);                
                if (cableType == null)
                    return;

                // Queues the new type's row id for focus; the Guid.Empty key matches the single
                // ServerDataInfo entry built in setUpRowData.
                m_rowIdsToFocusAfterEditing.Add(new KeyValuePair<string, string>(Guid.Empty.ToString(), createUniqueRowId(cableType.Name)));
            }
            else if ("6578B791-BABC-4713-AD7C-14AFD58BDCFC" == cmdId)
            {
                // rowsJson is the JSON array of selected row ids.
                IList<string> rowIdList = JsonConvert.DeserializeObject<IList<string>>(rowsJson);
                bool inUse = false;
                bool someDeleted = false;

                IList<ElementId> cableTypeIds = CableType.GetCableTypeIds(ServerApp.Instance.ActiveDocument);
                // With only one cable type in the document, nothing is deleted and m_dirty stays
                // unchanged.
                if (cableTypeIds.Count == 1)
                {
                    // do not ever delete last cable type
                    return;
                }
    
                int deletedCount = 0;
                foreach (string rowId in rowIdList)
                {
                    string id = Utils.getRawRowId(rowId);

                    if (m_rowIdElemNameMap.ContainsKey(id))
                    {
                        ElementId cableTypeId = CableType.GetCableTypeId(ServerApp.Instance.ActiveDocument, m_rowIdElemNameMap[id]);
                        if (ElementId.InvalidElementId != cableTypeId)
                        {
                            if (isCableTypeInUse(cableTypeId))
                            {
                                inUse = true;
                            }
                            else
                            {
                                // deletedCount counts deletable types before deleting them. When
                                // it reaches the document's total, that type is skipped so at
                                // least one remains. Example: 3 types, all selected and none in
                                // use: the first two are deleted and the third is kept. Types that
                                // are in use do not count.
                                if (++deletedCount == cableTypeIds.Count)
                                {
                                    continue;
                                }

                                ServerApp.Instance.ActiveDocument.Delete(cableTypeId);
                                // The row mapping is removed together with the element, so later
                                // lookups for that row fail instead of pointing to a deleted type.
                                m_rowIdElemNameMap.Remove(id);
                                someDeleted = true;
                            }
                        }
                    }
                }

                // One dialog covers every in-use type in the selection, shown after all deletions
                // have run.
                if (inUse) Utils.showInUseDialog();
                // When only delete row contain not used CableType, we don't need new row editable and don't need client mark his dirty.
                if (!someDeleted) return;
            }
            else if ("0003843D-FAB2-43BC-8080-CAD7748401E9" == cmdId)
            {
                IList<string> rowIdList = JsonConvert.DeserializeObject<IList<string>>(rowsJson);

                if (rowIdList.Count > 0)
                {
                    // Only the first selected row is duplicated. An unknown row, a missing element
                    // or a failed duplicate returns before m_dirty is set.
                    string id = Utils.getRawRowId(rowIdList[0]);
                    if (!m_rowIdElemNameMap.ContainsKey(id))
                    {
                        return;
                    }

                    ElementId cableTypeId = CableType.GetCableTypeId(ServerApp.Instance.ActiveDocument, m_rowIdElemNameMap[id]);
                    if (ElementId.InvalidElementId == cableTypeId)
                    {
                        return;
                    }

                    var sourceCableType = ServerApp.Instance.ActiveDocument.GetElement(cableTypeId) as CableType;
                    if (sourceCableType == null)
                    {
                        return;
                    }

                    var duplicateCableType = sourceCableType.Duplicate();
                    if (duplicateCableType == null)
                    {
                        return;
                    }

                    m_rowIdsToFocusAfterEditing.Add(new KeyValuePair<string, string>(Guid.Empty.ToString(), createUniqueRowId(duplicateCableType.Name)));
                }
            }
            // Reached after a successful create, after a delete that removed something, after
            // duplicate when the selection was empty or the duplicate succeeded, and for unmatched
            // command ids.
            m_dirty = true;
        }

        /// <summary>
        /// Handles two kinds of edits: side-panel usable checkboxes, applied to every selected
        /// type, and main-table cells, applied to the one cable type in that row.
        /// </summary>
        public override void onValueChange(string rowId, string columnId, string value)
        {
            if (CableSizeUsableData.CableSizeUsableColumnId == columnId)
            {
                // The cable size is looked up by the raw form of the side-panel row id; an unknown
                // size ends the edit silently.
                ElementId cableSizeId = CableSize.GetCableSizeIdByName(ServerApp.Instance.ActiveDocument, Utils.getRawRowId(rowId));
                if (ElementId.InvalidElementId == cableSizeId)
                {
                    return;
                }

                bool inUse = false;
                foreach (long cableTypeId in m_selectedCableTypeIds)
                {
                    var cableType = ServerApp.Instance.ActiveDocument.GetElement(new ElementId(cableTypeId)) as CableType;
                    if (cableType == null)
                        continue;
                    // "0" turns a size off and any other integer turns it on; int.Parse throws on
                    // non-numeric text.
                    int newIsUsable = int.Parse(value);
                    // Unchecking is blocked only for types that a power circuit uses with this
                    // exact size. Those types stay unchanged, while the other selected types are
                    // still updated.
                    if (newIsUsable == 0 && isCableSizeInUse(cableSizeId, new ElementId(cableTypeId)))
                    {
                        inUse = true;  // do not need do any more, just let dialog show later
                    }
                    else
                    {
                        cableType.SetCableSizeUsable(cableSizeId, newIsUsable != 0);
                    }
                }

                if (inUse)
                {
                    Utils.showInUseDialog();
                }
                // The side-panel branch notifies the host and returns without setting m_dirty or
                // queuing a row for focus.
                m_host.HandleEvent(new object[] { "SidePanelDataChanged" });
                return;
            }

            string id = Utils.getRawRowId(rowId);
            if (!m_rowIdElemNameMap.ContainsKey(id))
            {
                return;
            }

            // Table rows are resolved through the cached name, so the map must be current for the
            // edit to reach the element.
            ElementId rowCableTypeId = CableType.GetCableTypeId(ServerApp.Instance.ActiveDocument, m_rowIdElemNameMap[id]);
            if (ElementId.InvalidElementId == rowCableTypeId)
            {
                return;
            }

            var rowCableType = ServerApp.Instance.ActiveDocument.GetElement(rowCableTypeId) as CableType;
            if (rowCableType == null)
                return;

            if (CableTypeData.ConductorMaterialColumnId == columnId)
            {
                ElementId materialId = Utils.getConductorPropertyIdByName(ConductorPropertyType.Material, value);
                // Each property branch returns early when the value is unchanged, so no focus
                // entry is queued and m_dirty is not set.
                if (rowCableType.ConductorMaterial == materialId) return;
                rowCableType.ConductorMaterial = materialId;
            }
            else if (CableTypeData.InsulationMaterialColumnId == columnId)
            {
                ElementId insulationMatId = Utils.getConductorPropertyIdByName(ConductorPropertyType.InsulationMaterial, value);
                if (rowCableType.InsulationMaterial == insulationMatId) return;
                rowCableType.InsulationMaterial = insulationMatId;
            }
            else if (CableTypeData.TemperatureRatingColumnId == columnId)
            {
                ElementId temporatureRatingId = Utils.getConductorPropertyIdByName(ConductorPropertyType.TemperatureRating, value);
                if (rowCableType.TemperatureRating == temporatureRatingId) return;
                rowCableType.TemperatureRating = temporatureRatingId;
            }
            else if (CableTypeData.CableCoreTypeColumnId == columnId)
            {
                // The incoming value is the localized core type text; ToCoreType converts it back
                // to the enum.
                if (value == Utils.ToResourceString(rowCableType.CoreType)) return;
                rowCableType.CoreType = Utils.ToCoreType(value);
            }
            else if (Model.Constants.NameColumnId == columnId)
            {
                if (rowCableType.Name == value) return;
                rowCableType.Name = value;
                // The map is updated after a rename so later callbacks for this row look up the
                // new name.
                m_rowIdElemNameMap[id] = value;
            }
            else if (CableTypeData.CommentsColumnId == columnId)
            {
                Parameter para = rowCableType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_COMMENTS);
                // When the comments parameter is missing, nothing is written, but the row is still
                // queued for focus and marked dirty below.
                if (para != null && para.AsString() != value)
                {
                    para.Set(value);
                }
            }
            // Every table-cell edit that reaches this point queues its row for focus and marks the
            // page dirty.
            m_rowIdsToFocusAfterEditing.Add(new KeyValuePair<string, string>(Guid.Empty.ToString(), id));
            m_dirty = true;
        }

        /// <summary>
        /// Returns an empty string when a value is accepted, otherwise a localized error message.
        /// Unknown rows and every column except name are accepted without checks.
        /// </summary>
        public override string onValidateValue(string rowId, string columnId, string value)
        {
            string id = Utils.getRawRowId(rowId);
            if (!m_rowIdElemNameMap.ContainsKey(id))
            {
                return string.Empty;
            }

            if (Model.Constants.NameColumnId == columnId)
            {
                // Leading and trailing spaces are trimmed before the checks, so a name of only
                // spaces counts as empty.
                value = value?.Trim();
                if (string.IsNullOrEmpty(value))
                {
                    return Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties.Resources.String_ErrorNameEmpty;
                }

                if (Utils.isStringInValid(value))
                {
                    return Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties.Resources.String_ErrorContainInvalidCharacter;
                }

                // If the row's cached name no longer resolves, the value is accepted rather than
                // reported.
                ElementId cableTypeId = CableType.GetCableTypeId(ServerApp.Instance.ActiveDocument, m_rowIdElemNameMap[id]);
                if (cableTypeId == ElementId.InvalidElementId)
                {
                    return String.Empty;
                }

                ElementId rowCableTypeId = CableType.GetCableTypeId(ServerApp.Instance.ActiveDocument, value);
                // A name counts as a duplicate only when another cable type already has it.
                // Example: re-entering the row's own name resolves to the same id and is accepted.
                if (rowCableTypeId != ElementId.InvalidElementId && rowCableTypeId != cableTypeId)
                {
                    return Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties.Resources.String_ErrorNameDuplicate;
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// True only when exactly one row is selected and the document holds exactly one cable
        /// type, matching the rule in onCommand that the last type is never deleted.
        /// </summary>
        internal bool disableDeleteTool(string rowsJson)
        {
            IList<ElementId> cableTypeIds = CableType.GetCableTypeIds(ServerApp.Instance.ActiveDocument);
            IList<string> rowIdList = JsonConvert.DeserializeObject<IList<string>>(rowsJson);
            return rowIdList.Count == 1 && cableTypeIds.Count == 1;
        }

        public override string getContentToolsConfig(string rowsJson)
        {
            // Enables the duplicate tool, and disables delete when removing the selection would
            // leave no cable type.
            ContentToolOptions getToolsConfigOption = new ContentToolOptions
            {
                hasDuplicateTool = true,
                disableDeleteTool = disableDeleteTool(rowsJson)
            };

            return createContentToolsConfig(rowsJson, getToolsConfigOption);
        }

        /// <summary>
        /// A cable type counts as in use when a power circuit references it as its cable type, or
        /// when a wire's type id equals it. Circuits of other types are ignored.
        /// </summary>
        private bool isCableTypeInUse(ElementId cableTypeId)
        {
            if (m_host.AllCircuits.Any(circuit => circuit.CircuitType == CircuitType.Power && circuit.CableType == cableTypeId))
            {
                return true;
            }

            if (m_host.AllWires.Any(wire => wire.GetTypeId() == cableTypeId))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only power circuits that use both this cable type and this size count; wires are not
        /// checked here.
        /// </summary>
        private bool isCableSizeInUse(ElementId cableSizeId, ElementId cableTypeId)
        {
            if (m_host.AllCircuits.Any(circuit => circuit.CircuitType == CircuitType.Power && circuit.CableType == cableTypeId && circuit.CableSize == cableSizeId))
            {
                return true;
            }
            return false;
        }
    }
        
    /// <summary>
    /// Plain holder with public id and name string fields.
    /// </summary>
    internal class ConductorPropertyData
    {
        public string id;
        public string name;
    }
}
