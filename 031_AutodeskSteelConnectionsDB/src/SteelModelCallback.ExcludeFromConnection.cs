/*
 * Takes chosen components out of a user-defined steel connection and turns them into standalone
 * Revit elements, and separately drops a removed material from a cache. The removed Revit
 * references are mapped to fabrication GUIDs, and each GUID is resolved to an Advance Steel object
 * and tested by its type. Objects that pass are excluded from the connection inside a
 * fabrication-only transaction and validated before commit. Their GUIDs are then reported to the
 * sync state, and the objects are added to Revit. Elements left with warnings get a graphical
 * update request.
 */
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.ConstructionTypes.Database;
using Autodesk.AdvanceSteel.DocumentManagement;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;
using Autodesk.Revit.DB.Structure;
using Autodesk.SteelConnections.ASRvtGeomConversions;
using Autodesk.SteelConnections.ASRvtModeler;
using JointDesignUtils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AsObject = Autodesk.AdvanceSteel.CADAccess.FilerObject;

namespace Autodesk.SteelConnectionsDB
{
    partial class SteelModelCallback : ISteelModelCallback
    {
        static Dictionary<Autodesk.Revit.DB.Document, List<Autodesk.Revit.DB.ElementId>> dictTemporarySections = new Dictionary<Autodesk.Revit.DB.Document, List<Autodesk.Revit.DB.ElementId>>();

        /// <summary>
        /// Returns without doing anything when the document is null, the id is invalid, the element
        /// is missing or the document has no attachments. Otherwise it runs three stages: collect
        /// GUIDs, exclude inside the transaction, then sync and create Revit elements.
        /// </summary>
        public void ExcludeFromConnectionAndCreateRevitElements(Autodesk.Revit.DB.Document doc, ElementId connId, IList<Reference> removedComponents)
        {
            if (doc == null || ElementId.InvalidElementId == connId)
                return;

            // get the connection
            Element connElem = doc.GetElement(connId);
            if (connElem == null)
                return;

            SteelAttDocument docAttachments = SteelModelManager.Instance.GetAttachments(doc);
            if (docAttachments == null)
                return;

            // Get the GUIDs of the Advance Steel objects to exclude
            List<Guid> excludedComponentGuids = new List<Guid>();

            // Null references are skipped. Duplicate GUIDs are kept in this list, and the handle
            // check further down stops them from being excluded twice.
            foreach (Reference r in removedComponents)
            {
                if (r == null)
                    continue;

                Guid asGuid = Autodesk.Revit.DB.Steel.SteelElementProperties.GetFabricationUniqueID(doc, r);
                excludedComponentGuids.Add(asGuid);
            }

            // Keyed by Advance Steel handle, with the unique id as value. The keys go to
            // ValidateNewObjects, the values go to the sync state, and the whole map goes to
            // AddNewEnts2Rvt.
            Dictionary<string, Guid> newComponents = new Dictionary<string, Guid>();

            using (FabricationOnlyTransaction t = new FabricationOnlyTransaction(doc, false, false, true))
            {
                // If the connection's external handle does not resolve to a
                // UserDefinedConnectionInstance, nothing is excluded. The transaction still
                // commits, and the later stages run with an empty map.
                UserDefinedConnectionInstance asObj = FilerObject.GetFilerObjectByHandle(docAttachments.RevitLink.GetExtHandle(connId)) as UserDefinedConnectionInstance;

                if (null != asObj)
                {
                    foreach (Guid guid in excludedComponentGuids)
                    {
                        // get the components and decide if we consider them part of another component connection
                        FilerObject retObj = SteelModelManager.Instance.GetASObject(doc, guid);
                        if (null == retObj)
                            continue;

                        bool isExcludeComponent = false;

                        GeomObjectType objType;
                        SteelModelManager.GetAssociatedObjectType(retObj, out objType);

                        switch (objType)
                        {
                            // these create new rvt connection elements, we have to exclude them
                            case GeomObjectType.ePlateConnection:
                            case GeomObjectType.eSimpleConnection:
                            case GeomObjectType.eComplexConnection:
                                isExcludeComponent = true;
                                break;

                            // A member counts only if another object connected to it is also being
                            // removed; its own GUID is skipped. For example, a beam removed
                            // together with a plate connected to it is excluded, but a beam
                            // removed alone is not. A failed cast moves on to the next GUID.
                            case GeomObjectType.ePlate:
                            case GeomObjectType.eBeam:
                            case GeomObjectType.eColumn:
                            case GeomObjectType.eBrace:
                                AtomicElement atom = retObj as AtomicElement;
                                if (null == atom)
                                    continue;

                                var connected = HelperMethods.GetConnectedObjects(docAttachments.RevitLink, atom);
                                foreach (Guid g in connected)
                                {
                                    if (g.Equals(guid))
                                        continue;

                                    if (excludedComponentGuids.Contains(g))
                                    {
                                        isExcludeComponent = true;
                                        break;
                                    }
                                }
                                break;

                            default:
                                // Any other type is treated as a feature and counts only when its
                                // owner is among the removed GUIDs. Objects that are not features
                                // are skipped.
                                FeatureObject featObj = retObj as FeatureObject;
                                if (null == featObj)
                                    continue;

                                FilerObject owner = featObj.GetOwner();
                                // if this feature is part of connection we're building don't
                                if (null != owner && excludedComponentGuids.Contains(owner.GetUniqueId()))
                                    isExcludeComponent = true;

                                break;
                        }

                        if (isExcludeComponent && !newComponents.ContainsKey(retObj.Handle))
                        {
                            // A GUID that appears twice among the removed references is
                            // excluded only once.
                            newComponents.Add(retObj.Handle, retObj.GetUniqueId());

                            // Each object is excluded in its own call with a one-element list.
                            List<ObjectId> exclusions = new List<ObjectId>();
                            exclusions.Add(retObj.GetObjectId());
                            asObj.ExcludeObjectsFromConnection(exclusions);
                        }
                    }

                    // Validation runs on the collected handles before the transaction commits.
                    FabricationTransaction.ValidateNewObjects(doc, newComponents.Keys);
                }

                t.Commit();
            } // done with fab transaction

            // The excluded GUIDs are recorded as changes from Advance Steel before AddNewEnts2Rvt
            // creates their Revit elements.
            SteelModelSyncState syncState = SteelModelSyncState.Instance(doc);

            HashSet<Guid> changedGuids = new HashSet<Guid>();
            foreach (Guid g in newComponents.Values)
                changedGuids.Add(g);

            syncState.SetChangesFromAS(changedGuids);

            // update the geometry and connections for new members in the model
            Dictionary<string, ElementId> newIDs = SteelModelManager.AddNewEnts2Rvt(doc, null, newComponents.Count > 0 ? newComponents : null, true);

            // The beams returned by the warning flush are sent for a graphical update together
            // with an empty second set.
            HashSet<ElementId> missedBeams = RvtExtWarnings.FlushWarnings(doc);
            if (missedBeams.Count > 0)
            {
                Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().RequestGraphicalUpdateForSteelElements(doc, missedBeams, new HashSet<ElementId>());
            }
        }

        /// <summary>
        /// Affects only the definition provider's material cache, and returns without action when
        /// the document has no attachments.
        /// </summary>
        public void MaterialWasRemoved(Autodesk.Revit.DB.Document doc, ElementId materialId)
        {
            // Get the document attachments
            SteelAttDocument docAttachments = SteelModelManager.Instance.GetAttachments(doc);
            if (docAttachments == null)
                return;

            docAttachments.DefProvider.RemoveMaterialFromCache(materialId);
        }

    }
}
