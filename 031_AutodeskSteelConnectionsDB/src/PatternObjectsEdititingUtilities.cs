using Autodesk.AdvanceSteel.Arrangement;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.DocumentManagement;
using Document = Autodesk.Revit.DB.Document;
using Connector = Autodesk.AdvanceSteel.Modelling.Connector;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AdvanceSteel.Profiles;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.SteelConnections.ASRvtGeomConversions;
using Autodesk.SteelConnections.ASRvtModeler;
using Autodesk.AdvanceSteel.Connection;
using Autodesk.AdvanceSteel.Contours;
using Autodesk.AdvanceSteel.ConstructionTypes;

namespace Autodesk.SteelConnectionsDB
{
    class PatternObjectsEdititingUtilities
    {
        #region fields, constants


        private const double DOUBLE_EPS = 0.000000001;

        #endregion

        #region bolt pattern

        /// <summary>
        /// Modifixaion of the Steel Elements connected to a screw bolt structural connection
        /// </summary>
        /// <param name="curves"></param>
        /// <param name="parentGuids"></param>
        internal static void ModifyBoltPattern(Document doc, CurveArray curves, Guid extObjectGuid, HashSet<Guid> parentGuids, XYZ normal)
        {
            FilerObject extObj = null;
            SteelAttDocument attDocument = SteelModelManager.Instance.GetAttachments(doc);
            if (attDocument == null) return;

            ElementId extObjId = attDocument.RevitLink.GetRevitId(extObjectGuid);
            Element extObjElem = doc.GetElement(extObjId);

            if (extObjectGuid != Guid.Empty)
            {
                extObj = SteelModelManager.Instance.GetASObject(doc, extObjectGuid);
            }
            SCAssert.Assert(extObj != null, "Null FilerObject when modifying external object.");

            Polyline3d polyline = curves.ToPolyline(true);
            Point3d[] vertices = polyline.Vertices;

            ScrewBoltPattern sbpExtObj = extObj as ScrewBoltPattern;
            if (vertices.Length == 1)
            {
                // modificaiton of CircleScrewBoltPattern
                if(extObj is CircleScrewBoltPattern)
                {
                    CircleScrewBoltPattern circleScrewBoltPattern = extObj as CircleScrewBoltPattern;

                    // A circle pattern keeps its type and count. Only the radius and the origin
                    // follow the new circle.
                    circleScrewBoltPattern.Radius = polyline.VertexInformation[0].Radius;

                    circleScrewBoltPattern.SetCS(GetNewCSWithOriginInTheSamePlane(circleScrewBoltPattern.CS, polyline.VertexInformation[0].Center));
                }
                // modification of FinitRectScrewBoltPattern or InfinitRectScrewBoltPattern or InfinitMidScrewBoltPattern (CountableScrewBoltPattern children)
                else if(extObj is CountableScrewBoltPattern)
                {
                    CountableScrewBoltPattern countableScrewBoltPattern = extObj as CountableScrewBoltPattern;

                    // The bolt is replaced by a new one
                    HashSet<Guid> connectedSteelElements = new HashSet<Guid>(HelperMethods.GetConnectedObjects(attDocument.RevitLink, countableScrewBoltPattern));
                    // The element's link to the old pattern is removed first, so that
                    // CreateBoltPattern can attach the new unique id to the same element.
                    if (extObjElem != null) SteelElementProperties.RemoveFromElement(extObjElem);
                    // A countable pattern cannot become a circle in place, so a new circle pattern
                    // is built and the old one is replaced.
                    ScrewBoltPattern newBolt = CreateBoltPattern(doc, curves, extObjElem, connectedSteelElements, normal);

                    // The replacement copies standard, grade, diameter and the other bolt settings
                    // from the old pattern. This overrides the defaults that CreateBoltPattern
                    // applies.
                    TransferBoltProperties(countableScrewBoltPattern, newBolt);
                    UserDefinedConnectionInstance userConn = countableScrewBoltPattern.DrivingPassiveConstructionObject as UserDefinedConnectionInstance;

                    if (userConn != null)
                    {
                        // DeleteRuleOnDeleteDriven is held false while the old pattern is swapped
                        // out, so that removing the driven object does not also delete the
                        // connection rule. The previous value comes back when this block ends.
                        using (new ScopedReset<bool>(() => userConn.DeleteRuleOnDeleteDriven, value => userConn.DeleteRuleOnDeleteDriven = value, false))
                        {
                            // The order matters: exclude the old object, move its guid onto the
                            // new bolt, include the new bolt, then delete the old one. Deleting
                            // earlier would drop the bolt from the connection.
                            userConn.ExcludeObjectsFromConnection([extObj.GetObjectId()]);
                            SteelModelCallback.TransferGuid(attDocument, countableScrewBoltPattern, newBolt);
                            userConn.IncludeObjectsInConnection([newBolt.GetObjectId()]);
                            extObj.DelFromDb();
                        }
                    }
                    else
                    {
                        extObj.DelFromDb();
                    }
                }
                else
                {
                    SCAssert.Assert(false, "What other type is there?");
                }
            }
            else if (vertices.Length == 4)
            {
                // modification of CountableScrewBoltPattern
                if (extObj is CountableScrewBoltPattern)
                {
                    CountableScrewBoltPattern countableScrewBoltPattern = extObj as CountableScrewBoltPattern;

                    // Using the patterns directly will not provide correct results. So we will get the new dimensions and then, depending on the type, assign the required properties
                    if (countableScrewBoltPattern.Nx > 1 && countableScrewBoltPattern.Ny > 1)
                    {
                        double newLength = 0;
                        double newHeight = 0;
                        Vector3d newXAxisDir = null;

                        GetNewSizesForPattern(countableScrewBoltPattern.CS, vertices, out newLength, out newHeight, out newXAxisDir);

                        // Finit and Infinit
                        double oldWx = 0;
                        double oldWy = 0;

                        if (countableScrewBoltPattern is FinitRectScrewBoltPattern)
                        {
                            FinitRectScrewBoltPattern finitRectPattern = countableScrewBoltPattern as FinitRectScrewBoltPattern;
                            oldWx = finitRectPattern.Wx;
                            oldWy = finitRectPattern.Wy;
                            // For a finite pattern, length and height are set directly and the
                            // spacing is left to the pattern. The origin moves to the rectangle
                            // centre.
                            finitRectPattern.Length = newLength;
                            finitRectPattern.Height = newHeight;
                            countableScrewBoltPattern.SetCS(GetNewCSWithOriginInTheSamePlane(countableScrewBoltPattern.CS, GetCenterOfCircleOrRectanglePolyline(polyline), newXAxisDir));
                        }
                        else if (countableScrewBoltPattern is InfinitRectScrewBoltPattern)
                        {
                            InfinitRectScrewBoltPattern infinitRectPattern = countableScrewBoltPattern as InfinitRectScrewBoltPattern;
                            oldWx = infinitRectPattern.Wx;
                            oldWy = infinitRectPattern.Wy;
                            Point3d origin;
                            Vector3d xAxis;
                            Vector3d yAxis;
                            Vector3d zAxis;
                            countableScrewBoltPattern.CS.GetCoordSystem(out origin, out xAxis, out yAxis, out zAxis);
                            List<Point3d> diagonalPts = new List<Point3d>(vertices);
                            // Comparer for the closest point to the xAxis+yAxis direction
                            diagonalPts.Sort(new SortPointsByDir(xAxis + yAxis));
                            // since we do not have a seperate control from the revit api (e.g. Length and Height for the FinitRectScrewBoltPattern)
                            // we calculate the spacings for this InfinitRectScrewBoltPattern by using the length and height of the contour (rectangle) generated by the centers from revit
                            // dist = (length - 2 * endDist) / (n - 1)
                            countableScrewBoltPattern.Dx = (newLength - 2 * oldWx) / (countableScrewBoltPattern.Nx - 1);
                            // Spacing from the new contour: dist = (length - 2 * edge distance) /
                            // (count - 1). For example, a 300 contour with edge distance 40 and 3
                            // bolts gives (300 - 80) / 2 = 110. Nx and Ny are above 1 here, so the
                            // divisor is never zero.
                            countableScrewBoltPattern.Dy = (newHeight - 2 * oldWy) / (countableScrewBoltPattern.Ny - 1);
                            // The infinite pattern takes its origin at the contour corner that
                            // sorts first along xAxis + yAxis, not at the contour centre. The
                            // corner is then projected into the old pattern plane.
                            countableScrewBoltPattern.SetCS(GetNewCSWithOriginInTheSamePlane(countableScrewBoltPattern.CS, diagonalPts.FirstOrDefault(), newXAxisDir));
                        }
                        else if (countableScrewBoltPattern is InfinitMidScrewBoltPattern)
                        {
                            // Today it was not able to create this bolt through the Steel Connections. Not sure if the InfinitMidScrewBoltPattern forms a nice pattern, so the below code might be incorrect.
                            // But we have the code to handle this case, just in case (we can do a comparison by a pt closest to the diagonal for he mid pattern and work with the pt instead of the normal origin)

                            // dist = (length - 2 * endDist) / (n - 1)
                            countableScrewBoltPattern.Dx = (newLength - 2 * oldWx) / (countableScrewBoltPattern.Nx - 1);
                            // oldWx and oldWy are still 0 in this branch, so the whole contour
                            // length is split over Nx - 1 gaps. For example, a contour length of
                            // 300 with Nx = 4 gives a spacing of 100.
                            countableScrewBoltPattern.Dy = (newHeight - 2 * oldWy) / (countableScrewBoltPattern.Ny - 1);
                            countableScrewBoltPattern.SetCS(GetNewCSWithOriginInTheSamePlane(countableScrewBoltPattern.CS, GetCenterOfCircleOrRectanglePolyline(polyline), newXAxisDir));
                        }
                    }
                }
                else if (extObj is CircleScrewBoltPattern)
                {
                    CircleScrewBoltPattern circleScrewBoltPattern = extObj as CircleScrewBoltPattern;
                    // The bolt is replaced by a new one
                    HashSet<Guid> connectedSteelElements = new HashSet<Guid>(HelperMethods.GetConnectedObjects(attDocument.RevitLink, circleScrewBoltPattern));
                    if (extObjElem != null) SteelElementProperties.RemoveFromElement(extObjElem);
                    ScrewBoltPattern newBolt = CreateBoltPattern(doc, curves, extObjElem, connectedSteelElements, normal);

                    TransferBoltProperties(circleScrewBoltPattern, newBolt);
                    UserDefinedConnectionInstance userConn = circleScrewBoltPattern.DrivingPassiveConstructionObject as UserDefinedConnectionInstance;

                    if (userConn != null)
                    {
                        using (new ScopedReset<bool>(() => userConn.DeleteRuleOnDeleteDriven, value => userConn.DeleteRuleOnDeleteDriven = value, false))
                        {
                            userConn.ExcludeObjectsFromConnection([extObj.GetObjectId()]);
                            SteelModelCallback.TransferGuid(attDocument, circleScrewBoltPattern, newBolt);
                            userConn.IncludeObjectsInConnection([newBolt.GetObjectId()]);
                            extObj.DelFromDb();
                        }
                    }
                    else
                    {
                        extObj.DelFromDb();
                    }
                }
                else
                {
                    SCAssert.Assert(false, "What other type is there?");
                }
            }
            else
            {
                SCAssert.Assert(false, "What other type is there?");
            }

            // make sure we rewrite the SteelData values in the Revit Element.
            if (extObjElem != null)
            {
                SteelElementProperties steelProp = SteelElementProperties.GetSteelElementProperties(extObjElem);
                if (steelProp != null)
                {
                    steelProp.SetChanged(SteelElementRegenChangeType.DA_Update);
                    steelProp.SetChanged(SteelElementRegenChangeType.SteelElement);
                }
            }
        }

