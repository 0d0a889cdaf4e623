using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.CoordinationModelDB;
using Autodesk.Revit.UI.Enums;
using Newtonsoft.Json;
using Autodesk.LightboxDB;
using LightboxClientManager = Autodesk.Revit.DB.LightboxClientManager;
using Autodesk.LightboxUI.ChangesReview;

namespace Autodesk.LightboxUI
{
    /// <summary>
    /// Static helpers that push and clear temporary highlight overrides for objects from external
    /// data type instances and for local elements. All overrides are registered with the client
    /// manager so the reset methods can find and remove them later.
    /// </summary>
    static internal class HighlightHelper
    {
        /// <summary>
        /// Temporary highlight objects - if no externalobjects are available then use localObjects parameter
        /// </summary>
        /// <param name="doc">Document handle</param>
        /// <param name="ediohds">the external data instances with objects that should be highlited</param>
        /// <param name="localObjects">Objects that should be highlited</param>
        public static void TemporaryHighlightObjects(Document doc, HashSet<ExternalDataInstanceObjectsHighlightData> ediohds, HashSet<ElementId> localObjects)
        {
            // When localObjects is given, the same set is used and gets the highlighted instance
            // ids added to it, so the caller's set is changed by this call.
            var allHighlightedInstances = localObjects != null ? localObjects : new HashSet<ElementId>();
            // With no external data, only the local objects are highlighted. With neither, nothing
            // is overridden or redrawn.
            if (ediohds != null && ediohds.Any())
            {
                //IMPORTANT: do not change the code in the assumption that it works like in R2022 !!!  * Currently more than one externaldatatype instance could contain the objects !
                BIM360ExternalDataTypeServer bim360Server = BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer();

                // If no server is available, external objects are skipped silently and only the
                // local objects are processed.
                if (bim360Server != null)
                {
                    foreach (var instanceObjectPair in ediohds)
                    {
                        // Entries without object ids or without a data type are skipped, because
                        // there is nothing to draw for them.
                        if (instanceObjectPair.ExternalObjectsLmvIds != null && instanceObjectPair.ExternalObjectsLmvIds.Any() && instanceObjectPair.EDI != null)
                        {
                            GraphicsData graphicsData = new GraphicsData {
                                overrideColor = instanceObjectPair.ObjectsColor,
                                overrideColorTransparency = instanceObjectPair.ObjectsColorTransparency,
                                defaultColor = instanceObjectPair.ObjectsDefaultColor,
                                defaultColorTransparency = instanceObjectPair.ObjectsDefaultColorTransparency
                            };
                            //IMPORTANT: do not change the code in assumption that it works like R2022 !!!  * Currently active reviews have all objects in single externaldatatype instance ! 
                            //           Do not change the code for active reviews !

                            //Draw external objects from the prevModelVersion label so in case an object was deleted it can still be drawn from the model that contains it
                            if (bim360Server.OverrideGraphicsColor(doc, null, instanceObjectPair.EDI, instanceObjectPair.InstanceId, instanceObjectPair.ExternalObjectsLmvIds,
                                graphicsData, instanceObjectPair.ModelVersionLabelToDrawExternalObjects))
                            {
                                // The instance is only added when the server reports that the
                                // override was applied. This keeps the redraw set to instances
                                // that actually changed.
                                allHighlightedInstances.Add(instanceObjectPair.InstanceId);
                            }
                        }
                    }
                }
            }

            // The overrides are registered before the redraw is requested, so the redraw shows the
            // new colours. allHighlightedInstances is never null here.
            if (allHighlightedInstances != null && allHighlightedInstances.Any())
            {
                LightboxClientManager.GetInstance().AddTemporaryGraphicsOverrides(doc, allHighlightedInstances);
                LightboxClientManager.GetInstance().RequestGraphicalUpdateForElements(doc, allHighlightedInstances);
            }
        }

