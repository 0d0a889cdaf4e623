/*
 * Creates and edits Advance Steel objects linked to Revit elements: beam copes, plate corner
 * fillets, plate and beam contour notches, and new plates or changed plate outlines. It also flags
 * Revit elements for connection refresh and builds user connection templates. Most paths first
 * fetch the document's SteelAttDocument attachment from SteelModelManager and do nothing when it
 * is missing. Advance Steel objects are found by Guid through GetASObject, and Revit pick points
 * are converted and scaled to millimetres before being compared with steel geometry. After an
 * outline change, objects reported as deleted are removed from the steel database, a warning is
 * posted on the Revit element, and its SteelElementProperties are marked changed so Revit
 * regenerates it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.CADLink;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;
using Autodesk.Revit.DB.Structure;
using Autodesk.SteelConnections.ASRvtGeomConverters;
using Autodesk.SteelConnectionsDB.Materials;
using Autodesk.SteelConnectionsDB.Utils;

namespace Autodesk.SteelConnectionsDB
{
    partial class SteelModelCallback: ISteelModelCallback
    {
        /// <summary>
        /// Adds a notch to the beam named by the first Guid in entities. Its end and side come from
        /// the pick point, and its length and width are fixed. Returns null when entities is empty,
        /// the document has no attachment, or that object is not a beam. Only entities[0] is read.
        /// </summary>
        FilerObject CreateBeamCope(Document doc, Element element, IList<Guid> entities, XYZ pickPoint)
        {
            FilerObject res = null;
            if (entities.Count > 0)
            {
                SteelAttDocument attachment = SteelModelManager.Instance.GetAttachments(doc);
                if (null != attachment)
                {
                    FilerObject asObj = SteelModelManager.Instance.GetASObject(doc, entities[0]);
                    if (asObj != null && asObj.IsKindOf(FilerObject.eObjectType.kBeamObj))
                    {
                        // The IsKindOf check above ensures this cast yields a Beam.
                        var asBeam = asObj as Autodesk.AdvanceSteel.Modelling.Beam;
                        var beamEnd = CalculateBeamEnd(asBeam, pickPoint);
                        var beamSide = CalculateBeamSide(asBeam, pickPoint);
                        // Fixed cope size, not taken from the pick point or from any defaults.
                        double length = 100.0;
                        double width = 20.0;
                        // The new notch is returned as the result only after AddFeature has
                        // attached it to the beam.
                        BeamNotchEx newBeamCope = new BeamNotchEx(beamEnd, beamSide, length, width);
                        asBeam.AddFeature(newBeamCope);
                        res = newBeamCope;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Rounds one corner of the plate named by the first Guid with a fillet of fixed value 15.
        /// The corner is the vertex GetEdgeAndVertex finds nearest the pick point. Returns null for
        /// an empty list, a missing attachment, a non-plate object or a failed point conversion.
        /// </summary>
        FilerObject CreateCornerCut(Document doc, Element element, IList<Guid> entities, XYZ pickPoint)
        {
            FilerObject res = null;
            if (entities.Count > 0)
            {
                SteelAttDocument attachment = SteelModelManager.Instance.GetAttachments(doc);
                if (null != attachment)
                {
                    FilerObject asObj = SteelModelManager.Instance.GetASObject(doc, entities[0]);
                    if (asObj != null && asObj.IsKindOf(FilerObject.eObjectType.kPlateObj))
                    {
                        var asPlate = asObj as Autodesk.AdvanceSteel.Modelling.Plate;
                        // The Revit point is converted and scaled to millimetres so it can be
                        // compared with the plate geometry.
                        var asPickPoint = GeometryConversion.ScaleToMM(GeometryConversion.ToPoint(pickPoint));
                        if (null != asPickPoint)
                        {
                            // Only the vertex output is used below; the edge index is ignored.
                            asPlate.GetEdgeAndVertex(asPickPoint, out int edge, out int vertex);
                            double value = 15.0;
                            // The vertex index is narrowed to short to fit the fillet constructor.
                            PlateFeatVertFillet newCornerFillet = new PlateFeatVertFillet(0, (short)vertex, value);
                            asPlate.AddFeature(newCornerFillet);
                            res = newCornerFillet;
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Chooses the beam end nearest the pick point. kRight is returned only when the point is
        /// strictly farther from the start than from the end. For example, 300 to the start and 120
        /// to the end gives kRight, and equal distances keep kLeft.
        /// </summary>
        Beam.eEnd CalculateBeamEnd(Autodesk.AdvanceSteel.Modelling.Beam asBeam, XYZ pickPoint)
        {
            var beamEnd = Beam.eEnd.kLeft;
            var asPoint = GeometryConversion.ScaleToMM(GeometryConversion.ToPoint(pickPoint));
            var startPt = asBeam.GetPointAtStart();
            var endPt = asBeam.GetPointAtEnd();
            if (asPoint.DistanceTo(startPt) > asPoint.DistanceTo(endPt))
            {
                beamEnd = Beam.eEnd.kRight;
            }
            return beamEnd;
        }

        /// <summary>
        /// Finds which side of the beam the pick point lies on. It tags the point on the beam's end
        /// tag and reads the side back. This changes the beam's kTagEnd tag as a side effect.
        /// </summary>
        Beam.eSide CalculateBeamSide(Autodesk.AdvanceSteel.Modelling.Beam asBeam, XYZ pickPoint)
        {
            var beamEnd = Beam.eSide.kOver;
            asBeam.PhysCSStart.GetCoordSystem(out Point3d origin, out Vector3d xAxis, out Vector3d yAxis, out Vector3d normal);
            var asPoint = GeometryConversion.ScaleToMM(GeometryConversion.ToPoint(pickPoint));
            // The tag must be set before GetTaggedUpDown, which reads back the value set here; the
            // kOver default is always overwritten.
            asBeam.SetUpDownTag(asPoint, Beam.eTag.kTagEnd);
            beamEnd = asBeam.GetTaggedUpDown(Beam.eTag.kTagEnd);
            return beamEnd;
        }

        /// <summary>
        /// Replaces the outer contour of an existing plate with the given curves. It moves the
        /// plate first when the new outline lies off its plane, then deletes the modifiers the new
        /// outline leaves outside. Returns early when there is no attachment or when the outline is
        /// unchanged within 0.0001.
        /// </summary>
        void ModifyPlate(Document doc, DefaultsProvider provider, Guid extObjectGuid, CurveArray curves, XYZ normal)
        {
            FilerObject asPlateObject = null;
            SteelAttDocument attachment = SteelModelManager.Instance.GetAttachments(doc);
            if (null == attachment)
            {
                return;
            }
            var changedPlateId = attachment.RevitLink.GetRevitId(extObjectGuid);

            // A Guid for a subelement may map to no Revit element directly; the owning element is
            // then used, so the warning and change flags go to it.
            Element plateElement = doc.GetElement(changedPlateId);
            if(plateElement == null)
            {
                var plateOwnerRvtId = SteelModelUtilities.GetParentForSubelement(doc, extObjectGuid);
                plateElement = doc.GetElement(plateOwnerRvtId);
            }
            // plateElement is dereferenced below when the warning is posted and the properties are
            // flagged.
            SCAssert.Assert(plateElement != null, "Null revit element when modifying external object.");

            if (extObjectGuid != Guid.Empty)
            {
                asPlateObject = SteelModelManager.Instance.GetASObject(doc, extObjectGuid);
            }
            SCAssert.Assert(asPlateObject != null, "Null FilerObject when modifying external object.");

            // create outer contour
            Polyline3d nMC = GeometryConversion.ToPolyline(curves, true);
            Plate nP = asPlateObject as Plate;
            Matrix3d nMat = new Matrix3d();
            // The current outline is read in model body context so it can be compared with the new
            // one.
            var oldPlateContour = nP.GetOuterContour(nMat, false, false, Modeler.BodyContext.eBodyContext.kModelBC);
            // An unchanged outline ends the call here, so no contour rewrite, modifier deletion,
            // warning or regeneration flag happens.
            if (oldPlateContour.IsEqualTo(nMC, new Tol(0.0001, 0.0001)))
            {
                return;
            }
            // Signed distance from the first new vertex to the plate's definition plane. When it
            // is not zero, the plate is moved by that amount along PlateNormal so the plane passes
            // through the new outline. For example, a distance of 12.5 moves the plate 12.5 along
            // its normal.
            double planeSignedDist = nP.DefinitionPlane.GetSignedDistanceTo(nMC.Vertices.First());
            if (!HelperMethods.ISEQUAL(planeSignedDist, 0.0, 0.0001))
            {
                Vector3d moveVector = nP.PlateNormal * planeSignedDist;
                nP.TransformBy(Matrix3d.GetTranslation(moveVector));
            }
            IEnumerable<ObjectId> del = null;
            IEnumerable<ObjectId> add = null;
            // A plate driven by a user-defined connection also needs that connection's membership
            // updated.
            var userConn = nP.DrivingPassiveConstructionObject as UserDefinedConnectionInstance;
            if (userConn != null)
            {
                // The UDC will delete (on contour update) by default the objects that where added (by contour modification)
                // Bypass the rule for plate (otherwise the plate will be deleted)
                using (new ScopedReset<bool>(() => userConn.DeleteRuleOnDeleteDriven,
                    x => userConn.DeleteRuleOnDeleteDriven = x, false))
                {
                    // The exclude and include calls must follow SetOuterContour inside the scope,
                    // because del and add come from it and the delete rule must stay off while the
                    // connection changes.
                    nP.SetOuterContour(nMC, out del, out add);
                    userConn.ExcludeObjectsFromConnection(del);
                    userConn.IncludeObjectsInConnection(add);
                }
            }
            else
            {
                nP.SetOuterContour(nMC, out del, out add);
            }
            // if this is a subplate then we must delete the objects were left outside of the original plate
            bool deletedModifiers = false;
            // Each object left outside is opened and deleted. The flag is set even when Open
            // returns null, so the warning is posted whenever del is not empty.
            foreach (ObjectId objId in del)
            {
                FilerObject obj = DatabaseManager.Open(objId);
                if (obj != null)
                {
                    obj.DelFromDb();
                }
                deletedModifiers = true;
            }

            if (deletedModifiers == true)
            {
                FailureMessage message = new FailureMessage(RvtExtWarnings.ModifiersOutsideWereDeletedWarning);
                message.SetFailingElement(plateElement.Id);
                doc.PostFailure(message);
            }

            // Marks schedule and structural geometry as changed so Revit regenerates data that
            // depends on the plate's shape.
            SteelElementProperties elemProp = SteelElementProperties.GetSteelElementProperties(plateElement);
            if (null != elemProp)
            {
                elemProp.SetChanged(SteelElementRegenChangeType.ScheduleGeometryChanged);
                elemProp.SetChanged(SteelElementRegenChangeType.StructuralGeometryChanged);
            }
        }
        
        /// <summary>
        /// Builds a new plate on the plane through the first contour vertex with the given normal,
        /// and gives it the curves as its outline. It deletes modifiers the outline leaves outside
        /// and applies the provider's default material. It then links the plate to the Revit
        /// element and returns it. Returns null when the document has no attachment.
        /// </summary>
        Plate CreatePlate(Document doc, DefaultsProvider provider, Element rvtElemenet, CurveArray curves, XYZ normal)
        {
            SteelAttDocument attachment = SteelModelManager.Instance.GetAttachments(doc);
            if (null == attachment)
            {
                return null;
            }

            Polyline3d mC = GeometryConversion.ToPolyline(curves, true);
            // The plane's origin is the first vertex of the converted polyline, and its normal is
            // the Revit normal converted to a steel vector.
            Autodesk.AdvanceSteel.Geometry.Plane plane = new Autodesk.AdvanceSteel.Geometry.Plane(mC.Vertices.First(), GeometryConversion.ToVector(normal));
            FilerObject plateObject = new Plate(plane, plane.Origin);
            //NOTE: This[Plate] object must be added to the SteelDB before setting the outer contour because the setting the outer contour has dependencies to other objects in the AOP and this object must be in the DB
            plateObject.WriteToDb();
            Plate newPlate = plateObject as Plate;
            // Only the deleted list matters for a new plate; the added objects and the return
            // value are discarded.
            _ = newPlate.SetOuterContour(mC, out var del, out _);
            bool deletedModifiers = false;
            // Same cleanup as in ModifyPlate: every reported object is removed, and any entry in
            // del causes the warning on rvtElemenet.
            foreach (ObjectId objId in del)
            {
                FilerObject obj = DatabaseManager.Open(objId);
                if (obj != null)
                {
                    obj.DelFromDb();
                }
                deletedModifiers = true;
            }

            if (deletedModifiers == true)
            {
                FailureMessage message = new FailureMessage(RvtExtWarnings.ModifiersOutsideWereDeletedWarning);
                message.SetFailingElement(rvtElemenet.Id);
                doc.PostFailure(message);
            }

            // A material is set only when a provider is given and it has a valid default material
            // id for this plate's geometry type.
            if (provider != null)
            {
                SteelProxyElement proxy = (SteelProxyElement)rvtElemenet;
                if (null != proxy)
                {
                    // The geometry type found for the new plate selects which default material the
                    // provider returns.
                    SteelModelManager.GetAssociatedObjectType(newPlate, out GeomObjectType geomType);

                    ElementId matId = provider.GetDefaultMaterialId(geomType);
                    if (matId != ElementId.InvalidElementId)
                    {
                        string safeName = HelperMethods.GetMaterialForASElement(matId, doc, true);
                        newPlate.Material = safeName;
                    }
                }
            }

            // Records the plate's unique id on the Revit element, which ties the two together for
            // later lookups.
            SteelElementProperties.AddToElement(rvtElemenet, newPlate.GetUniqueId(), true);
            
            return newPlate;
        }

        /// <summary>
        /// Cuts the closed curves out of the parent plate as a contour notch. The notch is always
        /// added once the inputs are valid, even when the cut misses the plate. In that case an
        /// InvalidContourCut_Error failure is posted on the Revit element. Returns null for a
        /// missing attachment, an empty Guid, a non-plate parent or an empty contour.
        /// </summary>
        PlateContourNotch CreatePlateContourNotch(Document doc, CurveArray curves, Element element, Guid parentGuid)
        {
            PlateContourNotch newPlateContourNotch = null;
            var cutOutToBeDeleted = false;
            SteelAttDocument attachment = SteelModelManager.Instance.GetAttachments(doc);
            if (attachment != null && parentGuid != Guid.Empty)
            {
                FilerObject parent = SteelModelManager.Instance.GetASObject(doc, parentGuid);
                if (parent != null && parent.IsKindOf(FilerObject.eObjectType.kPlateObj))
                {
                    var asPlate = parent as Autodesk.AdvanceSteel.Modelling.Plate;
                    Polyline3d cutOutContour = GeometryConversion.ToPolyline(curves, true);
                    if (cutOutContour.VertexCount > 0)
                    {
                        asPlate.GetBaseContourPolygon(1.0, out Polyline3d baseContour);
                        // Project contour to the base contour plane
                        baseContour.Project(new Autodesk.AdvanceSteel.Geometry.Plane(cutOutContour.Vertices.First(), cutOutContour.PolyNormal), cutOutContour.PolyNormal);
                        baseContour.IntersectWith(cutOutContour, out Point3d[] intPts);
                        // The cut counts as valid when the outlines cross or IsDisjointInside
                        // returns true. For example, a cut lying wholly apart from the plate, with
                        // no intersection points, fails both tests and is flagged.
                        cutOutToBeDeleted = !(intPts.Length > 0 || baseContour.IsDisjointInside(cutOutContour));
                        // The notch's reference direction is any vector perpendicular to the
                        // contour normal.
                        var result = new Autodesk.AdvanceSteel.Modelling.PlateContourNotch(asPlate, 0, cutOutContour, cutOutContour.Normal, cutOutContour.Normal.GetPerpVector());
                        asPlate.AddFeature(result);
                        newPlateContourNotch = result;

                        // The failing element is the one passed in; otherwise it is found through
                        // the link from the parent Guid. No failure is posted when neither gives a
                        // valid id.
                        ElementId elementId = ElementId.InvalidElementId;
                        if (element != null)
                        {
                            elementId = element.Id;
                        }
                        else
                        {
                            elementId = attachment.RevitLink.GetRevitId(parentGuid);
                        }

                        if (cutOutToBeDeleted == true && elementId != ElementId.InvalidElementId)
                        {
                            FailureMessage message = new FailureMessage(RvtExtWarnings.InvalidContourCut_Error);
                            message.SetFailingElement(elementId);
                            doc.PostFailure(message);
                        }
                    }
                }
            }
            return newPlateContourNotch;
        }

        /// <summary>
        /// Cuts the closed curves out of the parent beam as a multi-contour notch and returns it,
        /// or null for a missing attachment, an empty Guid or a non-beam parent. The beam end is
        /// chosen from the first contour vertex projected onto the beam's system line. That point
        /// gets kRight only when it is strictly nearer the end than the start, so ties give kLeft.
        /// </summary>
        public static BeamMultiContourNotch CreateBeamMultiContourNotch(Document doc, CurveArray curves, Guid parentGuid)
        {
            BeamMultiContourNotch newBeamMultiContourNotch = null;
            SteelAttDocument attachment = SteelModelManager.Instance.GetAttachments(doc);
            if (attachment != null && parentGuid != Guid.Empty)
            {
                FilerObject parent = SteelModelManager.Instance.GetASObject(doc, parentGuid);
                if (parent != null && parent.IsKindOf(FilerObject.eObjectType.kBeamObj))
                {
                    var asBeam = parent as Autodesk.AdvanceSteel.Modelling.Beam;
                    Polyline3d cutOutContour = GeometryConversion.ToPolyline(curves, true);
                    Point3d asPoint = asBeam.GetClosestPointToSystemline(cutOutContour.Vertices.First());
                    double startPointDist = asPoint.DistanceTo(asBeam.GetPointAtStart());
                    double endPointDist = asPoint.DistanceTo(asBeam.GetPointAtEnd());
                    Beam.eEnd beamEnd = startPointDist > endPointDist ? Beam.eEnd.kRight: Beam.eEnd.kLeft;
                    Vector3d normal = cutOutContour.Normal;
                    Vector3d refDirVect = normal.GetPerpVector();
                    var result = new BeamMultiContourNotch(asBeam, beamEnd, cutOutContour, normal, refDirVect);
                    asBeam.AddFeature(result);
                    newBeamMultiContourNotch = result;
                }
            }
            return newBeamMultiContourNotch;
        }

        /// <summary>
        /// Marks as ConnectionChanged every Revit element whose steel element or connection the
        /// sync state lists as needing refresh. It then clears the pending element list. Nothing
        /// happens when the document has no attachment or no sync state.
        /// </summary>
        internal static void RefreshElements(Autodesk.Revit.DB.Document doc)
        {
            // If there is no link between the attachment and revit document, or no state in between the two then there is nothing to refresh
            // Skip if we don't have a state, to simplify documents that are or are not in synch.
            SteelAttDocument attachment = SteelModelManager.Instance.GetAttachments(doc);
            if ((null == attachment) || !SteelModelSyncState.HasStateFor(doc))
                return;

            SteelModelSyncState syncState = SteelModelSyncState.Instance(doc);

            RvtExtLink link = attachment.RevitLink;
            if (link != null)
            {
                HashSet<ElementId> revitIdsSet = new HashSet<ElementId>();

                // Steel element ids are translated to Revit ids, and ones with no Revit
                // counterpart are dropped. The set removes duplicates, so an id found in both
                // lists is flagged once.
                IEnumerable<ElementId> ids = from elId in syncState.GetElementIdsRequiringRefresh()
                                             let revId = link.GetRevitId(elId)
                                             where revId != ElementId.InvalidElementId
                                             select revId;
                revitIdsSet.UnionWith(ids);
                revitIdsSet.UnionWith(syncState.GetConnectionIdsRequiringRefresh());

                foreach (var eId in revitIdsSet)
                {
                    Element element = doc.GetElement(eId);
                    if (null != element)
                    {
                        SteelElementProperties elemProp = SteelElementProperties.GetSteelElementProperties(element);
                        if (null != elemProp)
                        {
                            elemProp.SetChanged(SteelElementRegenChangeType.ConnectionChanged);
                        }
                    }
                }

                // The list is cleared only when a link exists; with a null link the pending state
                // is kept for a later call.
                syncState.ClearElementsRequiringRefresh();
            }
        }

        /// <summary>
        /// Queues a connection for the next RefreshElements call. Returns the sync state's own
        /// result, or false when the document has no sync state.
        /// </summary>
        public bool AddConnectionIdRequiringRefresh(Autodesk.Revit.DB.Document doc, ElementId connId)
        {
            bool value = false;
            SteelModelSyncState syncState = SteelModelSyncState.Instance(doc);
            if (null != syncState)
            {
                value = syncState.AddConnectionIdRequiringRefresh(connId);
            }
            return value;
        }

        /// <summary>
        /// Returns true when the steel object linked to this Revit id drives at least one
        /// UserAutoConstructionObject. It returns false when there is no attachment, link, handle
        /// or matching object.
        /// </summary>
        public bool IsInputElementForADetailedConnection(Document doc, ElementId id)
        {
            bool value = false;
            // Construction types are not available in read only transaction.
            SteelAttDocument attachment = SteelModelManager.Instance.GetAttachments(doc);
            if (null != attachment)
            {
                RvtExtLink link = attachment.RevitLink;
                if (link != null)
                {
                    using (new FabricationReadOnlyTransaction(doc))
                    {
                        ObjectId asObjectId = null;
                        string handle = link.GetExtHandle(id);
                        // A blank handle means the Revit element has no linked steel object, so
                        // the result stays false.
                        if (!string.IsNullOrWhiteSpace(handle))
                        {
                            asObjectId = attachment.Db.getObjectIdFromHandle(handle);
                        }

                        if (asObjectId != null)
                        {
                            ActiveConstructionElement asElement = DatabaseManager.Open(asObjectId) as ActiveConstructionElement;
                            if (null != asElement)
                            {
                                // The loop ends at the first driven object of that type; both the
                                // !value test and the break stop it.
                                for (int i = 0; i < asElement.NumberOfDrivenConObj && !value; ++i)
                                {
                                    UserAutoConstructionObject detailElement = asElement.GetDrivenConObj(i) as UserAutoConstructionObject;
                                    if (null != detailElement)
                                    {
                                        value = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Builds a user connection template from a Revit connection and returns it through a
        /// native buffer. All outputs are set before any check, so every early return leaves them
        /// empty. It refuses when fabrication issues exist, member fabrication data fails its
        /// checks, attachment tasks are pending or components depend on outside objects. It then
        /// creates the template in a fabrication transaction and removes the previously assigned
        /// template on success. Exceptions are asserted and return false.
        /// </summary>
        public bool CreateUserConnectionTemplate(Document doc, Revit.DB.ElementId connectionId,
            IList<Reference> drivenMembers, IList<Reference> removedMembers,
            bool creationMode, out IntPtr templateData, out int nTemplateDataSize,
            out string templateHash, out Guid templateUniqueId, out IList<int> rejectedDrivenMembersPos)
        {
            using (new RvtExtWarnings.LazyFailureGatekeeper(doc))
            {
                templateData = IntPtr.Zero;
                nTemplateDataSize = 0;
                templateHash = string.Empty;
                templateUniqueId = Guid.Empty;
                rejectedDrivenMembersPos = new List<int>();
                if (doc == null || connectionId == Revit.DB.ElementId.InvalidElementId)
                {
                    return false;
                }

                // We do not allow creation of a user connection template if there are any steel fabrication issues(including hidden fabrication parts).
                IList<Revit.DB.ElementId> fabricationMarkIdList = FabricationDataHelper.AddFabricationData(doc, null, false, false);

                // Any returned fabrication mark id blocks creation.
                if (fabricationMarkIdList != null && fabricationMarkIdList.Count > 0)
                {
                    return false;
                }
                bool success = false;
                try
                {
                    SteelAttDocument attachment = SteelModelManager.Instance.GetAttachments(doc);
                    if (null != attachment)
                    {
                        Element rvtInst = doc.GetElement(connectionId);
                        StructuralConnectionHandler connection = rvtInst as StructuralConnectionHandler;
                        SCAssert.Assert(null != connection, "The connection is not a valid StructuralConnectionHandler element !");
                        if (null != connection)
                        {
                            StructuralConnectionHandlerType connType = doc.GetElement(rvtInst.GetTypeId()) as StructuralConnectionHandlerType;
                            if (null != connType)
                            {
                                IList<Reference> inputElements = SteelConnectionUtil.GetInputMemberInfos(connection);
                                if (!CustomConnectionUtils.CheckFabricationData(doc, drivenMembers))
                                {
                                    return false;
                                }
                                if (!CustomConnectionUtils.CheckFabricationData(doc, inputElements))
                                {
                                    return false;
                                }

                                if (attachment.Tasks.Any())
                                {
                                    FailureMessage message = new FailureMessage(BuiltInFailures.SteelElementFailures.SteelElementTaskNotFinished);
                                    doc.PostFailure(message);
                                    return false;
                                }
                                if (!CustomConnectionUtils.CheckComponentsForExternalDependencies(doc, attachment, connection, inputElements, drivenMembers, removedMembers))
                                {
                                    FailureMessage message = new FailureMessage(BuiltInFailures.StructuralCustomConnectionFailures.StructuralCustomConnectionComponentsRelationship);
                                    message.SetFailingElement(connectionId);
                                    doc.PostFailure(message);
                                    return false;
                                }

                                // Save the previous template uniqueId
                                Guid uid = Guid.Empty;
                                // The old template id is read before creation so it can be cleaned
                                // up after a successful replacement.
                                connType.GetCustomConnectionTemplateUniqueId(ref uid);
                                using (FabricationOnlyTransaction trans = new FabricationOnlyTransaction(doc, false, true))
                                {
                                    CustomTemplateInfo templateInfo = null;
                                    success = CustomConnectionUtils.CreateASUserConnTemplateFromRvtSCH(doc, connection,
                                        drivenMembers.ToList(), removedMembers.ToList(), attachment, creationMode, out templateInfo, out rejectedDrivenMembersPos);

                                    if (null != templateInfo && templateInfo._binaryData != null)
                                    {
                                        // The binary data is copied into a native buffer that the
                                        // caller must release with FreeBuffer; nTemplateDataSize
                                        // is its length in bytes.
                                        templateData = MarshalBufferManager.Bytes2Buffer(templateInfo._binaryData);

                                        nTemplateDataSize = templateInfo._binaryData.Length;
                                        templateHash = templateInfo._hash;
                                        templateUniqueId = templateInfo._uid;
                                        attachment.CustomConnectionTemplateUids.Add(templateUniqueId);
                                    }
                                    else
                                    {
                                        // A template without binary data counts as failure even if
                                        // creation reported success; the transaction is still
                                        // committed.
                                        success = false;
                                    }
                                    trans.Commit();
                                }
                                // The previous template is cleaned up only after success, and only
                                // if the type had a non-empty template id.
                                if (success && Guid.Empty != uid)
                                {
                                    CustomConnectionUtils.cleanupDbAndFile(attachment, uid);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    SCAssert.Assert(false, "CreateUserConnectionTemplate error", ex);
                    return false;
                }
                return success;
            }
        }

        /// <summary>
        /// Releases a buffer from CreateUserConnectionTemplate. IntPtr.Zero is ignored, so the
        /// empty templateData left by a failed call can be passed here.
        /// </summary>
        public void FreeBuffer(IntPtr buffer)
        {
            if (buffer != IntPtr.Zero)
                MarshalBufferManager.Free(buffer);
        }

        /// <summary>
        /// Runs the document's delayed task through SteelModelManager, with both of its flags set
        /// to true.
        /// </summary>
        public void ExecuteDelayedTask(Document doc)
        {
            SteelModelManager.Instance.ExecuteDelayedTask(doc, true, true);
        }
    }
}