        /// <summary>
        /// Calculate the box center for a Polyline3d pertern with 1 or 4 vertices
        /// </summary>
        /// <param name="polyline"></param>
        /// <returns></returns>
        internal static Point3d GetCenterOfCircleOrRectanglePolyline(Polyline3d polyline)
        {
            Point3d center = new Point3d();

            Point3d[] vertices = polyline.Vertices;
            if (vertices.Length == 1) // The polyline is circle in this case
            {
                // With a single vertex, the closed polyline is one arc, and its centre is the
                // circle centre.
                center = polyline.VertexInformation[0].Center;
            }
            else if (vertices.Length == 4) // The polyline is a rectangle
            {
                // The centre is the midpoint of the 0–2 diagonal. This assumes the vertices run in
                // order around the rectangle.
                Vector3d v01 = vertices[0].Subtract(vertices[2]);
                Point3d center01 = new Point3d(vertices[2]);
                center = center01.Add(v01 * 0.5);
            }
            return center;
        }

        /// <summary>
        /// Calculate the size of the new polyline that defines a countable pattern
        /// </summary>
        /// <param name="patternCS"></param>
        /// <param name="vertices"></param>
        /// <param name="newLength"></param>
        /// <param name="newWidth"></param>
        /// <param name="newXAxis"></param>
        internal static void GetNewSizesForPattern(Matrix3d patternCS, Point3d[] vertices, out double newLength, out double newWidth, out Vector3d newXAxis)
        {
            // Adjacent sides of the rectangle run from vertex 0 to vertex 1 and from vertex 0 to
            // vertex 3.
            Vector3d v01 = vertices[0].Subtract(vertices[1]);
            Vector3d v03 = vertices[0].Subtract(vertices[3]);

            newLength = 0;
            newWidth = 0;

            Point3d origin;
            Vector3d xAxis;
            Vector3d yAxis;
            Vector3d zAxis;
            patternCS.GetCoordSystem(out origin, out xAxis, out yAxis, out zAxis);

            // The side that makes the larger angle to the old x axis becomes the new x direction
            // and the length. As written, this picks the side closer to the old y axis.
            if(v01.GetAngleTo(xAxis) > v01.GetAngleTo(yAxis))
            {
                newLength = v01.GetLength();
                newWidth = v03.GetLength();
                newXAxis = v01;
            }
            else
            {
                newLength = v03.GetLength();
                newWidth = v01.GetLength();
                newXAxis = v03;
            }
        }