        /// <summary>
        /// Highlight objects from versionInstances with the specified color - internal use
        /// </summary>
        /// <param name="edt">The external data type</param>
        /// <param name="edtInstances">A set of external data instances</param>
        /// <param name="objectIdsToHighlight">A list of object ids to highlight</param>
        /// <param name="highlightColor">An optional value for the color to override (currently used in change tracking)</param>
        /// <param name="prevVersionLabel">The previous version label where the externalIds should be searched for</param>
        /// <returns>Returns a set of highlight data that can be used for temporary highlight</returns>
        static private HashSet<ExternalDataInstanceObjectsHighlightData> BuildExternalDataInstanceObjectsHighlightData(ExternalDataType edt,
            HashSet<ElementId> edtInstances, HashSet<ulong> objectIdsToHighlight, Color highlightColor, string prevVersionLabel = null)
        {
            // The result stays empty when there are no ids, so callers can union it without
            // checking.
            var externalObjectsruntimeData = new HashSet<ExternalDataInstanceObjectsHighlightData>();

            // objectIdsToHighlight must not be null. An empty set produces no entries, so no
            // instance is overridden with an empty object list.
            if (objectIdsToHighlight.Any())
            {
                // One entry per instance, because more than one instance of the data type may hold
                // the objects. Every entry shares the same ids set rather than a copy.
                foreach (var instanceId in edtInstances)
                {
                    ExternalDataInstanceObjectsHighlightData ediohd = new ExternalDataInstanceObjectsHighlightData {
                        InstanceId = instanceId,
                        EDI = edt,
                        ExternalObjectsLmvIds = objectIdsToHighlight,
                        ObjectsColor = highlightColor,
                        ObjectsColorTransparency = DBConfigurationHelper.Instance.GetChangedObjectsTransparency(),
                        ObjectsDefaultColor = DBConfigurationHelper.Instance.GetUnchangedObjectsColorRGB(),
                        ObjectsDefaultColorTransparency = DBConfigurationHelper.Instance.GetUnchangedObjectsTransparency(),
                        ModelVersionLabelToDrawExternalObjects = prevVersionLabel
                    };
                    // Entries are added by reference. Whether two equal-looking entries collapse
                    // depends on how the type defines equality.
                    externalObjectsruntimeData.Add(ediohd);
                }
            }

            return externalObjectsruntimeData;
        }

