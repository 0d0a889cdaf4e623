using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.Arrangement;
using Autodesk.AdvanceSteel.ConstructionHelper;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Connection;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.DocumentManagement;
using Document = Autodesk.Revit.DB.Document;
using Autodesk.AdvanceSteel.Contours;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.DetailingCore;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AdvanceSteelJointDesignUtils.JointGeneration.UserDefinedJoint;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;
using Autodesk.SteelConnections.ASRvtGeomConversions;
using Autodesk.Revit.Exceptions;
using ElementOwnerComparer = Autodesk.Revit.DB.Steel.ElementOwnerComparer;
using SteelManagerDialogs;
using Autodesk.AdvanceSteel.Revit.ComponentLibrary.UserInterface.CustomTaskDialog;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;
using static Autodesk.AdvanceSteel.Geometry.Plane;
using Autodesk.SteelConnections.ASRvtModeler;
using Autodesk.SteelConnectionsDB.Utils;
using StatusCallback = Autodesk.AdvanceSteel.UIAccess.StatusCallback;
using ToolingCommand = Autodesk.AdvanceSteel.Nodes.ToolingCommand;
using System.Diagnostics;
#if !CLD_200
using Autodesk.AdvanceSteel.Revit.Links;
#endif
namespace Autodesk.SteelConnectionsDB
{
    internal partial class SteelModelCallback : ISteelModelCallback
    {
        /// <summary>
        /// Modify External Object
        /// </summary>
        public bool ModifyExternalObject(Document doc, Guid extId, IList<Reference> parents, GeomObjectType type, IList<CurveLoop> crvLoop, XYZ normal)
        {
            bool retModel = false;
            if (doc == null || !crvLoop.Any())
            {
                return retModel;
            }
            using (RvtExtWarnings.LazyFailureGatekeeper scope = new RvtExtWarnings.LazyFailureGatekeeper(doc)) 
            {
                try
                {
                    CurveArray curves = new CurveArray();
                    CurveLoop cLoop = crvLoop.First();

                    foreach (Curve crv in cLoop)
                        curves.Append(crv);

                    SteelAttDocument dwgAttach = SteelModelManager.Instance.GetAttachments(doc);

                    if (dwgAttach != null)
                    {
                        HashSet<Guid> FabricationObjectIDs = new HashSet<Guid>();
                        Guid parentFObjectID = Guid.Empty;

                        using (FabricationTransaction transaction = new FabricationTransaction(doc, false, "modify fabrication object", true))
                        {
                            switch (type)
                            {
                                case GeomObjectType.HolePatternType:
                                case GeomObjectType.PLATE_CONTOUR_NOTCH:
                                case GeomObjectType.BEAM_PART_MULTICONTOUR_NOTCH:
                                    {
                                        //get plate and beam from pattern
                                        var asObject = SteelModelManager.Instance.GetASObject(doc, extId);

                                        if (null != asObject)
                                        {
                                            var fo = asObject as FeatureObject;

                                            if (null != fo)
                                            {
                                                var ownerObj = fo.GetOwner();
                                                if (null != ownerObj)
                                                {
                                                    FabricationObjectIDs.Add(ownerObj.GetUniqueId());
                                                }
                                            }
                                        }
                                    }
                                    break;

                                default:
                                    {
                                        // get parents
                                        Reference parent = parents.FirstOrDefault();

                                        if (null != parent)
                                            parentFObjectID = SteelElementProperties.GetFabricationUniqueID(doc, parent);

                                        foreach (Reference parentRef in parents)
                                        {
                                            Guid parentID = Guid.Empty;
                                            if (null != parentRef)
                                                parentID = SteelElementProperties.GetFabricationUniqueID(doc, parentRef);

                                            if (Guid.Empty != parentID)
                                                FabricationObjectIDs.Add(parentID);
                                        }
                                    }
                                    break;
                            }

                            switch (type)
                            {
                                case GeomObjectType.HolePatternType:
                                    retModel = (null != ModifyHolePattern(doc, curves, extId, normal));
                                    break;
                                case GeomObjectType.PLATE_CONTOUR_NOTCH:
                                    retModel = (null != ModifyPlateContourNotch(doc, curves, extId));
                                    break;
                                case GeomObjectType.BEAM_PART_MULTICONTOUR_NOTCH:
                                    retModel = (null != ModifyBeamMultiContourNotch(doc, curves, extId));
                                    break;
                                case GeomObjectType.PLATE:
                                    {
                                        ModifyPlate(doc, dwgAttach.DefProvider, extId, curves, normal);
                                        retModel = true;
                                        break;
                                    }
                                case GeomObjectType.BOLT_PATTERN:
                                    {
                                        PatternObjectsEdititingUtilities.ModifyBoltPattern(doc, curves, extId, FabricationObjectIDs, normal);
                                        retModel = true;
                                    }
                                    break;
                                case GeomObjectType.ANCHOR_PATTERN:
                                    {
                                        PatternObjectsEdititingUtilities.ModifyAchorPattern(doc, curves, extId, FabricationObjectIDs, normal);
                                        retModel = true;
                                    }
                                    break;
                                case GeomObjectType.STUDANCHORPATTERN:
                                    {
                                        PatternObjectsEdititingUtilities.ModifyShearStudPattern(doc, curves, extId, parentFObjectID, normal);
                                        if (Guid.Empty != parentFObjectID)
                                            FabricationObjectIDs.Add(parentFObjectID);

                                        retModel = true;
                                    }
                                    break;
                            }

                            transaction.Commit();
                        }

                        ElementId custConnId;
                        if (SteelConnectionUtil.IsCustomConnectionInEditMode(doc, out custConnId))
                        {
                            SteelModelDynamicUpdater.CustomConnectionSubelementModified(doc, type, FabricationObjectIDs);
                        }
                        else
                            SteelModelDynamicUpdater.FabricationElementWillBeCreatedOrModified(doc, type, FabricationObjectIDs);
                    }
                }
                catch (Exception ex)
                {
                    SCAssert.Assert(false, "Revit model extension error: ModifyExternalObject error \n:" + ex.Message);
                    return false;
                }
            }
            return retModel;
        }