        /// <summary>
        /// Using an old coordinate system for extObj checks if the new origin is within the plane defined by the old coordinate system. If yes - save the axes of the old CS and set a new origin
        /// This method does not watch for the planes of the CS. This should be checked if need arises (cross check RAGC classes such as CircleArranger and FinitRectArrangers -
        /// they contain corresponding methods handling the planar nature of the CS)
        /// </summary>
        /// <param name="cs">old CS</param>
        /// <param name="newOrigin">new desired origin</param>
        internal static Matrix3d GetNewCSWithOriginInTheSamePlane(Matrix3d cs, Point3d newOrigin, Vector3d newXAxis = null)
        {
            Point3d origin;
            Vector3d xAxis;
            Vector3d yAxis;
            Vector3d zAxis;
            cs.GetCoordSystem(out origin, out xAxis, out yAxis, out zAxis);
            // The new origin is projected onto the old pattern plane, so the plane and normal stay
            // unchanged and only the in-plane position moves.
            Autodesk.AdvanceSteel.Geometry.Plane plane = new Autodesk.AdvanceSteel.Geometry.Plane(origin, zAxis);
            Point3d newCorrectOrigin = newOrigin.OrthoProject(plane);
            Matrix3d outputCS = new Matrix3d();
            // When a new x axis is given, y is rebuilt as z × x so the system stays right-handed
            // and orthonormal. The z axis is always kept.
            if(newXAxis != null)
            {
                xAxis = newXAxis.Normalize();
                yAxis = zAxis.CrossProduct(xAxis).Normalize();
            }
            
            outputCS.SetCoordSystem(newCorrectOrigin, xAxis, yAxis, zAxis);
            return outputCS;
        }

        /// <summary>
        /// Copy the properties required to create a Screw Bolt pattern
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        internal static void TransferBoltProperties(ScrewBoltPattern from, ScrewBoltPattern to)
        {
            if (from != null && to != null)
            {
                to.Standard = from.Standard;
                to.Grade = from.Grade;
                to.BoltAssembly = from.BoltAssembly;
                to.ScrewDiameter = from.ScrewDiameter;
                to.BindingLength = from.BindingLength;
                to.BindingLengthAddition = from.BindingLengthAddition;
                to.IsInverted = from.IsInverted;
                to.AssemblyLocation = from.AssemblyLocation;
                to.Coating = from.Coating;
                to.Material = from.Material;
                to.IgnoreMaxGap = from.IgnoreMaxGap;
                to.HoleTolerance = from.HoleTolerance;
            }
        }

        /// <summary>
        /// This method creates a new screw bolt pattern for structural steel connections.
        /// Creates by default Mu2S bolts, standard 14399-4.
        /// </summary>
        /// <param name="curves"> Used to define pattern size based on curves representing around its area - contains the new and valid position and size of the structural connection.
        /// If one curve, it is used to create a Circle Bolt Pattern - if there are 4 curves a Finit Bolt Pattern is created</param>
        /// <param name="element">the element the patter will be associated to</param>
        /// <param name="parentGuids"></param>
        /// <param name="normal"> normal to the surface hosting the structural steel connection.</param>
        /// <returns></returns>
        internal static ScrewBoltPattern CreateBoltPattern(Document doc, CurveArray curves, Element element, HashSet<Guid> parentGuids, XYZ normal)
        {
            ScrewBoltPattern bolt = null;
            // With no parent guids there is nothing to connect to, so null is returned and nothing
            // is written.
            if (parentGuids.Count == 0) return bolt;

            SteelAttDocument attDocument = SteelModelManager.Instance.GetAttachments(doc);
            if (attDocument != null)
            {
                List<FilerObject> connectedAtomicElements = new List<FilerObject>();
                foreach (Guid item in parentGuids)
                {
                    FilerObject parent = SteelModelManager.Instance.GetASObject(doc, item);
                    if (parent != null)
                        connectedAtomicElements.Add(parent);
                }

                if (connectedAtomicElements.Any())
                {
                    Vector3d zAxis = normal.ToVector();
                    Polyline3d polyline = curves.ToPolyline(true);
                    Point3d[] vertices = polyline.Vertices;
                    if (vertices.Length == 1)
                    {
                        if (polyline.VertexInformation.Length == 1)
                        {
                            VertexInfo vertInfo = polyline.VertexInformation[0];
                            if (vertInfo.Type == VertexInfo.VertexInfoType.Arc)
                            {
                                Vector3d xAxis = zAxis.GetPerpVector();
                                // The circle starts with an arbitrary x axis perpendicular to the
                                // normal and three bolts on the given radius.
                                bolt = new CircleScrewBoltPattern(vertInfo.Center, xAxis, zAxis.CrossProduct(xAxis));
                                CircleScrewBoltPattern circlePattern = bolt as CircleScrewBoltPattern;
                                circlePattern.NumberOfScrews = 3;
                                circlePattern.Radius = vertInfo.Radius;
                            }
                        }
                    }
                    // 4 vertices => Finit pattern
                    else if (vertices.Length == 4)
                    {
                        Vector3d v01 = vertices[0].Subtract(vertices[1]);
                        Vector3d v03 = vertices[0].Subtract(vertices[3]);
                        // The longer side becomes the x axis. The pattern spans vertex 0 to vertex
                        // 2, with 2 × 2 bolts whose spacing equals the side lengths, so one bolt
                        // lands on each corner.
                        if(v01.GetLength() > v03.GetLength())
                        {
                            bolt = new FinitRectScrewBoltPattern(vertices[0], vertices[2], v01, zAxis.CrossProduct(v01));
                            var finitPattern = bolt as FinitRectScrewBoltPattern;
                            finitPattern.Dx = v01.GetLength();
                            finitPattern.Dy = v03.GetLength();
                            finitPattern.Nx = 2;
                            finitPattern.Ny = 2;
                        }
                        else
                        {
                            bolt = new FinitRectScrewBoltPattern(vertices[0], vertices[2], v03, zAxis.CrossProduct(v03));
                            var finitPattern = bolt as FinitRectScrewBoltPattern;
                            finitPattern.Dx = v03.GetLength();
                            finitPattern.Dy = v01.GetLength();
                            finitPattern.Nx = 2;
                            finitPattern.Ny = 2;
                        }
                    }

                    if (bolt != null)
                    {
                        // The pattern must be in the database before Connect, and before the
                        // property setters below take effect on the stored object.
                        bolt.WriteToDb(); // the structural connection as the drivenObjects modifier does not work without it
                        bolt.Connect(connectedAtomicElements.ToArray()); // MANDATORY for the structural connection to function properly
                        bolt.Standard = "14399-4"; // "None" by default
                        bolt.Grade = "10.9"; // by default "5.6"
                        bolt.BoltAssembly = "Mu2S"; // By default, this value is "None"
                        bolt.ScrewDiameter = 16;    // U.S. M5 (0.1875 inches = 4.7625 mm) by default

                        if (element != null)
                        {
                            // The new pattern's unique id is recorded on the Revit element, which
                            // ties the two for later edits.
                            SteelElementProperties.AddToElement(element, bolt.GetUniqueId(), true);
                        }
                    }
                }
            }

            return bolt;
        }

