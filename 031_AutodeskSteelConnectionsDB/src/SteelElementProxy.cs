/*
 * Wraps one Advance Steel object, identified by a Revit document plus an external id, and answers
 * Revit's questions about it: its type, graphics, parameters, editability, and its links to
 * connections, sub-elements and modifiers. Read paths open a FabricationReadOnlyTransaction,
 * resolve the FilerObject through SteelModelManager and convert the result to Revit types. Write
 * paths (TransformBy, SetUserDefinedPointPosition, UpdateFrom, SetParameterValue) never edit the
 * steel object; they register ChangeInfo records on the document attachments' RevitChanges. Most
 * members first return a neutral value when _extId or the attachments are missing. The JP
 * constants are the built-in parameter ids the proxy recognises: ListParams and ListAllParams
 * choose the ones that apply, IsParameterModifiable combines four checks, and GetParameterValue
 * prefers values cached from the UI over reading the model.
 */
using System;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;

using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.Contours;
using Autodesk.SteelConnections.ASRvtGeomConversions;
using Autodesk.AdvanceSteel.ConstructionHelper;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.SteelConnectionsDB.Utils;

using Autodesk.AdvanceSteel.Modelling;
using Connector = Autodesk.AdvanceSteel.Modelling.Connector;
using Autodesk.AdvanceSteel.Arrangement;
using Autodesk.AdvanceSteel.Connection;