        /// <summary>
        /// Temporary highlight of external objects - use this to show/unshow highlight of external objects
        /// Requires the active review data
        /// </summary>
        /// <param name="doc">the current document handle</param>
        /// <param name="edt">The external data type to search this data in</param>
        /// <param name="addedExternalIds">added objects ids from connector</param>
        /// <param name="modifiedExternalIds">modified objects ids from connector</param>
        /// <param name="deletedExternalIds">deleted objects ids from connector</param>
        /// <param name="selectedObjectsToHighlight">Optional set of selected objects to highlight - the other objects will be unhighlighted</param>
        /// <param name="prevVersionLabel">Label key for where to find the deleted objects</param>
        /// <returns>Returns a set of instances that where highlighted</returns>
        public static HashSet<ExternalDataInstanceObjectsHighlightData> HighlightExternalChangedObjects(Document doc, ExternalDataType edt,
            HashSet<string> addedExternalIds, HashSet<string> modifiedExternalIds, HashSet<string> deletedExternalIds,
            HashSet<JSChangedObject> selectedObjectsToHighlight, string prevVersionLabel)
        {
            // Null is returned for invalid input, while an empty set means the input was valid but
            // there was nothing to highlight. Callers can tell the two cases apart.
            HashSet<ExternalDataInstanceObjectsHighlightData> versionRuntimeData = null;
            if (doc == null || edt == null)
            {
                return versionRuntimeData;
            }

            // All three id sets must be non-null, even when empty. The filtering below also
            // removes items from them, so the caller's sets are changed by this call.
            if (addedExternalIds == null || modifiedExternalIds == null || deletedExternalIds == null)
            {
                return versionRuntimeData;
            }

            // Without instances of this data type in the document, nothing is highlighted and null
            // is returned.
            var edtInstances = new HashSet<ElementId>(ExternalDataTypeManager.GetInstancesOfExternalDataType(doc, edt)); //version instances data
            if (edtInstances.Count > 0)
            {
                // Added and modified ids are looked up together in the current version. Deleted
                // ids are looked up separately in the previous version.
                var modifiedIds = addedExternalIds.Union(modifiedExternalIds).ToHashSet(); //both added and modified

                BIM360ExternalDataTypeServer bim360Server = BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer();
                if (bim360Server == null)
                {
                    return versionRuntimeData;
                }
                // Ids that cannot be resolved are dropped from the mapping. Later lookups
                // therefore use ContainsKey and TryGetValue instead of the indexer.
                var addOrMod_lmvIdsMapping = bim360Server.FindLmvIds(edt, modifiedIds);
                // For example, 10 requested ids with 8 found gives check = 2, which triggers the
                // warning.
                var check = modifiedIds.Count - addOrMod_lmvIdsMapping.Count;
                if (check > 0)
                {
                    Application.PostInHouseDbgWarn($"Could not highlight {check} added/modfied objects because their ids cannot be found in the model !", "Alex Fenwick", "2023/01/11");
                }

                Dictionary<string, ulong> deleted_lmvIdsMapping = null;
                versionRuntimeData = new HashSet<ExternalDataInstanceObjectsHighlightData>();

                HashSet<ulong> highlighted_export_ids = new HashSet<ulong>();
                HashSet<ulong> highlighted_del_ids = new HashSet<ulong>();

                // Selected ids are removed first, so they get the preselection colour below
                // instead of the change colour.
                if (addedExternalIds.Any())
                {
                    //HACK: Filter out previously selected and highlighted objects since the Inventor's webview reloaded the page and the active review highlights have default color and not the correct preselect color
                    if (selectedObjectsToHighlight != null && selectedObjectsToHighlight.Any())
                    {
                        // One compare object is reused for every id. Matching relies on how
                        // JSChangedObject defines equality on ChangeType and ExternalId.
                        JSChangedObject objToCompare = new JSChangedObject { ChangeType = "added" };
                        addedExternalIds.RemoveWhere(id =>
                        {
                            objToCompare.ExternalId = id;
                            return selectedObjectsToHighlight.Contains(objToCompare);
                        });
                    }

                    // Unresolved ids are skipped. If none resolve, the helper returns an empty set
                    // and nothing is added.
                    var ids = addedExternalIds.Where(e => addOrMod_lmvIdsMapping.ContainsKey(e)).Select(e => addOrMod_lmvIdsMapping[e]).ToHashSet();
                    var newParameters = BuildExternalDataInstanceObjectsHighlightData(edt, edtInstances, ids, DBConfigurationHelper.Instance.GetAddedObjectsColorRGB());
                    versionRuntimeData.UnionWith(newParameters);
                }
                // Same filtering as for added ids. Selected modified objects are taken out so the
                // preselection colour wins.
                if (modifiedExternalIds.Any())
                {
                    //HACK: Filter out previously selected and highlighted objects since the Inventor's webview reloaded the page and the active review highlights have default color and not the correct preselect color
                    if (selectedObjectsToHighlight != null && selectedObjectsToHighlight.Any())
                    {
                        JSChangedObject objToCompare = new JSChangedObject { ChangeType = "modified" };
                        modifiedExternalIds.RemoveWhere(id =>
                        {
                            objToCompare.ExternalId = id;
                            return selectedObjectsToHighlight.Contains(objToCompare);
                        });
                    }

                    // Unresolved modified ids are skipped in the same way before building the
                    // highlight entries.
                    var ids = modifiedExternalIds.Where(e => addOrMod_lmvIdsMapping.ContainsKey(e)).Select(e => addOrMod_lmvIdsMapping[e]).ToHashSet();
                    var newParameters = BuildExternalDataInstanceObjectsHighlightData(edt, edtInstances, ids, DBConfigurationHelper.Instance.GetModifiedObjectsColorRGB());
                    versionRuntimeData.UnionWith(newParameters);
                }
                // Deleted objects exist only in the previous version. Without its label they
                // cannot be located, so they are skipped.
                if (deletedExternalIds.Any() && !String.IsNullOrEmpty(prevVersionLabel))
                {
                    // check is reused for the deleted ids, so the warning counts only the deleted
                    // objects that could not be found.
                    deleted_lmvIdsMapping = bim360Server.FindLmvIds(edt, deletedExternalIds, prevVersionLabel);
                    check = deletedExternalIds.Count - deleted_lmvIdsMapping.Count;
                    if (check > 0)
                    {
                        Application.PostInHouseDbgWarn($"Could not highlight {check} deleted objects because their ids cannot be found in the model !", "Alex Fenwick", "2023/01/11");
                    }

                    // If nothing resolved, the selection filtering below is skipped as well, and
                    // deletedExternalIds keeps its selected ids.
                    if (deleted_lmvIdsMapping != null && deleted_lmvIdsMapping.Any())
                    {//HACK: Filter out previously selected and highlighted objects since the Inventor's webview reloaded the page and the active review highlights have default color and not the correct preselect color
                     //BUG PL- 1746
                        if (selectedObjectsToHighlight != null && selectedObjectsToHighlight.Any())
                        {
                            // Same filtering as above, using the "deleted" change type so only
                            // selected deleted objects are removed.
                            JSChangedObject objToCompare = new JSChangedObject { ChangeType = "deleted" };
                            deletedExternalIds.RemoveWhere(id =>
                            {
                                objToCompare.ExternalId = id;
                                return selectedObjectsToHighlight.Contains(objToCompare);
                            });
                        }

                        //if have not been removed continue here -> highlighted the deleted ids
                        if (deletedExternalIds.Any())
                        {
                            // Entries carry prevVersionLabel, so the objects are drawn from the
                            // version that still contains them.
                            var ids = deletedExternalIds.Where(e => deleted_lmvIdsMapping.ContainsKey(e)).Select(e => deleted_lmvIdsMapping[e]).ToHashSet();
                            var newParameters = BuildExternalDataInstanceObjectsHighlightData(edt, edtInstances, ids, DBConfigurationHelper.Instance.GetDeletedObjectsColorRGB(), prevVersionLabel);
                            versionRuntimeData.UnionWith(newParameters);
                        }
                    }
                }

                //Preselected - multiple previously selected objects
                var highlightedColor = ColorOptions.GetColorOptions().PreselectionColor;
                // A null selection is treated as empty. This loop runs even when the change sets
                // were empty, so the selection is still highlighted.
                foreach (var selectedObj in selectedObjectsToHighlight ?? Enumerable.Empty<JSChangedObject>())
                {
                    // Anything that is not "deleted" is resolved against the current-version
                    // mapping. Deleted objects use the previous-version mapping, which stays null
                    // when no label was given or there were no deleted ids.
                    if (!String.Equals(selectedObj.ChangeType, "deleted")
                        && (addOrMod_lmvIdsMapping != null) && addOrMod_lmvIdsMapping.TryGetValue(selectedObj.ExternalId, out ulong objId))
                    {
                        highlighted_export_ids.Add(objId);
                    }
                    else if (String.Equals(selectedObj.ChangeType, "deleted") && (deleted_lmvIdsMapping != null) && deleted_lmvIdsMapping.TryGetValue(selectedObj.ExternalId, out ulong delObjId))
                    {
                        // Selected deleted ids end up in their own set so they can be drawn from
                        // the previous version.
                        highlighted_del_ids.Add(delObjId);
                    }
                }

                // Preselected objects are added after the change colours. Since the selected ids
                // were filtered out of the change sets, each object gets one colour only.
                if (highlighted_export_ids != null && highlighted_export_ids.Any())
                {
                    var exportToHighlight = BuildExternalDataInstanceObjectsHighlightData(edt, edtInstances, highlighted_export_ids, highlightedColor);
                    versionRuntimeData.UnionWith(exportToHighlight);
                }

                if (highlighted_del_ids != null && highlighted_del_ids.Any())
                {
                    // prevVersionLabel is passed so selected deleted objects are drawn from the
                    // previous version.
                    var delToHighlight = BuildExternalDataInstanceObjectsHighlightData(edt, edtInstances, highlighted_del_ids, highlightedColor, prevVersionLabel);
                    versionRuntimeData.UnionWith(delToHighlight);
                }

                if (versionRuntimeData.Any())
                {
                    // An empty local set is passed, so only the external instances that were
                    // actually overridden get redrawn.
                    TemporaryHighlightObjects(doc, versionRuntimeData, new HashSet<ElementId>());
                }
            }
            // The returned data lets callers reset the same highlights later.
            return versionRuntimeData;
        }