        /// <summary>
        /// Creates a new hole pattern for a steel connection.
        /// The hole pattern can be created in a steel plate (yield a 3dHole feature in the plate) and a steel beam (AddHole for the steel beam)
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="curves"></param>
        /// <param name="parentUid"></param>
        /// <param name="normal"></param>
        /// <param name="xAxis"></param>
        /// <returns></returns>
        internal static ConnectionHoleFeature CreateHolePattern(Document doc, CurveArray curves, Guid parentUid, XYZ normal, XYZ xAxis = null)
        {
            ConnectionHoleFeature holeFeature = null;
            SteelAttDocument attDocument = SteelModelManager.Instance.GetAttachments(doc);
            if (attDocument != null && parentUid != Guid.Empty)
            {
                FilerObject parent = SteelModelManager.Instance.GetASObject(doc, parentUid);
                if(parent != null)
                {
                    Matrix3d cs;
                    Vector3d xAxisAS = xAxis != null ? xAxis.ToVector() : null;
                    // A null arranger means the outline is neither a single arc nor four vertices,
                    // and then no hole feature is created.
                    Arranger arranger = GetArranger(curves.ToPolyline(true), out cs, normal.ToVector(), xAxisAS);
                    if(arranger != null)
                    {
                        double depth = 0;
                        // for plate
                        if (parent is Plate)
                        {
                            Plate plate = parent as Plate;
                            holeFeature = new ConnectionHolePlate(plate, cs);
                            // Hole depth is the plate thickness for plates and the profile width
                            // for beams.
                            depth = plate.Thickness;
                        }
                        // for beam
                        else if(parent is Beam)
                        {
                            Beam beam = parent as Beam;
                            holeFeature = new ConnectionHoleBeam(beam, cs, Beam.eEnd.kReferenceEnd);    // call constructor with eMember = eEnd.kBackPointEnd, in that case beam.AddHole(true); true is for WebEnd side. false - for flange end.

                            depth = beam.GetProfType().GetGeometricalData(ProfileType.eCommonData.kWidth);
                        }

                        if (holeFeature != null)
                        {
                            holeFeature.Arranger = arranger;
                            holeFeature.Hole = new Hole(24);
                            holeFeature.Depth = depth;
                            ((AtomicElement)parent).AddFeature(holeFeature);
                            holeFeature.updateYourself();
                        }
                    }
                }
            }
            return holeFeature;
        }

        #endregion

        #region anchor pattern

        /// <summary>
        /// Modification of the Steel Elements connected to an Anchor type structural connection
        /// </summary>
        /// <param name="curves"></param>
        /// <param name="parentGuids"></param>
        internal static void ModifyAchorPattern(Document doc, CurveArray curves, Guid extObjectGuid, HashSet<Guid> parentGuids, XYZ normal)
        {
            FilerObject extObj = null;
            SteelAttDocument attDocument = SteelModelManager.Instance.GetAttachments(doc);
            if (attDocument == null) return;

            if (extObjectGuid != Guid.Empty)
            {
                extObj = SteelModelManager.Instance.GetASObject(doc, extObjectGuid);
            }
            SCAssert.Assert(extObj != null, "Null FilerObject when modifying external object.");

            Polyline3d polyline = curves.ToPolyline(true);
            Point3d[] vertices = polyline.Vertices;

            Vector3d newXAxisDir = null;
            AnchorPattern anchorPattern = extObj as AnchorPattern;

            if (vertices.Length == 1)
            {
                // Switching a non-circle anchor to a circle resets the count to 3. An anchor that
                // is already a circle keeps its count.
                if(anchorPattern.ArrangerType != Arranger.eArrangerType.kCircleArranger)
                {
                    anchorPattern.ArrangerType = Arranger.eArrangerType.kCircleArranger;
                    anchorPattern.NumberOfScrews = 3;
                }

                anchorPattern.Radius = polyline.VertexInformation[0].Radius;
            }
            else if (vertices.Length == 4)
            {
                // Switching a circle to a rectangle gives a finite 2 × 2 grid. An existing
                // rectangular anchor keeps its grid counts.
                if(anchorPattern.ArrangerType == Arranger.eArrangerType.kCircleArranger)
                {
                    anchorPattern.ArrangerType = Arranger.eArrangerType.kFinitRectangularArranger;
                    anchorPattern.Nx = 2;
                    anchorPattern.Ny = 2;
                }

                // Using the patterns directly will not provide correct results. So we will get the new dimensions and then, depending on the type, assign the required properties
                if (anchorPattern.Nx > 1 && anchorPattern.Ny > 1)
                {
                    double newLength = 0;
                    double newHeight = 0;

                    GetNewSizesForPattern(anchorPattern.CS, vertices, out newLength, out newHeight, out newXAxisDir);

                    if(anchorPattern.ArrangerType == Arranger.eArrangerType.kFinitRectangularArranger)
                    {
                        anchorPattern.SetArrangerLength(newLength);
                        anchorPattern.SetArrangerHeight(newHeight);
                    }
                    else if(anchorPattern.ArrangerType == Arranger.eArrangerType.kInfinitRectangularArranger)
                    {
                        // Spacing = (new length - 2 * edge distance) / (count - 1). For example,
                        // length 250, Wx 25 and Nx 3 give 100.
                        anchorPattern.Dx = (newLength - 2 * anchorPattern.Wx) / (anchorPattern.Nx - 1);
                        anchorPattern.Dy = (newHeight - 2 * anchorPattern.Wy) / (anchorPattern.Ny - 1);
                    }
                    else
                    {
                        SCAssert.Assert(false, "What other type is there?");
                    }
                }
            }
            else
            {
                SCAssert.Assert(false, "What other type is there?");
            }

            // set new CS
            anchorPattern.SetCS(GetNewCSWithOriginInTheSamePlane(anchorPattern.CS, GetCenterOfCircleOrRectanglePolyline(polyline), newXAxisDir));

            // make sure we rewrite the SteelData values in the Revit Element.
            ElementId extObjId = attDocument.RevitLink.GetRevitId(extObjectGuid);
            Element extObjElem = doc.GetElement(extObjId);
            if (extObjElem != null)
            {
                SteelElementProperties steelProp = SteelElementProperties.GetSteelElementProperties(extObjElem);
                if (steelProp != null)
                {
                    steelProp.SetChanged(SteelElementRegenChangeType.DA_Update);
                    steelProp.SetChanged(SteelElementRegenChangeType.SteelElement);
                }
            }
        }

