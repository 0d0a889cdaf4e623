/*
 * Turns user requests into steel fabrication objects attached to Revit elements. Three
 * CreateExternalElement overloads share one pattern: open a RvtExtWarnings.LazyFailureGatekeeper
 * scope, check the inputs, and give any parent element without fabrication data that data through
 * FabricationDataHelper. Plates, hole patterns, notches and bolt, anchor or shear-stud patterns
 * are built from a curve loop inside a transaction. Shortenings, copes, corner cuts and welds are
 * built from references and a pick point. Joints are built from a StructuralConnectionHandler by
 * CreateJointFromSCH, which registers a change with the attached steel model instead of building
 * the joint directly. Each overload then tells SteelModelDynamicUpdater which parents changed,
 * flushes the collected warnings and asks for a graphical update of the elements that reported
 * problems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.BoltsWelds;
using Autodesk.AdvanceSteel.Utility.JointDesignUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;
using Autodesk.Revit.DB.Structure;
using Autodesk.SteelConnections.ASRvtGeomConversions;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// This class handles creation of the external elements.
    /// It also checks all the information provided by the user is valid.
    /// </summary>
    internal partial class SteelModelCallback : ISteelModelCallback
    {
        #region External Fabrication Elements  (plates plus bolts plus other modifiers)
        /// <summary>
        /// Builds one fabrication object from the first curve loop and the parent references. It
        /// returns false on empty loops, a missing host, parents that cannot get fabrication data
        /// or graphics, or an exception. subelementKey stays -1 unless the created object's unique
        /// id maps to a Revit subelement.
        /// </summary>
        public bool CreateExternalElement(Document doc, ElementId id, GeomObjectType type, IList<CurveLoop> crvLoop, IList<Reference> parents, XYZ normal, out int subelementKey)
        {
            // The whole body, including the final FlushWarnings, runs inside this scope. Every
            // early return also leaves through it.
            using (new RvtExtWarnings.LazyFailureGatekeeper(doc))
            {
                // An out parameter must be assigned before any return, so -1 ("no subelement") is
                // set first.
                subelementKey = -1;

                // Only emptiness is checked here, because only the first loop is used further
                // down.
                if (doc == null || !crvLoop.Any())
                {
                    return false;
                }

                SteelModelInfo modelLink = SteelModelInfo.Instance(doc);
                if (modelLink == null)
                {
                    SCAssert.Assert(false, "SteelModelLink should not be null!");
                    return false;
                }

                // Contour cuts and notches may arrive with an invalid id. For them hostRvtElem
                // stays null and the target is found through the parent's fabrication id. Every
                // other type needs an id that resolves to an element.
                bool applyOnRevitElement = type != GeomObjectType.PlateContourCut && type != GeomObjectType.BeamContourNotch && type != GeomObjectType.PlateContourNotch;
                if (applyOnRevitElement && id == ElementId.InvalidElementId)
                {
                    return false;
                }

                Element hostRvtElem = null;

                if (applyOnRevitElement)
                {
                    hostRvtElem = doc.GetElement(id);
                    if (hostRvtElem == null)
                    {
                        SCAssert.Assert(false, "Revit element should not be null!");
                        return false;
                    }
                }

                // Parents with no fabrication id are collected here to receive data below. A
                // parent that already has data and sits in a group (GroupId valid) is only flagged
                // as changed in name and parameters.
                var parentsWithoutFabrData = new List<Element>();

                foreach (Reference reference in parents)
                {
                    if (reference != null)
                    {
                        Element e = doc.GetElement(reference.ElementId);

                        if (e != null)
                        {
                            // Guid.Empty is how a parent without fabrication data is recognised.
                            Guid parentUid = SteelElementProperties.GetFabricationUniqueID(doc, reference);

                            if (parentUid == Guid.Empty)
                            {
                                parentsWithoutFabrData.Add(e);
                            }
                            else if (e.GroupId != ElementId.InvalidElementId)
                            {
                                var steelModelProps = SteelElementProperties.GetSteelElementProperties(e);
                                if (steelModelProps != null)
                                {
                                    steelModelProps.SetChanged(SteelElementRegenChangeType.NameAndParameters);
                                }
                            }
                        }
                    }
                }

                // Any id returned as problematic aborts the whole request before anything is
                // created.
                IList<ElementId> idsWithProblems = FabricationDataHelper.AddFabricationData(doc, parentsWithoutFabrData, false, false);
                if (idsWithProblems != null && idsWithProblems.Count > 0)
                {
                    return false;
                }

                // The graphics check covers only the parents that were just given fabrication
                // data. One parent with no properties, or with HasGraphics false, makes the method
                // return false. For example, two new parents where the second lacks graphics give
                // false.
                bool bParentHasGraphics = true;
                foreach (Element parent in parentsWithoutFabrData)
                {
                    var steelModelProps = SteelElementProperties.GetSteelElementProperties(parent);
                    if (steelModelProps != null)
                        bParentHasGraphics &= steelModelProps.HasGraphics;
                    else
                        bParentHasGraphics = false;
                }

                if (!bParentHasGraphics)
                    return (false);

                try
                {
                    // Only the first curve loop becomes the boundary. Any further loops in crvLoop
                    // are ignored.
                    CurveArray boundary = new CurveArray();
                    var cLoop = crvLoop.First();
                    foreach (var curve in cLoop)
                    {
                        boundary.Append(curve);
                    }
                    var parentUIDs = new HashSet<Guid>();
                    // When no attachments exist, nothing is built, and the method still goes on to
                    // flush warnings and return.
                    SteelAttDocument attachments = SteelModelManager.Instance.GetAttachments(doc);
                    if (attachments != null)
                    {
                        // The single-parent cases (contour cut, notches, shear studs) use the
                        // fabrication id of the first reference only. It is Guid.Empty when there
                        // are no parents or the first one is null.
                        Reference rp = parents.FirstOrDefault();
                        Guid parentUID = Guid.Empty;
                        if (rp != null)
                        {
                            parentUID = SteelElementProperties.GetFabricationUniqueID(doc, rp);
                        }

                        Guid fabricationObjectId = Guid.Empty;

                        // All creation happens inside this transaction and is committed after the
                        // switch. An exception thrown by a creator skips Commit and lands in the
                        // catch below.
                        using (var transaction = new FabricationTransaction(doc, false, "build fabrication object", true))
                        {
                            switch (type)
                            {
                                // The plate case never sets fabricationObjectId, so no subelement
                                // key is looked up for it.
                                case GeomObjectType.Plate:
                                {
                                    CreatePlate(doc, attachments.DefProvider, hostRvtElem, boundary, normal);
                                    // The assert expects a plate to be requested without any
                                    // parent reference.
                                    SCAssert.Assert(rp == null, "what is this?");
                                }
                                break;

                                case GeomObjectType.PlateContourCut:
                                {
                                    // The hole pattern is placed on the parent given by parentUID.
                                    // Its unique id is kept so its subelement key can be found
                                    // after commit.
                                    FilerObject holePattern = PatternObjectsEdititingUtilities.CreateHolePattern(doc, boundary, parentUID, normal, null);

                                    if (Guid.Empty != parentUID)
                                    {
                                        parentUIDs.Add(parentUID);
                                    }

                                    if (null != holePattern)
                                    {
                                        fabricationObjectId = holePattern.GetUniqueId();
                                    }
                                }
                                break;

                                case GeomObjectType.PlateContourNotch:
                                {
                                    // This is the plate notch counterpart of the hole pattern. It
                                    // also gets hostRvtElem, which is null for this type.
                                    FilerObject contourNotch = CreatePlateContourNotch(doc, boundary, hostRvtElem, parentUID);

                                    if (Guid.Empty != parentUID)
                                    {
                                        parentUIDs.Add(parentUID);
                                    }

                                    if (null != contourNotch)
                                    {
                                        fabricationObjectId = contourNotch.GetUniqueId();
                                    }
                                }
                                break;

                                case GeomObjectType.BeamContourNotch:
                                {
                                    // A beam notch needs only the boundary and the first parent's
                                    // fabrication id.
                                    FilerObject beamNotch = CreateBeamMultiContourNotch(doc, boundary, parentUID);
                                    if (Guid.Empty != parentUID)
                                    {
                                        parentUIDs.Add(parentUID);
                                    }

                                    if (null != beamNotch)
                                    {
                                        fabricationObjectId = beamNotch.GetUniqueId();
                                    }
                                }
                                break;

                                case GeomObjectType.BoltPattern:
                                {
                                    // Bolt patterns link to every parent that has a fabrication
                                    // id, not just the first. The HashSet drops a parent listed
                                    // twice.
                                    foreach (Reference r in parents)
                                    {
                                        Guid parentUniqueID = Guid.Empty;
                                        if (r != null)
                                        {
                                            parentUniqueID = SteelElementProperties.GetFabricationUniqueID(doc, r);
                                        }

                                        if (Guid.Empty != parentUniqueID)
                                        {
                                            parentUIDs.Add(parentUniqueID);
                                        }
                                    }
                                    PatternObjectsEdititingUtilities.CreateBoltPattern(doc, boundary, hostRvtElem, parentUIDs, normal);
                                }
                                break;

                                case GeomObjectType.AnchorPattern:
                                {
                                    // Anchor patterns collect all parent ids exactly as bolt
                                    // patterns do.
                                    foreach (Reference r in parents)
                                    {
                                        Guid parentUniqueID = Guid.Empty;
                                        if (r != null)
                                        {
                                            parentUniqueID = SteelElementProperties.GetFabricationUniqueID(doc, r);
                                        }

                                        if (Guid.Empty != parentUniqueID)
                                        {
                                            parentUIDs.Add(parentUniqueID);
                                        }
                                    }
                                    PatternObjectsEdititingUtilities.CreateAchorPattern(doc, boundary, hostRvtElem, parentUIDs, normal);
                                }
                                break;

                                case GeomObjectType.ShearStudPattern:
                                {
                                    // Shear studs, like the single-parent cases, attach to the
                                    // first parent only.
                                    PatternObjectsEdititingUtilities.CreateShearStudPattern(doc, boundary, hostRvtElem, parentUID, normal);
                                    if (Guid.Empty != parentUID)
                                    {
                                        parentUIDs.Add(parentUID);
                                    }
                                }
                                break;

                                // Unlisted types create nothing, but the empty transaction is
                                // still committed.
                                default:
                                break;
                            }
                            transaction.Commit();
                        }

                        // Only the hole pattern and the two notch cases set this id, so only they
                        // can return a real subelement key. -1 from the lookup means the new
                        // object was not registered.
                        if (Guid.Empty != fabricationObjectId)
                        {
                            subelementKey = attachments.SubelementsInfo.GetRvtSubelementId(fabricationObjectId);
                            SCAssert.Assert(-1 != subelementKey, "No subelement key for newely created subelement");
                        }

                        // The updater is told which parents were touched. For a plate the set is
                        // empty.
                        SteelModelDynamicUpdater.FabricationElementWillBeCreatedOrModified(doc, type, parentUIDs);
                    }
                }
                catch (Exception ex)
                {
                    // An exception is asserted and turned into false. This return skips the
                    // warning flush below.
                    SCAssert.Assert(false, "CreateExternalElement error", ex);
                    return false;
                }

                // bSuccess is never changed, so every path that reaches this point returns true.
                bool bSuccess = true;

                // The warnings collected in the gatekeeper scope are flushed. Elements they name
                // get a graphical update, with an empty second set.
                ISet<ElementId> idsWithProblemsAfterCreation = RvtExtWarnings.FlushWarnings(doc);
                if (idsWithProblemsAfterCreation.Count > 0)
                {
                    Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().RequestGraphicalUpdateForSteelElements(doc, idsWithProblemsAfterCreation, new HashSet<ElementId>());
                }

                return (bSuccess);
            }
        }

        /// <summary>
        /// This callback is called when user makes the conection.
        /// </summary>
        public bool CreateExternalElement(Document doc, ElementId id, GeomObjectType type, IList<XYZ> presetAdditionalPoints, IList<Guid> pointsUids)
        {
            // Creates a joint for the structural connection handler at id. Only
            // GeomObjectType.Joint does any work. For other types, or when id is not a handler,
            // the method returns the true from CreateAttachedModel.
            using (new RvtExtWarnings.LazyFailureGatekeeper(doc))
            {
                if (doc == null || id == ElementId.InvalidElementId)
                {
                    return false;
                }

                // The attached fabrication model must exist before attachments can be fetched, so
                // a failure here aborts with an assert.
                bool ret = SteelModelManager.Instance.CreateAttachedModel(doc);
                if (!ret)
                {
                    SCAssert.Assert(false, "Fabrication model failed to initialize.");
                    return false;
                }
                try
                {
                    SteelAttDocument attachments = SteelModelManager.Instance.GetAttachments(doc);
                    if (attachments != null)
                    {
                        StructuralConnectionHandler scHandler = doc.GetElement(id) as StructuralConnectionHandler;
                        if (scHandler != null)
                        {
                            if (type == GeomObjectType.Joint)
                            {
                                // The joint parameters come from the handler's type and are passed
                                // on to CreateJointFromSCH.
                                IFiler filer = GetIFilerFromSCHType(doc, scHandler);

                                List<ConnectionInputPoint> newPoints = null;
                                // Preset points are used only when both lists are non-null,
                                // non-empty and equally long, and they are paired by index. Three
                                // points with three guids give three ConnectionInputPoints. Three
                                // points with two guids give null, and the joint is built without
                                // preset points.
                                if (presetAdditionalPoints != null && pointsUids != null)
                                {
                                    var cnt = presetAdditionalPoints.Count();

                                    if (cnt > 0 && cnt == pointsUids.Count())
                                    {
                                        newPoints = new List<ConnectionInputPoint>();
                                        for (int i = 0; i < cnt; ++i)
                                        {
                                            newPoints.Add(new ConnectionInputPoint(presetAdditionalPoints[i], pointsUids[i]));
                                        }
                                    }
                                }

                                // The overall result becomes whatever joint creation reports.
                                ret = CreateJointFromSCH(doc, scHandler, attachments, newPoints, filer);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is asserted and reported as false, without flushing warnings.
                    SCAssert.Assert(false, ex);
                    return false;
                }

                // As in the other overloads, flushed warning ids trigger a graphical refresh
                // before the result is returned.
                ISet<ElementId> idsWithProblemsAfterCreation = RvtExtWarnings.FlushWarnings(doc);
                if (idsWithProblemsAfterCreation.Count > 0)
                {
                    Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().RequestGraphicalUpdateForSteelElements(doc, idsWithProblemsAfterCreation, new HashSet<ElementId>());
                }
                return (ret);
            }
        }
        #endregion

        #region External Elements - Potential Elements which can modify fabrication data of the geometry ( cuts, shortenings, copes, complex cuts, copes, welds )
        /// <summary>
        /// Builds modifiers picked on existing elements (shortening, cope, corner cut, weld) from
        /// references and a pick point. It returns false for a missing document or host, parents
        /// that cannot get fabrication data or graphics, or any exception.
        /// </summary>
        public bool CreateExternalElement(Document doc, ElementId id, GeomObjectType type, IList<Reference> refs, XYZ pickPoint, out int subelementKey)
        {
            using (new RvtExtWarnings.LazyFailureGatekeeper(doc))
            {
                // The out value starts at -1 so every early return leaves a defined key.
                subelementKey = -1;

                if (doc == null)
                {
                    return false;
                }

                // Shortenings, corner cuts and copes work on the referenced elements alone, so
                // their creators receive a null host. Welds and other types need a valid id that
                // resolves to an element.
                bool applyOnRevitElement = type != GeomObjectType.ShortenBeam && type != GeomObjectType.CornerCut && type != GeomObjectType.BeamCope;
                if (applyOnRevitElement && id == ElementId.InvalidElementId)
                {
                    return false;
                }

                Element hostRvtElem = null;

                if (applyOnRevitElement)
                {
                    hostRvtElem = doc.GetElement(id);
                    if (hostRvtElem == null)
                    {
                        SCAssert.Assert(false, "Revit element should not be null!");
                        return false;
                    }
                }

                // Each non-null reference whose element has no fabrication id yet is collected
                // here to receive data.
                var refsWithoutFabrData = new List<Element>();

                foreach (Reference reference in refs)
                {
                    if (reference != null && SteelElementProperties.GetFabricationUniqueID(doc, reference) == Guid.Empty)
                    {
                        refsWithoutFabrData.Add(doc.GetElement(reference.ElementId));
                    }
                }

                // A single problematic id from AddFabricationData cancels the request.
                IList<ElementId> idsWithProblems = FabricationDataHelper.AddFabricationData(doc, refsWithoutFabrData, false, false);
                if (idsWithProblems != null && idsWithProblems.Count > 0)
                {
                    return false;
                }

                // Only the newly prepared elements are checked for graphics. A missing property
                // set counts as no graphics.
                bool bRefHaveGraphics = true;
                foreach (Element inputElem in refsWithoutFabrData)
                {
                    var steelModelProps = SteelElementProperties.GetSteelElementProperties(inputElem);
                    if (steelModelProps != null)
                        bRefHaveGraphics &= steelModelProps.HasGraphics;
                    else
                        bRefHaveGraphics = false;
                }

                if (!bRefHaveGraphics)
                    return (false);

                try
                {
                    SteelAttDocument attachments = SteelModelManager.Instance.GetAttachments(doc);
                    if (attachments != null)
                    {
                        // Parent ids are read after AddFabricationData, so references that just
                        // received data are included. Empty ids are skipped.
                        var parentUIDs = new HashSet<Guid>();
                        foreach (Reference r in refs)
                        {
                            if (r != null)
                            {
                                Guid parentUniqueID = SteelElementProperties.GetFabricationUniqueID(doc, r);
                                if (Guid.Empty != parentUniqueID)
                                {
                                    parentUIDs.Add(parentUniqueID);
                                }
                            }
                        }
                        RvtExtLink rvtLink = attachments.RevitLink;

                        Guid newID = Guid.Empty;

                        // The creators run inside this transaction, which is committed after the
                        // switch whether or not anything was built.
                        using (var transaction = new FabricationOnlyTransaction(doc, false, true, true))
                        {
                            switch (type)
                            {
                                case GeomObjectType.ShortenBeam:
                                {
                                    // Each creator gets the host (null for this type), the parent
                                    // ids as a list and the pick point. A non-null result provides
                                    // the id used for the subelement lookup.
                                    FilerObject shortening = CreateShortening(doc, hostRvtElem, parentUIDs.ToList(), pickPoint);
                                    if (null != shortening)
                                    {
                                        newID = shortening.GetUniqueId();
                                    }
                                }
                                break;

                                case GeomObjectType.BeamCope:
                                {
                                    FilerObject beamCope = CreateBeamCope(doc, hostRvtElem, parentUIDs.ToList(), pickPoint);
                                    if (null != beamCope)
                                    {
                                        newID = beamCope.GetUniqueId();
                                    }
                                }
                                break;

                                case GeomObjectType.CornerCut:
                                {
                                    FilerObject cornerCut = CreateCornerCut(doc, hostRvtElem, parentUIDs.ToList(), pickPoint);
                                    if (null != cornerCut)
                                    {
                                        newID = cornerCut.GetUniqueId();
                                    }
                                }
                                break;

                                case GeomObjectType.WeldSegment:
                                {
                                    // The weld result is not kept, so subelementKey stays -1 for
                                    // welds.
                                    CreateWeld(doc, hostRvtElem, parentUIDs.ToList(), pickPoint);
                                }
                                break;

                                default:
                                break;
                            }
                            transaction.Commit();
                        }

                        // The subelement key is looked up only when a shortening, cope or corner
                        // cut returned an object.
                        if (Guid.Empty != newID)
                        {
                            subelementKey = attachments.SubelementsInfo.GetRvtSubelementId(newID);
                            SCAssert.Assert(-1 != subelementKey, "No subelement key for nwely created subelement");
                        }

                        // The updater learns the modifier type and the parents it touches.
                        SteelModelDynamicUpdater.FabricationElementWillBeCreatedOrModified(doc, type, parentUIDs);
                    }
                }
                catch (Exception)
                {
                    // Exceptions are swallowed without an assert and reported as false.
                    return false;
                }

                bool bSuccess = true;

                // bSuccess is fixed at true. Flushed warning ids only trigger a graphical update
                // and do not change the result.
                ISet<ElementId> idsWithProblemsAfterCreation = RvtExtWarnings.FlushWarnings(doc);
                if (idsWithProblemsAfterCreation.Count > 0)
                {
                    Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().RequestGraphicalUpdateForSteelElements(doc, idsWithProblemsAfterCreation, new HashSet<ElementId>());
                }

                return (bSuccess);
            }
        }
        #endregion External Elements

        #region Internal methods
        /// <summary>
        /// Checks a structural connection handler and its input members, makes sure they carry
        /// fabrication data, then registers a joint creation change with the steel model. A custom
        /// connection gets ChangeInfo_CreateCustomJoint and any other gets ChangeInfo_CreateJoint.
        /// jointParams defaults to the filer of the handler's type, and typeId, when given, is
        /// applied to the handler first.
        /// </summary>
        internal static bool CreateJointFromSCH(Document doc, Element element, SteelAttDocument attachments,
            List<ConnectionInputPoint> presetInputPoints, IFiler jointParams = null, ElementId typeId = null)
        {
            // The result stays false unless a unique id for the joint is obtained, which also
            // decides the final warning.
            bool bSucess = false;

            var scHandler = element as StructuralConnectionHandler;
            if (scHandler != null)
            {
                // Passing a typeId makes the connection count as detailed even when the handler
                // itself is not.
                var isDetailedStructuralConnection = scHandler.IsDetailed() || null != typeId;
                var isCustomConnection = scHandler.IsCustom();

                if (isDetailedStructuralConnection || isCustomConnection)
                {
                    var rvtLink = attachments.RevitLink;
                    if (SteelElementProperties.GetSteelElementProperties(scHandler) != null)
                    {
                        // A non-empty external handle means a joint already exists for this
                        // handler, so true is returned without registering anything.
                        var jointUid = rvtLink.GetExtHandle(scHandler.Id);

                        // do not create the joint twice if was already created.
                        if (!string.IsNullOrEmpty(jointUid))
                        {
                            return true;
                        }
                    }

                    // These member references drive the custom-input check, the fabrication data
                    // step and the parent ids reported at the end.
                    var steelConnectionsElements = SteelConnectionUtil.GetInputMemberInfos(scHandler);

                    #region Check connection's input is valid for custom joint
                    if (isCustomConnection)
                    {
                        // Every member of a custom connection must be non-null and resolve to a
                        // non-concrete element. The first failure posts
                        // InvalidConnectionInputWarning and returns false immediately, which skips
                        // the final ConnectionFailedWarning.
                        foreach (var memberElem in steelConnectionsElements)
                        {
                            bool bShouldAssert = false;

                            if (memberElem != null)
                            {
                                var elem = doc.GetElement(memberElem.ElementId);

                                if (elem == null || ElementSelection.IsConcreteObject(elem))
                                {
                                    bShouldAssert = true;
                                }
                            }
                            else
                            {
                                bShouldAssert = true;
                            }

                            if (bShouldAssert)
                            {
                                RvtExtWarnings.PostWarning(doc, element.Id, RvtExtWarnings.InvalidConnectionInputWarning);
                                return false;
                            }
                        }

                    }
                    #endregion

                    // Both detailed and custom connections must pass this general input check.
                    // Otherwise InvalidConnectionInputWarning is posted below.
                    if (CheckIfConnectionInputIsValid(scHandler))
                    {
                        var bFabricationDataAdded = true;

                        if (!CheckIfConnectionInputHasFabrication(attachments, scHandler))
                        {
                            // All input members are sent, not only those lacking data. This call
                            // passes true as its last argument, unlike the other calls in this
                            // class.
                            var elems = steelConnectionsElements.Select(x => doc.GetElement(x.ElementId)).ToList();
                            IList<ElementId> idsWithProblems = FabricationDataHelper.AddFabricationData(doc, elems, false, true);
                            // Adding data counts as successful when no problematic ids come back,
                            // including a null result.
                            bFabricationDataAdded = !(idsWithProblems != null && idsWithProblems.Count != 0);
                        }

                        var bHaveConnectionInputInfo = false;
                        if (bFabricationDataAdded)
                        {
                            List<System.Tuple<Guid, Point3d>> GUID_Coordinates;
                            // GetInputConnectionInfo fills the guid and coordinate pairs of the
                            // inputs. If it fails, bSucess stays false and only the final
                            // ConnectionFailedWarning is posted.
                            bHaveConnectionInputInfo = GetInputConnectionInfo(attachments, scHandler, out GUID_Coordinates);

                            if (bHaveConnectionInputInfo)
                            {
                                List<ConnectionInputPoint> newPoints = null;
                                if (presetInputPoints != null)
                                {
                                    // The preset points are copied into a new list that is handed
                                    // to the change by ref.
                                    newPoints = new List<ConnectionInputPoint>(presetInputPoints);
                                }

                                var steelModel = SteelModelManager.Instance.GetAttachments(doc);
                                if (steelModel != null)
                                {
                                    var steelProps = SteelElementProperties.GetSteelElementProperties(scHandler);
                                    Guid uid;
                                    // An existing property set keeps its UniqueID, or gets a fresh
                                    // guid if that id is empty. A handler without properties gets
                                    // them attached now, and success depends on AddToElement.
                                    if (steelProps != null)
                                    {
                                        uid = steelProps.UniqueID;
                                        if (uid == Guid.Empty)
                                        {
                                            uid = Guid.NewGuid();
                                        }
                                        bSucess = true;
                                    }
                                    else
                                    {
                                        uid = Guid.NewGuid();
                                        bSucess = SteelElementProperties.AddToElement(scHandler, uid, false);
                                    }
                                    if (isCustomConnection)
                                    {
                                        // A custom joint is described by the handler's family
                                        // name, its saved connection template, the input
                                        // coordinates and the handler origin.
                                        var p = scHandler.GetOrigin().ToPoint();
                                        ChangeInfo_BasicChange chOp =
                                        new ChangeInfo_CreateCustomJoint(uid,
                                                                         CustomConnectionUtils.GetSCHTypeFamilyName(doc, scHandler.Id),
                                                                         CustomConnectionUtils.SaveUserConnectionTemplateDb(doc, scHandler.Id),
                                                                         ref GUID_Coordinates,
                                                                         ref p,
                                                                         scHandler.Id);
                                        steelModel.RevitChanges.RegisterChange(chOp);
                                    }
                                    else
                                    {
                                        if (typeId != null)
                                        {
                                            // The type is changed before the filer is read, so a
                                            // missing jointParams is taken from the new type.
                                            scHandler.ChangeTypeId(typeId);
                                        }

                                        if (null == jointParams)
                                            jointParams = GetIFilerFromSCHType(doc, scHandler);

                                        // The change receives a copy of the parameters rather than
                                        // the caller's filer.
                                        IFiler iFilerRoot = jointParams.GetCopy();

                                        ChangeInfo_BasicChange chOp =
                                            new ChangeInfo_CreateJoint(uid,
                                                                       scHandler.GetConnectionRule(doc),
                                                                       ref iFilerRoot,
                                                                       ref GUID_Coordinates,
                                                                       scHandler.Id,
                                                                       ref newPoints);

                                        // The joint is only registered as a change here. It is not
                                        // built in this method.
                                        steelModel.RevitChanges.RegisterChange(chOp);
                                    }

                                    var parentUIDs = new HashSet<Guid>();
                                    // The updater receives the fabrication id of every non-null
                                    // input member, as GetFabricationUniqueID returns it.
                                    foreach (Reference r in steelConnectionsElements)
                                    {
                                        if (r != null)
                                        {
                                            var parentUniqueID = SteelElementProperties.GetFabricationUniqueID(doc, r);
                                            parentUIDs.Add(parentUniqueID);
                                        }
                                    }

                                    SteelModelDynamicUpdater.FabricationElementWillBeCreatedOrModified(doc, GeomObjectType.Joint, parentUIDs);
                                }
                                else
                                {
                                    // Reaching this branch means no steel attachments exist for
                                    // the document, and bSucess stays false.
                                    SCAssert.Assert(false, "There should be a Steel database atached.");
                                }
                            }
                        }
                        else
                        {
                            // This warning is posted when the input members could not be given
                            // fabrication data.
                            RvtExtWarnings.PostWarning(doc, scHandler.Id, RvtExtWarnings.CouldNotAddFabricationDataToInputElements);
                        }
                    }
                    else
                    {
                        // This warning is posted when the connection input fails
                        // CheckIfConnectionInputIsValid.
                        RvtExtWarnings.PostWarning(doc, scHandler.Id, RvtExtWarnings.InvalidConnectionInputWarning);
                    }
                }
                else
                {
                    // Connections that are neither detailed nor custom are rejected, and bSucess
                    // stays false.
                    SCAssert.Assert(false, "Unrecognized type of connection. Should be either standard or custom.");
                }
            }
            else
            {
                // Non-handler elements are rejected with an assert. The null scHandler keeps the
                // final warning from being posted.
                SCAssert.Assert(false, "The input element is not a RvtStructuralConnectionHandler.");
            }

            // Any path that leaves bSucess false for a real handler adds ConnectionFailedWarning.
            // Invalid input, for example, ends with both InvalidConnectionInputWarning and
            // ConnectionFailedWarning.
            if (!bSucess && scHandler != null && (ElementId.InvalidElementId != scHandler.Id))
            {
                RvtExtWarnings.PostWarning(doc, scHandler.Id, RvtExtWarnings.ConnectionFailedWarning);
            }

            return bSucess;
        }

    #endregion
    }
}