        #region Editing Methods
        /// <summary>
        /// ModifyPlateContourNotch
        /// </summary>
        PlateContourNotch ModifyPlateContourNotch(Document doc, CurveArray curves, Guid extId)
        {
            if (null == doc)
                return null;

            PlateContourNotch newFO = null;
                
            var asObject = SteelModelManager.Instance.GetASObject(doc, extId);


            if (null != asObject)
            {
                var oldFO = asObject as PlateContourNotch;

                if (null != oldFO)
                {
                    var plate = oldFO.GetOwner();

                    if (null != plate && plate.IsKindOf(FilerObject.eObjectType.kAnyPlate))
                    {
                        PlateContourNotch newPlateNotch = CreatePlateContourNotch(doc, curves, null, plate.GetUniqueId());

                        if (null != newPlateNotch)
                        {
                            double gap = oldFO.Gap;
                            eZClip clipType = oldFO.ClipType;
                            double lowerClip = oldFO.GetLowerClip();
                            double upperClip = oldFO.GetUpperClip();
                            double radius = oldFO.Radius;
                            int boringOut = oldFO.BoringOut;

                            if (!MathComparisonUtils.IsAlmostEqual(newPlateNotch.Gap, gap))
                                newPlateNotch.Gap = gap;

                            newPlateNotch.AddLowerClip(lowerClip);
                            newPlateNotch.AddUpperClip(upperClip);
                            if (clipType == eZClip.kNone)
                            {
                                newPlateNotch.DelLowerClip();
                                newPlateNotch.DelUpperClip();
                            }
                            else if (clipType == eZClip.kLower)
                            {
                                newPlateNotch.DelUpperClip();
                            }
                            else if (clipType == eZClip.kUpper)
                            {
                                newPlateNotch.DelLowerClip();
                            }

                            double cornerRadius = 0.0;
                            bool identicalRadius = HelperMethods.HasIdenticalRadiusAtAllCorners(newPlateNotch.GetPolygon(), out cornerRadius);
                            if (identicalRadius && MathComparisonUtils.IsAlmostZero(cornerRadius))
                            {
                                if (!MathComparisonUtils.IsAlmostEqual(radius, newPlateNotch.Radius))
                                    newPlateNotch.Radius = radius;

                                if (newPlateNotch.BoringOut != boringOut)
                                    newPlateNotch.BoringOut = boringOut;
                            }

                            SteelAttDocument dwgAttach = SteelModelManager.Instance.GetAttachments(doc);

                            if (dwgAttach != null)
                            {
                                TransferGuid(dwgAttach, oldFO, newPlateNotch);
                            }

                            Plate plateAfter = plate as Plate;
                            var udConnInstance = oldFO.DrivingPassiveConstructionObject as UserDefinedConnectionInstance;
                            if (udConnInstance != null)
                            {
                                // Avoid udConnInstance to remove all its member objects, including plateAfter
                                using (ScopedReset<bool> scopedReset = new ScopedReset<bool>(() => udConnInstance.DeleteRuleOnDeleteDriven, (value) => udConnInstance.DeleteRuleOnDeleteDriven = value, false))
                                {
                                    udConnInstance.ExcludeObjectsFromConnection([oldFO.GetObjectId()]);
                                    plateAfter.DelFeature(oldFO);
                                    udConnInstance.IncludeObjectsInConnection([newPlateNotch.GetObjectId()]);
                                }
                            }
                            else
                            {
                                plateAfter.DelFeature(oldFO);
                            }
                            
                            newFO = newPlateNotch;
                        }
                    }
                }
            }

            return newFO;
        }