        /// <summary>
        /// This method creates a new Anchor pattern for structural connections.
        /// The Anchor pattern consists of one or more screws that are used to anchore (fix) a steel member onot a external surface (such as a concret wall or a steel plate)
        /// The most convenient scenario would be to add a bearing plate for the anchors. This method hovewer, does not handle adding a bearing plate.
        /// </summary>
        /// <param name="curves"> Used to define pattern size based on curves representing around its area - contains the new and valid position and size of the structural connection.
        /// If one curve, it is used to create a Circle Bolt Pattern - if there are 4 curves a Finit Bolt Pattern is created</param>
        /// <param name="element">the element the patter will be associated to</param>
        /// <param name="parentGuids"></param>
        /// <param name="normal"> normal to the surface hosting the structural steel connection.</param>
        /// <returns></returns>
        internal static AnchorPattern CreateAchorPattern(Document doc, CurveArray curves, Element element, HashSet<Guid> parentGuids, XYZ normal)
        {
            AnchorPattern anchor = null;
            // With no parent guids, null is returned and no anchor is created.
            if (parentGuids.Count == 0) return anchor;

            SteelAttDocument attDocument = SteelModelManager.Instance.GetAttachments(doc);
            if (attDocument != null)
            {
                List<FilerObject> connectedAtomicElements = new List<FilerObject>();
                foreach (Guid item in parentGuids)
                {
                    FilerObject parent = SteelModelManager.Instance.GetASObject(doc, item);
                    if (parent != null)
                        connectedAtomicElements.Add(parent);
                }

                if (connectedAtomicElements.Any())
                {
                    Vector3d zAxis = normal.ToVector();
                    Polyline3d polyline = curves.ToPolyline(true);
                    Point3d[] vertices = polyline.Vertices;
                    if (vertices.Length == 1)
                    {
                        if (polyline.VertexInformation.Length == 1)
                        {
                            VertexInfo vertInfo = polyline.VertexInformation[0];
                            if (vertInfo.Type == VertexInfo.VertexInfoType.Arc)
                            {
                                Vector3d xAxis = zAxis.GetPerpVector();
                                anchor = new AnchorPattern(vertInfo.Center, xAxis, zAxis.CrossProduct(xAxis));
                                anchor.ArrangerType = Arranger.eArrangerType.kCircleArranger;
                                anchor.Radius = vertInfo.Radius;
                                anchor.SetNumberOfScrews(3);
                            }
                        }
                    }
                    // 4 vertices => Finit pattern
                    else if (vertices.Length == 4)
                    {
                        Vector3d v01 = vertices[0].Subtract(vertices[1]);
                        Vector3d v03 = vertices[0].Subtract(vertices[3]);
                        if (v01.GetLength() > v03.GetLength())
                        {
                            anchor = new AnchorPattern(vertices[0], vertices[2], v01, zAxis.CrossProduct(v01));
                            anchor.Dx = v01.GetLength();
                            anchor.Dy = v03.GetLength();
                        }
                        else
                        {
                            anchor = new AnchorPattern(vertices[0], vertices[2], v03, zAxis.CrossProduct(v03));
                            anchor.Dx = v03.GetLength();
                            anchor.Dy = v01.GetLength();
                        }

                        // Arranger type and the 2 × 2 count are set after Dx and Dy. With two
                        // anchors per side, the spacing equals the side length, so anchors sit on
                        // the corners.
                        anchor.ArrangerType = Arranger.eArrangerType.kFinitRectangularArranger;
                        anchor.Nx = 2;
                        anchor.Ny = 2;
                    }

                    if(anchor != null)
                    {
                        // Write before Connect, as with bolts. The defaults set afterwards apply
                        // to the stored anchor.
                        anchor.WriteToDb(); // the structural connection as the drivenObjects modifier does not work without it
                        anchor.Connect(connectedAtomicElements.ToArray()); // MANDATORY for the structural connection to function properly

                        anchor.OrientationType = AnchorPattern.eOrientationType.kVertical;
                        anchor.BoundedSide = AnchorPattern.eBoundedSide.kUpSide;

                        anchor.Standard = "US Normal Anchors";
                        anchor.Grade = "10.9";
                        anchor.Assembly = "MuS";
                        anchor.ScrewDiameter = 19.05;
                        anchor.ScrewLength = 203.2;

                        if (element != null)
                        {
                            SteelElementProperties.AddToElement(element, anchor.GetUniqueId(), true);
                        }
                    }
                }
            }

            return anchor;
        }

        #endregion

        #region shear stud connector