        /// <summary>
        /// Reset the temporary highlights for the given localobjects and external objects - use this from client plugin to reset changes
        /// </summary>
        /// <param name="doc">The current document</param>
        /// <param name="instanceId">External data type instance id</param>
        /// <param name="edi">External data type</param>
        /// <param name="externalObjects">versions of objects</param>
        /// <param name="localObjects">Objects for the document</param>
        public static void ResetTemporaryHighlightedObjects(Document doc, ElementId instanceId, ExternalDataType edi, HashSet<int> externalObjects = null, HashSet<ElementId> localObjects = null)
        {
            // Only this one instance is reset on the server. A null externalObjects list is passed
            // through unchanged.
            BIM360ExternalDataTypeServer bim360Server = BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer();
            if (bim360Server != null)
            {
                //Reset temporary overrides
                //IMPORTANT/ASSUMPTION : this method should be called once per instance_id -> do not change/update the code using instanceId in the assumption it works like in R22 !!!
                bim360Server.ResetGraphicsColorOverride(doc, null, edi, instanceId, externalObjects != null ? externalObjects.ToList() : null);
            }

            // Given local objects take priority. Otherwise every temporary override registered for
            // the document is cleared.
            HashSet<ElementId> uniqueObjects = null;
            if (localObjects != null)
            {
                uniqueObjects = localObjects;
            }
            else
            {
                var tempOverrides = LightboxClientManager.GetInstance().GetTemporaryGraphicsOverrides(doc);
                if (tempOverrides != null && tempOverrides.Count > 0)
                {
                    // Copied into a new set so that adding instanceId below does not change the
                    // manager's collection.
                    uniqueObjects = new HashSet<ElementId>(tempOverrides);
                }
            }

            if (uniqueObjects == null)
            {
                uniqueObjects = new HashSet<ElementId>();
            }
            // The instance is always included, so it is redrawn even when no other overrides are
            // registered. The given localObjects set is changed by this line.
            uniqueObjects.Add(instanceId); //in case no temporary highlighted elements are found add the externaldatatype instance

            LightboxClientManager.GetInstance().RemoveTemporaryGraphicsOverrides(doc, uniqueObjects);
            // Always true at this point, because instanceId was added above.
            if (uniqueObjects != null && uniqueObjects.Any())
            {
                LightboxClientManager.GetInstance().RequestGraphicalUpdateForElements(doc, uniqueObjects);
            }
        }