        /// <summary>
        /// ModifyBeamMultiContourNotch
        /// </summary>
        BeamMultiContourNotch ModifyBeamMultiContourNotch(Document doc, CurveArray curves, Guid extId)
        {
            if (null == doc)
                return null;

            BeamMultiContourNotch newFO = null;

            var asObject = SteelModelManager.Instance.GetASObject(doc, extId);


            if (null != asObject)
            {
                var oldFO = asObject as BeamMultiContourNotch;

                if (null != oldFO)
                {
                    var beamObj = oldFO.GetOwner();

                    if (null != beamObj && beamObj.IsKindOf(FilerObject.eObjectType.kBeam))
                    {
                        BeamMultiContourNotch newMultiNotch = CreateBeamMultiContourNotch(doc, curves, beamObj.GetUniqueId());

                        if (null != newMultiNotch)
                        {
                            double gap = oldFO.Gap;
                            eZClip clipType = oldFO.ClipType;
                            double lowerClip = oldFO.GetLowerClip();
                            double upperClip = oldFO.GetUpperClip();
                            double radius = oldFO.Radius;
                            int boringOut = oldFO.BoringOut;

                            if (!MathComparisonUtils.IsAlmostEqual(newMultiNotch.Gap, gap))
                                newMultiNotch.Gap = gap;

                            newMultiNotch.AddLowerClip(lowerClip);
                            newMultiNotch.AddUpperClip(upperClip);
                            if (clipType == eZClip.kNone)
                            {
                                newMultiNotch.DelLowerClip();
                                newMultiNotch.DelUpperClip();
                            }
                            else if (clipType == eZClip.kLower)
                            {
                                newMultiNotch.DelUpperClip();
                            }
                            else if (clipType == eZClip.kUpper)
                            {
                                newMultiNotch.DelLowerClip();
                            }

                            double cornerRadius = 0.0;
                            bool identicalRadius = HelperMethods.HasIdenticalRadiusAtAllCorners(newMultiNotch.GetPolygon(), out cornerRadius);
                            if (identicalRadius && MathComparisonUtils.IsAlmostZero(cornerRadius))
                            {
                                if (!MathComparisonUtils.IsAlmostEqual(radius, newMultiNotch.Radius))
                                    newMultiNotch.Radius = radius;

                                if (newMultiNotch.BoringOut != boringOut)
                                    newMultiNotch.BoringOut = boringOut;
                            }

                            SteelAttDocument dwgAttach = SteelModelManager.Instance.GetAttachments(doc);

                            if (dwgAttach != null)
                            {
                                TransferGuid(dwgAttach, oldFO, newMultiNotch);
                            }

                            Beam beamAfter = beamObj as Beam;
                            var udConnInstance = oldFO.DrivingPassiveConstructionObject as UserDefinedConnectionInstance;
                            if (udConnInstance != null)
                            {
                                // Avoid udConnInstance to remove all its member objects, including beamAfter
                                using (ScopedReset<bool> scopedReset = new ScopedReset<bool>(() => udConnInstance.DeleteRuleOnDeleteDriven, (value) => udConnInstance.DeleteRuleOnDeleteDriven = value, false))
                                {
                                    udConnInstance.ExcludeObjectsFromConnection([oldFO.GetObjectId()]);
                                    beamAfter.DelFeature(oldFO);
                                    udConnInstance.IncludeObjectsInConnection([newMultiNotch.GetObjectId()]);
                                }
                            }
                            else
                            {
                                beamAfter.DelFeature(oldFO);
                            }
                            
                            newFO = newMultiNotch;
                        }
                    }
                }
            }

            return newFO;
        }