using Autodesk.AdvanceSteel.Geometry;
using Autodesk.SteelConnectionsDB.FamilyProfile;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// Proxy object for Advance Steel
    /// </summary>
    internal class SteelElementProxy : ISteelElement
    {
        // Parameter ids handled by the proxy
        private const long JPBeamMaterial = -1005500;
        private const long JPBeamRelativeOffset = -1001384;
        private const long JPModifierBlankOffsetWeldStart = -1012806;
        private const long JPPlateStockType = -1155003;
        private const long JPBoltStandard = -1155005;
        private const long JPBoltGrade = -1155006;
        private const long JPBoltDiameter = -1155007;
        private const long JPBoltMaterial = -1155008;
        private const long JPCollisionConstructionStatusId = -1155009;
        private const long JPAnchorStandard = -1155010;
        private const long JPAnchorGrade = -1155011;
        private const long JPAnchorDiameter = -1155012;
        private const long JPAnchorMaterial = -1155013;
        private const long JPConnectorStandard = -1155014;
        private const long JPConnectorGrade = -1155015;
        private const long JPConnectorMaterial = -1155016;
        private const long JPBoltAngularTolerance = -1155017;
        private const long JPBoltInElements = -1155018;
        private const long JPBoltDirection = -1155019;
        private const long JPModifierSweepPositionStart = -1155020;
        private const long JPModifierSweepPositionEnd = -1155021;
        private const long JPModifierRelativeOffset = -1155022;
        private const long JPModifierContourType = -1155023;
        private const long JPContourBotRadius = -1155026;
        private const long JPContourTopRadius = -1155027;
        private const long JPContourRadius = -1155028;
        /// <summary>
        /// Holds the same value as JPContourRadius, so the two names produce one ElementId. The id
        /// ListParams adds for a non-asymmetric chamfer is the one the contour cases use, and
        /// IsParameterValid accepts it through the JPContourRadius test.
        /// </summary>
        private const long JPChamferFeatureSize = -1155028;
        private const long JPContourBotTopRatio = -1155029;
        private const long JPWeldCrossSectionType = -1155031;
        private const long JPWeldDrawingPositionValue = -1155032;
        private const long JPWeldSide = -1155033;
        private const long JPWeldSegmentLayout = -1155034;
        private const long JPWeldSweepStart = -1155035;
        private const long JPWeldSweepEnd = -1155036;
        private const long JPWeldArrangingType = -1155037;
        private const long JPWeldSketchParameters = -1155038;
        private const long JPWeldAV_e = -1155039;
        private const long JPWeldAV_w = -1155040;
        private const long JPWeldSlopped = -1155041;
        private const long JPWeldExactContour = -1155042;
        private const long JPWeldStockType = -1155043;
        private const long JPWeldLowerWeldingThroatSize = -1155044;
        private const long JPWeldUpperWeldingThroatSize = -1155045;
        private const long JPWeldThroatSize = -1155046;
        private const long JPWeldFilletLegSize = -1155047;
        private const long JPWeldFilletFlangeLegSize = -1155048;
        private const long JPWeldFilletWebLegSize = -1155049;
        private const long JPWeldFilletSize = -1155050;
        private const long JPBoltNumberOfMatrixElementsX = -1155051;
        private const long JPBoltNumberOfMatrixElementsY = -1155052;
        private const long JPBoltMatrixIncrementX = -1155053;
        private const long JPBoltMatrixIncrementY = -1155054;
        private const long JPBoltMatrixX = -1155055;
        private const long JPBoltMatrixY = -1155056;
        private const long JPBoltFirstColumnPosValue = -1155057;
        private const long JPBoltFirstRowPosValue = -1155058;
        private const long JPBoltCircleRadius = -1155059;
        private const long JPBoltNumberOfElements = -1155060;
        private const long JPSubelementType = -1155061;
        private const long JPSubelementKey = -1155062;
        private const long JPModifierHoleRadius = -1155063;
        private const long JPModifierHoleDrawingDepth = -1155064;
        private const long JPModifierHoleSide = -1155065;
        private const long JPModifierHoleDrawingDepths = -1155066;
        private const long JPModifierOvercutLeftSideTangentInclination = -1155067;
        private const long JPModifierOvercutRightSidePosition = -1155068;
        private const long JPModifierHoleWidth = -1155069;
        private const long JPModifierHoleFilletSize = -1155070;
        private const long JPModifierOvercutLeftSidePosition = -1155071;
        private const long JPModifierHoleSlantAngle = -1155072;
        private const long JPWeldSegmentLength = -1155073;
        private const long JPWeldSegmentPitch = -1155074;
        private const long JPModifierBoundingBoxThickness = -1155075;
        private const long JPModifierBoundingBoxHeight = -1155076;
        private const long JPModifierBoundingBoxWidth = -1155077;
        private const long JPChamferFeaturePrepType = -1155078;
        private const long JPChamferFilletFlangeSize = -1155079;
        private const long JPChamferFilletWebSize = -1155080;
        private const long JPModifierBNRuEndTilt = -1155081;
        private const long JPModifierBNRvEndTilt = -1155082;
        private const long JPModifierBNRwEndTilt = -1155083;
        private const long JPModifierBNRvwEndTilt = -1155084;
        private const long JPModifierBNRuwEndTilt = -1155085;
        private const long JPModifierBNRowMinuteTilt = -1155086;
        private const long JPContourZClip = -1155087;
        private const long JPBeamStockType = -1155092;
        private const long JPBeamRelativePosition = -1155101;
        private const long JPBoltStandardsFilterString = -1155117;
        private const long JPBoltOverthickAllowed = -1155118;
        private const long JPBoltHoleType = -1155119;
        private const long JPBoltTension = -1155120;
        private const long JPBoltPreload = -1155121;
        private const long JPBoltSurfaceTreatment = -1155122;
        private const long JPBeamFlangeThickness = -1155124;
        private const long JPBeamRadius = -1155125;
        private const long JPBeamThickness = -1155127;
        private const long JPBeamWidth = -1155128;
        private const long JPBoltNormalTolerance = -1155130;
        private const long JPBoltShearCapacity = -1155132;
        private const long JPBoltQuality = -1155134;
        private const long JPBoltYieldStrength = -1155135;
        private const long JPPlateThickness = -1155136;
        private const long JPPlateNominalThickness = -1155137;
        private const long JPPlateNominalWidth = -1155138;
        private const long JPPlateDiameter = -1155139;
        private const long JPPlateWidth = -1155140;
        private const long JPPlateProfileType = -1155141;
        private const long JPPlateTaperThickness = -1155142;
        private const long JPPlateType = -1155143;
        private const long JPPlateLock = -1155144;
        private const long JPBeamType = -1155146;
        private const long JPBeamDepth = -1155147;
        private const long JPBeamWebThickness = -1155148;
        /// <summary>
        /// Mark ids are not read from the steel object. GetParameterValue and ListParams serve them
        /// through SteelMarksUtils from the element's Reference, before any attachment or
        /// transaction work.
        /// </summary>
        private const long JPMark = -1180318;
        private const long JPMarkAssemblyPosition = -1180319;

        /// <summary>
        /// The Revit document passed to every lookup, attachment query and failure post. It is set
        /// once by either constructor.
        /// </summary>
        private Document _doc = null;
        /// <summary>
        /// The external id that pairs the object guid with the model id. It stays null when the
        /// guid constructor finds no attachments, and the internal constructor may also receive
        /// null. Nearly every member then returns its default result (false, null, empty list,
        /// Guid.Empty or -1) instead of throwing.
        /// </summary>
        private ExtObjectId _extId = null;

        public GeometryObject Geometry
        {
            get;
            set;
        }

        /// <summary>
        /// Converts a JP constant into an ElementId through BuiltInParameter, so it can be compared
        /// with the ids Revit passes in. Revit's ElementId compares by value, so a fresh instance
        /// for each comparison matches an incoming id with the same integer.
        /// </summary>
        private static ElementId ParamId(long paramValue)
        {
            return new ElementId((BuiltInParameter)paramValue);
        }
         
        /// <summary>
        /// Builds the external id from the attachments of the document, so the ModelId always comes
        /// from this document's ExtModelId. Without attachments _extId remains null and every later
        /// call takes its early-return path.
        /// </summary>
        public SteelElementProxy(Document doc, Guid uid)
        {
            _doc = doc;
            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(doc);
            if (att != null)
            {
                _extId = new ExtObjectId { ExtId = uid, ModelId = att.ExtModelId };
            }

            // Audit code
            if (SteelDwgSettingsManager.Instance.EnableAudit)
            {
                // Assert that we're running on the main thread
                if (Thread.CurrentThread.ManagedThreadId != SteelModelManager.MainThreadId)
                {
                    // This assertion is reached only when audit is enabled. With audit off,
                    // construction on another thread goes undetected here.
                    SCAssert.Assert(false, "Using Steel objects on a thread other than main");
                }
            }
        }

        /// <summary>
        /// Takes an already built ExtObjectId without checking it against the document's
        /// attachments. A null argument gives the same empty proxy as the guid constructor without
        /// attachments.
        /// </summary>
        internal SteelElementProxy(Document doc, ExtObjectId extId)
        {
            _doc = doc;
            _extId = extId;

            // Audit code
            if (SteelDwgSettingsManager.Instance.EnableAudit)
            {
                // Assert that we're running on the main thread
                if (Thread.CurrentThread.ManagedThreadId != SteelModelManager.MainThreadId)
                {
                    SCAssert.Assert(false, "Using Steel objects on a thread other than main");
                }
            }
        }

        /// <summary>
        /// Returns true only when the id is present, the guid is not empty and SteelModelManager
        /// resolves the object inside a read-only transaction. It does not check for attachments
        /// itself and does not look at the object's type.
        /// </summary>
        public bool IsValid()
        {
            bool bIsValid = false;

            if (_extId != null &&
                _extId.ExtId != Guid.Empty)
            {
                // The transaction brackets the object lookup. Disposing it at the end of the using
                // block closes the read, so the FilerObject reference is not used afterwards.
                using (FabricationReadOnlyTransaction readtr = new FabricationReadOnlyTransaction(_doc))
                {
                    FilerObject obj = SteelModelManager.Instance.GetASObject(_doc, _extId);
                    if (null != obj)
                        bIsValid = true;
                }
            }

            return bIsValid;
        }

        /// <summary>
        /// Returns 0, the unknown type, in these cases: a missing id (with an assertion unless the
        /// document is closing), missing attachments, or an exception while resolving. Otherwise it
        /// returns whatever GetAssociatedObjectType writes for the resolved object.
        /// </summary>
        public GeomObjectType GetObjectType()
        {
            GeomObjectType objectType = 0; // kUnknown;

            if (_extId == null)
            {
                if (!SteelModelSyncState.DuringClose)
                {
                    // While the document is closing, proxies can be asked about objects whose data
                    // is already gone. The assertion is suppressed there, and the method still
                    // returns the unknown type.
                    SCAssert.Assert(false, "Asking for invalid object type");
                }
                return objectType;
            }

            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
            if (att == null)
            {
                return objectType;
            }

            using (FabricationReadOnlyTransaction readtr = new FabricationReadOnlyTransaction(_doc))
            {
                try
                {
                    FilerObject obj = SteelModelManager.Instance.GetASObject(_doc, _extId);
                    // The boolean result of the mapping is ignored here. A failed mapping leaves
                    // objectType as the mapping wrote it, and the audit check below is the only
                    // thing that reacts to a zero.
                    SteelModelManager.GetAssociatedObjectType(obj, out objectType);

                    // Check to ensure we're handling this correctly
                    if (SteelDwgSettingsManager.Instance.EnableAudit 
                        && !(obj is Autodesk.AdvanceSteel.ConstructionTypes.ExternalConElement)
                        && !(obj is Autodesk.AdvanceSteel.Modelling.PlateFeatWeldFillet)
                        && !(obj is Autodesk.AdvanceSteel.Modelling.PlateFeatWeldPreparation)
                        && !(obj is Autodesk.AdvanceSteel.Modelling.UserDefinedPoint))
                        SCAssert.Assert((objectType != 0), "Incorrect object type returned");
                }
                catch (Exception e)
                {
                    // Any exception from the lookup or mapping becomes an assertion, and the
                    // method returns the value objectType held at that point, usually 0.
                    SCAssert.Assert(false, e);
                }
            }

            return objectType;
        }

        /// <summary>
        /// Returns the transform stored for this object as a pending UI move, or null when there is
        /// no id, no attachments or no stored transform. The bool from HasUiTrickTransform is
        /// ignored; only the out value matters.
        /// </summary>
        public Transform GetTrickTransform()
        {
            Transform trick = null;

            if (_extId != null)
            {
                SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
                if (att != null)
                {
                    att.HasUiTrickTransform(_extId.ExtId, out trick);
                }
            }

            return trick;
        }

        /// <summary>
        /// Computes body, bolt and normal geometry for the object and hands all four results to
        /// segd, even when some lists are null. A null segd or missing attachments skip all work
        /// and return false, but the audit timer still records the call.
        /// </summary>
        public bool GetGraphics(bool bShowDrivenFeatures, SteelElementGeometryData segd)
        {
            bool bRes = false;

            if (_extId == null)
            {
                if (!SteelModelSyncState.DuringClose)
                {
                    SCAssert.Assert(false, "Asking graphics for missing object");
                }
                return bRes;
            }

            // Audit code
            Stopwatch sw = null;
            if (SteelDwgSettingsManager.Instance.EnableAudit)
            {
                sw = Stopwatch.StartNew();
            }

            if (segd != null)
            {
                SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
                if (att != null)
                {
                    FilerObject.eObjectType objectType = 0; // kUnknown;
                    using (FabricationReadOnlyTransaction readtr = new FabricationReadOnlyTransaction(_doc))
                    {
                        // This lookup passes the bare guid rather than the ExtObjectId used
                        // elsewhere, so it relies on the overload that resolves by guid alone.
                        FilerObject obj = SteelModelManager.Instance.GetASObject(_doc, _extId.ExtId);
                        if (null != obj)
                        {
                            objectType = obj.Type();

                            // Previously serialized generation data is read from the object and
                            // passed to the graphics builder together with it.
                            GraphicsGenerationDataHistory data = AsyncRvtDataSerializer.LoadGraphicalData(obj);

                            IList<GeometryObject> bodyGeometries;
                            IList<GeometryObject> boltGeometries;
                            IList<GeometryObject> normalsGeometries;
                            Transform trick;
                            SteelGraphicsUtilities.GetGraphics(_doc, obj, out bodyGeometries, out boltGeometries, out normalsGeometries, out trick, data, true, bShowDrivenFeatures);

                            // segd receives the trick transform alongside the geometry, so the
                            // display can show a pending UI move before it is applied to the
                            // model.
                            segd.SetGraphics(bodyGeometries, boltGeometries, normalsGeometries, trick);

                            // Success means at least one list object was produced, not that it
                            // holds geometry. For example, an empty but non-null body list with
                            // null bolt and normal lists still returns true.
                            bRes = (bodyGeometries != null || boltGeometries != null || normalsGeometries != null);
                        }
                        else
                        {
                            SCAssert.Assert(false, "Asking graphics for missing object");
                        }
                    }
                }
            }

            // Audit code
            if (SteelDwgSettingsManager.Instance.EnableAudit)
            {
                // sw exists only if audit was enabled when the method started; the same setting is
                // read again here to stop it.
                sw.Stop();

                Autodesk.SteelConnectionsDB.Audit.Timers.Instance.AddTime("CalcGraphics", sw.ElapsedMilliseconds);
            }

            return bRes;
        }

        /// <summary>
        /// Maps a user connection to its palette type guid. It takes the object's
        /// NewRuleTypeRunName and looks it up in ConnectionTypesContainer. The method returns
        /// Guid.Empty for any other object, for an empty run name, for a name without a palette
        /// item, when attachments or the Revit link are missing, and after an asserted exception.
        /// </summary>
        public Guid GetConnectionTypeGuid()
        {
            Guid connTypeGuid = System.Guid.Empty;

            if (_extId == null)
                return connTypeGuid;

            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
            if (att == null)
                return connTypeGuid;

            RvtExtLink rel = att.RevitLink;
            if (rel == null)
                return connTypeGuid;
            
            using (FabricationReadOnlyTransaction readtr = new FabricationReadOnlyTransaction(_doc))
            {
                try
                {
                    FilerObject obj = SteelModelManager.Instance.GetASObject(_doc, _extId);

                    if (obj is UserAutoConstructionObject)
                    {
                        UserAutoConstructionObject uaco = obj as UserAutoConstructionObject;
                        string sConnTypeName = uaco.NewRuleTypeRunName;
                        if (!string.IsNullOrEmpty(sConnTypeName))
                        {
                            PaletteItem item = ConnectionTypesContainer.Instance.GetStructuralConnectionData(sConnTypeName);
                            if (item != null)
                                connTypeGuid = item.TypeId;
                        }
                    }
                }
                catch (Exception e)
                {
                    SCAssert.Assert(false, e);
                }
            }

            return connTypeGuid;
        }

        /// <summary>
        /// Records a move of this object as a pending change; the steel object itself is not moved
        /// here. The call is refused (false) when the id is missing, the element is on the ignore
        /// list, or IsEditable is false, which includes objects driven by a connection.
        /// </summary>
        public bool TransformBy(Transform transform)
        {
            if (_extId == null)
            {
                return false;
            }

            // Elements on this list are being changed by the synchronisation itself. Registering
            // their Revit-side events again would echo a change back to the model, so they are
            // skipped.
            if (SteelModelSyncState.Instance(_doc).ElementsToIgnoreEventsFor.Contains(_extId.ExtId))
            {
                return false;
            }

            if (!IsEditable()) // no matter if it's deleted we should set it back for correct undo
            {
                return false;
            }

            bool bRes = false;
            Stopwatch sw = null;
            if (SteelDwgSettingsManager.Instance.EnableAudit)
            {
                sw = Stopwatch.StartNew();
            }

            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
            if (att != null)
            {
                Guid extId = _extId.ExtId;
                if (Guid.Empty != extId)
                {
                    // An identity transform registers nothing but still counts as success, so
                    // callers cannot tell it apart from a registered move.
                    if (!transform.IsIdentity)
                    {
                        HashSet<Guid> guids = new HashSet<Guid>();
                        guids.Add(extId);
                        
                        // The change receives its own copy of the transform. Later edits to the
                        // caller's Transform therefore cannot alter the recorded move.
                        Transform transformCopy = new Transform(transform);
                        ChangeInfo_BasicChange change = new ChangeInfo_Transform(guids, ref transformCopy);
                        att.RevitChanges.RegisterChange(change);
                    }
                    bRes = true;
                }
                else
                {
                    SCAssert.Assert(false, "Asking to change as element that does not exist");
                }
            }

            if (SteelDwgSettingsManager.Instance.EnableAudit)
            {
                sw.Stop();

                Autodesk.SteelConnectionsDB.Audit.Timers.Instance.AddTime("RegisterChange-Transform", sw.ElapsedMilliseconds);
            }
            return bRes;
        }

        /// <summary>
        /// Queues a new position for a user-defined point as a ChangeInfo_UserPointPosition. Unlike
        /// TransformBy it does not check IsEditable and records no timing; pos is passed on in
        /// whatever units the caller uses.
        /// </summary>
        public bool SetUserDefinedPointPosition(XYZ pos)
        {
            bool bSuccess = false;
            if (_extId == null)
            {
                return bSuccess;
            }

            if (SteelModelSyncState.Instance(_doc).ElementsToIgnoreEventsFor.Contains(_extId.ExtId))
            {
                return bSuccess;
            }

            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
            if (att != null)
            {
                Guid extId = _extId.ExtId;
                if (Guid.Empty != extId)
                {
                    ChangeInfo_BasicChange change = new ChangeInfo_UserPointPosition(extId, pos);
                    att.RevitChanges.RegisterChange(change);
                    bSuccess = true;
                }
                else
                {
                    SCAssert.Assert(false, "Asking to change as element that does not exist");
                }
            }

            return bSuccess;
        }

        /// <summary>
        /// Decides whether the Revit element still warrants a steel counterpart, and removes the
        /// link if not. beamMakesSense comes from IsConcreteObject. structElement is true for a
        /// non-concrete, non-unfolded element without structural definition data. The out flag is
        /// false in either of those two cases or when there is no steel graphics. Example: a
        /// non-concrete element with profile data and graphics leaves the flag true and removes
        /// nothing.
        /// </summary>
        private void CheckAndDisconnectASElementIfNecessary(ElementId id, Guid asUid, RvtExtLink rel, out bool bUpdateBeamMakesSense)
        {
            bUpdateBeamMakesSense = true;
            Element elem = _doc.GetElement(id);
            bool beamMakesSense = SteelConnectionsDB.ElementSelection.IsConcreteObject(elem);
            bool structElement = false;
            // Unfolded elements skip the profile lookup, so they never count as structElement.
            if (!beamMakesSense && !elem.IsUnfolded())
            {
                StructuralElementDefinitionData profileData = DynamicProfiles.GetStructuralElementDefinitionData(_doc, id);
                if (profileData == null)
                    structElement = true;
            }

            //facade associated with ase
            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
            if (att != null)
            {
                bool bDisconnectNeeded = false;

                using (FabricationReadOnlyTransaction readtr = new FabricationReadOnlyTransaction(_doc))
                {
                    SteelElementProperties steelprops = SteelElementProperties.GetSteelElementProperties(elem);
                    if (null != steelprops)
                    {
                        bool bRemoveFacade = false;
                        // A non-concrete element with no steel graphics stops updating and loses
                        // its facade, whatever its profile data.
                        if (!beamMakesSense && !steelprops.HasGraphics)
                        {
                            bUpdateBeamMakesSense = false;
                            bRemoveFacade = true;
                        }

                        // Concrete elements, or elements without profile data, stop updating.
                        // Their facade is removed only if it has steel graphics; a concrete
                        // element without graphics keeps its properties untouched.
                        if (beamMakesSense || structElement)
                        {
                            bUpdateBeamMakesSense = false;
                            if (steelprops.HasGraphics)
                                bRemoveFacade = true;
                        }

                        if (bRemoveFacade)
                        {
                            //clear SteelAssociation
                            Guid extId = rel.GetExtUniqueId(id);
                            // The steel side is deleted only when the linked object still exists.
                            // Warnings go out first, while the driven connections can still be
                            // walked, and then the dynamic updater is told the element is gone.
                            if (SteelModelManager.Instance.ObjectExists(_doc, extId))
                            {
                                ActiveConstructionElement ace = SteelModelManager.Instance.GetASObject(_doc, extId) as ActiveConstructionElement;
                                PostWarningsForConnOnDisconnectedObject(ace, rel);
                                SteelModelDynamicUpdater.ElementsDeleted(_doc, new Guid[] { asUid });
                                bDisconnectNeeded = true;
                            }

                            // The steel properties are stripped from the Revit element even when
                            // no steel object was found, so the element no longer reports steel
                            // graphics afterwards.
                            if (null != SteelElementProperties.GetSteelElementProperties(elem))
                                SteelElementProperties.RemoveFromElement(elem);
                        }
                    }
                }

                // The delete change is registered after the read-only transaction has been
                // disposed, and only when a steel object was actually removed.
                if (bDisconnectNeeded)
                {
                    ChangeInfo_BasicChange change = new ChangeInfo_BasicChange(SteelElementChangeType.kDelete, new HashSet<Guid>() { asUid });
                    att.RevitChanges.RegisterChange(change);
                }
            }
        }

        /// <summary>
        /// Walks the connections driven by ace and posts two warnings on the Revit element of each
        /// AutoConstructionObject that has one. It then recurses into that connection's drivens. A
        /// driven that is not an ActiveConstructionElement arrives as null and ends that branch at
        /// the first check.
        /// </summary>
        private void PostWarningsForConnOnDisconnectedObject(ActiveConstructionElement ace, RvtExtLink rel)
        {
            if (null == ace || rel == null)
                return;

            var count = ace.NumberOfDrivenConObj;
            for (var i = 0; i < count; i++)
            {
                PassiveConstructionObject obj = ace.GetDrivenConObj(i);
                var userCon = obj as AutoConstructionObject;

                if (null != userCon)
                {
                    Guid userConExtId = obj.GetUniqueId();
                    // A connection without a unique id, or without a mapped Revit element, gets no
                    // warnings, but its drivens are still visited.
                    if (System.Guid.Empty != userConExtId)
                    {
                        ElementId connId = rel.GetRevitId(userConExtId);
                        if (connId != ElementId.InvalidElementId)
                        {
                            RvtExtWarnings.PostWarning(_doc, connId, RvtExtWarnings.ConnectionFailedWarning);
                            RvtExtWarnings.PostWarning(_doc, connId, RvtExtWarnings.InvalidNoInputObjects);
                        }
                    }

                    IEnumerable<ObjectId> drivens = userCon.Drivens;
                    foreach (ObjectId did in drivens)
                    {
                        ActiveConstructionElement good = FilerObject.GetFilerObject(did) as ActiveConstructionElement;
                        PostWarningsForConnOnDisconnectedObject(good, rel);
                    }
                }
            }
        }

        /// <summary>
        /// Pushes a changed Revit element's data to the steel model as a ChangeInfo_ObjectChange.
        /// Elements that the synchronisation is itself changing, or whose change came from the
        /// steel side, are skipped to avoid a feedback loop. The timer starts before those early
        /// returns, so skipped calls record no time.
        /// </summary>
        public void UpdateFrom(ElementId id)
        {
            // Audit code

            Stopwatch sw = null;
            if (SteelDwgSettingsManager.Instance.EnableAudit)
            {
                sw = Stopwatch.StartNew();
            }

            if (_extId == null)
            {
                return;
            }

            if (SteelModelSyncState.Instance(_doc).ElementsToIgnoreEventsFor.Contains(_extId.ExtId))
            {
                return;
            }

            if (SteelModelSyncState.Instance(_doc).ChangesFromAS.Contains(_extId.ExtId))
            {
                return;
            }

            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
            if (att == null)
            {
                return;
            }

            RvtExtLink rel = att.RevitLink;
            Guid extId = _extId.ExtId;
            if (Guid.Empty != extId)
            {
                Element rvtElem = _doc.GetElement(id);

                if (null != rvtElem)
                {
                    // A missing data block is replaced by an empty ObjectData, so validation and
                    // the disconnect check still run for elements without stored data.
                    ObjectData beamData = rvtElem.GetObjectData(_doc);
                    if (beamData == null)
                        beamData = new ObjectData();

                    bool bUpdateBeamMakesSense;
                    // This may delete the steel counterpart, and its out flag decides below
                    // whether an update is registered at all.
                    CheckAndDisconnectASElementIfNecessary(id, extId, rel, out bUpdateBeamMakesSense);

                    List<FailureDefinitionId> dataFailureIds;
                    // Validity is computed before the update decision, because failure messages
                    // are posted whether or not the update is registered.
                    bool bIsDataValid = beamData.IsDataValid(out dataFailureIds);
                    if (bUpdateBeamMakesSense && bIsDataValid)
                    {
                        if (!string.IsNullOrEmpty(beamData.Material))
                        {
                            // Material name should already be registered in _materialNameToStructSymbolIdMap map
                            string sRegisteredMatName = HelperMethods.RegisterMaterialForASElement(beamData.Material, _doc);
                            SCAssert.Assert(beamData.Material == sRegisteredMatName, "Material for AS element not registered in map!");
                        }

                        // The change takes beamData by ref; nothing later in this method uses
                        // beamData.
                        ChangeInfo_BasicChange change = new ChangeInfo_ObjectChange(extId, ref beamData);
                        att.RevitChanges.RegisterChange(change);
                    }

                    // Each failure id becomes its own FailureMessage pointing at the Revit element
                    // id, so one invalid element can post several failures.
                    if ( (null != dataFailureIds) && dataFailureIds.Any())
                    {
                        foreach (var failureToPost in dataFailureIds)
                        {
                            FailureMessage message = new FailureMessage(failureToPost);
                            message.SetFailingElement(id);
                            _doc.PostFailure(message);
                        }
                    }
                }
            }
            else
            {
                SCAssert.Assert(false, "Asking to change as element that does not exist");
            }

            // Audit code
            if (SteelDwgSettingsManager.Instance.EnableAudit)
            {
                sw.Stop();

                Autodesk.SteelConnectionsDB.Audit.Timers.Instance.AddTime("RegisterChange-beams", sw.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Returns at most one id: the Revit element of the object's independent driver, as found
        /// by SteelModelUtilities. The list stays empty when there is no driver, the driver has no
        /// Revit element, or an exception occurs.
        /// </summary>
        public void GetDeletionChildrenIds(out IList<ElementId> idsToDelete)
        {
            idsToDelete = new List<ElementId>();

            if (_extId == null)
                return;

            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
            if (att == null)
                return;

            using (FabricationReadOnlyTransaction readtr = new FabricationReadOnlyTransaction(_doc))
            {
                try
                {
                    FilerObject obj = SteelModelManager.Instance.GetASObject(_doc, _extId);

                    if (null != obj)
                    {
                        FilerObject indepDriver = SteelModelUtilities.GetIndependentDriver(obj);
                        if (indepDriver != null)
                        {
                            // The driver is matched to Revit through its handle, not its guid.
                            ElementId idDriver = att.RevitLink.GetRevitId(indepDriver.Handle);
                            if (ElementId.InvalidElementId != idDriver)
                            {
                                idsToDelete.Add(idDriver);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    SCAssert.Assert(false, e);                    
                }
            }
        }

        /// <summary>
        /// Collects the guids of elements connected to this AtomicElement. It asserts the cast
        /// succeeds and returns an empty list otherwise. It neither checks attachments nor catches
        /// exceptions, and connected ids that do not resolve are skipped.
        /// </summary>
        public IList<Guid> GetConnectedElementsUids()
        {
            List<Guid> guids = new List<Guid>();

            if (_extId != null)
            {
                using (FabricationReadOnlyTransaction readtr = new FabricationReadOnlyTransaction(_doc))
                {
                    AtomicElement obj = SteelModelManager.Instance.GetASObject(_doc, _extId) as AtomicElement;

                    SCAssert.Assert(obj != null, "Can't open AtomicElement");

                    if (obj != null)
                    {
                        IEnumerable<ObjectId> connElements;
                        obj.GetConnectedElements(out connElements);
                        foreach (var oid in connElements)
                        {
                            FilerObject connElem = SteelModelManager.Instance.GetASObject(_doc, oid);
                            if (connElem != null)
                            {
                                Guid connElementUid = connElem.GetUniqueId();
                                guids.Add(connElementUid);
                            }
                        }
                    }
                }
            }

            return guids;
        }

        /// <summary>
        /// Returns the guids of a user connection's input objects, in the order InputObjects yields
        /// them. Any other object type, missing attachments, or an asserted exception gives an
        /// empty list.
        /// </summary>
        public IList<Guid> GetConnectionInputIds()
        {
            IList<Guid> guids = new List<Guid>();

            if (_extId == null)
                return guids;

            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
            if (att == null)
                return guids;

            using (FabricationReadOnlyTransaction readtr = new FabricationReadOnlyTransaction(_doc))
            {
                try
                {
                    FilerObject obj = SteelModelManager.Instance.GetASObject(_doc, _extId);

                    if (obj is UserAutoConstructionObject)
                    {
                        UserAutoConstructionObject uaco = obj as UserAutoConstructionObject;
                        IEnumerable<FilerObject> inputs = uaco.InputObjects;
                        foreach( FilerObject input in inputs )
                        {
                            guids.Add(input.GetUniqueId());
                        }
                    }
                }
                catch (Exception e)
                {
                    SCAssert.Assert(false, e);
                }
            }

            return guids;
        }

        /// <summary>
        /// Returns -1 when the id or attachments are missing. Otherwise it returns whatever
        /// SubelementsInfo stores for this guid.
        /// </summary>
        public int GetSubelementKey()
        {
            int rvtSubId = -1;

            if (_extId != null)
            {
                SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
                if (att != null)
                {
                    SubelementsInfo subelementsInfo = att.SubelementsInfo;
                    rvtSubId = subelementsInfo.GetRvtSubelementId(_extId.ExtId);
                }
            }

            return rvtSubId;
        }

        /// <summary>
        /// Fills three parallel lists, where index i of each describes the same sub-element: its
        /// guid, its Revit key and its direct parent guid. The order follows the dictionary's
        /// Values, and all three lists stay empty without an id or attachments.
        /// </summary>
        public void GetSubelementsIds(out IList<Guid> subelements, out IList<int> subelementsKeys, out IList<Guid> directParents)
        {
            subelements = new List<Guid>();
            subelementsKeys = new List<int>();
            directParents = new List<Guid>();

            if (_extId != null)
            {
                SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
                if (att != null)
                {
                    IDictionary<Guid, SubelementsInfo.SubelementInfo> guidElements = att.SubelementsInfo.GetSubelementsIds(_doc, 
                                                                                                                            _extId.ExtId);
                    foreach (var val in guidElements.Values)
                    {
                        subelements.Add(val.subId);
                        subelementsKeys.Add(val.rvtSubId);
                        directParents.Add(val.directParentId);
                    }
                }
            }
        }

        /// <summary>
        /// For a user-defined connection instance, maps each driven object's handle to its Revit
        /// element. Empty handles and handles without a Revit element are skipped, so the result
        /// may be shorter than the driven list.
        /// </summary>
        public IList<ElementId> GetSimpleComponentIds()
        {
            IList<ElementId> simpleComponentIds = new List<ElementId>();

            if (_extId == null)
                return simpleComponentIds;

            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
            if (att == null)
                return simpleComponentIds;

            RvtExtLink rel = att.RevitLink;

            using (FabricationReadOnlyTransaction readtr = new FabricationReadOnlyTransaction(_doc))
            {
                try
                {
                    FilerObject obj = SteelModelManager.Instance.GetASObject(_doc, _extId);
                    UserDefinedConnectionInstance userDefinedConn = obj as UserDefinedConnectionInstance;
                    if (userDefinedConn != null)
                    {
                        IEnumerable<ObjectId> driven = userDefinedConn.Drivens;
                        if (driven != null)
                        {
                            foreach (ObjectId objId in driven)
                            {
                                string handle = objId.Handle;
                                if (handle != "")
                                {
                                    ElementId eid = rel.GetRevitId(objId.Handle);
                                    if (ElementId.InvalidElementId != eid)
                                    {
                                        simpleComponentIds.Add(eid);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    SCAssert.Assert(false, e);
                }
            }

            return simpleComponentIds;
        }

        /// <summary>
        /// Finds the Revit element of the passive object that drives this construction element. It
        /// converts the driver to its representation id, then to a filer object id, and looks up
        /// that id's handle in the Revit link. The result is InvalidElementId for non-construction
        /// objects, undriven objects, empty handles or unmapped handles.
        /// </summary>
        public ElementId GetDriverId()
        {
            ElementId driverId = ElementId.InvalidElementId;

            if (_extId == null)
                return driverId;

            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
            if (att == null)
                return driverId;

            RvtExtLink rel = att.RevitLink;

            using (FabricationReadOnlyTransaction readtr = new FabricationReadOnlyTransaction(_doc))
            {
                try
                {
                    FilerObject obj = SteelModelManager.Instance.GetASObject(_doc, _extId);
                    ConstructionElement driven = obj as ConstructionElement;
                    if (driven != null)
                    {
                        PassiveConstructionObject driver = driven.DrivingPassiveConstructionObject;
                        if (driver != null)
                        {
                            ObjectId driverObjId = DatabaseManager.GetReprId(driver);
                            ObjectId runId = DatabaseManager.GetFilerObjectId(driverObjId);
                            string handle = runId.Handle;
                            if (handle != "")
                            {
                                driverId = rel.GetRevitId(runId.Handle);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    SCAssert.Assert(false, e);
                }
            }

            return driverId;
        }

        /// <summary>
        /// Checks run in this order: a missing id gives false; a pending subelement-key value locks
        /// every other parameter; a connection-made modifier locks everything except material;
        /// otherwise four checks are combined. Two overrides for pattern relative position and part
        /// stock type come last. Missing attachments or an object that is not an
        /// ActiveConstructionElement leave the default true.
        /// </summary>
        public bool IsParameterModifiable(ElementId paramId)
        {
            if (_extId == null)
                return false;

            bool bIsModifiable = true;

            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
            if (att != null)
            {
                Guid extId = _extId.ExtId;

                ParameterValue trickValue;
                // While a subelement-key change is pending for this object, every other parameter
                // reports read-only. This matches GetParameterValue, which returns null for them
                // in that state.
                if (paramId != ParamId(JPSubelementKey))
                {
                    if (att.HasUiTrickParamValue(extId, ParamId(JPSubelementKey), out trickValue))
                        return false;
                }

                using (FabricationReadOnlyTransaction readtr = new FabricationReadOnlyTransaction(_doc))
                {
                    try
                    {
                        FilerObject obj = SteelModelManager.Instance.GetASObject(_doc, _extId);
                        if (null != obj)
                        {
                            ActiveConstructionElement constrObj = obj as ActiveConstructionElement;
                            if (constrObj != null)
                            {
                                bool bIsModifier = constrObj.IsKindOf(FilerObject.eObjectType.kFeatureObject);
                                if (bIsModifier && 
                                    paramId != ParamId(JPBeamMaterial) && 
                                    constrObj.HasDrivingPassiveConstructionObject && 
                                    constrObj.DrivingPassiveConstructionObject is UserAutoConstructionObject)
                                {
                                    // If a modifier is created by connection we'll not allow at the moment to modify it's properties
                                    bIsModifiable = false;
                                }
                                else
                                {
                                    // The && chain stops at the first false check, so
                                    // CheckAttributeStatus, which also handles custom-connection
                                    // edit mode, runs only when the other three allow the change.
                                    bIsModifiable = IsArrangerParameterModifiable(paramId,
                                                                                  constrObj) && 
                                                    IsWeldParameterModifiable(paramId,
                                                                              constrObj) &&
                                                    IsContourParameterModifiable(paramId,
                                                                                 constrObj) &&
                                                    CheckAttributeStatus(paramId,
                                                                         constrObj);
                                }

                                // Relative position of pattern subelements
                                if (paramId == ParamId(JPBeamRelativePosition))
                                {
                                    // For bolt or anchor pattern sub-elements this block decides
                                    // relative position outright. It returns true only in edit
                                    // mode of the connection that owns it, otherwise false, and it
                                    // overrides whatever the four checks gave.
                                    Reference objRef = SteelElementProperties.GetReference(_doc, _extId.ExtId);
                                    if (objRef != null && objRef.ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_SUBELEMENT)
                                    {
                                        if (constrObj.IsKindOf(FilerObject.eObjectType.kScrewBoltPattern) ||
                                            constrObj.IsKindOf(FilerObject.eObjectType.kAnchorPattern))
                                        {
                                            ElementId contextId;
                                            if(SteelConnectionUtil.IsCustomConnectionInEditMode(_doc, out contextId) &&
                                                IsSubelementOfCustomConnection(contextId))
                                            {
                                                // relative position is always modifiable for custom connections
                                                return true;
                                            }

                                            return false;
                                        }
                                    }
                                }
                            }

                            // GetObjectType opens its own read-only transaction inside this one. A
                            // subelement part's stock type is then forced read-only.
                            if (GetObjectType() == GeomObjectType.kPart)
                            {
                                Reference objRef = SteelElementProperties.GetReference(_doc, _extId.ExtId);
                                if (objRef != null &&
                                    objRef.ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_SUBELEMENT &&
                                    paramId == ParamId(JPBeamStockType))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // After an exception the method returns the bIsModifiable value reached so
                        // far, true unless a check had already cleared it.
                        SCAssert.Assert(false, e);
                    }
                }
            }

            return bIsModifiable;
        }

        /// <summary>
        /// Non-weld objects always pass. For welds the current values are read through
        /// GetParameterValue, so pending UI edits count. Layout parameters are locked when the
        /// cross section is k_ShopNoWeld. Size parameters follow the stock type when lower welding
        /// is changeable for that section, otherwise the section. A missing or non-integer value
        /// leaves the parameter modifiable.
        /// </summary>
        private bool IsWeldParameterModifiable(ElementId paramId, ActiveConstructionElement ace)
        {
            WeldPattern wp = ace as WeldPattern;
            if (null == wp)
                return true;

            bool bRes = true;

            switch (paramId.Value)
            {
                case JPWeldCrossSectionType:
                    bRes = true;
                    break;

                case JPWeldDrawingPositionValue:
                case JPWeldSide:
                case JPWeldSegmentLayout:
                case JPWeldSweepStart:
                case JPWeldSweepEnd:
                case JPWeldArrangingType:
                case JPWeldSketchParameters:
                case JPWeldAV_e:
                case JPWeldAV_w:
                case JPWeldSlopped:
                case JPWeldExactContour:
                    {
                        ParameterValue xsectValue = GetParameterValue(ParamId(JPWeldCrossSectionType));
                        if (xsectValue != null && xsectValue is IntegerParameterValue)
                        {
                            WeldPattern.eWeldType eWeldType = (WeldPattern.eWeldType)(xsectValue as IntegerParameterValue).Value;
                            bRes = (eWeldType != WeldPattern.eWeldType.k_ShopNoWeld);
                        }
                        break;
                    }

                case JPWeldLowerWeldingThroatSize:
                case JPWeldUpperWeldingThroatSize:
                case JPWeldThroatSize:
                case JPWeldFilletLegSize:
                case JPWeldFilletFlangeLegSize:
                case JPWeldFilletWebLegSize:
                case JPWeldFilletSize:
                    {
                        ParameterValue xsectValue = GetParameterValue(ParamId(JPWeldCrossSectionType));
                        ParameterValue stockValue = GetParameterValue(ParamId(JPWeldStockType));

                        if ((xsectValue != null && xsectValue is IntegerParameterValue) && 
                            (stockValue != null && stockValue is IntegerParameterValue))
                        {
                            WeldPattern.eWeldType eWeldType = (WeldPattern.eWeldType)(xsectValue as IntegerParameterValue).Value;
                            WeldPattern.eWeldType eWeldTypeStock = (WeldPattern.eWeldType)(stockValue as IntegerParameterValue).Value;


                            // Example: with a section for which lower welding is changeable and a
                            // stock type of k_ShopNoWeld, the sizes are locked. With a
                            // non-changeable section that is not k_ShopNoWeld, they stay
                            // modifiable whatever the stock type is.
                            bool bIsChangable = SteelModelLibrary.Instance.IsLowerWeldingChangeable(eWeldType);
                            bRes = (!bIsChangable && eWeldType != WeldPattern.eWeldType.k_ShopNoWeld) || 
                                   ( bIsChangable && eWeldTypeStock != WeldPattern.eWeldType.k_ShopNoWeld );
                        }
                        break;
                    }
                case JPWeldStockType:
                    {
                        ParameterValue wpTypeParam = GetParameterValue(ParamId(JPWeldCrossSectionType));
                        if ((wpTypeParam != null && wpTypeParam is IntegerParameterValue))
                        {
                            WeldPattern.eWeldType eWeldType = (WeldPattern.eWeldType)(wpTypeParam as IntegerParameterValue).Value;
                            bool bIsChangable = SteelModelLibrary.Instance.IsLowerWeldingChangeable(eWeldType);
                            // Stock type is editable exactly when the cross section allows a
                            // separate lower weld; a missing cross-section value keeps it
                            // editable.
                            bRes = bIsChangable;
                        }
                        break;
                    }
            }

            return bRes;
        }

        /// <summary>
        /// Works in two passes. First-row and first-column positions require a rows-and-columns
        /// arranger. Matrix increments also require the bounded side to be kBoundedLeft. Infinite
        /// mid bolt patterns lock all of these, and infinite mid or rect patterns lock the element
        /// counts. Object types other than hole features, connectors and anchors are forced
        /// modifiable here.
        /// </summary>
        private bool IsArrangerParameterModifiable(ElementId paramId, ActiveConstructionElement ace)
        {
            bool bRes = true;

            // Rows and cols in-place modifiable parameters
            switch (paramId.Value)
            {
                // Rows and cols in-place modifiable parameters
                case JPBoltFirstColumnPosValue:
                case JPBoltFirstRowPosValue:
                    {
                        // Non-modifiable parameters
                        if (ace is InfinitMidScrewBoltPattern)
                        {
                            bRes = false;break;
                        }

                        // kRows is only a starting value. Each recognised type overwrites it, and
                        // unrecognised types skip the arranger test through bForceModifiable.
                        Arranger.eArrangerType arrangerType = Arranger.eArrangerType.kRows;
                        bool bForceModifiable = false;

                        if (ace is ConnectionHoleFeature)
                        {
                            ConnectionHoleFeature chf = ace as ConnectionHoleFeature;
                            arrangerType = chf.Arranger.Type;
                        }
                        else if (ace is Connector)
                        {
                            Connector connectorPatt = ace as Connector;
                            arrangerType = connectorPatt.Arranger.Type;
                        }
                        else if (ace is AnchorPattern)
                        {
                            AnchorPattern connectorPatt = ace as AnchorPattern;
                            arrangerType = connectorPatt.ArrangerType;
                        }
                        else
                        {
                            bForceModifiable = true;
                        }

                        if (!bForceModifiable && arrangerType != Arranger.eArrangerType.kRowsAndCols)
                        {
                            bRes = false;
                        }

                        break;
                    }
            }

            // Only the position ids can clear bRes in the first pass, so the early return affects
            // just those two parameters.
            if (!bRes)
                return false;

            // Matrix increments on-sketch modifiable parameters
            switch (paramId.Value)
            {                
                // Matrix increments on-sketch modifiable parameters
                case JPBoltMatrixIncrementX:
                case JPBoltMatrixIncrementY:
                    {
                        // Non-modifiable parameters
                        if (ace is InfinitMidScrewBoltPattern)
                        {
                            bRes = false;break;
                        }

                        Arranger.eArrangerType arrangerType = Arranger.eArrangerType.kRows;
                        Arranger.eBoundedSide arrangerSide  = Arranger.eBoundedSide.kBoundedRight;
                        bool bForceModifiable = false;

                        if (ace is ConnectionHoleFeature)
                        {
                            ConnectionHoleFeature chf = ace as ConnectionHoleFeature;
                            arrangerType = chf.Arranger.Type;
                            arrangerSide = chf.Arranger.BoundedSide;
                        }
                        else if (ace is Connector)
                        {
                            Connector connectorPatt = ace as Connector;
                            arrangerType = connectorPatt.Arranger.Type;
                            arrangerSide = connectorPatt.Arranger.BoundedSide;
                        }
                        else if (ace is AnchorPattern)
                        {
                            AnchorPattern connectorPatt = ace as AnchorPattern;
                            arrangerType = connectorPatt.ArrangerType;
                            arrangerSide = connectorPatt.BoundedSide;
                        }
                        else
                        {
                            bForceModifiable = true;
                        }

                        // Example: a connector with a kRowsAndCols arranger bounded kBoundedRight
                        // gets locked increments; the same arranger bounded kBoundedLeft keeps
                        // them modifiable.
                        if (!bForceModifiable)
                        {
                            if (arrangerType != Arranger.eArrangerType.kRowsAndCols)
                            {
                                bRes = false;
                            }
                            else if (arrangerSide != Arranger.eBoundedSide.kBoundedLeft)
                            {
                                bRes = false;
                            }
                        }
                        break;
                    }

                // Matrix increments on-sketch modifiable parameters
                case JPBoltNumberOfMatrixElementsX:
                case JPBoltNumberOfMatrixElementsY:
                    {
                        // Non-modifiable parameters
                        if (ace is InfinitMidScrewBoltPattern || ace is InfinitRectScrewBoltPattern)
                        {
                            bRes = false;
                        }
                        break;
                    }
            }

            return bRes;
        }

        /// <summary>
        /// Z-clip gates the corner radii: bottom radius needs kBottom or kTopBottom, and top radius
        /// needs kTop or kTopBottom. Without an integer z-clip value nothing is gated, even for the
        /// ratio and main radius. Ratio and main radius also require identical radii at every
        /// corner, and the ratio is locked when the radius is zero.
        /// </summary>
        private bool IsContourParameterModifiable(ElementId paramId, ActiveConstructionElement ace)
        {
            bool bRes = true;

            ParameterValue zClipValue = GetParameterValue(ParamId(JPContourZClip));
            if (zClipValue == null || !(zClipValue is IntegerParameterValue))
            {
                return bRes;
            }

            eZClip zClip = (eZClip)(zClipValue as IntegerParameterValue).Value;
            
            switch (paramId.Value)
            {
                case JPContourBotRadius:
                    bRes = (zClip == eZClip.kBottom || zClip == eZClip.kTopBottom);
                    break;

                case JPContourTopRadius:
                    bRes = (zClip == eZClip.kTop || zClip == eZClip.kTopBottom);
                    break;

                case JPContourBotTopRatio:
                    {
                        ParameterValue radiusValue = GetParameterValue(ParamId(JPContourRadius));
                        if (radiusValue != null && radiusValue is DoubleParameterValue)
                        {
                            double dbRadius = (radiusValue as DoubleParameterValue).Value;

                            // If radius is 0 it's not modifiable
                            if (HelperMethods.ISEQUAL(dbRadius, 0.0))
                            {
                                bRes = false;
                            }
                            else
                            {
                                // If it has rounded corners we need the get the rest of radiuses to have them 
                                // all equal before modifying the main radius
                                FeatureObject featureObj = ace as FeatureObject;
                                if (null != featureObj)
                                {
                                    // For feature objects that are neither kind of contour notch,
                                    // the radius helper returns false, so the ratio and main
                                    // radius are locked for them along this path.
                                    bRes = FeatureHasIdenticalRadiusAtAllCorners(featureObj);
                                }
                            }
                        }

                        break;
                    }

                case JPContourRadius:
                    {
                        ParameterValue radiusValue = GetParameterValue(ParamId(JPContourRadius));
                        if (radiusValue != null && radiusValue is DoubleParameterValue)
                        {
                            FeatureObject featureObj = ace as FeatureObject;
                            if (null != featureObj)
                            {
                                bRes = FeatureHasIdenticalRadiusAtAllCorners(featureObj);
                            }
                        }

                        break;
                    }
            }

            return bRes;
        }

        /// <summary>
        /// Sub-elements of the custom connection being edited bypass every check. Otherwise each
        /// listed parameter requires the expected object kind and an attribute status of exactly 1.
        /// Parameters not listed, or objects matching no branch of a case, keep true. Hole features
        /// driven by a connection lock all their hole and pattern parameters.
        /// </summary>
        private bool CheckAttributeStatus(ElementId paramId, ActiveConstructionElement ace)
        {
            bool bRes = true;

            // Check parameters that are modifiable even when attribute status is different from 1
            ElementId contextId;
            if (SteelConnectionUtil.IsCustomConnectionInEditMode(_doc, out contextId) &&
                IsSubelementOfCustomConnection(contextId))
            {
                return true;
            }

            switch (paramId.Value)
            {
                case JPWeldCrossSectionType:
                    bRes = (ace is WeldPattern && ace.getAttributeStatus(eObjectsAttribute.kCheckWeldCrossSectionType) == 1);
                    break;

                case JPWeldDrawingPositionValue:
                    bRes = (ace is WeldPattern && ace.getAttributeStatus(eObjectsAttribute.kCheckWeldDrawingPosition) == 1);
                    break;

                case JPWeldSide:   
                    bRes = (ace is WeldPattern && ace.getAttributeStatus(eObjectsAttribute.kCheckWeldSide) == 1);
                    break;

                case JPWeldSegmentLayout:
                    bRes = (ace is WeldPattern && ace.getAttributeStatus(eObjectsAttribute.kCheckWeldSegmentLayout) == 1);
                    break;

                case JPWeldSweepStart:
                    bRes = (ace is WeldPattern && ace.getAttributeStatus(eObjectsAttribute.kCheckWeldSweepStart) == 1);
                    break;

                case JPWeldSweepEnd:
                    bRes = (ace is WeldPattern && ace.getAttributeStatus(eObjectsAttribute.kCheckWeldSweepEnd) == 1);
                    break;

                case JPWeldArrangingType:
                    bRes = (ace is WeldPattern && ace.getAttributeStatus(eObjectsAttribute.kCheckWeldArrangement) == 1);
                    break;

                case JPWeldSketchParameters:
                    bRes = (ace is WeldPattern && ace.getAttributeStatus(eObjectsAttribute.kCheckWeldSketchPoint) == 1);
                    break;

                case JPWeldAV_e:
                case JPWeldExactContour:
                    bRes = (ace is WeldPattern && ace.getAttributeStatus(eObjectsAttribute.kCheckWeldAV_e) == 1);
                    break;

                case JPWeldAV_w:
                    bRes = (ace is WeldPattern && ace.getAttributeStatus(eObjectsAttribute.kCheckWeldAV_w) == 1);
                    break;

                case JPWeldSlopped:
                    bRes = (ace is WeldPattern && ace.getAttributeStatus(eObjectsAttribute.kCheckWeldSlopped) == 1);
                    break;

                case JPWeldStockType:
                    bRes = (ace is WeldPattern && ace.getAttributeStatus(eObjectsAttribute.kCheckWeldStockType) == 1);
                    break;

                case JPWeldLowerWeldingThroatSize:
                    bRes = (ace is WeldPattern && ace.getAttributeStatus(eObjectsAttribute.kCheckWeldLowerWeldingThroatSize) == 1);
                    break;

                case JPWeldUpperWeldingThroatSize:
                    bRes = (ace is WeldPattern && ace.getAttributeStatus(eObjectsAttribute.kCheckWeldUpperWeldingThroatSize) == 1);
                    break;

                case JPWeldThroatSize:
                    bRes = (ace is WeldPattern && ace.getAttributeStatus(eObjectsAttribute.kCheckWeldThroatSize) == 1);
                    break;

                case JPWeldFilletLegSize:
                case JPWeldFilletSize:
                    bRes = (ace is WeldPattern && ace.getAttributeStatus(eObjectsAttribute.kCheckWeldFilletLegSize) == 1);
                    break;

                case JPWeldFilletFlangeLegSize:
                    bRes = (ace is WeldPattern && ace.getAttributeStatus(eObjectsAttribute.kCheckWeldFilletFlangeLegSize) == 1);
                    break;

                case JPWeldFilletWebLegSize:
                    bRes = (ace is WeldPattern && ace.getAttributeStatus(eObjectsAttribute.kWeldFilletWebLegSize) == 1);
                    break;

                case JPPlateStockType:
                    bRes = (ace is Plate &&
                            ace.getAttributeStatus(eObjectsAttribute.kCheckMaterial) == 1);
                    break;

                case JPPlateLock:
                    bRes = (ace is Plate &&
                            ace.getAttributeStatus(eObjectsAttribute.kCheckPlateLock) == 1);
                    break;

                // Features, plates and special parts use the construction status attribute. Other
                // atomic elements use the collision-checking attribute, and objects that are not
                // atomic elements are locked.
                case JPCollisionConstructionStatusId:
                    if (ace.IsKindOf(FilerObject.eObjectType.kFeatureObject))
                    {
                        bRes = (ace.getAttributeStatus(eObjectsAttribute.kConstructionStatus) == 1);
                    }
                    else if (ace is Plate)
                    {
                        bRes = (ace.getAttributeStatus(eObjectsAttribute.kConstructionStatus) == 1);
                    }
                    else if (ace is SpecialPart)
                    {
                        bRes = (ace.getAttributeStatus(eObjectsAttribute.kConstructionStatus) == 1);
                    }
                    else
                    {
                        bRes = (ace is AtomicElement && ace.getAttributeStatus(eObjectsAttribute.kCheckCollisionChecking) == 1);
                    }
                    break;

                // Hole features are tested after the pattern types. A pattern kind not named here,
                // for example a circle bolt pattern for matrix counts, keeps bRes true without any
                // attribute test.
                case JPBoltNumberOfMatrixElementsX:
                    if (ace is CountableScrewBoltPattern || ace is AnchorPattern || ace is Connector)
                    {
                        bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckBoltNumberOfMatrixElementsX) == 1);
                    }
                    else if (ace is ConnectionHoleFeature)
                    {
                        ConnectionHoleFeature chfBdb = ace as ConnectionHoleFeature;
                        if (chfBdb.HasDrivingPassiveConstructionObject)
                        {
                            bRes = false;
                        }
                        else
                        {
                            bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckBoltNumberOfMatrixElementsX) == 1);
                        }
                    }
                    break;

                case JPBoltNumberOfMatrixElementsY:
                    if (ace is CountableScrewBoltPattern || ace is AnchorPattern || ace is Connector)
                    {
                        bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckBoltNumberOfMatrixElementsY) == 1);
                    }
                    else if (ace is ConnectionHoleFeature)
                    {
                        ConnectionHoleFeature chfBdb = ace as ConnectionHoleFeature;
                        if (chfBdb.HasDrivingPassiveConstructionObject)
                        {
                            bRes = false;
                        }
                        else
                        {
                            bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckBoltNumberOfMatrixElementsY) == 1);
                        }
                    }
                    break;

                // Increments name only the finite rect bolt pattern, so other screw bolt pattern
                // kinds reach the end of this case with bRes still true.
                case JPBoltMatrixIncrementX:
                    if (ace is FinitRectScrewBoltPattern || ace is AnchorPattern || ace is Connector)
                    {
                        bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckBoltMatrixIncrementX) == 1);
                    }
                    else if (ace is ConnectionHoleFeature)
                    {
                        ConnectionHoleFeature chfBdb = ace as ConnectionHoleFeature;
                        if (chfBdb.HasDrivingPassiveConstructionObject)
                        {
                            bRes = false;
                        }
                        else
                        {
                            bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckBoltMatrixIncrementX) == 1);
                        }
                    }
                    break;

                case JPBoltMatrixIncrementY:
                    if (ace is FinitRectScrewBoltPattern || ace is AnchorPattern || ace is Connector)
                    {
                        bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckBoltMatrixIncrementY) == 1);
                    }
                    else if (ace is ConnectionHoleFeature)
                    {
                        ConnectionHoleFeature chfBdb = ace as ConnectionHoleFeature;
                        if (chfBdb.HasDrivingPassiveConstructionObject)
                        {
                            bRes = false;
                        }
                        else
                        {
                            bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckBoltMatrixIncrementY) == 1);
                        }
                    }
                    break;

                case JPBoltMatrixX:
                    if (ace is CountableScrewBoltPattern || ace is AnchorPattern || ace is Connector)
                    {
                        bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckBoltMatrixX) == 1);
                    }
                    else if (ace is ConnectionHoleFeature)
                    {
                        ConnectionHoleFeature chfBdb = ace as ConnectionHoleFeature;
                        if (chfBdb.HasDrivingPassiveConstructionObject)
                        {
                            bRes = false;
                        }
                        else
                        {
                            bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckBoltMatrixX) == 1);
                        }
                    }
                    break;

                case JPBoltMatrixY:
                    if (ace is CountableScrewBoltPattern || ace is AnchorPattern || ace is Connector)
                    {
                        bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckBoltMatrixY) == 1);
                    }
                    else if (ace is ConnectionHoleFeature)
                    {
                        ConnectionHoleFeature chfBdb = ace as ConnectionHoleFeature;
                        if (chfBdb.HasDrivingPassiveConstructionObject)
                        {
                            bRes = false;
                        }
                        else
                        {
                            bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckBoltMatrixY) == 1);
                        }
                    }
                    break;

                case JPBoltFirstColumnPosValue:
                    if (ace is InfinitRectScrewBoltPattern || ace is FinitRectScrewBoltPattern ||
                        ace is AnchorPattern || ace is Connector)
                    {
                        bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckBoltFirstColumnPos) == 1);
                    }
                    else if (ace is ConnectionHoleFeature)
                    {
                        ConnectionHoleFeature chfBdb = ace as ConnectionHoleFeature;
                        if (chfBdb.HasDrivingPassiveConstructionObject)
                        {
                            bRes = false;
                        }
                        else
                        {
                            bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckBoltFirstColumnPos) == 1);
                        }
                    }
                    break;

                case JPBoltFirstRowPosValue:
                    if (ace is InfinitRectScrewBoltPattern || ace is FinitRectScrewBoltPattern ||
                        ace is AnchorPattern || ace is Connector)
                    {
                        bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckBoltFirstRowPos) == 1);
                    }
                    else if (ace is ConnectionHoleFeature)
                    {
                        ConnectionHoleFeature chfBdb = ace as ConnectionHoleFeature;
                        if (chfBdb.HasDrivingPassiveConstructionObject)
                        {
                            bRes = false;
                        }
                        else
                        {
                            bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckBoltFirstRowPos) == 1);
                        }
                    }
                    break;

                // For bolt, anchor and connector patterns the radius is gated by the
                // kCheckBoltMatrixX attribute. Hole features use kCheckBoltCircleRadius instead.
                case JPBoltCircleRadius:
                    if (ace is CircleScrewBoltPattern || ace is AnchorPattern || ace is Connector)
                    {
                        bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckBoltMatrixX) == 1);
                    }
                    else if (ace is ConnectionHoleFeature)
                    {
                        ConnectionHoleFeature chfBdb = ace as ConnectionHoleFeature;
                        if (chfBdb.HasDrivingPassiveConstructionObject)
                        {
                            bRes = false;
                        }
                        else
                        {
                            bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckBoltCircleRadius) == 1);
                        }
                    }
                    break;

                // As with the radius, the patterns reuse kCheckBoltNumberOfMatrixElementsX for the
                // element count, and only hole features use the dedicated
                // kCheckBoltNumberOfElements attribute.
                case JPBoltNumberOfElements:
                    if (ace is CircleScrewBoltPattern || ace is AnchorPattern || ace is Connector)
                    {
                        bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckBoltNumberOfMatrixElementsX) == 1);
                    }
                    else if (ace is ConnectionHoleFeature)
                    {
                        ConnectionHoleFeature chfBdb = ace as ConnectionHoleFeature;
                        if (chfBdb.HasDrivingPassiveConstructionObject)
                        {
                            bRes = false;
                        }
                        else
                        {
                            bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckBoltNumberOfElements) == 1);
                        }
                    }
                    break;

                case JPBoltStandard:
                case JPAnchorStandard:
                    bRes = ((ace is ScrewBoltPattern || ace is AnchorPattern) &&
                            ace.getAttributeStatus(eObjectsAttribute.kCheckBoltStandard) == 1);
                    break;
                case JPBoltGrade:
                case JPAnchorGrade:
                    bRes = ((ace is ScrewBoltPattern || ace is AnchorPattern) &&
                            ace.getAttributeStatus(eObjectsAttribute.kCheckBoltGrade) == 1);
                    break;
                case JPBoltMaterial:
                case JPAnchorMaterial:
                    bRes = ((ace is ScrewBoltPattern || ace is AnchorPattern) && 
                            ace.getAttributeStatus(eObjectsAttribute.kCheckMaterial) == 1);
                    break;
                case JPBoltDiameter:
                case JPAnchorDiameter:
                    bRes = ((ace is ScrewBoltPattern || ace is AnchorPattern) && 
                            ace.getAttributeStatus(eObjectsAttribute.kCheckBoltDiameter) == 1);
                    break;
                case JPConnectorStandard:
                    bRes = (ace is Connector && 
                            ace.getAttributeStatus(eObjectsAttribute.kCheckBoltStandard) == 1);
                    break;
                case JPConnectorGrade:
                    bRes = (ace is Connector && 
                            ace.getAttributeStatus(eObjectsAttribute.kCheckBoltGrade) == 1);
                    break;
                case JPConnectorMaterial:
                    bRes = (ace is Connector && 
                            ace.getAttributeStatus(eObjectsAttribute.kCheckMaterial) == 1);
                    break;
                case JPBoltDirection:
                    bRes = (ace is Connector && 
                            ace.getAttributeStatus(eObjectsAttribute.kCheckBoltMatrixIncrementX) == 1);
                    break;
                case JPBoltAngularTolerance:
                    bRes = (ace is AnchorPattern && 
                            ace.getAttributeStatus(eObjectsAttribute.kCheckBoltAngularTolerance) == 1);
                    break;
                case JPBoltNormalTolerance:
                    bRes = (ace is AnchorPattern && 
                            ace.getAttributeStatus(eObjectsAttribute.kCheckBoltNormalTolerance) == 1);
                    break;
                case JPBoltInElements:
                    if (ace is Connector)
                    {
                        bRes = (ace.getAttributeStatus(eObjectsAttribute.kConstructionStatus) == 1);
                    }
                    else if (ace is ScrewBoltPattern)
                    {
                        bRes = (ace.getAttributeStatus(eObjectsAttribute.kConstructionStatus) == 1);
                    }
                    break;
                case JPBoltTension:
                    bRes = (ace is ScrewBoltPattern && 
                            ace.getAttributeStatus(eObjectsAttribute.kCheckBoltTension) == 1);
                    break;
                case JPBoltPreload:
                    bRes = (ace is ScrewBoltPattern &&
                            ace.getAttributeStatus(eObjectsAttribute.kCheckPreload) == 1);
                    break;
                case JPBoltHoleType:
                    bRes = (ace is ScrewBoltPattern &&
                            ace.getAttributeStatus(eObjectsAttribute.kCheckBoltHoleType) == 1);
                    break;
                case JPBoltSurfaceTreatment:
                    bRes = (ace is ScrewBoltPattern &&
                            ace.getAttributeStatus(eObjectsAttribute.kCheckBoltSurfaceTreatment) == 1);
                    break;

                case JPModifierSweepPositionStart:
                    bRes = (ace is BeamShortening && 
                            ace.getAttributeStatus(eObjectsAttribute.kCheckBSSweepPositionStart) == 1);
                    break;

                case JPModifierSweepPositionEnd:
                    bRes = (ace is BeamShortening && 
                            ace.getAttributeStatus(eObjectsAttribute.kCheckBSSweepPositionEnd) == 1);
                    break;

                case JPModifierRelativeOffset:
                    bRes = (ace is BeamShortening && 
                            ace.getAttributeStatus(eObjectsAttribute.kCheckBSRelativeOffset) == 1);
                    break;

                // Both offsets are decided by object kind alone: any non-feature may change them
                // and features never may, with no attribute status involved.
                case JPModifierBlankOffsetWeldStart:
                case JPBeamRelativeOffset:
                    bRes = (!ace.IsKindOf(FilerObject.eObjectType.kFeatureObject));
                    break;

                // For objects other than hole features the key stays modifiable here.
                // IsParameterModifiable has already handled the pending-key case separately.
                case JPSubelementKey:
                    if (ace is ConnectionHoleFeature)
                    {
                        ConnectionHoleFeature chfBdb = ace as ConnectionHoleFeature;
                        if (chfBdb.HasDrivingPassiveConstructionObject)
                        {
                            bRes = false;
                        }
                        else
                        {
                            bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckMHoleType) == 1);
                        }
                    }
                    break;

                case JPSubelementType:
                    if (ace is ConnectionHoleFeature)
                    {
                        ConnectionHoleFeature chfBdb = ace as ConnectionHoleFeature;
                        if (chfBdb.HasDrivingPassiveConstructionObject)
                        {
                            bRes = false;
                        }
                        else
                        {
                            bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckMaterial) == 1);
                        }
                    }
                    break;

                case JPModifierHoleRadius:
                    if (ace is ConnectionHoleFeature)
                    {
                        ConnectionHoleFeature chfBdb = ace as ConnectionHoleFeature;
                        if (chfBdb.HasDrivingPassiveConstructionObject)
                        {
                            bRes = false;
                        }
                        else
                        {
                            bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckMHoleRadius) == 1);
                        }
                    }
                    break;

                case JPModifierHoleDrawingDepth:
                    if (ace is ConnectionHoleFeature)
                    {
                        ConnectionHoleFeature chfBdb = ace as ConnectionHoleFeature;
                        if (chfBdb.HasDrivingPassiveConstructionObject)
                        {
                            bRes = false;
                        }
                        else
                        {
                            bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckMHoleDrawingDepth) == 1);
                        }
                    }
                    break;

                case JPModifierHoleSide:
                case JPModifierHoleSlantAngle:
                    if (ace is ConnectionHoleFeature)
                    {
                        ConnectionHoleFeature chfBdb = ace as ConnectionHoleFeature;
                        if (chfBdb.HasDrivingPassiveConstructionObject)
                        {
                            bRes = false;
                        }
                        else
                        {
                            bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckMHoleSide) == 1);
                        }
                    }
                    break;

                case JPModifierHoleDrawingDepths:
                case JPModifierOvercutLeftSideTangentInclination:
                case JPModifierHoleFilletSize:
                    if (ace is ConnectionHoleFeature)
                    {
                        ConnectionHoleFeature chfBdb = ace as ConnectionHoleFeature;
                        if (chfBdb.HasDrivingPassiveConstructionObject)
                        {
                            bRes = false;
                        }
                        else
                        {
                            bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckMHoleDrawingDepths) == 1);
                        }
                    }
                    break;

                case JPModifierOvercutRightSidePosition:
                case JPModifierHoleWidth:
                    if (ace is ConnectionHoleFeature)
                    {
                        ConnectionHoleFeature chfBdb = ace as ConnectionHoleFeature;
                        if (chfBdb.HasDrivingPassiveConstructionObject)
                        {
                            bRes = false;
                        }
                        else
                        {
                            bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckMHoleWidth) == 1);
                        }
                    }
                    break;

                case JPModifierOvercutLeftSidePosition:
                    if (ace is ConnectionHoleFeature)
                    {
                        ConnectionHoleFeature chfBdb = ace as ConnectionHoleFeature;
                        if (chfBdb.HasDrivingPassiveConstructionObject)
                        {
                            bRes = false;
                        }
                        else
                        {
                            bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckMOvercutLeftSideDrawingDepth) == 1);
                        }
                    }
                    break;

                // The chamfer parameters are gated by bolt-matrix attributes on
                // PlateFeatVertFillet: prep type by kCheckBoltMatrixX, flange size by
                // kCheckBoltNumberOfMatrixElementsX, web size by kCheckBoltMatrixY.
                case JPChamferFeaturePrepType:
                    bRes = (ace is PlateFeatVertFillet && 
                            ace.getAttributeStatus(eObjectsAttribute.kCheckBoltMatrixX) == 1);
                    break;

                case JPChamferFilletFlangeSize:
                    bRes = (ace is PlateFeatVertFillet && ace.getAttributeStatus(eObjectsAttribute.kCheckBoltNumberOfMatrixElementsX) == 1);
                    break;

                case JPChamferFilletWebSize:
                    bRes = (ace is PlateFeatVertFillet && 
                            ace.getAttributeStatus(eObjectsAttribute.kCheckBoltMatrixY) == 1);
                    break;

                // The main radius picks its attribute by object kind, from vertical fillet through
                // beam notch and plate contour to the two contour-notch kinds. Objects matching
                // none of these keep true.
                case JPContourRadius:
                    if (ace is PlateFeatVertFillet)
                    {
                        bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckBoltNumberOfMatrixElementsX) == 1);
                    }
                    else if (ace is BeamNotch)
                    {
                        bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckBNRadius) == 1);
                    }
                    else if (ace is PlateFeatContour)
                    {
                        bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckPlateContourRadius) == 1);
                    }
                    else if (ace is PlateContourNotch || ace is BeamMultiContourNotch)
                    {
                        bRes = (ace.getAttributeStatus(eObjectsAttribute.kCheckNotchRadius) == 1);
                    }
                    break;

                case JPContourBotTopRatio:
                    // The ratio is modifiable if any one of the three kind-and-status pairs holds;
                    // a vertical fillet, unlike in the radius case, gets false here.
                    bRes = (ace is BeamNotch && ace.getAttributeStatus(eObjectsAttribute.kCheckBNRadius) == 1) ||
                           (ace is PlateFeatContour && ace.getAttributeStatus(eObjectsAttribute.kCheckPlateContourRadius) == 1) ||
                           ((ace is PlateContourNotch || ace is BeamMultiContourNotch) &&
                            ace.getAttributeStatus(eObjectsAttribute.kCheckNotchRadius) == 1);
                    break;

                case JPModifierContourType:
                    bRes = (ace is PlateFeatContour && ace.getAttributeStatus(eObjectsAttribute.kCheckPlateContourType) == 1) ||
                           ((ace is PlateContourNotch || ace is BeamMultiContourNotch) &&
                            ace.getAttributeStatus(eObjectsAttribute.kCheckNotchContourType) == 1);
                    break;

                case JPContourBotRadius:
                case JPContourTopRadius:
                    bRes = ((ace is PlateContourNotch || ace is BeamMultiContourNotch) &&
                            ace.getAttributeStatus(eObjectsAttribute.kCheckNotchCornerRadius) == 1);
                    break;

                case JPModifierBNRuEndTilt:
                    bRes = (ace is BeamNotch && 
                            ace.getAttributeStatus(eObjectsAttribute.kCheckBNRuEndTiltX) == 1);
                    break;

                case JPModifierBNRvEndTilt:
                    bRes = (ace is BeamNotch && 
                            ace.getAttributeStatus(eObjectsAttribute.kCheckBNRvEndTiltY) == 1);
                    break;

                case JPModifierBNRwEndTilt:
                    bRes = (ace is BeamNotchEx && 
                            ace.getAttributeStatus(eObjectsAttribute.kCheckBNRwEndTiltZ) == 1);
                    break;

                case JPModifierBNRvwEndTilt:
                    bRes = (ace is BeamNotchEx && 
                            ace.getAttributeStatus(eObjectsAttribute.kCheckBNRvwEndTiltYZ) == 1);
                    break;

                case JPModifierBNRuwEndTilt:
                    bRes = (ace is BeamNotchEx && 
                            ace.getAttributeStatus(eObjectsAttribute.kCheckBNRuwEndTiltXZ) == 1);
                    break;
            }

            return bRes;
        }

        /// <summary>
        /// Returns null when the id is missing. Marks are built from SteelMarksUtils whenever a
        /// Reference exists; without one they fall through to the general path. Next, a pending UI
        /// value for this parameter wins. A pending subelement-key value turns every other
        /// parameter into null. Otherwise material comes from the Revit material mapping and
        /// everything else from SteelParameterGetter.
        /// </summary>
        public ParameterValue GetParameterValue(ElementId paramId)
        {
            ParameterValue paramValue = null;

            if (_extId == null)
                return paramValue;

            // Specific sub-optimal retrieval method for marks - to be called only when needed
            if (paramId == ParamId(JPMark))
            {
                // This Reference lookup and the mark computation run on each request, which is why
                // ListParams advertises marks only when data exists.
                Reference objRef = SteelElementProperties.GetReference(_doc, _extId.ExtId);
                if (null != objRef)
                {
                    string sMark = SteelMarksUtils.GetMarkData(objRef, _doc);
                    return new StringParameterValue(sMark);
                }
            }
            else if (paramId == ParamId(JPMarkAssemblyPosition))
            {
                Reference objRef = SteelElementProperties.GetReference(_doc, _extId.ExtId);
                if (null != objRef)
                {
                    string sMark = SteelMarksUtils.GetSinglePartMarkData(objRef, _doc);
                    return new StringParameterValue(sMark);
                }
            }

            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
            if (att != null)
            {
                Guid extId = _extId.ExtId;

                if (att.HasUiTrickParamValue(extId, paramId, out paramValue) )
                {
                    return paramValue; // if we have restored from tmp file consider this value correct to prevent other parameter codes to recalculate it 
                }
                else
                {
                    ParameterValue trickValue;
                    // Returning null keeps other parameters from showing values computed from the
                    // old subelement key while a key change is still pending.
                    if (att.HasUiTrickParamValue(extId, ParamId(JPSubelementKey), out trickValue))
                        return null;
                }

                using (FabricationReadOnlyTransaction readtr = new FabricationReadOnlyTransaction(_doc))
                {
                    FilerObject obj = SteelModelManager.Instance.GetASObject(_doc, _extId);
                    // Material is returned as the Revit material ElementId, not as the steel
                    // material name that SetParameterValue sends to the model.
                    if (paramId == ParamId(JPBeamMaterial))
                    {
                        AtomicElement atomicEl = obj as AtomicElement;
                        if (atomicEl != null)
                        {
                            // Material values are to be found in the material family on the revit part
                            ElementId matId = SteelModelManager.GetMaterial(atomicEl, _doc);
                            if (ElementId.InvalidElementId != matId)
                            {
                                paramValue = new ElementIdParameterValue(matId);
                            }
                        }
                    }
                    else
                    {
                        paramValue = SteelParameterGetter.GetValue(obj, paramId, _doc);
                    }
                }
            }

            return paramValue;
        }

        /// <summary>
        /// Sends one parameter change to the steel model as a ChangeInfo_PropertyChange. Material
        /// is converted from a Revit ElementId to its registered name first. Returns true as soon
        /// as the change is built, even if RegisterChange refuses it, and false only when the id,
        /// attachments or guid are missing.
        /// </summary>
        public bool SetParameterValue(ElementId rvtParamId, ParameterValue value)
        {
            bool bRes = false;

            Stopwatch sw = null;
            if (SteelDwgSettingsManager.Instance.EnableAudit)
            {
                sw = Stopwatch.StartNew();
            }

            if (_extId != null)
            {
                SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
                if (att != null)
                {
                    Guid extId = _extId.ExtId;
                    if (Guid.Empty != extId)
                    {
                        // The registered change gets its own copy of the value. Later changes to
                        // the caller's ParameterValue therefore cannot reach the queued change.
                        ParameterValue outgoingValue = value.Copy(); // we don't want pointers to values saved in ChangeInfo_PropertyChange

                        if (rvtParamId == ParamId(JPBeamMaterial))
                        {
                            // For material we need to convert the elem id value to its material type name
                            string sMatName = "";
                            // The cast assumes the material value is an ElementIdParameterValue;
                            // any other type throws here.
                            ElementId matId = ((ElementIdParameterValue)value).Value;
                            if (matId != ElementId.InvalidElementId)
                            {
                                sMatName = HelperMethods.GetMaterialForASElement(matId, _doc);
                            }
                            else
                            {
                                SCAssert.Assert(false, "Invalid material id !");
                            }

                            // With an invalid material id the name stays empty, both assertions
                            // fire, and the change is still registered with an empty string.
                            SCAssert.Assert(!string.IsNullOrEmpty(sMatName), "Revit material not registered in maps!");
                            outgoingValue = new StringParameterValue(sMatName);
                        }

                        ChangeInfo_BasicChange change = new ChangeInfo_PropertyChange(extId, rvtParamId, ref outgoingValue);
                        bRes = true;

                        if (att.RevitChanges.RegisterChange(change))
                        {
                            // The cached UI value is the caller's original value, so a material
                            // read back through GetParameterValue returns the ElementId form until
                            // the change is applied.
                            att.RevitChanges.StoreUiTrickParamValue(extId, rvtParamId, value);
                        }

                        // Dependent values are updated whether or not the change registered, using
                        // the parameter id cast back to BuiltInParameter.
                        SteelModelLibrary.Instance.UpdateDependentParamValues(_doc, extId, (BuiltInParameter)rvtParamId.Value, value);
                    }
                    else
                    {
                        SCAssert.Assert(false, "Asking to change as element that does not exist");
                    }
                }
            }

            if (SteelDwgSettingsManager.Instance.EnableAudit)
            {
                sw.Stop();

                Autodesk.SteelConnectionsDB.Audit.Timers.Instance.AddTime("RegisterChange-params", sw.ElapsedMilliseconds);
            }

            return bRes;
        }

        /// <summary>
        /// Returns ids that ListParams does not include for the same object: plate dimensions, bolt
        /// yield strength, anchor shear capacity and other-fastener quality. Patterns arranged in
        /// rows-and-columns or columns also get the element count. The list is empty for a missing
        /// id or an unmapped object.
        /// </summary>
        public void ListAllParams(out IList<ElementId> paramIds)
        {
            paramIds = new List<ElementId>();

            if (_extId == null)
            {
                return;
            }

            using (FabricationReadOnlyTransaction readtr = new FabricationReadOnlyTransaction(_doc))
            {
                FilerObject obj = SteelModelManager.Instance.GetASObject(_doc, _extId);

                GeomObjectType objectType;
                if (null != obj &&
                    SteelModelManager.GetAssociatedObjectType(obj, out objectType))
                {
                    // Arranger parameters
                    if (objectType == GeomObjectType.kHole        ||
                        objectType == GeomObjectType.kBolt        || 
                        objectType == GeomObjectType.kAnchor      ||
                        objectType == GeomObjectType.kOtherFastener  )
                    {
                        Arranger.eArrangerType arrangerType = PatternObjectsEdititingUtilities.GetArrangerType(obj);
                        if (arrangerType == Arranger.eArrangerType.kRowsAndCols || 
                            arrangerType == Arranger.eArrangerType.kCols             )
                        {
                            paramIds.Add(ParamId(JPBoltNumberOfElements));
                        }
                    }

                    // Plate params
                    if (objectType == GeomObjectType.kPlate)
                    {
                        paramIds.Add(ParamId(JPPlateDiameter));
                        paramIds.Add(ParamId(JPPlateWidth));
                        paramIds.Add(ParamId(JPPlateTaperThickness));
                        paramIds.Add(ParamId(JPPlateThickness));
                    }

                    // Bolts params
                    if (objectType == GeomObjectType.kBolt)
                    {
                        paramIds.Add(ParamId(JPBoltYieldStrength));
                    }
                    
                    if (objectType == GeomObjectType.kAnchor)
                    {
                        paramIds.Add(ParamId(JPBoltShearCapacity));
                    }

                    if (objectType == GeomObjectType.kOtherFastener)
                    {
                        paramIds.Add(ParamId(JPBoltQuality));
                    }
                }
            }
        }

        /// <summary>
        /// Builds the parameter list by object type. Marks come first and only when mark data
        /// exists. Hole, chamfer and beam-notch entries depend on current values or subtypes, and
        /// beam or part extras apply only when the element's Reference is a subelement. Several
        /// types may add the same id, as with JPBeamRelativePosition for bolts and anchors.
        /// </summary>
        public void ListParams(out IList<ElementId> paramIds)
        {
            paramIds = new List<ElementId>();

            if (_extId == null)
            {
                return;
            }

            using (FabricationReadOnlyTransaction readtr = new FabricationReadOnlyTransaction(_doc))
            {
                FilerObject obj = SteelModelManager.Instance.GetASObject(_doc, _extId);

                // Marks - use non-optimal method
                Reference objRef = SteelElementProperties.GetReference(_doc, _extId.ExtId);
                if (null != objRef)
                {
                    if (SteelMarksUtils.HasMarkData(objRef, _doc))
                    {
                        paramIds.Add(ParamId(JPMark));
                    }

                    if (SteelMarksUtils.HasSinglePartMarkData(objRef, _doc))
                    {
                        paramIds.Add(ParamId(JPMarkAssemblyPosition));
                    }
                }

                GeomObjectType objectType;
                if (null != obj &&
                    SteelModelManager.GetAssociatedObjectType(obj, out objectType))
                {
                    // Plates params    
                    if (objectType == GeomObjectType.kPlate)
                    {
                        paramIds.Add(ParamId(JPPlateStockType));
                        paramIds.Add(ParamId(JPCollisionConstructionStatusId));
                        paramIds.Add(ParamId(JPBeamMaterial));
                        paramIds.Add(ParamId(JPPlateNominalThickness));
                        paramIds.Add(ParamId(JPPlateNominalWidth));
                        paramIds.Add(ParamId(JPPlateProfileType));
                        paramIds.Add(ParamId(JPPlateType));
                        paramIds.Add(ParamId(JPPlateLock));
                    }

                    // Bolts params
                    if (objectType == GeomObjectType.kBolt)
                    {
                        paramIds.Add(ParamId(JPBoltStandard));
                        paramIds.Add(ParamId(JPBoltGrade));
                        paramIds.Add(ParamId(JPBoltMaterial));
                        paramIds.Add(ParamId(JPBoltDiameter));
                        paramIds.Add(ParamId(JPBoltStandardsFilterString));
                        paramIds.Add(ParamId(JPBoltOverthickAllowed));
                        paramIds.Add(ParamId(JPBoltHoleType));
                        paramIds.Add(ParamId(JPBeamRelativePosition));
                        paramIds.Add(ParamId(JPBoltTension));
                        paramIds.Add(ParamId(JPBoltPreload));
                        paramIds.Add(ParamId(JPBoltSurfaceTreatment));
                        paramIds.Add(ParamId(JPBoltInElements));
                    }
                    if (objectType == GeomObjectType.kAnchor)
                    {
                        paramIds.Add(ParamId(JPAnchorStandard));
                        paramIds.Add(ParamId(JPAnchorGrade));
                        paramIds.Add(ParamId(JPAnchorMaterial));
                        paramIds.Add(ParamId(JPAnchorDiameter));
                        paramIds.Add(ParamId(JPBoltAngularTolerance));
                        paramIds.Add(ParamId(JPBoltInElements));
                        paramIds.Add(ParamId(JPBoltSurfaceTreatment));
                        paramIds.Add(ParamId(JPBeamRelativePosition));
                        paramIds.Add(ParamId(JPBoltTension));
                        paramIds.Add(ParamId(JPBoltNormalTolerance));
                    }
                    if(objectType == GeomObjectType.kOtherFastener)
                    {
                        paramIds.Add(ParamId(JPConnectorStandard));
                        paramIds.Add(ParamId(JPConnectorGrade));
                        paramIds.Add(ParamId(JPConnectorMaterial));
                        paramIds.Add(ParamId(JPBoltInElements));
                        paramIds.Add(ParamId(JPBoltDirection));
                    }

                    // Beams params
                    if (objectType == GeomObjectType.kBeamPart)
                    {
                        paramIds.Add(ParamId(JPBeamMaterial));

                        Reference beamRef = SteelElementProperties.GetReference(_doc, _extId.ExtId);
                        if (null != beamRef && beamRef.ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_SUBELEMENT)
                        {
                            paramIds.Add(ParamId(JPBeamType));
                            paramIds.Add(ParamId(JPBeamDepth));
                            paramIds.Add(ParamId(JPBeamWidth));
                            paramIds.Add(ParamId(JPBeamWebThickness));
                            paramIds.Add(ParamId(JPBeamFlangeThickness));
                            paramIds.Add(ParamId(JPBeamThickness));
                            paramIds.Add(ParamId(JPBeamRadius));
                            paramIds.Add(ParamId(JPCollisionConstructionStatusId));
                        }
                    }

                    // Holes
                    if (objectType == GeomObjectType.kHole)
                    {
                        paramIds.Add(ParamId(JPSubelementKey));
                        paramIds.Add(ParamId(JPSubelementType));

                        ConnectionHoleFeature currentConnectionFeature = obj as ConnectionHoleFeature;
                        // Hole type is read through GetParameterValue, so a pending UI key change
                        // already decides the dimensions listed. For example, kLong gives side,
                        // width, fillet size and overcut left position.
                        ParameterValue paramValue = GetParameterValue(ParamId(JPSubelementKey));

                        if (paramValue != null && paramValue is IntegerParameterValue)
                        {
                            Hole.eHoleType holeType = (Hole.eHoleType)(paramValue as IntegerParameterValue).Value;

                            if (holeType == Hole.eHoleType.kRound)
                            {
                                paramIds.Add(ParamId(JPModifierHoleRadius));
                                paramIds.Add(ParamId(JPModifierHoleDrawingDepth));
                            }
                            else if (holeType == Hole.eHoleType.kSquare)
                            {
                                paramIds.Add(ParamId(JPModifierHoleSide));
                                paramIds.Add(ParamId(JPModifierHoleDrawingDepths));
                            }
                            else if (holeType == Hole.eHoleType.kDoubleSquare)
                            {
                                paramIds.Add(ParamId(JPModifierHoleSide));
                            }
                            else if (holeType == Hole.eHoleType.kLong)
                            {
                                paramIds.Add(ParamId(JPModifierHoleSide));
                                paramIds.Add(ParamId(JPModifierHoleWidth));
                                paramIds.Add(ParamId(JPModifierHoleFilletSize));
                                paramIds.Add(ParamId(JPModifierOvercutLeftSidePosition));
                            }
                            else if (holeType == Hole.eHoleType.kLongExtended)
                            {
                                paramIds.Add(ParamId(JPModifierHoleSlantAngle));
                                paramIds.Add(ParamId(JPModifierOvercutRightSidePosition));
                                paramIds.Add(ParamId(JPModifierOvercutLeftSideTangentInclination));

                                // Only extended long holes consult the angle key. The
                                // drawing-depths parameter is added when the key returned for
                                // Alpha_e equals 5.
                                if (null != currentConnectionFeature.Hole && 
                                    currentConnectionFeature.Hole is ExtendedHole)
                                {
                                    ExtendedHole hole = currentConnectionFeature.Hole as ExtendedHole;
                                    int index;
                                    SteelModelLibrary.Instance.GetKeyForHoleAngle(hole.Alpha_e, out index);
                                    if (index == 5)
                                    {
                                        paramIds.Add(ParamId(JPModifierHoleDrawingDepths));
                                    }
                                }
                            }
                        }
                    }

                    // Generic pattern params
                    if (objectType == GeomObjectType.kHole ||
                        objectType == GeomObjectType.kBolt ||
                        objectType == GeomObjectType.kAnchor || 
                        objectType == GeomObjectType.kOtherFastener)
                    {
                        // Columns and rows-and-columns arrangers get matrix counts, increments and
                        // sizes. Only rows-and-columns adds first row and column positions, and
                        // only circular adds radius and element count.
                        Arranger.eArrangerType arrangerType = PatternObjectsEdititingUtilities.GetArrangerType(obj);
                        if (arrangerType == Arranger.eArrangerType.kRowsAndCols ||
                            arrangerType == Arranger.eArrangerType.kCols)
                        {
                            paramIds.Add(ParamId(JPBoltNumberOfMatrixElementsX));
                            paramIds.Add(ParamId(JPBoltNumberOfMatrixElementsY));
                            paramIds.Add(ParamId(JPBoltMatrixIncrementX));
                            paramIds.Add(ParamId(JPBoltMatrixIncrementY));
                            paramIds.Add(ParamId(JPBoltMatrixX));
                            paramIds.Add(ParamId(JPBoltMatrixY));
                        }

                        if (arrangerType == Arranger.eArrangerType.kRowsAndCols)
                        {
                            paramIds.Add(ParamId(JPBoltFirstColumnPosValue));
                            paramIds.Add(ParamId(JPBoltFirstRowPosValue));
                        }
                        else if(arrangerType == Arranger.eArrangerType.kCircular)
                        {
                            paramIds.Add(ParamId(JPBoltCircleRadius));
                            paramIds.Add(ParamId(JPBoltNumberOfElements));
                        }
                    }

                    // Beam shortening
                    if (objectType == GeomObjectType.kBeamShortening)
                    {
                        paramIds.Add(ParamId(JPModifierSweepPositionStart));
                        paramIds.Add(ParamId(JPModifierSweepPositionEnd));
                        paramIds.Add(ParamId(JPModifierRelativeOffset));
                    }

                    if (objectType == GeomObjectType.kGenericFeature)
                    {
                        paramIds.Add(ParamId(JPModifierSweepPositionStart));
                        paramIds.Add(ParamId(JPModifierBoundingBoxHeight));
                        paramIds.Add(ParamId(JPModifierBoundingBoxThickness));
                        paramIds.Add(ParamId(JPModifierBoundingBoxWidth));
                    }

                    // Contoured params
                    if (objectType == GeomObjectType.kBeamContour ||
                        objectType == GeomObjectType.kContourFeature)
                    {
                        paramIds.Add(ParamId(JPModifierContourType));
                        paramIds.Add(ParamId(JPContourRadius));
                        paramIds.Add(ParamId(JPContourBotTopRatio));
                        paramIds.Add(ParamId(JPContourZClip));
                        paramIds.Add(ParamId(JPContourBotRadius));
                        paramIds.Add(ParamId(JPContourTopRadius));
                    }

                    if (objectType == GeomObjectType.kBlank)
                    {
                        paramIds.Add(ParamId(JPModifierContourType));
                        paramIds.Add(ParamId(JPContourRadius));
                        paramIds.Add(ParamId(JPContourBotTopRatio));
                    }

                    // Welds
                    if (objectType == GeomObjectType.kWeld)
                    {
                        paramIds.Add(ParamId(JPWeldCrossSectionType));
                        paramIds.Add(ParamId(JPWeldDrawingPositionValue));
                        paramIds.Add(ParamId(JPWeldSide));
                        paramIds.Add(ParamId(JPWeldSegmentLayout));
                        paramIds.Add(ParamId(JPWeldSweepStart));
                        paramIds.Add(ParamId(JPWeldSweepEnd));
                        paramIds.Add(ParamId(JPWeldArrangingType));
                        paramIds.Add(ParamId(JPWeldSketchParameters));
                        paramIds.Add(ParamId(JPWeldAV_e));
                        paramIds.Add(ParamId(JPWeldAV_w));
                        paramIds.Add(ParamId(JPWeldSlopped));
                        paramIds.Add(ParamId(JPWeldExactContour));
                        paramIds.Add(ParamId(JPWeldStockType));
                        paramIds.Add(ParamId(JPWeldLowerWeldingThroatSize));
                        paramIds.Add(ParamId(JPWeldUpperWeldingThroatSize));
                        paramIds.Add(ParamId(JPWeldThroatSize));
                        paramIds.Add(ParamId(JPWeldFilletLegSize));
                        paramIds.Add(ParamId(JPWeldFilletFlangeLegSize));
                        paramIds.Add(ParamId(JPWeldFilletWebLegSize));
                        paramIds.Add(ParamId(JPWeldFilletSize));
                        paramIds.Add(ParamId(JPWeldSegmentLength));
                        paramIds.Add(ParamId(JPWeldSegmentPitch));
                    }

                    // Chamfers
                    if (objectType == GeomObjectType.kChamfer)
                    {
                        paramIds.Add(ParamId(JPChamferFeaturePrepType));

                        ParameterValue paramValue = GetParameterValue(ParamId(JPChamferFeaturePrepType));

                        // Example: an asymmetric fillet type lists separate flange and web sizes;
                        // any other type lists one size, which shares its id with JPContourRadius.
                        // Without an integer prep type, only the prep type itself is listed.
                        if (paramValue != null && paramValue is IntegerParameterValue)
                        {
                            FilerObject.eFilletTypes eChamferType = (FilerObject.eFilletTypes)(paramValue as IntegerParameterValue).Value;
                            
                            if (eChamferType == FilerObject.eFilletTypes.kFilletTypesFilletAsymetric)
                            {
                                paramIds.Add(ParamId(JPChamferFilletFlangeSize));
                                paramIds.Add(ParamId(JPChamferFilletWebSize));
                            }
                            else
                            {
                                paramIds.Add(ParamId(JPChamferFeatureSize));
                            }
                        }
                    }

                    // Beam notches parameters
                    if (objectType == GeomObjectType.kBeamNotch)
                    {
                        paramIds.Add(ParamId(JPModifierBNRuEndTilt));
                        paramIds.Add(ParamId(JPModifierBNRvEndTilt));

                        // The extended notch adds four more tilt ids, including
                        // JPModifierBNRowMinuteTilt, which CheckAttributeStatus does not gate and
                        // so stays modifiable there.
                        if (obj is BeamNotchEx)
                        {
                            paramIds.Add(ParamId(JPModifierBNRwEndTilt));
                            paramIds.Add(ParamId(JPModifierBNRowMinuteTilt));
                            paramIds.Add(ParamId(JPModifierBNRvwEndTilt));
                            paramIds.Add(ParamId(JPModifierBNRuwEndTilt));
                        }

                        paramIds.Add(ParamId(JPContourRadius));
                        paramIds.Add(ParamId(JPContourBotTopRatio));
                    }

                    if (objectType == GeomObjectType.kPart)
                    {
                        Reference rernumberSuppRef = SteelElementProperties.GetReference(_doc, _extId.ExtId);
                        if (null != rernumberSuppRef && rernumberSuppRef.ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_SUBELEMENT)
                        {
                            paramIds.Add(ParamId(JPBeamStockType));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A pure membership test against the constant set; it ignores _extId and the object.
        /// JPModifierBlankOffsetWeldStart and JPBeamRelativeOffset are not in the list and return
        /// false here, even though CheckAttributeStatus handles them.
        /// </summary>
        public bool IsParameterValid(ElementId paramId)
        {
            if (paramId.Value == JPPlateStockType ||
                paramId.Value == JPCollisionConstructionStatusId ||
                paramId.Value == JPBoltStandard ||
                paramId.Value == JPBoltGrade ||
                paramId.Value == JPBoltMaterial ||
                paramId.Value == JPBoltDiameter ||
                paramId.Value == JPAnchorStandard ||
                paramId.Value == JPAnchorGrade ||
                paramId.Value == JPAnchorMaterial ||
                paramId.Value == JPAnchorDiameter ||
                paramId.Value == JPConnectorStandard ||
                paramId.Value == JPConnectorGrade ||
                paramId.Value == JPConnectorMaterial ||
                paramId.Value == JPBoltAngularTolerance ||
                paramId.Value == JPBoltInElements ||
                paramId.Value == JPBoltDirection ||
                paramId.Value == JPModifierSweepPositionStart ||
                paramId.Value == JPModifierSweepPositionEnd ||
                paramId.Value == JPModifierRelativeOffset ||
                paramId.Value == JPModifierContourType ||
                paramId.Value == JPContourBotRadius ||
                paramId.Value == JPContourTopRadius ||
                paramId.Value == JPContourRadius ||
                paramId.Value == JPContourBotTopRatio ||
                paramId.Value == JPContourZClip ||
                paramId.Value == JPWeldCrossSectionType ||
                paramId.Value == JPWeldDrawingPositionValue ||
                paramId.Value == JPWeldSide ||
                paramId.Value == JPWeldSegmentLayout ||
                paramId.Value == JPWeldSweepStart ||
                paramId.Value == JPWeldSweepEnd ||
                paramId.Value == JPWeldArrangingType ||
                paramId.Value == JPWeldSketchParameters ||
                paramId.Value == JPWeldAV_e ||
                paramId.Value == JPWeldAV_w ||
                paramId.Value == JPWeldSlopped ||
                paramId.Value == JPWeldExactContour ||
                paramId.Value == JPWeldStockType ||
                paramId.Value == JPWeldLowerWeldingThroatSize ||
                paramId.Value == JPWeldUpperWeldingThroatSize ||
                paramId.Value == JPWeldThroatSize ||
                paramId.Value == JPWeldFilletLegSize ||
                paramId.Value == JPWeldFilletFlangeLegSize ||
                paramId.Value == JPWeldFilletWebLegSize ||
                paramId.Value == JPWeldFilletSize ||
                paramId.Value == JPBoltNumberOfMatrixElementsX ||
                paramId.Value == JPBoltNumberOfMatrixElementsY ||
                paramId.Value == JPBoltMatrixIncrementX ||
                paramId.Value == JPBoltMatrixIncrementY ||
                paramId.Value == JPBoltMatrixX ||
                paramId.Value == JPBoltMatrixY ||
                paramId.Value == JPBoltFirstColumnPosValue ||
                paramId.Value == JPBoltFirstRowPosValue ||
                paramId.Value == JPBoltCircleRadius ||
                paramId.Value == JPBoltNumberOfElements ||
                paramId.Value == JPSubelementKey ||
                paramId.Value == JPSubelementType ||
                paramId.Value == JPModifierHoleRadius ||
                paramId.Value == JPModifierHoleDrawingDepth ||
                paramId.Value == JPModifierHoleSide ||
                paramId.Value == JPModifierHoleDrawingDepths ||
                paramId.Value == JPModifierOvercutRightSidePosition ||
                paramId.Value == JPModifierOvercutLeftSidePosition ||
                paramId.Value == JPModifierOvercutLeftSideTangentInclination ||
                paramId.Value == JPModifierHoleFilletSize ||
                paramId.Value == JPModifierHoleSlantAngle ||
                paramId.Value == JPModifierHoleWidth ||
                paramId.Value == JPWeldSegmentLength ||
                paramId.Value == JPWeldSegmentPitch ||
                paramId.Value == JPModifierBoundingBoxHeight ||
                paramId.Value == JPModifierBoundingBoxThickness ||
                paramId.Value == JPModifierBoundingBoxWidth ||
                paramId.Value == JPChamferFeaturePrepType ||
                paramId.Value == JPChamferFilletFlangeSize ||
                paramId.Value == JPChamferFilletWebSize ||
                paramId.Value == JPModifierBNRuEndTilt ||
                paramId.Value == JPModifierBNRvEndTilt ||
                paramId.Value == JPModifierBNRwEndTilt ||
                paramId.Value == JPModifierBNRowMinuteTilt ||
                paramId.Value == JPModifierBNRvwEndTilt ||
                paramId.Value == JPModifierBNRuwEndTilt ||
                paramId.Value == JPBeamMaterial ||
                paramId.Value == JPBoltStandardsFilterString ||
                paramId.Value == JPBoltOverthickAllowed ||
                paramId.Value == JPBoltHoleType ||
                paramId.Value == JPBoltTension ||
                paramId.Value == JPBoltPreload ||
                paramId.Value == JPBoltSurfaceTreatment ||
                paramId.Value == JPBeamFlangeThickness ||
                paramId.Value == JPBeamThickness ||
                paramId.Value == JPBeamRadius ||
                paramId.Value == JPBoltNormalTolerance ||
                paramId.Value == JPBoltShearCapacity ||
                paramId.Value == JPBoltYieldStrength ||
                paramId.Value == JPBoltQuality ||
                paramId.Value == JPPlateThickness ||
                paramId.Value == JPPlateNominalThickness ||
                paramId.Value == JPPlateNominalWidth ||
                paramId.Value == JPPlateDiameter ||
                paramId.Value == JPBeamWidth ||
                paramId.Value == JPPlateWidth ||
                paramId.Value == JPPlateProfileType ||
                paramId.Value == JPPlateTaperThickness ||
                paramId.Value == JPPlateType ||
                paramId.Value == JPPlateLock ||
                paramId.Value == JPBeamType ||
                paramId.Value == JPBeamDepth ||
                paramId.Value == JPBeamWebThickness ||
                paramId.Value == JPMark ||
                paramId.Value == JPMarkAssemblyPosition ||
                paramId.Value == JPBeamStockType ||
                paramId.Value == JPBeamRelativePosition)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The curve loop's plane comes first. If a loop exists but yields no plane, the method
        /// returns false without trying the pattern normals. Only when there is no loop at all does
        /// it read the bolt, anchor or connector normal. The out value stays the zero vector on
        /// every false return.
        /// </summary>
        public bool GetNormal(out XYZ normal)
        {
            normal = new XYZ(0, 0, 0);
            
            if (_extId == null)
            {
                return false;
            }

            CurveLoop profile = GetCurveLoop();
            if (null != profile)
            {
                Autodesk.Revit.DB.Plane plane = profile.GetPlane();
                if (null != plane)
                {
                    normal = plane.Normal;
                    return true;
                }
            }
            else
            {
                SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
                if (att != null)
                {
                    using (FabricationReadOnlyTransaction readtr = new FabricationReadOnlyTransaction(_doc))
                    {
                        FilerObject obj = SteelModelManager.Instance.GetASObject(_doc, _extId);
                        BoltPattern bolt = obj as BoltPattern;
                        if (null != bolt)
                        {
                            // Normals are converted with ToXYZ alone; unlike grip points they are
                            // not scaled to feet, since they are directions.
                            normal = GeometryConversion.ToXYZ(bolt.BoltNormal);
                            return true;
                        }

                        AnchorPattern anchor = obj as AnchorPattern;
                        if (null != anchor)
                        {
                            normal = GeometryConversion.ToXYZ(anchor.Normal);
                            return true;
                        }

                        Connector connector = obj as Connector;
                        if (null != connector)
                        {
                            normal = GeometryConversion.ToXYZ(connector.Normal);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Produces the outline as a Revit CurveLoop: plate outer contour, notch polygons, or the
        /// arranger outline of a pattern. It returns null for a missing id, missing attachments,
        /// unresolved objects, types not handled, or when the chosen helper yields no polyline.
        /// </summary>
        public CurveLoop GetCurveLoop()
        {
            if (_extId == null)
            {
                return null;
            }

            Polyline3d polyline = null;

            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
            if (att != null)
            {
                using (FabricationReadOnlyTransaction readtr = new FabricationReadOnlyTransaction(_doc))
                {
                    FilerObject obj = SteelModelManager.Instance.GetASObject(_doc, _extId);
                    if (null != obj)
                    {
                        FilerObject.eObjectType objType = obj.Type();
                        switch (objType)
                        {
                            case FilerObject.eObjectType.kPlate:                    // Native plates, cap plates
                                { 
                                    Plate plate = obj as Plate;
                                    // The outer contour is requested with a freshly constructed
                                    // Matrix3d passed as the transformation argument.
                                    polyline = plate.GetOuterContour(new Matrix3d());
                                    break;
                                }

                            case FilerObject.eObjectType.kPlateContourNotch:        // C notches, alignment notches
                                {
                                    PlateContourNotch plateCNotch = obj as PlateContourNotch;
                                    polyline = plateCNotch.GetPolygon();

                                    double dbRadius;
                                    // When the notch corners have different radii, the polygon
                                    // from GetPolygon is kept as is. When they are identical, the
                                    // loop is rebuilt from the plain contour vertices with no
                                    // bulge array, along the notch normal.
                                    bool radiiAreEqual = HelperMethods.HasIdenticalRadiusAtAllCorners(polyline, out dbRadius);
                                    if (!radiiAreEqual)
                                    {
                                        break;
                                    }

                                    Point3d[] verices;
                                    plateCNotch.getContourPolygon(out verices);
                                    polyline = Polyline3d.CreateFromVerticesAndBulges(verices, null, plateCNotch.Normal, true);
                                    break;
                                }

                            case FilerObject.eObjectType.kBeamMultiContourNotch:    // Multi cut notch
                                {
                                    BeamMultiContourNotch beamMultiCNotch = obj as BeamMultiContourNotch;
                                    polyline = beamMultiCNotch.GetPolygon();

                                    double dbRadius;
                                    bool radiiAreEqual = HelperMethods.HasIdenticalRadiusAtAllCorners(polyline, out dbRadius);
                                    if (!radiiAreEqual)
                                    {
                                        break;
                                    }

                                    Point3d[] verices;
                                    beamMultiCNotch.getContourPolygon(out verices);
                                    polyline = Polyline3d.CreateFromVerticesAndBulges(verices, null, beamMultiCNotch.Normal, true);
                                                                        
                                    break;
                                }

                            case FilerObject.eObjectType.kAnchorPattern:
                                {
                                    AnchorPattern apPolyline = obj as AnchorPattern;
                                    polyline = PatternObjectsEdititingUtilities.GetCurveLoop(apPolyline);
                                    break;
                                }

                            case FilerObject.eObjectType.kConnector:
                                {
                                    Connector otherFastPolyline = obj as Connector;
                                    polyline = PatternObjectsEdititingUtilities.GetCurveLoop(otherFastPolyline.Arranger, otherFastPolyline.CS);
                                    break;
                                }

                            default:
                                {
                                    // All screw bolt pattern kinds
                                    if (objType >= FilerObject.eObjectType.kScrewBoltPattern &&
                                        objType <= FilerObject.eObjectType.kScrewBoltPattern + 6)
                                    {
                                        ScrewBoltPattern sbPolyline = obj as ScrewBoltPattern;
                                        polyline = PatternObjectsEdititingUtilities.GetCurveLoop(sbPolyline);
                                    }
                                    // Both connection hole feature kinds
                                    else if (objType >= FilerObject.eObjectType.kConnectionHoleFeature &&
                                             objType <= FilerObject.eObjectType.kConnectionHoleFeature + 1)
                                    {
                                        ConnectionHoleFeature chfPolyline = obj as ConnectionHoleFeature;
                                        polyline = PatternObjectsEdititingUtilities.GetCurveLoop(chfPolyline.Arranger, chfPolyline.CSExact);
                                    }
                                    break;
                                }
                        }
                    }
                }

            }

            // Return the curve loop
            if (null != polyline)
            {
                // The polyline is converted only when one was produced, so a null polyline never
                // reaches the conversion.
                return GeometryConversion.ToCurveLoop(polyline);
            }

            return null;
        }

        /// <summary>
        /// Lists features of the atomic element. With createdByConn true every feature is returned,
        /// driven or not; with false only features without a driving passive object are returned.
        /// Features that do not open as FeatureObject are skipped, and exceptions leave the list as
        /// filled so far.
        /// </summary>
        public IList<Guid> GetModifiers(bool createdByConn)
        {
            IList<Guid> modifiers = new List<Guid>();

            if (_extId == null)
                return modifiers;

            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
            if (att == null)
                return modifiers;

            using (FabricationReadOnlyTransaction readtr = new FabricationReadOnlyTransaction(_doc))
            {
                try
                {
                    AtomicElement parentBeam = SteelModelManager.Instance.GetASObject(_doc, _extId) as AtomicElement;
                    if (parentBeam != null)
                    {
                        IEnumerable<ObjectId> featIds =  parentBeam.GetFeatures();
                        if (null != featIds)
                        {
                            foreach (ObjectId fid in featIds)
                            {
                                FeatureObject featobj = DatabaseManager.Open(fid) as FeatureObject;

                                if (null != featobj)
                                {
                                    PassiveConstructionObject userCon = featobj.DrivingPassiveConstructionObject;
                                    if (null != userCon)
                                    {
                                        if (createdByConn)
                                            modifiers.Add(featobj.GetUniqueId());
                                    }
                                    else
                                    {
                                        modifiers.Add(featobj.GetUniqueId());
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    SCAssert.Assert(false, e);
                }
            }

            return modifiers;
        }

        /// <summary>
        /// In custom-connection edit mode, sub-elements of the edited connection are editable.
        /// Otherwise only construction elements without a driving passive object are, so anything
        /// created by a connection is locked. Non-construction objects and missing attachments give
        /// false.
        /// </summary>
        public bool IsEditable()
        {
            bool bRes = false;

            if (_extId == null)
                return bRes;

            ElementId contextId;
            if (SteelConnectionUtil.IsCustomConnectionInEditMode(_doc, out contextId) &&
                IsSubelementOfCustomConnection(contextId))
            {
                return true;
            }

            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
            if (att != null)
            {
                using (FabricationReadOnlyTransaction readtr = new FabricationReadOnlyTransaction(_doc))
                {
                    FilerObject obj = SteelModelManager.Instance.GetASObject(_doc, _extId);
                    if (null != obj && obj is ConstructionElement)
                    {
                        ConstructionElement ce = obj as ConstructionElement;
                        bRes = !ce.HasDrivingPassiveConstructionObject;
                    }
                }
            }

            return bRes;
        }

        /// <summary>
        /// Plates and the two contour-notch kinds always have an editable sketch. Bolt, anchor,
        /// connector and hole patterns have one only when an outline can be built for them. In
        /// custom-connection edit mode the result is then limited to sub-elements of that
        /// connection, so edit mode can only narrow the answer here.
        /// </summary>
        public bool IsSketchEditable()
        {
            bool bIsEditable = false;

            if (_extId == null)
                return bIsEditable;

            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);

            ElementId contextId;
            if (att != null)
            {
                using (FabricationReadOnlyTransaction readtr = new FabricationReadOnlyTransaction(_doc))
                {
                    FilerObject obj = SteelModelManager.Instance.GetASObject(_doc, _extId);
                    if (null != obj)
                    {
                        if (obj is Plate)
                        {
                            bIsEditable = true;
                        }
                        else if (obj is AnchorPattern)
                        {
                            bIsEditable = (PatternObjectsEdititingUtilities.GetCurveLoop(obj as AnchorPattern) != null);
                        }
                        else if (obj is BoltPattern)
                        {
                            bIsEditable = (PatternObjectsEdititingUtilities.GetCurveLoop(obj as BoltPattern) != null);
                        }
                        else if (obj is Connector)
                        {
                            Connector connector = obj as Connector;
                            bIsEditable = (PatternObjectsEdititingUtilities.GetCurveLoop(connector.Arranger, connector.CS) != null);
                        }
                        else if (obj is ConnectionHoleFeature)
                        {
                            ConnectionHoleFeature slot = obj as ConnectionHoleFeature;
                            bIsEditable = (PatternObjectsEdititingUtilities.GetCurveLoop(slot.Arranger, slot.CSExact) != null);
                        }
                        else if (obj is BeamMultiContourNotch)
                        {
                            bIsEditable = true;
                        }
                        else if (obj is PlateContourNotch)
                        {
                            bIsEditable = true;
                        }
                    }
                }
            }

            if (bIsEditable && SteelConnectionUtil.IsCustomConnectionInEditMode(_doc, out contextId))
            {
                bIsEditable = IsSubelementOfCustomConnection(contextId);
            }

            return bIsEditable;
        }

        /// <summary>
        /// Forwards a hard change for this guid to the dynamic updater; with no id it does nothing.
        /// </summary>
        public void ElementHardChanged()
        {
            if (_extId != null)
            {
                SteelModelDynamicUpdater.ElementHardChanged(_doc, _extId.ExtId);
            }
        }

        /// <summary>
        /// Looks two levels down the objects driven by a passive construction object. Example: a
        /// connection driving a plate returns true. A connection driving only cuts, plus a nested
        /// user connection that also drives only cuts, returns false. Drivens of deeper connections
        /// are not inspected.
        /// </summary>
        public bool HasNonModifierSubelements()
        {
            bool bNonModifier = false;

            if (_extId != null)
            {
                using (FabricationReadOnlyTransaction readtr = new FabricationReadOnlyTransaction(_doc))
                {
                    FilerObject obj = SteelModelManager.Instance.GetASObject(_doc, _extId);
                    if (null != obj && obj is PassiveConstructionObject)
                    {
                        PassiveConstructionObject userCon = obj as PassiveConstructionObject;
                        if (null != userCon)
                        {
                            IEnumerable<ObjectId> drivens = userCon.Drivens;
                            if (drivens.Any())
                            {
                                foreach (ObjectId did in drivens)
                                {
                                    // Stops the outer loop once the inner loop has found a
                                    // non-feature, because the inner break leaves only that loop.
                                    if(bNonModifier)
                                        break;
                                    FilerObject driven = FilerObject.GetFilerObject(did);
                                    if (!(driven is FeatureObject))
                                    {
                                        UserAutoConstructionObject userCI = driven as UserAutoConstructionObject;
                                        if (null != userCI)
                                        {
                                            IEnumerable<ObjectId> dribens = userCI.Drivens;
                                            if (dribens.Any())
                                            {
                                                foreach (ObjectId dribenId in dribens)
                                                {
                                                    FilerObject driben = FilerObject.GetFilerObject(dribenId);
                                                    if (!(driben is FeatureObject))
                                                    {
                                                        bNonModifier = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            bNonModifier = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return bNonModifier;
        }

        /// <summary>
        /// True for any feature object that has a driving passive object, whatever kind of
        /// connection that driver is. Non-features and asserted exceptions give false.
        /// </summary>
        public bool IsModifierCreatedByConn()
        {
            bool bRes = false;

            if (_extId == null)
                return false;

            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
            if (att == null)
                return false;

            using (FabricationReadOnlyTransaction readtr = new FabricationReadOnlyTransaction(_doc))
            {
                try
                {
                    FeatureObject fobj =  SteelModelManager.Instance.GetASObject(_doc, _extId) as FeatureObject;
                    if (fobj != null)
                    {
                        bRes = fobj.HasDrivingPassiveConstructionObject;                        
                    }
                }
                catch (Exception e)
                {
                    SCAssert.Assert(false, e);
                }
            }

            return bRes;
        }

        /// <summary>
        /// Only beam multi-contour notches and plate contour notches yield a polygon. Any other
        /// feature, or a null argument, returns false, and the common radius value is discarded.
        /// </summary>
        internal bool FeatureHasIdenticalRadiusAtAllCorners(FeatureObject featObj)
        {
            bool bSame = false;

            if (null == featObj)
                return bSame;

            Polyline3d polyline = null;

            if (featObj.IsKindOf(FilerObject.eObjectType.kBeamMultiContourNotch))
            {
                BeamMultiContourNotch notch = featObj as BeamMultiContourNotch;
                if (null != notch)
                {
                    polyline = notch.GetPolygon();
                }
            }
            else if (featObj.IsKindOf(FilerObject.eObjectType.kPlateContourNotch))
            {
                PlateContourNotch notch = featObj as PlateContourNotch;
                if (null != notch)
                {
                    polyline = notch.GetPolygon();
                }
            }

            if (null != polyline)
            {
                double dbRadius = 0.0;
                bSame = HelperMethods.HasIdenticalRadiusAtAllCorners(polyline, out dbRadius);
            }

            return bSame;
        }

        /// <summary>
        /// Collects the user-defined points that drive a user connection, keyed by their guids.
        /// Each point is converted to Revit XYZ and scaled to feet, then moved by any pending UI
        /// transform so grips follow unapplied moves. A duplicate guid makes Dictionary.Add throw,
        /// which is asserted and leaves the dictionary partially filled.
        /// </summary>
        public void GetGripPoints(out IDictionary<Guid, XYZ> gripPoints)
        {
            gripPoints = new Dictionary<Guid, XYZ>();
            
            if (_extId != null)
            {
                SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
                if (att != null)
                {
                    using (FabricationReadOnlyTransaction readtr = new FabricationReadOnlyTransaction(_doc))
                    {
                        try
                        {
                            FilerObject currentObj = SteelModelManager.Instance.GetASObject(_doc, _extId); // Custom connection instance
                            if (null != currentObj && currentObj is UserAutoConstructionObject)
                            {
                                UserAutoConstructionObject currentUC = currentObj as UserAutoConstructionObject;

                                foreach (ObjectId objId in currentUC.Drivers)
                                {
                                    FilerObject filerObj = SteelModelManager.Instance.GetASObject(_doc, objId);
                                    if (null != filerObj)
                                    {
                                        if (filerObj is UserDefinedPoint)
                                        {
                                            Transform trick;
                                            XYZ gripPoint = null;

                                            Guid gripGuid = filerObj.GetUniqueId();

                                            UserDefinedPoint uPoint = filerObj as UserDefinedPoint;
                                            if (null != uPoint)
                                            {
                                                gripPoint = GeometryConversion.ScaleToFeet(GeometryConversion.ToXYZ(uPoint.Point));

                                                if (att.HasUiTrickTransform(gripGuid, out trick))
                                                {
                                                    if (null != trick)
                                                        gripPoint = trick.OfPoint(gripPoint);
                                                }
                                            }

                                            if (null != gripPoint)
                                                gripPoints.Add(gripGuid, gripPoint);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception e) 
                        {
                            SCAssert.Assert(false, e);                        
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only for hole, bolt, anchor or other-fastener objects whose arranger is kCircular;
        /// every other case, including missing attachments, returns false.
        /// </summary>
        public bool IsCircularPattern()
        {
            if (_extId == null)
                return false;

            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
            if (att != null)
            {
                using (FabricationReadOnlyTransaction readtr = new FabricationReadOnlyTransaction(_doc))
                {
                    FilerObject obj = SteelModelManager.Instance.GetASObject(_doc, _extId);

                    GeomObjectType objectType;
                    if (null != obj &&
                        SteelModelManager.GetAssociatedObjectType(obj, out objectType))
                    {
                        if (objectType == GeomObjectType.kHole   ||
                            objectType == GeomObjectType.kBolt   ||
                            objectType == GeomObjectType.kAnchor ||
                            objectType == GeomObjectType.kOtherFastener)
                        {
                            Arranger.eArrangerType arrangerType = PatternObjectsEdititingUtilities.GetArrangerType(obj);
                            return arrangerType == Arranger.eArrangerType.kCircular;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// First checks whether the object's driver is a user-defined connection instance whose
        /// guid matches the external guid of connId. If not, it asks SteelConnectionUtil about this
        /// object's own Revit element. Missing id or attachments give false.
        /// </summary>
        public bool IsSubelementOfCustomConnection(ElementId connId)
        {
            bool subelementOfEditedCustomConn = false;

            if (_extId == null)
                return false;

            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(_doc);
            if (att != null)
            {
                using (FabricationReadOnlyTransaction readtr = new FabricationReadOnlyTransaction(_doc))
                {
                    FilerObject obj = SteelModelManager.Instance.GetASObject(_doc, _extId);
                    if (null != obj && obj is ConstructionElement)
                    {
                        ConstructionElement ce = obj as ConstructionElement;
                        if (ce.HasDrivingPassiveConstructionObject)
                        {
                            PassiveConstructionObject driver = ce.DrivingPassiveConstructionObject;
                            if (driver is UserDefinedConnectionInstance)
                            {
                                Guid editedUdcGuid = att.RevitLink.GetExtUniqueId(connId);
                                // The empty-guid check stops an unmapped connId from matching a
                                // driver that also reports Guid.Empty.
                                if (Guid.Empty != editedUdcGuid && editedUdcGuid == driver.GetUniqueId())
                                {
                                    subelementOfEditedCustomConn = true;
                                }
                            }
                        }
                    }
                }

                // The fallback runs after the read-only transaction has closed and uses the Revit
                // element mapped from this object's guid; an unmapped object stays false.
                if (!subelementOfEditedCustomConn)
                {
                    ElementId id = att.RevitLink.GetRevitId(_extId.ExtId);
                    if (ElementId.InvalidElementId != id)
                    {
                        subelementOfEditedCustomConn = SteelConnectionUtil.IsComponentOfEditedCustomConnection(_doc, id);
                    }
                }
            }

            return subelementOfEditedCustomConn;
        }
    }
}