        /// <summary>
        /// Reset the temporary highlight for the external objects - this method works for all external data type instances
        /// </summary>
        /// <param name="doc">the current document</param>
        /// <returns>Returns true if it reseted some highlights otherwise returns false - use this to see if it already unhighlighted or not !</returns>
        public static bool ResetTemporaryHighlightOfExternalObjects(Document doc, ExternalDataType edt)
        {
            // Returns false for null input, no instances, no server, or when no instance reported
            // a reset.
            bool result = false;
            if (doc != null && edt != null)
            {
                var edtInstances = new HashSet<ElementId>(ExternalDataTypeManager.GetInstancesOfExternalDataType(doc, edt));
                //IMPORTANT: do not change the code in the assumption that it works like in R2022 !!!  * Currently more than one externaldatatype instance could contain the objects !
                if (edtInstances.Count > 0)
                {
                    //IMPORTANT: do not change the code in assumption that it works like R2022 !!! ( for each instance !! check whether it is ok with java - see OverrideGraphicsColor )
                    //           Do not change the code for active reviews !
                    BIM360ExternalDataTypeServer bim360Server = BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer();
                    if (bim360Server != null)
                    {
                        HashSet<ElementId> allResetInstances = new HashSet<ElementId>();
                        // Every instance is reset, since more than one instance of the type may
                        // hold highlighted objects.
                        foreach (var instanceId in edtInstances)
                        {
                            if (bim360Server.ResetGraphicsColorOverride(doc, null, edt, instanceId))
                            {
                                allResetInstances.Add(instanceId);
                            }
                        }

                        //DMND0005231 Available. Acceptance Test #3.
                        if (allResetInstances != null && allResetInstances.Any())
                        {
                            result = true;//some highlights have been reset
                            // Only the instances that reported a reset are removed and redrawn.
                            LightboxClientManager.GetInstance().RemoveTemporaryGraphicsOverrides(doc, allResetInstances);
                            LightboxClientManager.GetInstance().RequestGraphicalUpdateForElements(doc, allResetInstances);                            
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns only the keys that resolved. A null input set or a missing server gives an empty
        /// set.
        /// </summary>
        public static HashSet<int> GetRevitKeysForExternalLightboxIds(Document doc, ExternalDataType edi, HashSet<string> lightboxIds)
        {
            HashSet<int> result = new HashSet<int>();
            if (lightboxIds != null)
            {
                BIM360ExternalDataTypeServer bim360Server = BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer();
                if (bim360Server != null)
                {
                    foreach (var id in lightboxIds)
                    {
                        var key = bim360Server.GetObjectKey(edi, id);
                        // A negative key means the id was not found, so it is left out.
                        if (key > -1)
                        {
                            result.Add(key);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Clears both kinds of highlight: the external instance overrides and the selection-colour
        /// overrides on local elements.
        /// </summary>
        public static void ResetAllHighlightForElementsInDocument(Document doc)
        {
            if (doc != null)
            {
                // External instances are only enumerated when at least one temporary override
                // exists.
                var tempOverrides = LightboxClientManager.GetInstance().HasAnyTemporaryGraphicsOverrides(doc);
                if (tempOverrides)
                {
                    var externalDataTypeInstances = ExternalDataTypeManager.GetExternalDataTypeInstances(doc, BIM360ExternalDataTypeServer.Id);
                    if (externalDataTypeInstances != null && externalDataTypeInstances.Any())
                    {
                        foreach (var edtInstance in externalDataTypeInstances)
                        {
                            // Passing null lists resets every override for each instance and falls
                            // back to the manager's registered overrides.
                            ResetTemporaryHighlightedObjects(doc, edtInstance.Key, edtInstance.Value, null, null);
                        }
                    }
                }

                var tempEltOverrides = TemporaryElementGraphicsOverrides.HasAnyTemporaryGraphicsOverridesWithSelectionColor(doc);
                if (tempEltOverrides)
                {
                    TemporaryElementGraphicsOverrides.RemoveTempGraphicsOverridesWithSelectionColor(doc);
                    // An empty list clears the reference highlight that was set alongside the
                    // selection colour.
                    LightboxClientManager.GetInstance().HighlightReferences(doc, new List<Reference>());
                }
            }
        }

        /// <summary>
        /// Returns true if any data type reported a reset. The |= makes sure every type is
        /// processed, with no short-circuit.
        /// </summary>
        public static bool ResetAllTemporaryHighlightOfExternalObjects(Document doc)
        {
            bool result = false;

            if (doc != null)
            {
                var tempOverrides = LightboxClientManager.GetInstance().HasAnyTemporaryGraphicsOverrides(doc);
                if (tempOverrides)
                {
                    var externalDataTypes = ExternalDataTypeManager.GetExternalDataTypes(doc, BIM360ExternalDataTypeServer.Id);
                    if (externalDataTypes != null && externalDataTypes.Any())
                    {
                        foreach (var edt in externalDataTypes.Values)
                        {
                            result |= ResetTemporaryHighlightOfExternalObjects(doc, edt);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Null or empty input does nothing. Element ids are deduplicated for the override, while
        /// the full reference list is passed on for highlighting.
        /// </summary>
        public static void HighlightLocalElementWithSelectionColor(Document doc, List<Reference> localObjectsRefs)
        {
            if (doc != null && localObjectsRefs != null && localObjectsRefs.Any())
            {
                HashSet<ElementId> allLocalIds = new HashSet<ElementId>();
                localObjectsRefs.ForEach(elemRef => allLocalIds.Add(elemRef.ElementId));

                TemporaryElementGraphicsOverrides.AddTempGraphicsOverridesWithSelectionColor(doc, allLocalIds);
                LightboxClientManager.GetInstance().HighlightReferences(doc, localObjectsRefs);
            }
        }

        #region Support Classes
        /// <summary>
        /// ExternalDataInstanceObjectsHighlightData is a data structure that keeps information about highlighted external objects ids for external data type instances.
        /// Use a set of this data type to highlight or reset highlight for objects (given by their ids) that are found in an external data type instance (represented by InstanceId(=ElemetnId) and EDI(=ExternalDataType))
        /// </summary>
        internal class ExternalDataInstanceObjectsHighlightData
        {
            /// <summary>
            /// Data describing which objects of one external data type instance to highlight, and
            /// with which colours.
            /// </summary>
            public ElementId InstanceId;
            public ExternalDataType EDI;
            /// <summary>
            /// Ids in the external model's own numbering, not document element ids.
            /// </summary>
            public HashSet<ulong> ExternalObjectsLmvIds; //the instance objects (eg: Open Design Specifies for versions) that need to be highlighted !
            public Color ObjectsColor;
            public double ObjectsColorTransparency;
            /// <summary>
            /// The colour applied to the objects that are not highlighted.
            /// </summary>
            public Color ObjectsDefaultColor; //the instance not changed objects unhighlight color !
            public double ObjectsDefaultColorTransparency;
            /// <summary>
            /// A null label means the objects are drawn from the current version. Deleted objects
            /// need the previous version's label.
            /// </summary>
            public string ModelVersionLabelToDrawExternalObjects;


            /// <summary>
            /// Default constructor: creates the runtime data structure
            /// </summary>
            public ExternalDataInstanceObjectsHighlightData()
            {
            }

            /// <summary>
            /// Copy constructor Used when creating the oldSelection - to restore the previous position
            /// </summary>
            /// <param name="other">The original data structure</param>
            public ExternalDataInstanceObjectsHighlightData(ExternalDataInstanceObjectsHighlightData other)
            {
                // InstanceId and EDI are shared with the source object, not duplicated.
                InstanceId = other.InstanceId;
                EDI = other.EDI;

                if (other.ExternalObjectsLmvIds != null)
                {
                    // The id set is copied, so later changes to the source set do not affect this
                    // copy.
                    ExternalObjectsLmvIds = new HashSet<ulong>(other.ExternalObjectsLmvIds);
                }
                //Highlight Parameters
                if (other.ObjectsColor != null)
                {
                    // Only the RGB values are copied into a new Color.
                    ObjectsColor = new Color(other.ObjectsColor.Red, other.ObjectsColor.Green, other.ObjectsColor.Blue);
                }
                ObjectsColorTransparency = other.ObjectsColorTransparency;
                if (other.ObjectsDefaultColor != null)
                {
                    ObjectsDefaultColor = new Color(other.ObjectsDefaultColor.Red, other.ObjectsDefaultColor.Green, other.ObjectsDefaultColor.Blue);
                }
                ObjectsDefaultColorTransparency = other.ObjectsDefaultColorTransparency;
                ModelVersionLabelToDrawExternalObjects = other.ModelVersionLabelToDrawExternalObjects;
            }
        }
        #endregion
    }
}