        /// <summary>
        /// Modification of the Shear Stud connector
        /// </summary>
        /// <param name="curves"></param>
        /// <param name="parentGuid"></param>
        internal static void ModifyShearStudPattern(Document doc, CurveArray curves, Guid extObjectGuid, Guid parentGuid, XYZ normal)
        {
            SteelAttDocument attDocument = SteelModelManager.Instance.GetAttachments(doc);
            if (attDocument == null) return;

            FilerObject extObj = null;

            if (extObjectGuid != Guid.Empty)
            {
                extObj = SteelModelManager.Instance.GetASObject(doc, extObjectGuid);
            }
            SCAssert.Assert(extObj != null, "Null FilerObject when modifying external object.");

            Polyline3d polyline = curves.ToPolyline(true);
            Point3d[] vertices = polyline.Vertices;

            Vector3d newXAxisDir = null;
            Connector connectorStud = extObj as Connector;
            // The arranger is read again after ArrangerType changes, because the setter replaces
            // the arranger. Without that, the old reference would be edited.
            Arranger arranger = connectorStud.Arranger;

            if (vertices.Length == 1)
            {
                if (arranger.Type != Arranger.eArrangerType.kCircleArranger)
                {
                    connectorStud.ArrangerType = Arranger.eArrangerType.kCircleArranger;
                    arranger = connectorStud.Arranger;
                    arranger.NumberOfElements = 3;
                }

                arranger.Radius = polyline.VertexInformation[0].Radius;
            }
            else if (vertices.Length == 4)
            {
                if (arranger.Type == Arranger.eArrangerType.kCircleArranger)
                {
                    connectorStud.ArrangerType = Arranger.eArrangerType.kFinitRectangularArranger;
                    arranger = connectorStud.Arranger;
                    arranger.Nx = 2;
                    arranger.Ny = 2;
                }

                // Using the patterns directly will not provide correct results. So we will get the new dimensions and then, depending on the type, assign the required properties
                if (arranger.Nx > 1 && arranger.Ny > 1)
                {
                    double newLength = 0;
                    double newHeight = 0;

                    GetNewSizesForPattern(connectorStud.CS, vertices, out newLength, out newHeight, out newXAxisDir);

                    if (arranger.Type == Arranger.eArrangerType.kFinitRectangularArranger)
                    {
                        arranger.Length = newLength;
                        arranger.Width = newHeight;
                     }
                    else if (arranger.Type == Arranger.eArrangerType.kInfinitRectangularArranger)
                    {
                        // This uses the same spacing rule as for bolts and anchors: (length - 2 *
                        // edge) / (n - 1), with n always above 1 here.
                        arranger.Dx = (newLength - 2 * arranger.Wx) / (arranger.Nx - 1);
                        arranger.Dy = (newHeight - 2 * arranger.Wy) / (arranger.Ny - 1);
                    }
                    else
                    {
                        SCAssert.Assert(false, "What other type is there?");
                    }
                }
            }
            else
            {
                SCAssert.Assert(false, "What other type is there?");
            }

            // set new CS
            connectorStud.SetCS(GetNewCSWithOriginInTheSamePlane(connectorStud.CS, GetCenterOfCircleOrRectanglePolyline(polyline), newXAxisDir));

            // make sure we rewrite the SteelData values in the Revit Element.
            ElementId extObjId = attDocument.RevitLink.GetRevitId(extObjectGuid);
            Element extObjElem = doc.GetElement(extObjId);
            if (extObjElem != null)
            {
                SteelElementProperties steelProp = SteelElementProperties.GetSteelElementProperties(extObjElem);
                if (steelProp != null)
                {
                    steelProp.SetChanged(SteelElementRegenChangeType.DA_Update);
                    steelProp.SetChanged(SteelElementRegenChangeType.SteelElement);
                }
            }
        }

        /// <summary>
        /// This method creates a new Shear Stud connector system for structural connections.
        /// The Shear Stud connector is a system of studs that can anchor (fix) a steel member onot an external surface (such as a concret wall or a steel plate)
        /// The method creates a number of Nelson Inch-Length Steel studs, that are 101.6 (4") length. It is necessary to change the diameter and standard after initialization of the Steel Connection.
        /// The connector needs a hosting DrivingObject and a host DrivenObjects. 
        /// </summary>
        /// <param name="curves"> Used to define pattern size based on curves representing around its area - contains the new and valid position and size of the structural connection.
        /// If one curve, it is used to create a Circle Pattern - if there are 4 curves a Finit Pattern is created</param>
        /// <param name="element">the element the patter will be associated to</param>
        /// <param name="parentGuid"></param>
        /// <param name="normal"> normal to the surface hosting the structural steel connection.</param>
        /// <returns></returns>
        internal static Connector CreateShearStudPattern(Document doc, CurveArray curves, Element element, Guid parentGuid, XYZ normal)
        {
            Connector connector = null;
            // A stud connector needs exactly one parent. An empty guid returns null.
            if (parentGuid == Guid.Empty) return connector;

            FilerObject parent = SteelModelManager.Instance.GetASObject(doc, parentGuid);
            if (parent != null)
            {
                Matrix3d cs = new Matrix3d();
                Arranger arranger = GetArranger(curves.ToPolyline(true), out cs, normal.ToVector());
                if(arranger != null)
                {
                    connector = new Connector();
                    // The connector is written to the database before its arranger, CS and Connect
                    // are set.
                    connector.WriteToDb();
                    connector.Arranger = arranger;
                    connector.SetCS(cs);                    
                    connector.Connect(parent, cs);    // set transformation: Yes/No
                    connector.Material = "Mild Steel";
                    connector.Standard = "Nelson S3L-Inch";
                    connector.Diameter = 19.05;
                    connector.Length = 101.6;

                    if (element != null)
                    {
                        SteelElementProperties.AddToElement(element, connector.GetUniqueId(), true);
                    }
                }
            }
            return connector;
        }

        #endregion

        #region general