        /// <summary>
        /// ModifyHolePattern
        /// </summary>
        ConnectionHoleFeature ModifyHolePattern(Document doc, CurveArray curves, Guid extId, XYZ normal)
        {
            if (null == doc)
                return null;

            ConnectionHoleFeature newFO = null;

            var asObject = SteelModelManager.Instance.GetASObject(doc, extId);

            
            if (null != asObject)
            { 
                var oldFO = asObject as ConnectionHoleFeature;

                if (null != oldFO)
                {
                    var owner = oldFO.GetOwner();

                    if (null != owner)
                    {
                        if (owner.IsKindOf(FilerObject.eObjectType.kBeam) || owner.IsKindOf(FilerObject.eObjectType.kAnyPlate))
                        {
                            // Where we've determined that we want to fix up nx/ny to follow a rotated rectangle
                            // then this is set to the appropriate vector to seed that process

                            Autodesk.Revit.DB.XYZ rotationEffectSeed = null;
                            bool wantRotatedRectangle = false;

                            var polyline = Autodesk.SteelConnections.ASRvtGeomConversions.GeometryConversion.ToPolyline(curves, true);

                            // Determine whether the Revit boundary indicates arranger rotation should be considered
                            //
                            //  When user selects <= 4 sides (positions) of a rotated arranger rectangle, then we need to
                            //  rotate the arranger nx-ny mapping

                            var arranger = oldFO.Arranger;
                            if (null != arranger)
                            {
                                int djalraNixwSelected = polyline.VertexCount;
                                wantRotatedRectangle |= ((arranger.Type == Arranger.eArrangerType.RECTANGULAR
                                                  || arranger.Type == Arranger.eArrangerType.PATTERN)
                                                 && djalraNixwSelected == 4);
                                wantRotatedRectangle |= (arranger.Type == Arranger.eArrangerType.CIRCLE
                                                 && djalraNixwSelected == 1);
                            }

                            // Determine x rotation from the pattern coordinate system
                            if (wantRotatedRectangle)
                            {
                                Matrix3d mat = oldFO.CS;
                                Point3d origin;
                                Autodesk.AdvanceSteel.Geometry.Vector3d vx, vy, vz;

                                mat.GetCoordSystem(out origin, out vx, out vy, out vz);

                                rotationEffectSeed = Autodesk.SteelConnections.ASRvtGeomConversions.GeometryConversion.ToXYZ(vx);
                            }

                            newFO = PatternObjectsEdititingUtilities.CreateHolePattern(doc, curves, owner.GetUniqueId(), normal, rotationEffectSeed);

                            if (null != newFO)
                            {
                                //now  transfer parameters to new pattern
                                if (newFO.Arranger.Type == arranger.Type)
                                {
                                    // assigning if the types are the same
                                    if (arranger.Type == Arranger.eArrangerType.RECTANGULAR || arranger.Type == Arranger.eArrangerType.PATTERN)
                                    {
                                        if (newFO.Arranger.Nx != arranger.Nx)
                                            newFO.Arranger.Nx = arranger.Nx;

                                        if (newFO.Arranger.Ny != arranger.Ny)
                                            newFO.Arranger.Ny = arranger.Ny;

                                        if (newFO.Arranger.
                                            Wx != arranger.Wx)
                                            newFO.Arranger.Wx = arranger.Wx;

                                        if (newFO.Arranger.Wy != arranger.Wy)
                                            newFO.Arranger.Wy = arranger.Wy;
                                    }
                                    else if (arranger.Type == Arranger.eArrangerType.CIRCLE)
                                    {
                                        if (newFO.Arranger.NumberOfElements != arranger.NumberOfElements)
                                            newFO.Arranger.NumberOfElements = arranger.NumberOfElements;
                                    }

                                    if (!newFO.Hole.IsSameWith(oldFO.Hole))
                                    {
                                        if (newFO.Hole.Type != oldFO.Hole.Type)
                                            newFO.SetHoleType(oldFO.Hole.Type);

                                        if (!MathComparisonUtils.IsAlmostEqual(newFO.Hole.Diameter, oldFO.Hole.Diameter))
                                            newFO.Hole.Diameter = oldFO.Hole.Diameter;

                                        if (newFO.Hole is SlottedHole && oldFO.Hole is SlottedHole)
                                        {
                                            SlottedHole nslot = newFO.Hole as SlottedHole;
                                            SlottedHole oslot = oldFO.Hole as SlottedHole;

                                            // assigning if the types are the same
                                            if (!MathComparisonUtils.IsAlmostEqual(nslot.SlotLength, oslot.SlotLength))
                                                nslot.SlotLength = oslot.SlotLength;

                                            if (nslot.SlotDirection != oslot.SlotDirection)
                                                nslot.SlotDirection = oslot.SlotDirection;
                                        }
                                        else if (newFO.Hole is ExtendedHole && oldFO.Hole is ExtendedHole)
                                        {
                                            ExtendedHole nExHole = newFO.Hole as ExtendedHole;
                                            ExtendedHole oExHole = oldFO.Hole as ExtendedHole;

                                            if (!MathComparisonUtils.IsAlmostEqual(nExHole.SunkDepth, oExHole.SunkDepth))
                                                nExHole.SunkDepth = oExHole.SunkDepth;

                                            if (nExHole.IsTappingRight ^ oExHole.IsTappingRight)
                                                nExHole.IsTappingRight = oExHole.IsTappingRight;

                                            if (!MathComparisonUtils.IsAlmostEqual(nExHole.HeadDiameter, oExHole.HeadDiameter))
                                                nExHole.HeadDiameter = oExHole.HeadDiameter;

                                            if (!MathComparisonUtils.IsAlmostEqual(nExHole.Alpha_e, oExHole.Alpha_e))
                                                nExHole.Alpha_e = oExHole.Alpha_e;
                                        }
                                    }
                                }

                                SteelAttDocument dwgAttach = SteelModelManager.Instance.GetAttachments(doc);

                                if (dwgAttach != null)
                                {
                                    TransferGuid(dwgAttach, oldFO, newFO);
                                }

                                AtomicElement element = owner as AtomicElement;
                                var udConnInstance = oldFO.DrivingPassiveConstructionObject as UserDefinedConnectionInstance;
                                if (udConnInstance != null)
                                {
                                    // Avoid udConnInstance to remove all its member objects, including element
                                    using (ScopedReset<bool> scopedReset = new ScopedReset<bool>(() => udConnInstance.DeleteRuleOnDeleteDriven, (value) => udConnInstance.DeleteRuleOnDeleteDriven = value, false))
                                    {
                                        udConnInstance.ExcludeObjectsFromConnection([oldFO.GetObjectId()]);
                                        element.DelFeature(oldFO);
                                        udConnInstance.IncludeObjectsInConnection([newFO.GetObjectId()]);
                                    }
                                }
                                else
                                {
                                    element.DelFeature(oldFO);
                                }
                            }
                        }
                    }
                }
            }

            return newFO;
        }
        #endregion

