/*
 * Applies edits that come from the Revit side to the matching AS steel objects, which it finds
 * through SteelModelManager by unique id. The edits are geometric transforms, beam data updates,
 * single parameter values, joint properties and code-check design settings, and the rebuild of a
 * joint whose type or inputs changed. Nearly every entry point first fetches the document's
 * SteelAttDocument attachment and does nothing when it is missing. A joint rebuild frees the old
 * connection's Guid, creates the replacement under that Guid, moves change history and subelement
 * data across with TransferItem, TransferAdditionalUserDefinedPoints and TransferHistory, and then
 * deletes the old object. Code-check results go to ChangesFromRvt.CodeCheckUI whenever that static
 * UI is set.
 */
using Autodesk.AdvanceSteel.ConstructionTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;
using Autodesk.Revit.DB.Structure;
using Autodesk.AdvanceSteel.DatabaseServices;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.Modelling;
using Connector = Autodesk.AdvanceSteel.Modelling.Connector;
using Autodesk.AdvanceSteel.Connection;
using Autodesk.AdvanceSteel.Contours;
using Autodesk.AdvanceSteel.StructuralAnalysis;
using Autodesk.SteelConnections.ASRvtGeomConversions;
using Autodesk.SteelConnectionsDB.Utils;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// All members are static and the class keeps no state of its own. Every call reads the model
    /// through SteelModelManager.Instance and the attachment of the Revit Document passed in, so
    /// callers supply the document on each call instead of holding an instance.
    /// </summary>
    internal class ChangesFromRvtImpl
    {

        #region TransforBy
        /// <summary>
        /// Do the actual transform
        /// </summary>
        /// <param name="doc">The revit document</param>
        /// <param name="asUid">The id of the entity to transform</param>
        /// <param name="transform">The transform</param>
        /// <param name="allowJointTransform">Whether joints may be transformed</param>
        internal static bool TransformByImpl(Document doc, Guid asUid, Transform transform, bool allowJointTransform)
        {
            // The result is true when the element is one this method claims. That covers a
            // construction element with no driving passive object that is not a FeatureObject,
            // even a joint left in place because allowJointTransform is false. It also covers a
            // non-feature element driven by the custom connection now in edit mode. It is false
            // for features, for elements driven by any other passive object, for ids that do not
            // resolve, and when the document has no attachment.
            bool handled = false;

            // The attachment links the Revit document to the steel model. Without it no unique id
            // can be resolved, so the method returns false.
            SteelAttDocument dwgAttach = SteelModelManager.Instance.GetAttachments(doc);
            if (dwgAttach != null)
            {

                // transform the Beam
                FilerObject asObj = SteelModelManager.Instance.GetASObject(doc, asUid);
                // A missing object is only written to the Revit journal, not asserted, and handled
                // stays false so the caller can deal with the transform itself.
                if (null != asObj)
                {
                    ConstructionElement asCe = asObj as ConstructionElement;
                    // Only elements that have no driving passive construction object are moved
                    // directly. Driven elements follow their driver, apart from the edit-mode case
                    // in the else branch.
                    if ((null != asCe) && !asCe.HasDrivingPassiveConstructionObject)
                    {                        
                        // FeatureObjects are never moved here, matching the filter in
                        // ShouldTransformJointDriven, and the result stays false for them.
                        if (!(asObj is FeatureObject)) 
                        {
                            handled = true;

                            // The Revit Transform is converted to a Matrix3d once. The joint and
                            // every element it drives then get the identical matrix.
                            Matrix3d ascMat = transform.ToMatrix3d();
                            AutoConstructionObject asAco = asCe as AutoConstructionObject;
                            if (asAco != null)
                            {
                                // When allowJointTransform is false a joint is left where it is,
                                // but handled is already true, so the caller still sees the
                                // request as consumed.
                                if (allowJointTransform)
                                {
                                    asCe.TransformBy(ascMat);

                                    // The joint itself is moved first, then the elements it
                                    // drives, through TransformJointDrivens with the same matrix.
                                    TransformJointDrivens(doc, asAco, ascMat);
                                }
                            }
                            else
                            {
                                asCe.TransformBy(ascMat);
                            }
                        }
                    }
                    else if (null != asCe && asCe.HasDrivingPassiveConstructionObject)
                    {
                        // An element owned by a passive construction object moves only while its
                        // owner is a UserDefinedConnectionInstance and a custom connection is in
                        // edit mode. IsCustomConnectionInEditMode also returns the Revit id of
                        // that joint through its out parameter.
                        PassiveConstructionObject drivingPco = asCe.DrivingPassiveConstructionObject;
                        ElementId joint;
                        if (drivingPco is UserDefinedConnectionInstance && (SteelConnectionUtil.IsCustomConnectionInEditMode(doc, out joint)))
                        {
                            // The Revit joint id from edit mode is mapped to its external unique
                            // id. The element is moved only when that Guid matches the driving
                            // object's own Guid, meaning it belongs to the connection being
                            // edited. Guid.Empty means no mapping exists and blocks the move.
                            System.Guid connGuid = dwgAttach.RevitLink.GetExtUniqueId(joint);
                            if (Guid.Empty != connGuid && connGuid == drivingPco.GetUniqueId())
                            {
                                if (!(asObj is FeatureObject))
                                {
                                    handled = true;
                                    Matrix3d ascMat = transform.ToMatrix3d();
                                    AutoConstructionObject asAco = asCe as AutoConstructionObject;
                                    // Inside the edited custom connection only plain elements are
                                    // moved. A nested AutoConstructionObject is not transformed,
                                    // yet handled is true for both kinds.
                                    if (asAco == null)
                                    {
                                        asCe.TransformBy(ascMat);
                                    }
                                }
                            }
                        }                        
                    }
                }
                else
                {
                    ApplicationUtilities.WriteJournalComment("Cyborg: skipped transform of element that does not exist", true);
                }
            }

            return handled;
        }

        /// <summary>
        /// Moves the elements driven by a joint that has already been moved. For an ordinary joint,
        /// each driven construction element that passes ShouldTransformJointDriven is moved. For a
        /// UserDefinedConnectionInstance, a driven element that is itself an AutoConstructionObject
        /// (a sub-connection) is not moved; each of its direct drivens is checked and moved
        /// instead. Nesting deeper than that one level is not followed.
        /// </summary>
        private static void TransformJointDrivens(Document doc, AutoConstructionObject aco, Matrix3d matTrf)
        {
            // All targets are gathered before any TransformBy call, so every transform runs after
            // both Drivens enumerations have finished.
            List<ConstructionElement> drivenToTransform = new List<ConstructionElement>();

            // This is null for ordinary joints. The cast chooses between the flat walk and the
            // one-level-deep walk below.
            UserDefinedConnectionInstance ucoAco = aco as UserDefinedConnectionInstance;

            foreach (Autodesk.AdvanceSteel.CADLink.Database.ObjectId acElementId in aco.Drivens)
            {
                // DatabaseManager.Open resolves the driven id. The as-cast gives null for objects
                // that are not construction elements, and those are skipped.
                ConstructionElement ce = Autodesk.AdvanceSteel.CADAccess.DatabaseManager.Open(acElementId) as Autodesk.AdvanceSteel.ConstructionTypes.ConstructionElement;

                if (ce != null)
                {
                    // Not a sub-connection, embeded joint transform
                    if (ucoAco == null)
                    {
                        if (ShouldTransformJointDriven(ce))
                        {
                            drivenToTransform.Add(ce);
                        }
                    }
                    else
                    {
                        // Within a custom connection instance a driven element may itself be a
                        // joint. The cast tells plain elements apart from sub-connections.
                        AutoConstructionObject drivenAco = ce as AutoConstructionObject;
                        
                        // Simply a Joint, normal procedure
                        if (drivenAco == null) 
                        {
                            if (ShouldTransformJointDriven(ce))
                            {
                                drivenToTransform.Add(ce);
                            }
                        }
                        // Dealing with a Sub-Connection here
                        else
                        {
                            // Only the direct drivens of the sub-connection are visited. Objects
                            // they drive in turn are not collected.
                            foreach (Autodesk.AdvanceSteel.CADLink.Database.ObjectId subjointObjId in drivenAco.Drivens)
                            {
                                ConstructionElement subCE = Autodesk.AdvanceSteel.CADAccess.DatabaseManager.Open(subjointObjId) as Autodesk.AdvanceSteel.ConstructionTypes.ConstructionElement;
                                if (subCE != null)
                                {
                                    if (ShouldTransformJointDriven(subCE))
                                    {
                                        drivenToTransform.Add(subCE);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Now transform all from those needed
            foreach (ConstructionElement ceTransf in drivenToTransform)
            {
                // Each collected element gets the same matrix that was already applied to the
                // parent joint. An element reached twice through different paths would be added
                // and moved twice.
                ceTransf.TransformBy(matTrf);
            }
        }

        /// <summary>
        /// Check the type of a joint driven that we want to transform
        /// </summary>
        private static bool ShouldTransformJointDriven(ConstructionElement ce)
        {
            // Returns false for FeatureObject, PlateFoldRelation and PlateFold instances and true
            // for every other construction element. The same filter applies in both walks of
            // TransformJointDrivens.
            bool retval = true;
            if (ce is FeatureObject || ce is PlateFoldRelation || ce is PlateFold)
            {
                retval = false; // no need to transform these
            }
            return retval;
        }
        #endregion

        #region UpdateFrom
        /// <summary>
        /// Update the beam with the new data
        /// </summary>
        /// <param name="doc">The revit document</param>
        /// <param name="asUid">The id of the Beam</param>
        /// <param name="data">The new data</param>
        internal static bool UpdateFromImpl(Document doc, Guid asUid, Autodesk.SteelConnectionsDB.FamilyProfile.ObjectData data)
        {
            // Pushes new family data into an existing steel beam through
            // FamilyProfile.ASCreator.Update. In synchronous mode only non-concrete data is
            // handled, and concrete data returns false untouched. In asynchronous mode every call
            // is handled. In both modes an id that does not resolve to a Beam fires an assertion
            // but still counts as handled.
            bool handled = false;

            SteelAttDocument dwgAttach = SteelModelManager.Instance.GetAttachments(doc);
            if (dwgAttach != null)
            {

                // SteelModelUtilities.IsAsyncChangesPropagationEnabled picks the branch. The two
                // branches differ only in the IsConcreteObject filter, which exists only on the
                // synchronous side.
                if (!SteelModelUtilities.IsAsyncChangesPropagationEnabled)
                {
                    // Synchronous updates for AS see ASCreator.UpdateFromCreataData
                    if (!data.IsConcreteObject)
                    {// now update the object
                        FilerObject asObj = SteelModelManager.Instance.GetASObject(doc, asUid);
                        // Only Beam objects are updated. Any other steel object under this id goes
                        // to the assertion branch.
                        if (null != asObj && (asObj is Autodesk.AdvanceSteel.Modelling.Beam))
                        {
                            FamilyProfile.ASCreator.Update(doc, data, asObj as Autodesk.AdvanceSteel.Modelling.Beam);
                        }
                        else
                        {
                            SCAssert.Assert(false, "Asking to update beam that does not exist");
                        }
                        // This is set whether or not Update ran, so a missing beam is reported
                        // through the assertion rather than through the return value.
                        handled = true;
                    }
                }
                else
                {
                    // Asynchronous updates for AS
                    FilerObject asObj = SteelModelManager.Instance.GetASObject(doc, asUid);
                    // The asynchronous branch does not look at IsConcreteObject, so concrete data
                    // also reaches the Beam check and Update.
                    if (null != asObj && (asObj is Autodesk.AdvanceSteel.Modelling.Beam))
                    {
                        FamilyProfile.ASCreator.Update(doc, data, asObj as Autodesk.AdvanceSteel.Modelling.Beam);
                    }
                    else
                    {
                        SCAssert.Assert(false, "Asking to update beam that does not exist");
                    }
                    handled = true;
                }
            }

            return handled;
        }
        #endregion

        /// <summary>
        /// Writes one Revit parameter value onto the steel object with the given unique id.
        /// paramId.Value selects a case. Each case tests the object's runtime type, casts value to
        /// the ParameterValue subtype it expects, and assigns the result. Length values are scaled
        /// with GeometryConversion.ScaleToMM, while angles and raw codes are written as given. Ids
        /// with no case, or objects of the wrong type, leave the model unchanged. Only a null value
        /// returns false; every other path returns true, including one that throws.
        /// </summary>
        internal static bool SetParameterValueImpl(Document doc, Guid asUid, ElementId paramId, ParameterValue value, out FailureDefinitionId errId)
        {
            // errId stays null unless a beam-shortening edit is rejected. In that case it carries
            // RvtExtWarnings.WrongModifier for the caller to report.
            errId = null;

            if (null == value)
                return false;

            try
            {
                // cover the rest with try/catch just not to fail on one type
                SteelAttDocument dwgAttach = SteelModelManager.Instance.GetAttachments(doc);
                if (dwgAttach != null)
                {
                    FilerObject asObj = SteelModelManager.Instance.GetASObject(doc, asUid);
                    if (null != asObj)
                    {
                        // Several cases test a list of types in a fixed order and stop at the
                        // first match. For an object that derives from more than one tested type,
                        // the earlier test decides which property is written.
                        switch (paramId.Value)
                        {
                            case SteelModel.BuIiltInParameterIds.ElemMaterialId:
                                // Material takes the string value as is. Objects that are not
                                // AtomicElements are ignored.
                                if (asObj is AtomicElement)
                                {
                                    AtomicElement ae = asObj as AtomicElement;
                                    ae.Material = ((StringParameterValue)value).Value;
                                }
                                break;
                            case SteelModel.BuIiltInParameterIds.ElemThicknessId:
                                if (!(asObj is Plate) && !(value is DoubleParameterValue))
                                {
                                    break;
                                }
                                Plate plate = asObj as Plate;
                                // The double is treated as a Revit length and scaled to
                                // millimetres before it reaches Thickness.
                                plate.Thickness = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.ElemPortioningId:
                                if (!(asObj is Plate))
                                {
                                    break;
                                }
                                Plate plate2 = asObj as Plate;
                                // Portioning is clamped to the range 0 to 1. For example, 1.4
                                // becomes 1.0, -0.2 becomes 0.0, and 0.35 passes unchanged.
                                double portioning = ((DoubleParameterValue)value).Value;
                                if (portioning < 0.0)
                                {
                                    portioning = 0.0;
                                }
                                else if (portioning > 1.0)
                                {
                                    portioning = 1.0;
                                }
                                plate2.Portioning = portioning;
                                break;
                            case SteelModel.BuIiltInParameterIds.ElemCoatingId:
                                if (!(asObj is AtomicElement))
                                {
                                    break;
                                }
                                AtomicElement atomicElement = asObj as AtomicElement;
                                // Coating is a free string copied straight onto any AtomicElement.
                                atomicElement.Coating = ((StringParameterValue)value).Value;
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltStandardId:
                                if (!(asObj is ScrewBoltPattern))
                                {
                                    break;
                                }
                                ScrewBoltPattern screwBoltPattern = asObj as ScrewBoltPattern;
                                // Standard, grade and the diameter below apply to any
                                // ScrewBoltPattern, which is why one type test covers them.
                                screwBoltPattern.Standard = ((StringParameterValue)value).Value;
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltGradeId:
                                if (!(asObj is ScrewBoltPattern))
                                {
                                    break;
                                }
                                ScrewBoltPattern screwBoltPattern2 = asObj as ScrewBoltPattern;
                                screwBoltPattern2.Grade = ((StringParameterValue)value).Value;
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltDiameterId:
                                if (!(asObj is ScrewBoltPattern))
                                {
                                    break;
                                }
                                ScrewBoltPattern screwBoltPattern3 = asObj as ScrewBoltPattern;
                                screwBoltPattern3.ScrewDiameter = Convert.ToDouble(((StringParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltColumnsId:
                                // The column count goes to Nx on the first match, in this order:
                                // countable bolt pattern, anchor pattern, the arranger of a
                                // connection hole feature, then the arranger of a connector. Other
                                // objects are left alone.
                                if (asObj is CountableScrewBoltPattern)
                                {
                                    CountableScrewBoltPattern countableScrewBoltPattern = asObj as CountableScrewBoltPattern;
                                    countableScrewBoltPattern.Nx = Convert.ToInt32(((IntegerParameterValue)value).Value);
                                    break;
                                }
                                if (asObj is AnchorPattern)
                                {
                                    AnchorPattern anchorPattern = asObj as AnchorPattern;
                                    anchorPattern.Nx = Convert.ToInt32(((IntegerParameterValue)value).Value);
                                    break;
                                }
                                if (asObj is ConnectionHoleFeature)
                                {
                                    ConnectionHoleFeature connectionHoleFeature = asObj as ConnectionHoleFeature;
                                    connectionHoleFeature.Arranger.Nx = Convert.ToInt32(((IntegerParameterValue)value).Value);
                                    break;
                                }
                                if (!(asObj is Connector))
                                {
                                    break;
                                }
                                Connector connector = asObj as Connector;
                                connector.Arranger.Nx = Convert.ToInt32(((IntegerParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltRowsId:
                                // The row count follows the column case in the same type order but
                                // writes Ny.
                                if (asObj is CountableScrewBoltPattern)
                                {
                                    CountableScrewBoltPattern countableScrewBoltPattern2 = asObj as CountableScrewBoltPattern;
                                    countableScrewBoltPattern2.Ny = Convert.ToInt32(((IntegerParameterValue)value).Value);
                                    break;
                                }
                                if (asObj is AnchorPattern)
                                {
                                    AnchorPattern anchorPattern2 = asObj as AnchorPattern;
                                    anchorPattern2.Ny = Convert.ToInt32(((IntegerParameterValue)value).Value);
                                    break;
                                }
                                if (asObj is ConnectionHoleFeature)
                                {
                                    ConnectionHoleFeature connectionHoleFeature2 = asObj as ConnectionHoleFeature;
                                    connectionHoleFeature2.Arranger.Ny = Convert.ToInt32(((IntegerParameterValue)value).Value);
                                    break;
                                }
                                if (!(asObj is Connector))
                                {
                                    break;
                                }
                                Connector connector2 = asObj as Connector;
                                connector2.Arranger.Ny = Convert.ToInt32(((IntegerParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltLengthId:
                                // The length is scaled to millimetres. It goes to Length on a
                                // finite rectangular bolt pattern, through SetArrangerLength on an
                                // anchor pattern, and to Arranger.Length on hole features and
                                // connectors.
                                if (asObj is FinitRectScrewBoltPattern)
                                {
                                    FinitRectScrewBoltPattern finitRectScrewBoltPattern = asObj as FinitRectScrewBoltPattern;
                                    finitRectScrewBoltPattern.Length = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                    break;
                                }
                                if (asObj is AnchorPattern)
                                {
                                    AnchorPattern anchorPattern3 = asObj as AnchorPattern;
                                    anchorPattern3.SetArrangerLength(GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value)));
                                    break;
                                }
                                if (asObj is ConnectionHoleFeature)
                                {
                                    ConnectionHoleFeature connectionHoleFeature3 = asObj as ConnectionHoleFeature;
                                    connectionHoleFeature3.Arranger.Length = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                    break;
                                }
                                if (!(asObj is Connector))
                                {
                                    break;
                                }
                                Connector connector3 = asObj as Connector;
                                connector3.Arranger.Length = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltHeightId:
                                // The height is scaled to millimetres. It goes to Height on a
                                // finite rectangular bolt pattern and through SetArrangerHeight on
                                // an anchor pattern. On hole features and connectors it is written
                                // to the arranger's Width property.
                                if (asObj is FinitRectScrewBoltPattern)
                                {
                                    FinitRectScrewBoltPattern finitRectScrewBoltPattern2 = asObj as FinitRectScrewBoltPattern;
                                    finitRectScrewBoltPattern2.Height = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                    break;
                                }
                                if (asObj is AnchorPattern)
                                {
                                    AnchorPattern anchorPattern4 = asObj as AnchorPattern;
                                    anchorPattern4.SetArrangerHeight(GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value)));
                                    break;
                                }
                                if (asObj is ConnectionHoleFeature)
                                {
                                    ConnectionHoleFeature connectionHoleFeature4 = asObj as ConnectionHoleFeature;
                                    connectionHoleFeature4.Arranger.Width = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                    break;
                                }
                                if (!(asObj is Connector))
                                {
                                    break;
                                }
                                Connector connector4 = asObj as Connector;
                                connector4.Arranger.Width = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltColSpacingId:
                                // Column spacing is scaled to millimetres and written to Dx, using
                                // the same four-type order as the column count.
                                if (asObj is CountableScrewBoltPattern)
                                {
                                    CountableScrewBoltPattern countableScrewBoltPattern3 = asObj as CountableScrewBoltPattern;
                                    countableScrewBoltPattern3.Dx = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                    break;
                                }
                                if (asObj is AnchorPattern)
                                {
                                    AnchorPattern anchorPattern5 = asObj as AnchorPattern;
                                    anchorPattern5.Dx = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                    break;
                                }
                                if (asObj is ConnectionHoleFeature)
                                {
                                    ConnectionHoleFeature connectionHoleFeature5 = asObj as ConnectionHoleFeature;
                                    connectionHoleFeature5.Arranger.Dx = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                    break;
                                }
                                if (!(asObj is Connector))
                                {
                                    break;
                                }
                                Connector connector5 = asObj as Connector;
                                connector5.Arranger.Dx = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltRowSpacingId:
                                // Row spacing is scaled to millimetres and written to Dy, in the
                                // same order as column spacing.
                                if (asObj is CountableScrewBoltPattern)
                                {
                                    CountableScrewBoltPattern countableScrewBoltPattern4 = asObj as CountableScrewBoltPattern;
                                    countableScrewBoltPattern4.Dy = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                    break;
                                }
                                if (asObj is AnchorPattern)
                                {
                                    AnchorPattern anchorPattern6 = asObj as AnchorPattern;
                                    anchorPattern6.Dy = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                    break;
                                }
                                if (asObj is ConnectionHoleFeature)
                                {
                                    ConnectionHoleFeature connectionHoleFeature6 = asObj as ConnectionHoleFeature;
                                    connectionHoleFeature6.Arranger.Dy = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                    break;
                                }
                                if (!(asObj is Connector))
                                {
                                    break;
                                }
                                Connector connector6 = asObj as Connector;
                                connector6.Arranger.Dy = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltWidthId:
                                // The width goes to Wx. This case also accepts infinite
                                // rectangular bolt patterns, which come second in the order after
                                // finite ones.
                                if (asObj is FinitRectScrewBoltPattern)
                                {
                                    FinitRectScrewBoltPattern finitRectScrewBoltPattern3 = asObj as FinitRectScrewBoltPattern;
                                    finitRectScrewBoltPattern3.Wx = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                    break;
                                }
                                if (asObj is InfinitRectScrewBoltPattern)
                                {
                                    InfinitRectScrewBoltPattern infinitRectScrewBoltPattern = asObj as InfinitRectScrewBoltPattern;
                                    infinitRectScrewBoltPattern.Wx = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                    break;
                                }
                                if (asObj is AnchorPattern)
                                {
                                    AnchorPattern anchorPattern7 = asObj as AnchorPattern;
                                    anchorPattern7.Wx = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                    break;
                                }
                                if (asObj is ConnectionHoleFeature)
                                {
                                    ConnectionHoleFeature connectionHoleFeature7 = asObj as ConnectionHoleFeature;
                                    connectionHoleFeature7.Arranger.Wx = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                    break;
                                }
                                if (!(asObj is Connector))
                                {
                                    break;
                                }
                                Connector connector7 = asObj as Connector;
                                connector7.Arranger.Wx = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltHeightSpacingId:
                                // Height spacing goes to Wy, with finite and infinite rectangular
                                // patterns tested before anchors, hole features and connectors.
                                if (asObj is FinitRectScrewBoltPattern)
                                {
                                    FinitRectScrewBoltPattern finitRectScrewBoltPattern4 = asObj as FinitRectScrewBoltPattern;
                                    finitRectScrewBoltPattern4.Wy = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                    break;
                                }
                                if (asObj is InfinitRectScrewBoltPattern)
                                {
                                    InfinitRectScrewBoltPattern infinitRectScrewBoltPattern2 = asObj as InfinitRectScrewBoltPattern;
                                    infinitRectScrewBoltPattern2.Wy = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                    break;
                                }
                                if (asObj is AnchorPattern)
                                {
                                    AnchorPattern anchorPattern8 = asObj as AnchorPattern;
                                    anchorPattern8.Wy = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                    break;
                                }
                                if (asObj is ConnectionHoleFeature)
                                {
                                    ConnectionHoleFeature connectionHoleFeature8 = asObj as ConnectionHoleFeature;
                                    connectionHoleFeature8.Arranger.Wy = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                    break;
                                }
                                if (!(asObj is Connector))
                                {
                                    break;
                                }
                                Connector connector8 = asObj as Connector;
                                connector8.Arranger.Wy = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltCircularRadiusId:
                                // The circular radius is scaled to millimetres. It is written to
                                // Radius on circle bolt patterns, anchors, and the arrangers of
                                // hole features and connectors.
                                if (asObj is CircleScrewBoltPattern)
                                {
                                    CircleScrewBoltPattern circleScrewBoltPattern = asObj as CircleScrewBoltPattern;
                                    circleScrewBoltPattern.Radius = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                    break;
                                }
                                if (asObj is AnchorPattern)
                                {
                                    AnchorPattern anchorPattern9 = asObj as AnchorPattern;
                                    anchorPattern9.Radius = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                    break;
                                }
                                if (asObj is ConnectionHoleFeature)
                                {
                                    ConnectionHoleFeature connectionHoleFeature9 = asObj as ConnectionHoleFeature;
                                    connectionHoleFeature9.Arranger.Radius = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                    break;
                                }
                                if (!(asObj is Connector))
                                {
                                    break;
                                }
                                Connector connector9 = asObj as Connector;
                                connector9.Arranger.Radius = GeometryConversion.ScaleToMM(Convert.ToDouble(((DoubleParameterValue)value).Value));
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltNumberId:
                                // The bolt count is an integer. It is written as NumberOfScrews on
                                // circle patterns, through SetNumberOfScrews on anchors, and as
                                // NumberOfElements on arrangers.
                                if (asObj is CircleScrewBoltPattern)
                                {
                                    CircleScrewBoltPattern circleScrewBoltPattern2 = asObj as CircleScrewBoltPattern;
                                    circleScrewBoltPattern2.NumberOfScrews = Convert.ToInt32(((IntegerParameterValue)value).Value);
                                    break;
                                }
                                if (asObj is AnchorPattern)
                                {
                                    AnchorPattern anchorPattern10 = asObj as AnchorPattern;
                                    anchorPattern10.SetNumberOfScrews(Convert.ToInt32(((IntegerParameterValue)value).Value));
                                    break;
                                }
                                if (asObj is ConnectionHoleFeature)
                                {
                                    ConnectionHoleFeature connectionHoleFeature10 = asObj as ConnectionHoleFeature;
                                    connectionHoleFeature10.Arranger.NumberOfElements = Convert.ToInt32(((IntegerParameterValue)value).Value);
                                    break;
                                }
                                if (!(asObj is Connector))
                                {
                                    break;
                                }
                                Connector connector10 = asObj as Connector;
                                connector10.Arranger.NumberOfElements = Convert.ToInt32(((IntegerParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltPositionAssemblyId:
                                // BoltAssembly takes the string value directly on any
                                // ScrewBoltPattern.
                                if (!(asObj is ScrewBoltPattern))
                                {
                                    break;
                                }
                                ScrewBoltPattern screwBoltPattern4 = asObj as ScrewBoltPattern;
                                screwBoltPattern4.BoltAssembly = ((StringParameterValue)value).Value;
                                break;
                            case SteelModel.BuIiltInParameterIds.AnchorStandardId:
                                if (!(asObj is AnchorPattern))
                                {
                                    break;
                                }
                                // The anchor cases for standard, grade, diameter and assembly
                                // write through the ScrewBoltPattern view of the anchor pattern.
                                // They reach the same properties the bolt cases set, but only for
                                // AnchorPattern objects.
                                AnchorPattern anchorPattern11 = asObj as AnchorPattern;
                                ((ScrewBoltPattern)anchorPattern11).Standard = ((StringParameterValue)value).Value;
                                break;
                            case SteelModel.BuIiltInParameterIds.AnchorGradeId:
                                if (!(asObj is AnchorPattern))
                                {
                                    break;
                                }
                                AnchorPattern anchorPattern12 = asObj as AnchorPattern;
                                ((ScrewBoltPattern)anchorPattern12).Grade = ((StringParameterValue)value).Value;
                                break;
                            case SteelModel.BuIiltInParameterIds.AnchorDiameterId:
                                if (!(asObj is AnchorPattern))
                                {
                                    break;
                                }
                                AnchorPattern anchorPattern13 = asObj as AnchorPattern;
                                ((ScrewBoltPattern)anchorPattern13).ScrewDiameter = Convert.ToDouble(((StringParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.AnchorAssemblyId:
                                if (!(asObj is AnchorPattern))
                                {
                                    break;
                                }
                                AnchorPattern anchorPattern14 = asObj as AnchorPattern;
                                ((ScrewBoltPattern)anchorPattern14).BoltAssembly = ((StringParameterValue)value).Value;
                                break;
                            case SteelModel.BuIiltInParameterIds.AnchorMountingTypeId:
                                if (!(asObj is AnchorPattern))
                                {
                                    break;
                                }
                                AnchorPattern anchorPattern15 = asObj as AnchorPattern;
                                // The integer is cast straight to eOrientationType. Values outside
                                // the enum are not checked here.
                                anchorPattern15.OrientationType = (AnchorPattern.eOrientationType)((IntegerParameterValue)value).Value;
                                break;
                            case SteelModel.BuIiltInParameterIds.ConStandardId:
                                if (!(asObj is Connector))
                                {
                                    break;
                                }
                                Connector connector11 = asObj as Connector;
                                // Connector standard and grade are plain strings. These cases only
                                // act on Connector objects.
                                connector11.Standard = ((StringParameterValue)value).Value;
                                break;
                            case SteelModel.BuIiltInParameterIds.ConGradeId:
                                if (!(asObj is Connector))
                                {
                                    break;
                                }
                                Connector connector12 = asObj as Connector;
                                connector12.Grade = ((StringParameterValue)value).Value;
                                break;
                            case SteelModel.BuIiltInParameterIds.ConDiameterId:
                                if (!(asObj is Connector))
                                {
                                    break;
                                }
                                Connector connector13 = asObj as Connector;
                                // The connector diameter is parsed from a string and left
                                // unscaled, whereas the connector length in the next case is a
                                // double scaled to millimetres.
                                connector13.Diameter = Convert.ToDouble(((StringParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.ConLengthId:
                                if (!(asObj is Connector))
                                {
                                    break;
                                }
                                Connector connector14 = asObj as Connector;
                                connector14.Length = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.ConCoatingId:
                                // Coating is applied to a Connector when the object is one.
                                // Otherwise it falls back to any ScrewBoltPattern, so this one id
                                // serves both kinds.
                                if (asObj is Connector)
                                {
                                    Connector connector15 = asObj as Connector;
                                    connector15.Coating = ((StringParameterValue)value).Value;
                                    break;
                                }
                                if (!(asObj is ScrewBoltPattern))
                                {
                                    break;
                                }
                                ScrewBoltPattern screwBoltPattern5 = asObj as ScrewBoltPattern;
                                screwBoltPattern5.Coating = ((StringParameterValue)value).Value;
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltLengthMethodId:
                                if (!(asObj is AnchorPattern))
                                {
                                    break;
                                }
                                AnchorPattern anchorPattern16 = asObj as AnchorPattern;
                                // The length arrives as text in the document's display units.
                                // UnitFormatUtils.TryParse with SpecTypeId.Length turns it into an
                                // internal length, which is then scaled to millimetres. Text that
                                // fails to parse leaves ScrewLength unchanged, and the -1.0
                                // starting value is never written.
                                double result = -1.0;
                                if (!UnitFormatUtils.TryParse(doc.GetUnits(), SpecTypeId.Length, ((StringParameterValue)value).Value, out result))
                                {
                                    break;
                                }
                                ((ScrewBoltPattern)anchorPattern16).ScrewLength = GeometryConversion.ScaleToMM(result);
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltScrewLengthId:
                                if (!(asObj is ScrewBoltPattern))
                                {
                                    break;
                                }
                                ScrewBoltPattern screwBoltPattern6 = asObj as ScrewBoltPattern;
                                // A plain double screw length is scaled and written directly.
                                // BoltThicknessId further down sets the same property.
                                screwBoltPattern6.ScrewLength = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltBindingLengthId:
                                if (!(asObj is ScrewBoltPattern))
                                {
                                    break;
                                }
                                ScrewBoltPattern screwBoltPattern7 = asObj as ScrewBoltPattern;
                                // Binding length and its addition are both scaled to millimetres.
                                // BoltBindingId and BoltAdditionId further down write the same two
                                // properties.
                                screwBoltPattern7.BindingLength = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltAdditionLengthId:
                                if (!(asObj is ScrewBoltPattern))
                                {
                                    break;
                                }
                                ScrewBoltPattern screwBoltPattern8 = asObj as ScrewBoltPattern;
                                screwBoltPattern8.BindingLengthAddition = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltInvertId:
                                if (!(asObj is ScrewBoltPattern))
                                {
                                    break;
                                }
                                ScrewBoltPattern screwBoltPattern9 = asObj as ScrewBoltPattern;
                                // IsInverted is true only for 1. A 0, or any other integer, clears
                                // it.
                                screwBoltPattern9.IsInverted = ((IntegerParameterValue)value).Value == 1;
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltIgnoreMaxGapId:
                                if (!(asObj is ScrewBoltPattern))
                                {
                                    break;
                                }
                                ScrewBoltPattern screwBoltPattern10 = asObj as ScrewBoltPattern;
                                // IgnoreMaxGap becomes true when the value is 0 and false for any
                                // other value, the reverse of the 1-means-true rule used for the
                                // invert flag. BoltRemoveGapId uses the same mapping.
                                screwBoltPattern10.IgnoreMaxGap = ((IntegerParameterValue)value).Value == 0;
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltPositionId:
                                if (!(asObj is ScrewBoltPattern))
                                {
                                    break;
                                }
                                ScrewBoltPattern screwBoltPattern11 = asObj as ScrewBoltPattern;
                                // The integer is cast straight to eAssemblyLocation without a
                                // range check.
                                screwBoltPattern11.AssemblyLocation = (AtomicElement.eAssemblyLocation)((IntegerParameterValue)value).Value;
                                break;
                            case SteelModel.BuIiltInParameterIds.ElemCutLengthId:
                                // A cut length on a beam shortening is applied tentatively. The
                                // old InsLength is kept and the new one is set. The owning beam's
                                // GeomExtents is then read back, and if it is null or invalid the
                                // edit is rejected: errId becomes WrongModifier and InsLength is
                                // restored. A plate shortening gets Distance with no such check.
                                if (asObj is BeamShortening)
                                {
                                    BeamShortening beamShortening = asObj as Autodesk.AdvanceSteel.Modelling.BeamShortening;
                                    double insLength = beamShortening.InsLength;
                                    beamShortening.InsLength = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                    Beam beam = beamShortening.GetOwner() as Beam;
                                    // Shortenings whose owner is not a Beam skip the extents check
                                    // and keep the new value.
                                    if (null != beam)
                                    {
                                        Extents geomExtents = beam.GeomExtents;
                                        if (geomExtents == null || !geomExtents.IsValid)
                                        {
                                            errId = RvtExtWarnings.WrongModifier;
                                            beamShortening.InsLength = insLength;
                                        }
                                    }
                                }
                                else if (asObj is PlateFeatShortening)
                                {
                                    PlateFeatShortening plateFeatShortening = asObj as Autodesk.AdvanceSteel.Modelling.PlateFeatShortening;
                                    plateFeatShortening.Distance = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                }
                                break;
                            case SteelModel.BuIiltInParameterIds.ElemCutRotationId:
                                if (!(asObj is BeamShortening))
                                {
                                    break;
                                }
                                BeamShortening beamShortening2 = asObj as BeamShortening;
                                // AngleOnY follows the same tentative pattern as the cut length:
                                // keep the old angle, write the new one unscaled, check the owner
                                // beam's extents, and restore on failure.
                                double angleOnY = beamShortening2.AngleOnY;
                                beamShortening2.AngleOnY = ((DoubleParameterValue)value).Value;
                                Beam beam2 = beamShortening2.GetOwner() as Beam;
                                if (null != beam2)
                                {
                                    Extents geomExtents2 = beam2.GeomExtents;
                                    if (geomExtents2 == null || !geomExtents2.IsValid)
                                    {
                                        errId = RvtExtWarnings.WrongModifier;
                                        beamShortening2.AngleOnY = angleOnY;
                                    }
                                }
                                break;
                            case SteelModel.BuIiltInParameterIds.ElemCutPitchId:
                                if (!(asObj is BeamShortening))
                                {
                                    break;
                                }
                                BeamShortening beamShortening3 = asObj as BeamShortening;
                                // AngleOnZ is validated the same way, through the owner beam's
                                // GeomExtents, with the old value restored and WrongModifier
                                // reported when the extents are invalid.
                                double angleOnZ = beamShortening3.AngleOnZ;
                                beamShortening3.AngleOnZ = ((DoubleParameterValue)value).Value;
                                Beam beam3 = beamShortening3.GetOwner() as Beam;
                                if (null != beam3)
                                {
                                    Extents geomExtents3 = beam3.GeomExtents;
                                    if (geomExtents3 == null || !geomExtents3.IsValid)
                                    {
                                        errId = RvtExtWarnings.WrongModifier;
                                        beamShortening3.AngleOnZ = angleOnZ;
                                    }
                                }
                                break;
                            case SteelModel.BuIiltInParameterIds.ElemCutPerpendicularId:
                                if (!(asObj is PlateFeatShortening))
                                {
                                    break;
                                }
                                PlateFeatShortening plateFeatShortening2 = asObj as Autodesk.AdvanceSteel.Modelling.PlateFeatShortening;
                                // The perpendicular cut angle is written unscaled. Only plate
                                // feature shortenings take it.
                                plateFeatShortening2.Angle = ((DoubleParameterValue)value).Value;
                                break;
                            case SteelModel.BuIiltInParameterIds.ElemCutCrossEndLengthId:
                                if (!(asObj is PlateFeatShortening))
                                {
                                    break;
                                }
                                PlateFeatShortening plateFeatShortening3 = asObj as Autodesk.AdvanceSteel.Modelling.PlateFeatShortening;
                                // SuctionDistance is a length and is scaled to millimetres.
                                plateFeatShortening3.SuctionDistance = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.ElemCutTypeId:
                                if (!(asObj is PlateFeatShortening))
                                {
                                    break;
                                }
                                PlateFeatShortening plateFeatShortening4 = asObj as Autodesk.AdvanceSteel.Modelling.PlateFeatShortening;
                                // IsCutStraight is true only for 1.
                                plateFeatShortening4.IsCutStraight = ((IntegerParameterValue)value).Value == 1;
                                break;
                            case SteelModel.BuIiltInParameterIds.WeldDoubleLocationId:
                            // The main and double seam location ids share one body. The position
                            // is MAIN unless the id is the double one, and the integer becomes an
                            // eWeldType.
                            case SteelModel.BuIiltInParameterIds.WeldLocationId:
                                if (!(asObj is WeldPattern))
                                {
                                    break;
                                }
                                WeldPattern weldPattern = asObj as WeldPattern;
                                WeldPattern.eSeamPosition position = WeldPattern.eSeamPosition.MAIN;
                                if (paramId.Value == SteelModel.BuIiltInParameterIds.WeldDoubleLocationId)
                                {
                                    position = WeldPattern.eSeamPosition.DOUBLE;
                                }
                                weldPattern.SetWeldType(position, (WeldPattern.eWeldType)((IntegerParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.WeldDoubleThicknessId:
                            case SteelModel.BuIiltInParameterIds.WeldThicknessId:
                                if (!(asObj is WeldPattern))
                                {
                                    break;
                                }
                                // Seam thickness uses the same MAIN or DOUBLE choice and is scaled
                                // to millimetres before SetSeamThickness.
                                WeldPattern weldPattern2 = asObj as WeldPattern;
                                WeldPattern.eSeamPosition position2 = WeldPattern.eSeamPosition.MAIN;
                                if (paramId.Value == SteelModel.BuIiltInParameterIds.WeldDoubleThicknessId)
                                {
                                    position2 = WeldPattern.eSeamPosition.DOUBLE;
                                }
                                weldPattern2.SetSeamThickness(position2, GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value));
                                break;
                            case SteelModel.BuIiltInParameterIds.WeldSeamLengthId:
                                if (!(asObj is WeldPattern))
                                {
                                    break;
                                }
                                WeldPattern weldPattern3 = asObj as WeldPattern;
                                // SingleSeamLength and Pitch below are lengths scaled to
                                // millimetres. Other objects than WeldPatterns are ignored.
                                weldPattern3.SingleSeamLength = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.WeldSeamAssemblyId:
                                if (!(asObj is WeldPattern))
                                {
                                    break;
                                }
                                WeldPattern weldPattern4 = asObj as WeldPattern;
                                // The weld assembly location is cast from the integer in the same
                                // way as the bolt assembly location.
                                weldPattern4.AssemblyLocation = (AtomicElement.eAssemblyLocation)((IntegerParameterValue)value).Value;
                                break;
                            case SteelModel.BuIiltInParameterIds.WeldPitchId:
                                if (!(asObj is WeldPattern))
                                {
                                    break;
                                }
                                WeldPattern weldPattern5 = asObj as WeldPattern;
                                weldPattern5.Pitch = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.WeldSymbolActionId:
                                if (!(asObj is WeldPattern))
                                {
                                    break;
                                }
                                WeldPattern weldPattern6 = asObj as WeldPattern;
                                // MainWeldText takes the symbol string as is. DoubleWeldText
                                // further down does the same for the double seam.
                                weldPattern6.MainWeldText = ((StringParameterValue)value).Value;
                                break;
                            case SteelModel.BuIiltInParameterIds.WeldDoubleLocationCodeId:
                            case SteelModel.BuIiltInParameterIds.WeldLocationCodeId:
                                if (!(asObj is WeldPattern))
                                {
                                    break;
                                }
                                // The location code id and its double variant share this body. The
                                // chosen position and the integer cast to eWeldSurface go to
                                // SetFaceShape.
                                WeldPattern weldPattern7 = asObj as WeldPattern;
                                WeldPattern.eSeamPosition position3 = WeldPattern.eSeamPosition.MAIN;
                                if (paramId.Value == SteelModel.BuIiltInParameterIds.WeldDoubleLocationCodeId)
                                {
                                    position3 = WeldPattern.eSeamPosition.DOUBLE;
                                }
                                weldPattern7.SetFaceShape(position3, (WeldPattern.eWeldSurface)((IntegerParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.WeldRootOpeningId:
                                if (!(asObj is WeldPattern))
                                {
                                    break;
                                }
                                WeldPattern weldPattern8 = asObj as WeldPattern;
                                // The main seam's root opening, effective throat and preparation
                                // depth are lengths scaled to millimetres and written to the Main
                                // properties.
                                weldPattern8.MainRootOpening = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.WeldEffectiveThroatId:
                                if (!(asObj is WeldPattern))
                                {
                                    break;
                                }
                                WeldPattern weldPattern9 = asObj as WeldPattern;
                                weldPattern9.MainEffectiveThroat = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.WeldPrepDepthId:
                                if (!(asObj is WeldPattern))
                                {
                                    break;
                                }
                                WeldPattern weldPattern10 = asObj as WeldPattern;
                                weldPattern10.MainPreparationDepth = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.WeldDoubleEffectiveThroatId:
                                if (!(asObj is WeldPattern))
                                {
                                    break;
                                }
                                WeldPattern weldPattern11 = asObj as WeldPattern;
                                // The double seam's throat, preparation depth and root opening
                                // mirror the main-seam cases but write the Double properties.
                                weldPattern11.DoubleEffectiveThroat = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.WeldDoublePrepDepthId:
                                if (!(asObj is WeldPattern))
                                {
                                    break;
                                }
                                WeldPattern weldPattern12 = asObj as WeldPattern;
                                weldPattern12.DoublePreparationDepth = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.WeldDoubleRootOpeningId:
                                if (!(asObj is WeldPattern))
                                {
                                    break;
                                }
                                WeldPattern weldPattern13 = asObj as WeldPattern;
                                weldPattern13.DoubleRootOpening = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.WeldDoubleSymbolActionId:
                                if (!(asObj is WeldPattern))
                                {
                                    break;
                                }
                                WeldPattern weldPattern14 = asObj as WeldPattern;
                                weldPattern14.DoubleWeldText = ((StringParameterValue)value).Value;
                                break;
                            case SteelModel.BuIiltInParameterIds.WeldDoubleExecutingId:
                            case SteelModel.BuIiltInParameterIds.WeldExcutingId:
                                if (!(asObj is WeldPattern))
                                {
                                    break;
                                }
                                // Executing type is set per seam position through
                                // SetSeamExecuting, with the integer cast to eExecType.
                                WeldPattern weldPattern15 = asObj as WeldPattern;
                                WeldPattern.eSeamPosition position4 = WeldPattern.eSeamPosition.MAIN;
                                if (paramId.Value == SteelModel.BuIiltInParameterIds.WeldDoubleExecutingId)
                                {
                                    position4 = WeldPattern.eSeamPosition.DOUBLE;
                                }
                                weldPattern15.SetSeamExecuting(position4, (WeldPattern.eExecType)((IntegerParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.WeldCaseClosedId:
                                if (!(asObj is WeldPattern))
                                {
                                    break;
                                }
                                WeldPattern weldPattern16 = asObj as WeldPattern;
                                // IsClosed is true only for 1.
                                weldPattern16.IsClosed = ((IntegerParameterValue)value).Value == 1;
                                break;
                            case SteelModel.BuIiltInParameterIds.HoleShapeId:
                                if (!(asObj is ConnectionHoleFeature))
                                {
                                    break;
                                }
                                ConnectionHoleFeature connectionHoleFeature11 = asObj as ConnectionHoleFeature;
                                // The integer is cast to Hole.eHoleType and passed to SetHoleType,
                                // which selects the hole kind that the countersink and slot cases
                                // rely on.
                                connectionHoleFeature11.SetHoleType((Hole.eHoleType)((IntegerParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.HoleDiameterId:
                                if (!(asObj is ConnectionHoleFeature))
                                {
                                    break;
                                }
                                ConnectionHoleFeature connectionHoleFeature12 = asObj as ConnectionHoleFeature;
                                // The hole diameter is a length scaled to millimetres.
                                connectionHoleFeature12.Hole.Diameter = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.HoleSlotLengthId:
                                if (!(asObj is ConnectionHoleFeature))
                                {
                                    break;
                                }
                                ConnectionHoleFeature connectionHoleFeature13 = asObj as ConnectionHoleFeature;
                                // The slot length is applied only when the current hole type is
                                // SLOT. Other hole types ignore the value.
                                Hole.eHoleType type = connectionHoleFeature13.Hole.Type;
                                if (type == Hole.eHoleType.SLOT)
                                {
                                    (connectionHoleFeature13.Hole as SlottedHole).SlotLength = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                }
                                break;
                            case SteelModel.BuIiltInParameterIds.HoleSlotDirectionId:
                                if (!(asObj is ConnectionHoleFeature))
                                {
                                    break;
                                }
                                ConnectionHoleFeature connectionHoleFeature14 = asObj as ConnectionHoleFeature;
                                Hole.eHoleType type2 = connectionHoleFeature14.Hole.Type;
                                if (type2 == Hole.eHoleType.SLOT)
                                {
                                    // The direction mapping is 0 gives VERTICAL and any other
                                    // integer, for example 1, gives HORIZONTAL. It applies only to
                                    // slotted holes.
                                    SlottedHole.eDirection direction = SlottedHole.eDirection.HORIZONTAL;
                                    if (((IntegerParameterValue)value).Value == 0)
                                    {
                                        direction = SlottedHole.eDirection.VERTICAL;
                                    }
                                    (connectionHoleFeature14.Hole as SlottedHole).SlotDirection = direction;
                                }
                                break;
                            case SteelModel.BuIiltInParameterIds.HoleCountersunkDepthId:
                                if (!(asObj is ConnectionHoleFeature))
                                {
                                    break;
                                }
                                // Countersink depth, angle, tolerance and head diameter are all
                                // written through the ExtendedHole view of the feature's current
                                // hole.
                                ConnectionHoleFeature connectionHoleFeature15 = asObj as ConnectionHoleFeature;
                                (connectionHoleFeature15.Hole as ExtendedHole).SunkDepth = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.HoleCountersunkAngleId:
                                if (!(asObj is ConnectionHoleFeature))
                                {
                                    break;
                                }
                                // The angle is converted with GeometryConversion.ToDegrees before
                                // it is assigned to Alpha_e.
                                ConnectionHoleFeature connectionHoleFeature16 = asObj as ConnectionHoleFeature;
                                (connectionHoleFeature16.Hole as ExtendedHole).Alpha_e = GeometryConversion.ToDegrees(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.HoleCountersunkToleranceId:
                                if (!(asObj is ConnectionHoleFeature))
                                {
                                    break;
                                }
                                ConnectionHoleFeature connectionHoleFeature17 = asObj as ConnectionHoleFeature;
                                (connectionHoleFeature17.Hole as ExtendedHole).Alpha_e = GeometryConversion.ToDegrees(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.HoleCountersunkToleranceFamId:
                                if (!(asObj is ConnectionHoleFeature))
                                {
                                    break;
                                }
                                ConnectionHoleFeature connectionHoleFeature18 = asObj as ConnectionHoleFeature;
                                // The family tolerance arrives as an integer key.
                                // GetHoleAngleValueFromKey fills holeAngle by ref, starting from
                                // 0.0, and the resulting value is written to Alpha_e with no unit
                                // conversion.
                                int holeAngleKey = ((IntegerParameterValue)value).Value;
                                double holeAngle = 0.0;
                                SteelModelLibrary.Instance.GetHoleAngleValueFromKey(holeAngleKey, ref holeAngle);
                                (connectionHoleFeature18.Hole as ExtendedHole).Alpha_e = holeAngle;
                                break;
                            case SteelModel.BuIiltInParameterIds.HoleHeadDiameterId:
                                if (!(asObj is ConnectionHoleFeature))
                                {
                                    break;
                                }
                                // The head diameter is scaled to millimetres.
                                ConnectionHoleFeature connectionHoleFeature19 = asObj as ConnectionHoleFeature;
                                (connectionHoleFeature19.Hole as ExtendedHole).HeadDiameter = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.HoleTappingPositionId:
                                if (!(asObj is ConnectionHoleFeature))
                                {
                                    break;
                                }
                                // Convert.ToBoolean on an integer gives false for 0 and true for
                                // any other value, so 2 also sets IsTappingRight.
                                ConnectionHoleFeature connectionHoleFeature20 = asObj as ConnectionHoleFeature;
                                (connectionHoleFeature20.Hole as ExtendedHole).IsTappingRight = Convert.ToBoolean(((IntegerParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.WeldFieldWeldId:
                                if (!(asObj is WeldPattern))
                                {
                                    break;
                                }
                                WeldPattern weldPattern17 = asObj as WeldPattern;
                                // Prefix and AdditionalData on a weld pattern take the string
                                // values unchanged.
                                weldPattern17.Prefix = ((StringParameterValue)value).Value;
                                break;
                            case SteelModel.BuIiltInParameterIds.WeldAdditionalId:
                                if (!(asObj is WeldPattern))
                                {
                                    break;
                                }
                                WeldPattern weldPattern18 = asObj as WeldPattern;
                                weldPattern18.AdditionalData = ((StringParameterValue)value).Value;
                                break;
                            case SteelModel.BuIiltInParameterIds.CutGapId:
                                // The cut gap is scaled to millimetres for three contour kinds:
                                // plate feature contour, plate contour notch and beam
                                // multi-contour notch. Other objects are unchanged.
                                if (asObj is PlateFeatContour)
                                {
                                    PlateFeatContour plateFeatContour = asObj as PlateFeatContour;
                                    plateFeatContour.Gap = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                }
                                else if (asObj is PlateContourNotch)
                                {
                                    PlateContourNotch plateContourNotch = asObj as Autodesk.AdvanceSteel.Modelling.PlateContourNotch;
                                    plateContourNotch.Gap = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                }
                                else if (asObj is BeamMultiContourNotch)
                                {
                                    BeamMultiContourNotch beamMultiContourNotch = asObj as Autodesk.AdvanceSteel.Modelling.BeamMultiContourNotch;
                                    beamMultiContourNotch.Gap = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                }
                                break;
                            case SteelModel.BuIiltInParameterIds.CutClipUpperId:
                                if (asObj is PlateContourNotch)
                                {
                                    PlateContourNotch plateContourNotch2 = asObj as Autodesk.AdvanceSteel.Modelling.PlateContourNotch;
                                    // AddUpperClip and AddLowerClip receive the clip length scaled
                                    // to millimetres, on plate contour notches or beam
                                    // multi-contour notches.
                                    plateContourNotch2.AddUpperClip(GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value));
                                }
                                else if (asObj is BeamMultiContourNotch)
                                {
                                    BeamMultiContourNotch beamMultiContourNotch2 = asObj as Autodesk.AdvanceSteel.Modelling.BeamMultiContourNotch;
                                    beamMultiContourNotch2.AddUpperClip(GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value));
                                }
                                break;
                            case SteelModel.BuIiltInParameterIds.CutClipLowerId:
                                if (asObj is PlateContourNotch)
                                {
                                    PlateContourNotch plateContourNotch3 = asObj as Autodesk.AdvanceSteel.Modelling.PlateContourNotch;
                                    plateContourNotch3.AddLowerClip(GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value));
                                }
                                else if (asObj is BeamMultiContourNotch)
                                {
                                    BeamMultiContourNotch beamMultiContourNotch3 = asObj as Autodesk.AdvanceSteel.Modelling.BeamMultiContourNotch;
                                    beamMultiContourNotch3.AddLowerClip(GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value));
                                }
                                break;
                            case SteelModel.BuIiltInParameterIds.CutFilletTypeId:
                                if (!(asObj is PlateFeatVertFillet))
                                {
                                    break;
                                }
                                PlateFeatVertFillet plateFeatVertFillet = asObj as Autodesk.AdvanceSteel.Modelling.PlateFeatVertFillet;
                                // The integer is cast to eFilletTypes. Only vertical plate fillets
                                // accept it, and the same holds for the two bevel lengths below.
                                plateFeatVertFillet.FilletType = (FilerObject.eFilletTypes)((IntegerParameterValue)value).Value;
                                break;
                            case SteelModel.BuIiltInParameterIds.CutBevelLength1Id:
                                if (!(asObj is PlateFeatVertFillet))
                                {
                                    break;
                                }
                                PlateFeatVertFillet plateFeatVertFillet2 = asObj as Autodesk.AdvanceSteel.Modelling.PlateFeatVertFillet;
                                plateFeatVertFillet2.Length1 = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.CutBevelLength2Id:
                                if (!(asObj is PlateFeatVertFillet))
                                {
                                    break;
                                }
                                PlateFeatVertFillet plateFeatVertFillet3 = asObj as Autodesk.AdvanceSteel.Modelling.PlateFeatVertFillet;
                                plateFeatVertFillet3.Length2 = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.CutRadiusId:
                                // The radius is scaled to millimetres and applied to the first
                                // match in this order: vertical plate fillet, beam notch, plate
                                // feature contour, plate contour notch, beam multi-contour notch.
                                if (asObj is PlateFeatVertFillet)
                                {
                                    PlateFeatVertFillet plateFeatVertFillet4 = asObj as Autodesk.AdvanceSteel.Modelling.PlateFeatVertFillet;
                                    plateFeatVertFillet4.Radius = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                }
                                else if (asObj is BeamNotch)
                                {
                                    BeamNotch beamNotch = asObj as BeamNotch;
                                    BeamNotch.eBeamNotchCornerType cornerType = beamNotch.CornerType;
                                    // For a beam notch the radius goes through SetCorner. A Round
                                    // corner stays Round, any other corner type becomes Back, and
                                    // the new radius is set with it.
                                    beamNotch.SetCorner((beamNotch.CornerType == BeamNotch.eBeamNotchCornerType.Round) ? BeamNotch.eBeamNotchCornerType.Round : BeamNotch.eBeamNotchCornerType.Back, GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value));
                                }
                                else if (asObj is PlateFeatContour)
                                {
                                    PlateFeatContour plateFeatContour2 = asObj as PlateFeatContour;
                                    plateFeatContour2.Radius = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                }
                                else if (asObj is PlateContourNotch)
                                {
                                    PlateContourNotch plateContourNotch4 = asObj as Autodesk.AdvanceSteel.Modelling.PlateContourNotch;
                                    double radius = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                    plateContourNotch4.Radius = radius;
                                }
                                else if (asObj is BeamMultiContourNotch)
                                {
                                    BeamMultiContourNotch beamMultiContourNotch4 = asObj as Autodesk.AdvanceSteel.Modelling.BeamMultiContourNotch;
                                    double radius2 = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                    beamMultiContourNotch4.Radius = radius2;
                                }
                                break;
                            case SteelModel.BuIiltInParameterIds.CutNotchLengthId:
                                if (!(asObj is BeamNotch))
                                {
                                    break;
                                }
                                BeamNotch beamNotch2 = asObj as BeamNotch;
                                // Notch length and depth go to ReferenceLength and ReferenceDepth,
                                // both scaled to millimetres, on beam notches only.
                                beamNotch2.ReferenceLength = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.CutNotchDepthId:
                                if (!(asObj is BeamNotch))
                                {
                                    break;
                                }
                                BeamNotch beamNotch3 = asObj as BeamNotch;
                                beamNotch3.ReferenceDepth = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.CutAngle2Id:
                                if (!(asObj is BeamNotchEx))
                                {
                                    break;
                                }
                                BeamNotchEx beamNotchEx = asObj as Autodesk.AdvanceSteel.Modelling.BeamNotchEx;
                                // The extended notch angles XAngle, ZAngle and AxisAngle are
                                // written unscaled.
                                beamNotchEx.XAngle = ((DoubleParameterValue)value).Value;
                                break;
                            case SteelModel.BuIiltInParameterIds.CutAngle1Id:
                                if (!(asObj is BeamNotchEx))
                                {
                                    break;
                                }
                                BeamNotchEx beamNotchEx2 = asObj as Autodesk.AdvanceSteel.Modelling.BeamNotchEx;
                                // A value of 1 gives rotation about X, and any other integer gives
                                // Y.
                                beamNotchEx2.XRotation = ((((IntegerParameterValue)value).Value == 1) ? BeamNotchEx.eXRotation.X : BeamNotchEx.eXRotation.Y);
                                break;
                            case SteelModel.BuIiltInParameterIds.CutAngle3Id:
                                if (!(asObj is BeamNotchEx))
                                {
                                    break;
                                }
                                BeamNotchEx beamNotchEx3 = asObj as Autodesk.AdvanceSteel.Modelling.BeamNotchEx;
                                beamNotchEx3.ZAngle = ((DoubleParameterValue)value).Value;
                                break;
                            case SteelModel.BuIiltInParameterIds.CutAngle4Id:
                                if (!(asObj is BeamNotchEx))
                                {
                                    break;
                                }
                                BeamNotchEx beamNotchEx4 = asObj as Autodesk.AdvanceSteel.Modelling.BeamNotchEx;
                                beamNotchEx4.AxisAngle = ((DoubleParameterValue)value).Value;
                                break;
                            case SteelModel.BuIiltInParameterIds.CutRoundId:
                                // On a beam notch, 1 selects a Round corner and any other value a
                                // Back corner, keeping the current CornerRadius. On the three
                                // contour kinds the raw integer is stored as BoringOut.
                                if (asObj is BeamNotch)
                                {
                                    BeamNotch beamNotch4 = asObj as BeamNotch;
                                    beamNotch4.SetCorner(((IntegerParameterValue)value).Value == 1 ? BeamNotch.eBeamNotchCornerType.Round : BeamNotch.eBeamNotchCornerType.Back, beamNotch4.CornerRadius);
                                }
                                else if (asObj is PlateFeatContour)
                                {
                                    PlateFeatContour plateFeatContour3 = asObj as PlateFeatContour;
                                    plateFeatContour3.BoringOut = ((IntegerParameterValue)value).Value;
                                }
                                else if (asObj is PlateContourNotch)
                                {
                                    PlateContourNotch plateContourNotch5 = asObj as Autodesk.AdvanceSteel.Modelling.PlateContourNotch;
                                    plateContourNotch5.BoringOut = ((IntegerParameterValue)value).Value;
                                }
                                else if (asObj is BeamMultiContourNotch)
                                {
                                    BeamMultiContourNotch beamMultiContourNotch5 = asObj as Autodesk.AdvanceSteel.Modelling.BeamMultiContourNotch;
                                    beamMultiContourNotch5.BoringOut = ((IntegerParameterValue)value).Value;
                                }
                                break;
                            case SteelModel.BuIiltInParameterIds.CutTrimClipsId:
                                {
                                    // Trim-clip codes work as follows. 0 removes both clips. 1
                                    // deletes the lower clip and re-adds the upper. 2 deletes the
                                    // upper and re-adds the lower. 3 deletes both and re-adds
                                    // both. Re-added clips take the value GetUpperClip or
                                    // GetLowerClip returns at that point, after the deletes. Any
                                    // other integer leaves clips unchanged.
                                    int trimClips = ((IntegerParameterValue)value).Value;
                                    if (asObj is PlateContourNotch)
                                    {
                                        PlateContourNotch plateContourNotch6 = asObj as Autodesk.AdvanceSteel.Modelling.PlateContourNotch;
                                        switch (trimClips)
                                        {
                                            case 0:
                                                plateContourNotch6.DelUpperClip();
                                                plateContourNotch6.DelLowerClip();
                                                break;
                                            case 1:
                                                plateContourNotch6.DelLowerClip();
                                                plateContourNotch6.AddUpperClip(plateContourNotch6.GetUpperClip());
                                                break;
                                            case 2:
                                                plateContourNotch6.DelUpperClip();
                                                plateContourNotch6.AddLowerClip(plateContourNotch6.GetLowerClip());
                                                break;
                                            case 3:
                                                plateContourNotch6.DelUpperClip();
                                                plateContourNotch6.DelLowerClip();
                                                plateContourNotch6.AddUpperClip(plateContourNotch6.GetUpperClip());
                                                plateContourNotch6.AddLowerClip(plateContourNotch6.GetLowerClip());
                                                break;
                                        }
                                    }
                                    else if (asObj is BeamMultiContourNotch)
                                {
                                    // The beam multi-contour notch uses the same four trim-clip
                                    // codes and the same order of deletes, reads and adds as the
                                    // plate contour notch above.
                                    BeamMultiContourNotch beamMultiContourNotch6 = asObj as Autodesk.AdvanceSteel.Modelling.BeamMultiContourNotch;
                                    switch (trimClips)
                                    {
                                        case 0:
                                            beamMultiContourNotch6.DelUpperClip();
                                            beamMultiContourNotch6.DelLowerClip();
                                            break;
                                        case 1:
                                            beamMultiContourNotch6.DelLowerClip();
                                            beamMultiContourNotch6.AddUpperClip(beamMultiContourNotch6.GetUpperClip());
                                            break;
                                        case 2:
                                            beamMultiContourNotch6.DelUpperClip();
                                            beamMultiContourNotch6.AddLowerClip(beamMultiContourNotch6.GetLowerClip());
                                            break;
                                        case 3:
                                            beamMultiContourNotch6.DelUpperClip();
                                            beamMultiContourNotch6.DelLowerClip();
                                            beamMultiContourNotch6.AddUpperClip(beamMultiContourNotch6.GetUpperClip());
                                            beamMultiContourNotch6.AddLowerClip(beamMultiContourNotch6.GetLowerClip());
                                            break;
                                    }
                                }
                                break;
                            }
                            // BoltThicknessId, BoltBindingId and BoltAdditionId write the same
                            // ScrewLength, BindingLength and BindingLengthAddition properties as
                            // the length-named bolt ids above.
                            case SteelModel.BuIiltInParameterIds.BoltThicknessId:
                                if (!(asObj is ScrewBoltPattern))
                                {
                                    break;
                                }
                                ScrewBoltPattern screwBoltPattern12 = asObj as ScrewBoltPattern;
                                screwBoltPattern12.ScrewLength = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltBindingId:
                                if (!(asObj is ScrewBoltPattern))
                                {
                                    break;
                                }
                                ScrewBoltPattern screwBoltPattern13 = asObj as ScrewBoltPattern;
                                screwBoltPattern13.BindingLength = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltAdditionId:
                                if (!(asObj is ScrewBoltPattern))
                                {
                                    break;
                                }
                                ScrewBoltPattern screwBoltPattern14 = asObj as ScrewBoltPattern;
                                screwBoltPattern14.BindingLengthAddition = GeometryConversion.ScaleToMM(((DoubleParameterValue)value).Value);
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltCalcInvertId:
                                if (!(asObj is ScrewBoltPattern))
                                {
                                    break;
                                }
                                // The calculated invert flag is written through the BoltPattern
                                // view. It is true only for 1.
                                ScrewBoltPattern screwBoltPattern15 = asObj as ScrewBoltPattern;
                                ((BoltPattern)screwBoltPattern15).IsInverted = ((IntegerParameterValue)value).Value == 1;
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltRemoveGapId:
                                if (!(asObj is ScrewBoltPattern))
                                {
                                    break;
                                }
                                ScrewBoltPattern screwBoltPattern16 = asObj as ScrewBoltPattern;
                                // Remove-gap follows the same rule as the ignore-gap case: 0 sets
                                // IgnoreMaxGap and any other value clears it.
                                screwBoltPattern16.IgnoreMaxGap = ((IntegerParameterValue)value).Value == 0;
                                break;
                            case SteelModel.BuIiltInParameterIds.BoltCalcPositionId:
                                if (asObj is ScrewBoltPattern)
                                {
                                    ScrewBoltPattern screwBoltPattern17 = asObj as ScrewBoltPattern;
                                    // The calculated position is cast to eAssemblyLocation, as in
                                    // the BoltPositionId case.
                                    screwBoltPattern17.AssemblyLocation = (AtomicElement.eAssemblyLocation)((IntegerParameterValue)value).Value;
                                }
                                break;
                        }
                    }
                    else
                    {
                        // An id that does not resolve only fires an assertion. The method still
                        // returns true.
                        SCAssert.Assert(false, "Asking to set property for element that does not exist");
                    }
                }
            }
            catch (Exception)
            {
            }

            // True for every non-null value, whether or not a case matched, an assignment ran, or
            // an exception was caught.
            return true;
        }

        /// <summary>
        /// Loads a full parameter filer into an existing joint and rebuilds the elements it drives.
        /// A null filer, or one with no items, returns false before any lookup. Otherwise the
        /// result is true even when the id does not resolve to a UserAutoConstructionObject, which
        /// only fires an assertion. Unlike the other entry points, no attachment check is made
        /// here.
        /// </summary>
        internal static bool SetJointPropertiesImpl(Document doc, Guid asUid, IFiler jointFiler)
        {
            if (jointFiler == null)
                return false;

            // GetItems is cast to Dictionary<string, object> to count the stored items. A count of
            // zero means there is nothing to apply.
            int count = ((System.Collections.Generic.Dictionary<string, object>)jointFiler.GetItems()).Count;

            if (count == 0)
                return false;

            var asObj = SteelModelManager.Instance.GetASObject(doc, asUid);
            UserAutoConstructionObject asUserAutoConObj = asObj as UserAutoConstructionObject;
            if (null != asUserAutoConObj)
            {
                // Load runs before UpdateDrivenConstruction, so the driven construction is rebuilt
                // from the newly loaded values. ChangeTypeOrInputForJointOrCustomJoint calls this
                // method for the in-place type change.
                asUserAutoConObj.Load(jointFiler);
                asUserAutoConObj.UpdateDrivenConstruction();
            }
            else
            {
                SCAssert.Assert(false, "Asking to set properties for connection that does not exist");
            }

            return true;
        }

        /// <summary>
        /// Toggle "Use elements Detailed Torsors" property
        /// </summary>
        /// <param name="doc">Revit document.</param>
        /// <param name="asUid">AS unique Id of the joint.</param>
        /// <param name="useDatailedTorsors">1 if to use detailed torsors, 0 otherwise.</param>
        /// <returns>true if change was successful, otherwise false</returns>
        internal static bool ChangeUseDetailedTorsorsImpl(Document doc, Guid asUid, int useDatailedTorsors)
        {
            // Only the integer 1 turns detailed torsors on. 0, or any other integer such as 2,
            // turns them off. The result is true only when the attachment exists and the id
            // resolves to a UserAutoConstructionObject.
            bool bSucceeded = false;

            SteelAttDocument dwgAttach = SteelModelManager.Instance.GetAttachments(doc);
            if (dwgAttach != null)
            {
                var asObj = SteelModelManager.Instance.GetASObject(doc, asUid);
                UserAutoConstructionObject asUserAutoConObj = asObj as UserAutoConstructionObject;
                if (null != asUserAutoConObj)
                {
                    // Change the property
                    asUserAutoConObj.UseDetailedTorsors = (useDatailedTorsors == 1);

                    // Also need to update the codecheck form
                    if (ChangesFromRvt.CodeCheckUI != null)
                    {
                        // The code-check UI receives the raw integer argument, not the bool stored
                        // on the joint.
                        ChangesFromRvt.CodeCheckUI.UpdateUIAfterUseDetailedTorsorsChanged(useDatailedTorsors);
                    }

                    bSucceeded = true;
                }
                else
                {
                    SCAssert.Assert(false, "Asking to change connection that does not exist");
                }
            }

            return bSucceeded;
        }

        /// <summary>
        /// Change the current design nodules for a joint
        /// </summary>
        /// <param name="doc">Revit document.</param>
        /// <param name="asUid">AS unique Id of the joint.</param>
        /// <param name="newModule">New module to switch to.</param>
        /// <returns>true if change was successful, otherwise false</returns>
        internal static bool ChangeJointDesignModuleJointImpl(Document doc, Guid asUid, string newModule)
        {
            // An empty module name returns false before any lookup.
            if (newModule == "")
            {
                return false;
            }

            bool bSucceeded = false;

            SteelAttDocument dwgAttach = SteelModelManager.Instance.GetAttachments(doc);
            if (dwgAttach != null)
            {
                var asObj = SteelModelManager.Instance.GetASObject(doc, asUid);
                UserAutoConstructionObject asUserAutoConObj = asObj as UserAutoConstructionObject;
                // After NSAModuleInternalName is set, the method reads the module filer saved
                // under the key NSAModuleName + NSAModuleStandard (plain concatenation). It also
                // reads the current UseDetailedTorsors flag and the short and long report file
                // names, all for the UI update below.
                if (null != asUserAutoConObj)
                {
                    // Change the property
                    asUserAutoConObj.NSAModuleInternalName = newModule;

                    // Read filer contents
                    IFiler moduleFiler = asUserAutoConObj.SaveNSAModuleFiler(asUserAutoConObj.NSAModuleName + asUserAutoConObj.NSAModuleStandard);
                        
                    // Get the UseDetailedTorsors property
                    bool bUseDetailedTorsors = asUserAutoConObj.UseDetailedTorsors;

                    // Get the report names
                    string reportFileName = asUserAutoConObj.GetLastReportFilename(false);
                    // GetLastReportFilename(true) gives the long report name, and false the short
                    // one.
                    string longReportFileName = asUserAutoConObj.GetLastReportFilename(true);

                    // Determine if design efforts are automatic based on AS filer information
                    bool bAutoEfforts = false;
                    // A null filer, or one without an "AutomaticValues" item, leaves automatic
                    // efforts off.
                    if (moduleFiler != null)
                    {
                        // Read filer contents
                        object tmpObj = moduleFiler.ReadItem("AutomaticValues");
                        if (tmpObj != null)
                        {
                            bAutoEfforts = Convert.ToBoolean(tmpObj);
                        }
                    }

                    // Automatic efforts case: module switches "Use Detailed Torsors" to false
                    if (bAutoEfforts)
                    {
                        // With automatic efforts both the local copy and the joint's stored flag
                        // are cleared, so the UI and the model agree.
                        bUseDetailedTorsors = false;
                        asUserAutoConObj.UseDetailedTorsors = false;
                    }

                    // Update corresponding UI
                    if (ChangesFromRvt.CodeCheckUI != null)
                    {
                        // Update GUI fields as appropriate
                        ChangesFromRvt.CodeCheckUI.UpdateUIAfterDesignModuleChanged(bAutoEfforts, bUseDetailedTorsors, reportFileName, longReportFileName);
                    }

                    // Success means the joint was found and updated. The UI refresh is optional
                    // and does not affect the result.
                    bSucceeded = true;
                }
                else
                {
                    SCAssert.Assert(false, "Asking to change design module for connection that does not exist");
                }
            }

            return bSucceeded;
        }

        /// <summary>
        /// Change the design efforts from AS calculations.
        /// </summary>
        /// <param name="doc">Revit document.</param>
        /// <param name="asUid">AS unique Id of the joint.</param>
        /// <param name="efforts">AS efforts array.</param>
        /// <param name="moduleNormId">Module/Nomenclature string.</param>
        /// <returns>true if change was successful, otherwise false</returns>
        internal static bool ChangeJointDesignEffortsImpl(Document doc, Guid asUid, Effort[] efforts, string moduleNormId)
        {
            // Split module/nomenclature string to get module internal name and design nomenclature
            string[] modNormName = moduleNormId.Split(new string[] { "@#@" }, StringSplitOptions.None);
            // moduleNormId must split on "@#@" into exactly two parts, nomenclature first. For
            // example "N1@#@M1" gives norm "N1" and module "M1". "M1" alone, or "A@#@B@#@C",
            // returns false before any lookup.
            if (modNormName.Length != 2)
            {
                return false;
            }
            string norm = modNormName[0];
            string modIntName = modNormName[1];

            bool bSucceeded = false;

            SteelAttDocument dwgAttach = SteelModelManager.Instance.GetAttachments(doc);
            if (dwgAttach != null)
            {
                var asObj = SteelModelManager.Instance.GetASObject(doc, asUid);
                UserAutoConstructionObject asUserAutoConObj = asObj as UserAutoConstructionObject;
                if (null != asUserAutoConObj)
                {
                    // Remove previous efforts
                    asUserAutoConObj.RemoveNSAModuleEfforts(norm, modIntName);

                    // Update new efforts
                    for (int i = 0; i < efforts.Length; i++)
                    {
                        // All previous efforts for this norm and module pair were removed first,
                        // so the array fully replaces them. An empty array leaves the pair with no
                        // efforts.
                        asUserAutoConObj.AddNSAModuleEffort(norm, modIntName, efforts[i]);
                    }

                    // Maybe to flag efforts as changed maybe set externally, forced it
                    asUserAutoConObj.markChanged(false);

                    // Update corresponding UI
                    if (ChangesFromRvt.CodeCheckUI != null)
                    {
                        // The UI is refreshed with the joint's current torsor flag, converted to 1
                        // for true and 0 for false.
                        ChangesFromRvt.CodeCheckUI.UpdateUIAfterUseDetailedTorsorsChanged((asUserAutoConObj.UseDetailedTorsors == true) ? 1 : 0);
                    }

                    bSucceeded = true;
                }
                else
                {
                    SCAssert.Assert(false, "Asking to change design efforts for connection that does not exist");
                }
            }

            return bSucceeded;
        }

        /// <summary>
        /// Open the nomenclature module UI and perform a presizing operation.
        /// </summary>
        /// <param name="doc">Revit document.</param>
        /// <param name="asUid">AS unique Id of the joint.</param>
        /// <param name="bCheck">true for check, false for presize.</param>
        /// <param name="nodesData">Node data from Revit to AS.</param>
        /// <returns>true if change was successful, otherwise false</returns>
        internal static bool CheckOrPresizeJointImpl(Document doc, Guid asUid, bool bCheck, List<NodeData> nodesData)
        {
            // Runs a code check (bCheck true) or a presize (bCheck false) on the joint and sends
            // the report to the UI. The returned value only says that the joint was found and the
            // call ran. Whether it passed reaches only CodeCheckUI.
            bool bSucceeded = false;

            SteelAttDocument dwgAttach = SteelModelManager.Instance.GetAttachments(doc);
            if (dwgAttach != null)
            {
                var asObj = SteelModelManager.Instance.GetASObject(doc, asUid);
                UserAutoConstructionObject asUserAutoConObj = asObj as UserAutoConstructionObject;
                if (null != asUserAutoConObj)
                {
                    // Set destination if we know path
                    string sWorkingPath = "";
                    // The report output path is set only when the Revit file exists on disk. An
                    // unsaved document fails File.Exists and keeps the joint's existing report
                    // path.
                    string sRevitDocPath = doc.PathName;
                    if (System.IO.File.Exists(sRevitDocPath))
                    {
                        sWorkingPath = System.IO.Path.GetDirectoryName(sRevitDocPath);
                        if (System.IO.Path.IsPathRooted(sWorkingPath) && System.IO.Directory.Exists(sWorkingPath))
                        {
                            asUserAutoConObj.SetOutputReportPath(sWorkingPath);
                        }
                    }

                    // The Revit element behind asUid is looked up. Only when it is a
                    // StructuralConnectionHandler is a MemorySMJoint built from the joint, the
                    // document and nodesData. Otherwise null goes to CheckJoint or PresizeJoint.
                    RvtExtLink revitLink1 = dwgAttach.RevitLink;
                    Autodesk.Revit.DB.ElementId item = revitLink1.GetRevitId(asUid);
                    StructuralConnectionHandler handler = doc.GetElement(item) as StructuralConnectionHandler;
                    MemorySMJoint spSMJoint = null;
                    if (null != handler)
                    {
                        spSMJoint = new MemorySMJoint(asUserAutoConObj, doc, null, nodesData);
                    }

                    // Both CheckJoint and PresizeJoint fill report and resume through out
                    // parameters. These are forwarded to the UI together with the pass flag.
                    string report;
                    string resume;
                    // Only SuccessCheck counts as passed, for both check and presize.
                    bool bPassed = (bCheck)
                        ? asUserAutoConObj.CheckJoint(spSMJoint, out report, out resume) == UserAutoConstructionObject.NodeStatus.SuccessCheck
                        : asUserAutoConObj.PresizeJoint(spSMJoint, out report, out resume) == UserAutoConstructionObject.NodeStatus.SuccessCheck;

                    // Update corresponding UI
                    if (ChangesFromRvt.CodeCheckUI != null)
                    {
                        ChangesFromRvt.CodeCheckUI.UpdateUIAfterCheckOrPresize(bPassed, report, resume);
                    }

                    // This is set even when the joint failed the check. Pass or fail is shown only
                    // through the UI.
                    bSucceeded = true;
                }
                else
                {
                    SCAssert.Assert(false, "Asking to presize connection that does not exist");
                }
            }

            return bSucceeded;
        }

        /// <summary>
        ///Change detailed connection design parameter
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="asUid">AS unique ID</param>
        /// <param name="jointDesignFiler">New set of nomenclature parameters</param>
        /// <param name="moduleNormId">Description string</param>
        internal static bool ChangeJointDesignParameterImpl(Document doc, Guid asUid, IFiler jointDesignFiler, string moduleNormId)
        {
            // An empty moduleNormId or a null filer returns false. Past this check the result is
            // always true, even without an attachment or a matching joint.
            if (moduleNormId == "" || jointDesignFiler == null)
            {
                return false;
            }

            SteelAttDocument dwgAttach = SteelModelManager.Instance.GetAttachments(doc);
            if (dwgAttach != null)
            {
                var asObj = SteelModelManager.Instance.GetASObject(doc, asUid);
                UserAutoConstructionObject asUserAutoConObj = asObj as UserAutoConstructionObject;
                if (null != asUserAutoConObj)
                {
                    // Apply values from filer
                    asUserAutoConObj.LoadNSAModuleFiler(moduleNormId, jointDesignFiler);

                    // Mark as external change to avoid re-calculation (this call will not mark code check adequate as dirty).
                    asUserAutoConObj.markChanged(false);
                }
                else
                {
                    SCAssert.Assert(false, "Asking to change design parameters for connection that does not exist");
                }
            }

            return true;
        }

        /// <summary>
        /// Type change or input change for a joint.
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="connectionId">Id of the type instance being changed</param>
        /// <param name="jointName">Joint nomenclature name</param>
        /// <param name="oldASUid">Id of the old AS connection removed</param>
        /// <param name="jointInputInformation">input data for connection</param>
        /// <param name="jointFilerFromType">AS filer from joint type</param>
        /// <param name="bTypeChanged">The type has been changed</param>
        /// <param name="bTryToOverrideFilerFromType">Should we ignore the filer read from type and read it from the old object?</param>
        /// <param name="additionalInputPoints">input points for connection (AS specific UserDefinedPoints)</param>
        /// <returns>true if operation was successful</returns>
        internal static bool JointTypeOrInputChanged(Document doc, ElementId connectionId, string jointName,
                                                     Guid oldASUid, List<Tuple<Guid, Point3d>> jointInputInformation,
                                                     IFiler jointFilerFromType, bool bTypeChanged, bool bTryToOverrideFilerFromType,
                                                     List<ConnectionInputPoint> additionalInputPoints)
        {
            // A standard joint rebuild: bJoint is true and the custom-template arguments are null.
            return ChangeTypeOrInputForJointOrCustomJoint(doc, connectionId, true, jointName, oldASUid, jointInputInformation, jointFilerFromType,
                                                          null, null, null, bTypeChanged, bTryToOverrideFilerFromType, additionalInputPoints);
        }

        /// <summary>
        /// Type change or input change for a custom joint.
        /// </summary>
        /// <param name="doc">Revit document.</param>
        /// <param name="connectionId">Id of the type instance being changed.</param>
        /// <param name="oldASUid">Id of the old AS connection removed.</param>
        /// <param name="jointInputInformation">Input data for connection.</param>
        /// <param name="rvtSCHOrigin">Revit SCH origin used on the DWD rule.</param>
        /// <param name="templateName">Custom connection template name.</param>
        /// <param name="templateDWDFullFilePath">Custom connection template DWD DLL full file path.</param>
        /// <returns>true if operation was successful</returns>
        internal static bool CustomJointTypeOrInputChanged(Document doc, ElementId connectionId, Guid oldASUid,
                                                           List<Tuple<Guid, Point3d>> jointInputInformation, Point3d rvtSCHOrigin,
                                                           string templateName, string templateDWDFullFilePath)
        {
            // A custom joint rebuild: bJoint is false, there is no type filer, both change flags
            // are false, and there are no additional input points, so the old object's parameters
            // are always saved.
            return ChangeTypeOrInputForJointOrCustomJoint(doc, connectionId, false, null, oldASUid, jointInputInformation, null, rvtSCHOrigin, templateName, templateDWDFullFilePath, false, false, null);
        }

        /// <summary>
        /// Type change or input change. This method is joint specific, but actually, code is the same for custom joint case.
        /// </summary>
        /// <param name="doc">Revit document.</param>
        /// <param name="connectionId">Id of the type instance being changed.</param>
        /// <param name="bJoint">Specify if it's a joint or custom joint.</param>
        /// <param name="jointName">Joint nomenclature name.</param>
        /// <param name="oldASUid">Id of the old AS connection removed.</param>
        /// <param name="jointInputInformation">Input data for connection.</param>
        /// <param name="jointFilerFromType">AS filer from joint type.</param>
        /// <param name="rvtSCHOrigin">Revit SCH origin used on the DWD rule.</param>
        /// <param name="templateName">Custom connection template name.</param>
        /// <param name="templateDWDFullFilePath">Custom connection template DWD DLL full file path.</param>
        /// <param name="bTypeChanged">The type has been changed.</param>
        /// <param name="bTryToOverrideFilerFromType">Should we ignore the filer read from type and read it from the old object?.</param>
        /// <param name="additionalInputPoints">input points for connection (AS specific UserDefinedPoints).</param> 
        /// <returns>true if operation was successful</returns>
        private static bool ChangeTypeOrInputForJointOrCustomJoint(Document doc, ElementId connectionId, bool bJoint,
                                                                   string jointName, Guid oldASUid, List<Tuple<Guid, Point3d>> jointInputInformation,
                                                                   IFiler jointFilerFromType, Point3d rvtSCHOrigin, string templateName, string templateDWDFullFilePath,
                                                                   bool bTypeChanged, bool bTryToOverrideFilerFromType, List<ConnectionInputPoint> additionalInputPoints)
        {
            // Replaces, or updates in place, the steel connection behind a Revit connection
            // element. A matching rule name with a changed type reloads parameters into the
            // existing joint. Otherwise the old joint's Guid is freed, a new joint is created
            // under it, history is transferred, and the old joint is deleted. The result reflects
            // only whether creation succeeded. It is false for a null document or an invalid
            // connection id.
            if (doc == null || ElementId.InvalidElementId == connectionId)
                return false;

            bool bSucceed = false;

            SteelAttDocument dwgAttach = SteelModelManager.Instance.GetAttachments(doc);
            if (dwgAttach != null)
            {
                RvtExtLink revitLink = dwgAttach.RevitLink;

                // The old connection is found first through the external handle linked to the
                // Revit connection element, not through oldASUid.
                FilerObject foOldASConnection = FilerObject.GetFilerObjectByHandle(revitLink.GetExtHandle(connectionId));

                // When requested, the old joint's own saved parameters replace the type filer, so
                // the rebuild keeps per-instance values.
                if (bTryToOverrideFilerFromType && foOldASConnection is UserAutoConstructionObject)
                {
                    UserAutoConstructionObject oldASUserConn = foOldASConnection as UserAutoConstructionObject;
                    jointFilerFromType = oldASUserConn.Save();
                }

                var bCanUseNsaIfNameIsTheSame = false;
                // The in-place path needs all of these: a standard joint whose type changed, a
                // non-empty filer, and an old UserAutoConstructionObject whose NewRuleTypeRunName
                // equals jointName after ToLower on both. Names that differ only in letter case
                // therefore match.
                if (bTypeChanged && jointFilerFromType != null && jointFilerFromType.Length() > 0 && bJoint && foOldASConnection is UserAutoConstructionObject)
                {
                    UserAutoConstructionObject oldASUserConn = foOldASConnection as UserAutoConstructionObject;
                    if (oldASUserConn.NewRuleTypeRunName.ToLower() == jointName.ToLower())
                        bCanUseNsaIfNameIsTheSame = true;
                }
                if (bCanUseNsaIfNameIsTheSame)
                {
                    // The filer is loaded into the existing joint found by oldASUid and its driven
                    // elements are rebuilt. No new object is created and nothing is deleted.
                    SetJointPropertiesImpl(doc, oldASUid, jointFilerFromType);
                }
                else
                {
                    // aggregatedFiler holds the new joint's parameters. It starts from the old
                    // object's saved state when the type is unchanged and is replaced later by a
                    // non-empty type filer.
                    IFiler aggregatedFiler = null;
                    string oldObjHan = "";
                    Guid oldCeUid = oldASUid;
                    // If the handle lookup found nothing, the object stored under oldASUid is
                    // tried as a fallback.
                    if (null == foOldASConnection && SteelModelManager.Instance.ObjectExists(doc, oldASUid))
                    {
                        foOldASConnection = SteelModelManager.Instance.GetASObject(doc, oldASUid);
                    }

                    // These collections hold the old joint's user-defined input points and map
                    // each temporary Guid to the point's original Guid. They let ids be restored
                    // if the history transfer fails.
                    List<UserDefinedPoint> origAdditionalInputPoints = new List<UserDefinedPoint>();
                    Dictionary<Guid, Guid> origAdditionalInputGuids = new Dictionary<Guid, Guid>();

                    if (null != foOldASConnection)
                    {
                        // oldCeUid becomes the old object's actual Guid. The new joint is created
                        // under this Guid.
                        oldCeUid = foOldASConnection.GetUniqueId();
                        AutoConstructionObject oldConn = foOldASConnection as AutoConstructionObject;
                        if (null != oldConn)
                        {
                            oldObjHan = oldConn.Handle;
                            UserAutoConstructionObject oldASUserConn = oldConn as UserAutoConstructionObject;
                            if (oldASUserConn != null)
                            {
                                // With an unchanged type the old joint's current parameters seed
                                // the new one.
                                if(!bTypeChanged)
                                    aggregatedFiler = oldASUserConn.Save();

                                foreach (var input in oldASUserConn.InputObjects)
                                {
                                    var inputUserDefinedPoint = input as UserDefinedPoint;
                                    if (inputUserDefinedPoint != null)
                                    {
                                        origAdditionalInputPoints.Add(inputUserDefinedPoint);

                                        // Each point's original Guid is stored under a fresh
                                        // temporary Guid, then the point takes the temporary Guid.
                                        // This frees the original id for the replacement joint's
                                        // points, which CreateJoint names from
                                        // additionalInputPoints.
                                        Guid tempGuid = System.Guid.NewGuid();

                                        // Keep old Guid to be used for transfer to new joint instance
                                        origAdditionalInputGuids.Add(tempGuid, inputUserDefinedPoint.GetUniqueId());

                                        // Set dummy Guid to free up old Guid for being used by new instance
                                        inputUserDefinedPoint.SetUniqueId(tempGuid);
                                    }
                                }
                            }

                            // The old connection gets a fresh Guid so its former Guid, oldCeUid,
                            // can go to the new joint. CreateJoint and CreateCustomJoint refuse a
                            // Guid that already has an external handle.
                            Guid newCeUid = System.Guid.NewGuid();
                            oldConn.SetUniqueId(newCeUid);
                        }
                        else
                        {
                            // An object under this id that is not a connection aborts the rebuild.
                            // The method returns false before anything is created or deleted.
                            foOldASConnection = null;
                            SCAssert.Assert(false, "We are trying to replace a connection but the old object is not a connection");
                            return false;
                        }
                    }
                    // With no old object and an empty oldASUid, a new random Guid is used for the
                    // joint.
                    if (Guid.Empty == oldCeUid)
                        oldCeUid = Guid.NewGuid();

                    // A non-empty type filer takes precedence over the old object's saved
                    // parameters. An empty type filer leaves aggregatedFiler as it is, possibly
                    // null.
                    if (null != jointFilerFromType && jointFilerFromType.Length() > 0)
                        aggregatedFiler = jointFilerFromType;

                    string sNewJointEntityHandle = null;
                    if(bJoint)
                    {
                        // bSucceed comes only from creation. The history transfer below does not
                        // change it.
                        bSucceed = CreateJoint(doc, oldCeUid, connectionId, jointName, aggregatedFiler, jointInputInformation, additionalInputPoints);
                    }
                    else
                    {
                        bSucceed = CreateCustomJoint(doc, oldCeUid, connectionId, jointInputInformation, rvtSCHOrigin, templateName, templateDWDFullFilePath);
                    }
                    // The new joint's handle is read back through oldCeUid, which it carries if
                    // creation succeeded. If creation failed this handle is empty, and
                    // TransferItem then returns false.
                    sNewJointEntityHandle = revitLink.GetExtHandle(oldCeUid);

                    if (null != foOldASConnection)
                    {
                        AutoConstructionObject oldConn = foOldASConnection as AutoConstructionObject;
                        if (null != oldConn)
                        {
                            // Transfer history to the new joint
                            bool bTransfer = TransferItem(dwgAttach, oldCeUid, oldObjHan, sNewJointEntityHandle);

                            // On a successful transfer the new joint is opened by its handle.
                            // TransferHistory copies subelement data, then the input-point
                            // histories are moved pair by pair.
                            if (bTransfer)
                            {
                                UserAutoConstructionObject newConn = FilerObject.GetFilerObjectByHandle(sNewJointEntityHandle) as UserAutoConstructionObject;

                                TransferHistory(dwgAttach, oldConn, newConn);

                                // Transfer history for additional UserDefinedPoints
                                bTransfer = TransferAdditionalUserDefinedPoints(dwgAttach, newConn, origAdditionalInputPoints);
                            }
                            else
                            {
                                // Set saved UniqueID back to oldConn if we could not transfer items
                                oldConn.SetUniqueId(oldCeUid);
                            }

                            // Set original UniqueId to additional UserDefinedPoints (if any left) if we could not transfer history
                            if (!bTransfer && origAdditionalInputPoints.Count() > 0)
                            {
                                // Restoration runs when either the connection transfer or the
                                // input-point transfer failed. Each point is found in the map by
                                // its temporary Guid, and an unknown Guid fires an assertion.
                                foreach (var origPoint in origAdditionalInputPoints)
                                {
                                    Guid origGuid;
                                    if (origAdditionalInputGuids.TryGetValue(origPoint.GetUniqueId(), out origGuid))
                                    {
                                        origPoint.SetUniqueId(origGuid);
                                    }
                                    else
                                    {
                                        SCAssert.Assert(false, "Failed to restore UserDefinedPoint id");
                                    }
                                }
                            }
                        }
                        else
                        {
                            SCAssert.Assert(false, "Incorrect old joint type");
                        }
                        // The old object is deleted whenever one was found, whether or not
                        // creation or transfer succeeded.
                        foOldASConnection.DelFromDb();                        
                    }
                }
            }

            return bSucceed;
        }

        /// <summary>
        /// Create AS custom joint instance from Revit custom joint inputs.
        /// </summary>
        /// <param name="doc">Revit document.</param>
        /// <param name="asUid">Id of the new custom joint AS connection to be created.</param>
        /// <param name="jointInputInformation">Input data for joint.</param>
        /// <param name="rvtSCHOrigin">Revit SCH origin used on the DWD rule.</param>
        /// <param name="templateName">Custom connection template name.</param>
        /// <param name="templateDWDFullFilePath">Custom connection template DWD DLL full file path.</param>
        /// <returns>The success of the operation</returns>
        internal static bool CreateCustomJoint(Document doc, Guid asUid, ElementId handlerId,
                                               List<Tuple<Guid, Point3d>> jointInputInformation, Point3d rvtSCHOrigin,
                                               string templateName, string templateDWDFullFilePath)
        {
            // Creates a custom connection template instance under asUid through
            // CustomConnectionUtils. It returns false without an attachment or link, or when asUid
            // already has an external handle.
            bool bSucceed = false;
            SteelAttDocument dwgAttach = SteelModelManager.Instance.GetAttachments(doc);
            if (dwgAttach != null)
            {
                RvtExtLink revitLink = dwgAttach.RevitLink;

                if (revitLink != null)
                {
                    // Since this is a new connect, we need to ensure that no other connection has this ID
                    string sExisting = revitLink.GetExtHandle(asUid);
                    // Creation needs asUid to have no external handle yet. Otherwise an existing
                    // object keeps its id and the result stays false.
                    if (string.IsNullOrEmpty(sExisting))
                    {
                        // This assertion checks that the Revit handler is not already linked to
                        // another steel object. It does not stop creation.
                        SCAssert.Assert(string.IsNullOrEmpty(revitLink.GetExtHandle(handlerId)), "Another detailed connection exists with the same ID");

                        // There is no object there - so create it
                        bSucceed = CustomConnectionUtils.CreateASUserConnTemplateInstanceFromRvtSCH(doc, handlerId, dwgAttach, asUid, jointInputInformation, rvtSCHOrigin, templateName, templateDWDFullFilePath);
                    }
                }
            }

            return bSucceed;
        }

        /// <summary>
        /// Create AS joint instance from Revit joint inputs.
        /// </summary>
        /// <param name="doc">Revit document.</param>
        /// <param name="asUid">Id of the new joint AS connection to be created.</param>
        /// <param name="jointName">Joint nomenclature name to be created.</param>
        /// <param name="jointInputInformation">Input data for joint.</param>
        /// <param name="jointParams">AS filer to be loaded into new connection.</param>
        /// <param name="additionalInputPoints">input points for connection (AS specific UserDefinedPoints)</param>
        /// <returns>The success of the operation</returns>
        internal static bool CreateJoint(Document doc, Guid asUid, ElementId handlerId, string jointName,
                                         IFiler jointParams, List<Tuple<Guid, Point3d>> jointInputInformation,
                                         List<ConnectionInputPoint> additionalInputPoints)
        {
            // Creates a standard joint named jointName under asUid from Revit input Guids. It
            // rolls the new joint back if warnings appear or inputs are lost. The result is true
            // only when every input resolved and no rollback was needed. An asUid that already has
            // an external handle returns false without creating anything.
            bool bSucceed = false;

            SteelAttDocument dwgAttach = SteelModelManager.Instance.GetAttachments(doc);
            if (dwgAttach != null)
            {
                RvtExtLink revitLink = dwgAttach.RevitLink;

                if (revitLink != null)
                {
                    // Since this is a new connect, we need to ensure that no other connection has this ID
                    string sExisting = revitLink.GetExtHandle(asUid);
                    if (string.IsNullOrEmpty(sExisting))
                    {
                        bool bSucceedInCreation = true;
                        List<Tuple<FilerObject, Point3d>> newJointInputInformation = new List<Tuple<FilerObject, Point3d>>();
                        // Each input Guid is resolved through its external handle. A missing one
                        // marks failure, but the loop continues, so the list holds only the inputs
                        // that were found.
                        foreach (Tuple<Guid, Point3d> jointInput in jointInputInformation)
                        {
                            FilerObject fo = FilerObject.GetFilerObjectByHandle(revitLink.GetExtHandle(jointInput.Item1));
                            if (fo != null)
                            {
                                newJointInputInformation.Add(Tuple.Create(fo, jointInput.Item2));
                            }
                            else
                            {
                                bSucceedInCreation = false;
                            }
                        }

                        // Warnings for the handler are cleared and flushed before creation. The
                        // async warning count checked after construction therefore concerns this
                        // attempt.
                        RvtExtWarnings.ClearWarnings(doc, handlerId);
                        RvtExtWarnings.FlushWarnings(doc, handlerId);

                        bool bRollback = false;
                        if (!bSucceedInCreation)
                        {
                            RvtExtWarnings.PostWarning(doc, handlerId, RvtExtWarnings.ConnectionFailedWarning);
                        }
                        else
                        {
                            // Create connections

                            // Convert additional input points to AS
                            List<Autodesk.AdvanceSteel.Geometry.Point3d> newJointAdditionalInputPoints = null;
                            if (additionalInputPoints != null)
                            {
                                // Each Revit input point is converted to a steel Point3d and
                                // scaled to millimetres.
                                newJointAdditionalInputPoints = additionalInputPoints.Select(x => GeometryConversion.ScaleToMM(GeometryConversion.ToPoint(x.Point))).ToList();
                            }

                            // The joint is constructed with asUid, so a later GetExtHandle(asUid)
                            // in ChangeTypeOrInputForJointOrCustomJoint finds it.
                            UserAutoConstructionObject newConn = new UserAutoConstructionObject(jointName, newJointInputInformation, jointParams, asUid, newJointAdditionalInputPoints);

                            // Now check warnings - mark if we have one
                            if (RvtExtWarnings.CountOfAsyncWarnings(doc, handlerId, asUid) > 0)
                            {
                                // Any asynchronous warning raised for this joint during
                                // construction marks it for deletion.
                                bRollback = true;
                            }

                            // Check that all input objects actually exist
                            List<FilerObject> filerList = new List<FilerObject>();
                            List<Autodesk.AdvanceSteel.Modelling.UserDefinedPoint> outputAdditionalInputPoints = new List<Autodesk.AdvanceSteel.Modelling.UserDefinedPoint>();
                            // The new joint's inputs are split into user-defined points and real
                            // input objects. Only the real ones count toward the input check.
                            foreach (FilerObject inputObj in newConn.InputObjects)
                            {
                                if (inputObj is UserDefinedPoint)
                                {
                                    outputAdditionalInputPoints.Add(inputObj as UserDefinedPoint);
                                }
                                else
                                {
                                    filerList.Add(inputObj);
                                }
                            }

                            // Save UniqueIds for User Defined Points
                            if (outputAdditionalInputPoints.Count() > 0)
                            {
                                // Created points are matched to additionalInputPoints by position:
                                // the i-th created point takes the Id of the i-th requested point.
                                // If the counts differ, the assertion fires and no ids are set.
                                SCAssert.Assert(outputAdditionalInputPoints.Count() == additionalInputPoints.Count(), "Created user defined points don't match the input !");
                                if (outputAdditionalInputPoints.Count() == additionalInputPoints.Count())
                                {
                                    for (int i = 0; i < additionalInputPoints.Count(); i++)
                                    {
                                        UserDefinedPoint udp = outputAdditionalInputPoints[i];
                                        udp.SetUniqueId(additionalInputPoints[i].Id);
                                    }
                                }
                            }
                            // Fewer real inputs than requested Guids means some were dropped. For
                            // example, 3 requested and 2 accepted causes a rollback with
                            // InvalidNoInputObjects.
                            if (filerList.Count() < jointInputInformation.Count)
                            {
                                bRollback = true;
                                RvtExtWarnings.PostWarning(doc, handlerId, RvtExtWarnings.InvalidNoInputObjects);
                            }

                            // Delete if anything is not ok
                            if (bRollback)
                                newConn.DelFromDb();
                        }
                        // Failed resolution and rollback both make the result false. A rolled-back
                        // joint has already been deleted.
                        bSucceed = (bSucceedInCreation && !bRollback);
                    }
                }
            }

            return bSucceed;
        }

        /// <summary>
        /// Transfer an item
        /// </summary>
        /// <param name="dwgAttach">Drawing Attachment</param>
        /// <param name="oldHandle">Source AS Object Handle</param>
        /// <param name="newHandle">Target AS Object Handle</param>
        private static bool TransferItem(SteelAttDocument dwgAttach, Guid uid, string oldHandle, string newHandle)
        {
            // Moves change history from oldHandle to newHandle under uid. newHandle must be
            // non-blank and different from oldHandle, so identical handles return false. The old
            // element then gets a random Guid, and the model's change registry records the
            // transfer. The result is true only when that registry exists. The Guid change happens
            // even when it does not.
            bool bSucceeded = false;

            if (!string.IsNullOrWhiteSpace(newHandle) && (newHandle.CompareTo(oldHandle) != 0))
            {
                Guid ignore = Guid.NewGuid();
                ConstructionElement ce = FilerObject.GetFilerObjectByHandle(oldHandle) as ConstructionElement;
                if (ce != null)
                {
                    // Set new connection GUID to ignore so we can do a simple mapping within changes history
                    ce.SetUniqueId(ignore);

                    // The change registry is looked up by the attachment's external model id.
                    // ItemTransferred assigns the history kept under oldHandle to newHandle for
                    // uid.
                    SteelModelChanges changes = SteelDwgServices.Instance.Changes.GetChanges(dwgAttach.ExtModelId);

                    if (changes != null)
                    {
                        changes.ItemTransferred(oldHandle, newHandle, uid);
                        bSucceeded = true;
                    }
                }
            }

            return bSucceeded;
        }

        /// <summary>
        /// Transfer information about additional USer Defined Points
        /// </summary>
        /// <param name="dwgAttach">Drawing Attachment</param>
        /// <param name="newConn">new connection instance</param>
        /// <param name="origAdditionalInputPoints">List of additional user input points for orininal joint</param>
        private static bool TransferAdditionalUserDefinedPoints(SteelAttDocument dwgAttach, UserAutoConstructionObject newConn,
                                                                List<UserDefinedPoint> origAdditionalInputPoints)
        {
            // Moves the history of each old user-defined input point to the matching new one. An
            // empty original list, or a null attachment or connection, returns false at once.
            bool bSucceeded = false;
            if (dwgAttach == null || newConn == null || origAdditionalInputPoints.Count() == 0)
            {
                return bSucceeded;
            }

            // Get UserDefinedPoints from new connection
            List<UserDefinedPoint> newAdditionalInputPoints = new List<UserDefinedPoint>();
            // The new joint's user-defined points are gathered in InputObjects order. They are
            // paired by position with the old points, gathered the same way.
            foreach (FilerObject input in newConn.InputObjects)
            {
                UserDefinedPoint inputUserDefinedPoint = input as UserDefinedPoint;
                if (inputUserDefinedPoint != null)
                {
                    newAdditionalInputPoints.Add(inputUserDefinedPoint);
                }
            }

            // Transfer history if counts match
            if (origAdditionalInputPoints.Count() == newAdditionalInputPoints.Count())
            {
                // A count mismatch leaves the result false, and the caller then restores the old
                // points' Guids.
                bSucceeded = true;

                // Pairs are processed by index, and the loop stops at the first failed
                // TransferItem. Transfers already made for earlier pairs stay in place.
                for (int i = 0; bSucceeded && i < newAdditionalInputPoints.Count(); i++)
                {
                    string oldHandle = origAdditionalInputPoints[i].Handle;
                    string newHandle = newAdditionalInputPoints[i].Handle;
                    bSucceeded &= TransferItem(dwgAttach, newAdditionalInputPoints[i].GetUniqueId(), oldHandle, newHandle);
                }
            }

            return bSucceeded;
        }

        /// <summary>
        /// Transfer history from old element to new one.
        /// </summary>
        /// <param name="oldConn">Old connection element.</param>
        /// <param name="newConn">New connection element.</param>
        private static void TransferHistory(SteelAttDocument dwgAttach, AutoConstructionObject oldConn, AutoConstructionObject newConn)
        {
            // Serialize and save any data from subelement evolution to new connection using old connection info.
            System.Collections.Generic.IDictionary<Guid, SubelementsInfo.SubelementInfo> subelementsInfos =
                AsyncRvtDataSerializer.LoadSubelementsData(oldConn);

            // Subelement data from the old connection is loaded and saved onto the new one. When
            // the old connection has none, null is returned and nothing is written.
            if (subelementsInfos != null)
            {
                AsyncRvtDataSerializer.SaveSubelementsData(newConn, subelementsInfos);
            }
        }
    }
}