        /// <summary>
        /// Create an arranger based on shape of a polyline with 1 or 4 vertices.
        /// It also sets the correct CS for the arranger.
        /// </summary>
        /// <param name="polyline"></param>
        /// <param name="matCS"></param>
        /// <param name="zAxis"></param>
        /// <param name="xAxis"></param>
        /// <returns></returns>
        internal static Arranger GetArranger(Polyline3d polyline, out Matrix3d matCS, Vector3d zAxis, Vector3d xAxis = null)
        {
            matCS = new Matrix3d();
            Arranger arranger = null;

            if (polyline == null) return arranger;

            Point3d[] vertices = polyline.Vertices;
            // The given x axis is used only when it lies in the pattern plane. Otherwise an axis
            // is derived from the normal or from the rectangle sides.
            bool isCorrectXAxisDir = xAxis != null && xAxis.IsPerpendicularTo(zAxis);
            if (vertices.Length == 1)
            {
                if (polyline.VertexInformation.Length == 1)
                {
                    VertexInfo vertInfo = polyline.VertexInformation[0];
                    if (vertInfo.Type == VertexInfo.VertexInfoType.Arc)
                    {
                        if (!isCorrectXAxisDir) xAxis = zAxis.GetPerpVector();
                        matCS.SetCoordSystem(vertInfo.Center, xAxis, zAxis.CrossProduct(xAxis), zAxis);

                        // The circle arranger's own 2D transform is identity. Placement comes
                        // entirely from matCS, with three elements.
                        arranger = new CircleArranger(new Matrix2d(), vertInfo.Radius, 3);
                    }
                }
            }
            // 4 vertices => Finit pattern
            else if (vertices.Length == 4)
            {
                // Get the width and height of the arranger
                Vector3d v01 = vertices[0].Subtract(vertices[1]);
                Vector3d v03 = vertices[0].Subtract(vertices[3]);
                Vector3d v02 = vertices[0].Subtract(vertices[2]);
                // get center of the arranger
                Point3d center = new Point3d(vertices[2]);
                center = center.Add(v02 * 0.5);

                // Check if the incoming xAxis is valid
                if (isCorrectXAxisDir)
                {
                    // If the incoming x-Axis is wrong (not equal to any of the window sides)
                    if (!xAxis.IsParallelTo(v01) && !xAxis.IsParallelTo(v03))
                    {
                        isCorrectXAxisDir = false;
                    }
                    else
                    {
                        double gabLength = xAxis.IsParallelTo(v01) ? v01.GetLength() : v03.GetLength();
                        double gabHeight = xAxis.IsParallelTo(v01) ? v03.GetLength() : v01.GetLength();
                        arranger = new BoundedRectArranger(gabLength, gabHeight);
                        matCS.SetCoordSystem(center, xAxis.Normalize(), zAxis.CrossProduct(xAxis).Normalize(), zAxis);
                    }
                }

                if (!isCorrectXAxisDir)
                {
                    // get width and height
                    if (v01.GetLength() > v03.GetLength())
                    {
                        arranger = new BoundedRectArranger(v01.GetLength(), v03.GetLength());
                        matCS.SetCoordSystem(center, v01.Normalize(), zAxis.CrossProduct(v01).Normalize(), zAxis);
                    }
                    else
                    {
                        arranger = new BoundedRectArranger(v03.GetLength(), v01.GetLength());
                        matCS.SetCoordSystem(center, v03.Normalize(), zAxis.CrossProduct(v03).Normalize(), zAxis);
                    }
                }

                // Every rectangular arranger starts as a 2 × 2 grid. This line is reached only if
                // the 4-vertex branch above set arranger.
                arranger.Nx = 2;
                arranger.Ny = 2;
            }

            return arranger;
        }

        /// <summary>
        /// Create a contour based on the items properties
        /// </summary>
        /// <param name="anchor"></param>
        /// <returns></returns>
        internal static Polyline3d GetCurveLoop(AnchorPattern anchor)
        {
            Polyline3d polyline = null;

            if (anchor != null)
            {
                double length = 0;
                double height = 0;

                Arranger.eArrangerType arrType = GetArrangerType(anchor);
                bool createPolyline = false;

                // Circle arranger
                if (arrType == Arranger.eArrangerType.kCircleArranger)
                {
                    length = anchor.Radius;

                    // A radius within DOUBLE_EPS of zero yields no outline, and the method returns
                    // null.
                    if (Math.Abs(length) > DOUBLE_EPS)
                    {
                        createPolyline = true;
                    }
                }
                // Infinite and Finite arrangers
                else if (anchor.Nx > 1 && anchor.Ny > 1 && Math.Abs(anchor.Dx) > DOUBLE_EPS && Math.Abs(anchor.Dy) > DOUBLE_EPS)
                {
                    // This rebuilds the outline from the grid: (n - 1) * spacing + 2 * edge. For
                    // example, Nx 3, Dx 100 and Wx 25 give 250, which inverts the spacing formula
                    // used by the modify methods.
                    length = (anchor.Nx - 1) * anchor.Dx + 2 * anchor.Wx;
                    height = (anchor.Ny - 1) * anchor.Dy + 2 * anchor.Wy;
                    createPolyline = true;
                }

                if (createPolyline)
                {
                    polyline = GetPolylineFromArrangerInfo(
                        arrType,
                        anchor.Center,
                        anchor.XDirection, anchor.YDirection, anchor.Normal,
                        length, height);
                }
            }

            return polyline;
        }

        /// <summary>
        /// Create a contour based on the items properties
        /// </summary>
        /// <param name="bolt"></param>
        /// <returns></returns>
        internal static Polyline3d GetCurveLoop(BoltPattern bolt)
        {
            Polyline3d polyline = null;

            if (bolt != null)
            {
                double length = 0;
                double height = 0;
                bool createPolyline = false;

                Arranger.eArrangerType arrType = GetArrangerType(bolt);
                if (arrType == Arranger.eArrangerType.kCircleArranger)
                {
                    CircleScrewBoltPattern cirBolt = bolt as CircleScrewBoltPattern;
                    if (cirBolt != null)
                    {
                        length = cirBolt.Radius;
                        if (Math.Abs(length) > DOUBLE_EPS)
                        {
                            createPolyline = true;
                        }
                    }
                    else SCAssert.Assert(false);
                }
                else
                {
                    CountableScrewBoltPattern countableBolt = bolt as CountableScrewBoltPattern;
                    if (countableBolt != null)
                    {
                        if (countableBolt.Nx > 1 && countableBolt.Ny > 1)
                        {
                            double oldWx = 0;
                            double oldWy = 0;
                            if (countableBolt is FinitRectScrewBoltPattern)
                            {
                                FinitRectScrewBoltPattern finitRectPattern = countableBolt as FinitRectScrewBoltPattern;
                                oldWx = finitRectPattern.Wx;
                                oldWy = finitRectPattern.Wy;
                            }
                            else if (countableBolt is InfinitRectScrewBoltPattern)
                            {
                                InfinitRectScrewBoltPattern infinitRectPattern = countableBolt as InfinitRectScrewBoltPattern;
                                oldWx = infinitRectPattern.Wx;
                                oldWy = infinitRectPattern.Wy;
                            }

                            if (Math.Abs(countableBolt.Dx) > DOUBLE_EPS && Math.Abs(countableBolt.Dy) > DOUBLE_EPS)
                            {
                                // Wx and Wy stay 0 for InfinitMid patterns, so their outline spans
                                // only the bolt centres.
                                length = (countableBolt.Nx - 1) * countableBolt.Dx + 2 * oldWx;
                                height = (countableBolt.Ny - 1) * countableBolt.Dy + 2 * oldWy;
                                createPolyline = true;
                            }
                        }
                    }
                    else SCAssert.Assert(false);
                }

                if (createPolyline)
                {
                    polyline = GetPolylineFromArrangerInfo(
                        arrType,
                        bolt.Center,
                        bolt.XDirection, bolt.YDirection, bolt.Normal,
                        length, height);
                }
            }

            return polyline;
        }