        internal static void TransferGuid(SteelAttDocument dwgAttach, ConstructionElement oldFo, ConstructionElement newFo)
        {
            if (null == oldFo || null == newFo || dwgAttach == null)
                return;

            string oldObjectId = (oldFo as FilerObject).Handle;
            string newObjectId = (newFo as FilerObject).Handle;
            Guid  oldFOId =  (oldFo as FilerObject).GetUniqueId();
            Guid newFOId = Guid.NewGuid();

            oldFo.SetUniqueId(newFOId);
            newFo.SetUniqueId(oldFOId);

            var currChanges = SteelDwgServices.Instance.Changes.GetChanges(dwgAttach.ExtModelId);

            if (null != currChanges)
            {
                currChanges.ItemTransferred(oldObjectId, newObjectId, oldFOId);
            }
        }
        
        internal static void CollectModelDataAnalytics(Document doc)
        {
            if (null == doc)
                return;

            try
            {
                if (SteelModelUtilities.IsAnyTaskInProgress(doc, true))
                    return;

                SteelAttDocument dwgAttach = SteelModelManager.Instance.GetAttachments(doc);
                if (null == dwgAttach)
                    return;

                using (FabricationReadOnlyTransaction readOnlyTransaction = new FabricationReadOnlyTransaction(doc))
                {
                    Stopwatch watch = null;
                    watch = Stopwatch.StartNew();
                    SteelModelDataAnalytics modelAnalytics = new SteelModelDataAnalytics();
                    var analyticsResult = modelAnalytics.ProcessModelData(doc);

                    watch.Stop();
                    ApplicationUtilities.WriteJournalComment($"Cyborg: SteelModelAnalytics process analytics time: {watch.ElapsedMilliseconds} milliseconds");

                    watch = Stopwatch.StartNew();
                    string eventName = "ModelAnalytics";
                    SteelADPAnalytics.Instance.CollectData(eventName, analyticsResult);
                    watch.Stop();
                    ApplicationUtilities.WriteJournalComment($"Cyborg: SteelModelAnalytics send to ADP time: {watch.ElapsedMilliseconds} milliseconds");
                }
            }
            catch (Exception ex)
            {
                SCAssert.Assert(false, ex);
            }
        }
    }
}