        /// <summary>
        /// Create a contour based on the items properties
        /// </summary>
        /// <param name="arr"></param>
        /// <param name="cs"></param>
        /// <returns></returns>
        internal static Polyline3d GetCurveLoop(Arranger arr, Matrix3d cs)
        {
            Polyline3d polyline = null;

            if (arr != null && cs != null)
            {
                double length = 0;
                double height = 0;
                bool createPolyline = false;

                Arranger.eArrangerType arrType = arr.Type;
                if (arrType == Arranger.eArrangerType.kCircleArranger)
                {
                    length = arr.Radius;
                    if (Math.Abs(length) > DOUBLE_EPS)
                    {
                        createPolyline = true;
                    }
                }
                else
                {
                    if (arr.Nx > 1 && arr.Ny > 1 && Math.Abs(arr.Dx) > DOUBLE_EPS && Math.Abs(arr.Dy) > DOUBLE_EPS)
                    {
                        // As for anchors, the length is (n - 1) * spacing + 2 * edge. It is
                        // measured around the origin of cs, taken as the centre.
                        length = (arr.Nx - 1) * arr.Dx + 2 * arr.Wx;
                        height = (arr.Ny - 1) * arr.Dy + 2 * arr.Wy;
                        createPolyline = true;
                    }
                }

                if (createPolyline)
                {
                    Point3d ptOrig;
                    Vector3d xAxis, yAxis, zAxis;
                    cs.GetCoordSystem(out ptOrig, out xAxis, out yAxis, out zAxis);
                    polyline = GetPolylineFromArrangerInfo(arrType,
                        ptOrig,
                        xAxis, yAxis, zAxis,
                        length, height);
                }
            }

            return polyline;
        }

        /// <summary>
        /// returns poyline frim AnchorPattern or BoltPattern arranger information
        /// </summary>
        /// <param name="arrType"></param>
        /// <param name="ptOrig"></param>
        /// <param name="xAxis"></param>
        /// <param name="yAxis"></param>
        /// <param name="zAxis"></param>
        /// <param name="length"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        private static Polyline3d GetPolylineFromArrangerInfo(Arranger.eArrangerType arrType, Point3d ptOrig, Vector3d xAxis, Vector3d yAxis, Vector3d zAxis, double length, double width)
        {
            Polyline3d polyline = null;
            if (Arranger.eArrangerType.kCircleArranger == arrType)
            {
                Point3d[] vert = new Point3d[1];
                vert[0] = ptOrig;
                VertexInfo[] vertInfo = new VertexInfo[1];
                // For a circle, length carries the radius. The single arc vertex centred on ptOrig
                // closes on itself.
                vertInfo[0] = new VertexInfo(length, ptOrig, zAxis);
                polyline = new Polyline3d(vert, vertInfo, true, true);
            }
            else
            {
                Point3d[] vert = new Point3d[4];
                // Corners run counter-clockwise around the centre, starting at (-length/2,
                // -width/2). This puts vertex 0 and vertex 2 on opposite corners, as
                // GetCenterOfCircleOrRectanglePolyline expects.
                vert[0] = new Point3d(ptOrig);
                vert[0].Add(-length / 2 * xAxis);
                vert[0].Add(-width / 2 * yAxis);

                vert[1] = new Point3d(ptOrig);
                vert[1].Add(length / 2 * xAxis);
                vert[1].Add(-width / 2 * yAxis);

                vert[2] = new Point3d(ptOrig);
                vert[2].Add(length / 2 * xAxis);
                vert[2].Add(width / 2 * yAxis);

                vert[3] = new Point3d(ptOrig);
                vert[3].Add(-length / 2 * xAxis);
                vert[3].Add(width / 2 * yAxis);

                polyline = Polyline3d.CreateFromVerticesAndBulges(vert, null, zAxis, true);
            }

            // An invalid polyline returns null rather than a degenerate contour.
            if (polyline.IsValid)
            {
                return polyline;
            }
            return null;
        }

        /// <summary>
        /// Returns InfoArranger for AnchorPattern or BoltPattern. Othrwise return eUnknown
        /// </summary>
        /// <param name="fo"></param>
        /// <returns></returns>
        internal static Arranger.eArrangerType GetArrangerType(FilerObject fo)
        {
            Arranger.eArrangerType arrInfo = Arranger.eArrangerType.eUnknown;
            if (null != fo)
            {
                // Finite and infinite rectangular bolts both report a finite rectangular arranger.
                // Only InfinitMid maps to infinite.
                if (fo is FinitRectScrewBoltPattern || fo is InfinitRectScrewBoltPattern)
                {
                    arrInfo = Arranger.eArrangerType.kFinitRectangularArranger;
                }
                else if (fo is InfinitMidScrewBoltPattern)
                {
                    arrInfo = Arranger.eArrangerType.kInfinitRectangularArranger;
                }
                else if (fo is CircleScrewBoltPattern)
                {
                    arrInfo = Arranger.eArrangerType.kCircleArranger;
                }
                else if(fo is ConnectionHoleFeature)
                {
                    ConnectionHoleFeature holeFeature = fo as ConnectionHoleFeature;
                    // Hole features and stud connectors report the type of their own arranger.
                    arrInfo = holeFeature.Arranger.Type;
                }
                else if(fo is Connector)
                {
                    Connector connector = fo as Connector;
                    // This returns the values from FinitType (ArrangerType).
                    arrInfo = connector.Arranger.Type;
                }
                else if(fo is AnchorPattern)
                {
                    AnchorPattern anchor = fo as AnchorPattern;
                    arrInfo = anchor.ArrangerType;
                }
            }

            return arrInfo;
        }

        #endregion
    }
}
