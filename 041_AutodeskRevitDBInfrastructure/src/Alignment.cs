using System;
using System.Collections.Generic;
using System.Linq;
using Gardenia.AlignmentCLR;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.DB.Infrastructure.Properties;
using ArgumentException = Autodesk.Revit.Exceptions.ArgumentException;
using InvalidOperationException = Autodesk.Revit.Exceptions.InvalidOperationException;
using ArgumentNullException = Autodesk.Revit.Exceptions.ArgumentNullException;

namespace Autodesk.Revit.DB.Infrastructure
{
    /// <summary>
    ///   Represents an existing alignment element in a Revit document.
    ///     The alignment object has the following properties:
    ///     1. Name: string value.
    ///     2. Description: string value.
    ///     3. Displayed StartStation: The beginning point of the portion of the alignment to be
    ///       displayed in the Revit project.
    ///     4. Displayed EndStation: The ending point of the portion of the alignment to be
    ///       displayed in the Revit project.
    /// </summary>
    public class Alignment
    {
        #region Private variables

        /// <summary>
        ///   The Revit alignment element id.
        /// </summary>
        private ElementId AlignmentId { get; set; } = ElementId.InvalidElementId;

        /// <summary>
        ///   The document containing the alignment element.
        /// </summary>
        private Document Document { get; set; }

        /// <summary>
        ///   Alignment element in a Revit document.
        /// </summary>
        public Element Element => Document?.GetElement(AlignmentId) ?? null;

        #endregion

        #region Private constructors

        /// <summary>
        /// Instances are made only by Get and CreateAlignment, which always set both the document
        /// and the element id.
        /// </summary>
        private Alignment()
        {
        }

        #endregion

        #region Public methods

        /// <summary>
        ///   Returns true if this represents a valid existing alignment in a Revit document.
        /// </summary>
        public bool IsValid()
        {
            // Any alignment in an unsupported document is reported as invalid, so every property
            // getter throws for it.
            if (!Utilities.IsSupportedDocument(Document))
                return false;

            return IsValid(Element);
        }

        /// <summary>
        ///   Returns true if the parameter is a valid alignment instance.
        /// </summary>
        /// <param name="element">
        ///   An element.
        /// </param>
        public static bool IsValid(Element element)
        {
            // Only direct shapes in the alignments category count as alignments. An element with
            // no category is rejected, not treated as an error.
            if (!(element is DirectShape))
                return false;

            var cat = element.Category;
            if (cat == null)
                return false;

            return cat.BuiltInCategory == BuiltInCategory.OST_Alignments;
        }

        /// <summary>
        ///   Get all the alignments in a Revit document.
        /// </summary>
        public static ICollection<Alignment> GetAlignments(Document document)
        {
            // Get throws for any element that is not a valid alignment, so this relies on the
            // filter returning only alignment elements. Elements without a GUID are skipped.
            ICollection<Alignment> idElements = new List<Alignment>();
            var filter = Utilities.AlignmentFilter(document);
            foreach (var alignmentElement in filter.ToElements())
            {
                var alignment = Get(alignmentElement);
                if (alignment != null)
                {
                    idElements.Add(alignment);
                }
            }

            return idElements;
        }

        /// <summary>
        ///   Get all the alignments in a Revit view.
        /// </summary>
        public static ICollection<Alignment> GetAlignments(View view)
        {
            ICollection<Alignment> idElements = new List<Alignment>();
            // Only alignments visible in the given view are returned.
            var filter = Utilities.AlignmentFilter(view.Document, view.Id);
            foreach (var alignmentElement in filter.ToElements())
            {
                var alignment = Get(alignmentElement);
                if (alignment != null)
                {
                    idElements.Add(alignment);
                }
            }

            return idElements;
        }

        /// <summary>
        ///   The guid of the referenced element.
        /// </summary>
        public Guid GUID
        {
            get
            {
                if (!IsValid())
                    throw new InvalidOperationException("Invalid alignment");

                // The stored GUID text is parsed here. Text that is not a GUID makes the Guid
                // constructor throw.
                return new Guid(AlignmentSchema.GetGUID(Element));
            }
        }

        /// <summary>
        ///   The name of the referenced alignment element.
        /// </summary>
        public string Name
        {
            get
            {
                if (!IsValid())
                    throw new InvalidOperationException("Invalid alignment");

                return Element.get_Parameter(BuiltInParameter.INFRASTRUCTURE_ALIGNMENT_NAME).AsString();
            }
        }

        /// <summary>
        ///   The description of the referenced alignment element.
        /// </summary>
        public string Description
        {
            get
            {
                if (!IsValid())
                    throw new InvalidOperationException("Invalid alignment");

                return Element.get_Parameter(BuiltInParameter.INFRASTRUCTURE_ALIGNMENT_DESCRIPTION).AsString();
            }
        }

        /// <summary>
        ///   The start station of the referenced alignment element.
        /// </summary>
        public double StartStation
        {
            get
            {
                if (!IsValid())
                    throw new InvalidOperationException("Invalid alignment");

                return Utilities.GetAlignmentStartStation(Element);
            }
        }

        /// <summary>
        ///   The end station of the referenced alignment element.
        /// </summary>
        public double EndStation
        {
            get
            {
                if (!IsValid())
                    throw new InvalidOperationException("Invalid alignment");

                return Utilities.GetAlignmentEndStation(Element);
            }
        }

        /// <summary>
        ///   The displayed start station of the referenced alignment element.
        /// </summary>
        public double DisplayedStartStation
        {
            get
            {
                if (!IsValid())
                    throw new InvalidOperationException("Invalid alignment");

                return Element.get_Parameter(BuiltInParameter.INFRASTRUCTURE_ALIGNMENT_DISPLAYED_START_STATION).AsDouble();
            }
        }

        /// <summary>
        ///   The displayed end station of the referenced alignment element.
        /// </summary>
        public double DisplayedEndStation
        {
            get
            {
                if (!IsValid())
                    throw new InvalidOperationException("Invalid alignment");

                return Element.get_Parameter(BuiltInParameter.INFRASTRUCTURE_ALIGNMENT_DISPLAYED_END_STATION).AsDouble();
            }
        }
        
        /// <summary>
        ///     The endpoints of displayed horizontal curves.
        /// </summary>
        /// <remark>
        ///     The first and the last endpoints station are <see cref="DisplayedStartStation"/> and <see cref="DisplayedEndStation"/>,
        ///     respectively.
        /// </remark>
        public IList<HorizontalCurveEndpoint> GetDisplayedHorizontalCurveEndpoints()
        {
            IList<HorizontalCurveEndpoint> curveEndpoints = new List<HorizontalCurveEndpoint>();
            using (var alignment = RevitAlignmentData.GetScaledAlignment(AlignmentSchema.GetJSON(Element)))
            {
                // The displayed stations are turned into distances because the curve end data is
                // queried by distance along the alignment.
                var disStart = alignment.GetDistanceAtStation(DisplayedStartStation);
                var disEnd = alignment.GetDistanceAtStation(DisplayedEndStation);
                var tuples = RevitAlignmentData.GetDisplayedHorizontalCurveEndsData(alignment, disStart, disEnd);
                foreach (var tuple in tuples)
                {
                    HorizontalCurveEndpoint curveEndpoint = new HorizontalCurveEndpoint();
                    // Only the station and the two curve types are copied. The tuple's second item
                    // is not used.
                    curveEndpoint.Station = tuple.Item1;
                    curveEndpoint.PreviousCurveType = HorizontalCurveEndpoint.ToHorizontalCurveType(tuple.Item3);
                    curveEndpoint.NextCurveType = HorizontalCurveEndpoint.ToHorizontalCurveType(tuple.Item4);
                    curveEndpoints.Add(curveEndpoint);
                }
            }
            return curveEndpoints;
        }

        /// <summary>
        ///   Find a Revit alignment element based on a Revit document and a GUID value.
        /// </summary>
        /// <param name="document">
        ///   The Revit document containing the alignment.
        /// </param>
        /// <param name="guid">
        ///   GUID.
        /// </param>
        public static Alignment Get(Document document, Guid guid)
        {
            if (document == null)
                throw new ArgumentNullException("document");

            if (!Utilities.IsSupportedDocument(document))
                throw new InvalidOperationException("unsupported document");

            var filter = Utilities.AlignmentFilter(document);
            foreach (var alignmentElement in filter.ToElements())
            {
                var elementGuid = AlignmentSchema.GetGUID(alignmentElement);
                // The GUID is compared as text with the stored string. Guid.ToString gives
                // lowercase hyphenated text, so a stored value in another case or format never
                // matches.
                if (guid.ToString().CompareTo(elementGuid) == 0)
                {
                    // The first element whose stored GUID matches wins. Later elements carrying
                    // the same GUID are never returned.
                    return new Alignment { Document = document, AlignmentId = alignmentElement.Id };
                }
            }

            return null;
        }

        /// <summary>
        ///   Retrieves the alignment object corresponding to a Revit alignment element.
        /// </summary>
        /// <param name="alignmentElement">
        ///   An existing Revit alignment element.
        /// </param>
        public static Alignment Get(Element alignmentElement)
        {
            if (!IsValid(alignmentElement))
                throw new ArgumentException("Invalid alignment element.", nameof(alignmentElement));

            var guid = AlignmentSchema.GetGUID(alignmentElement);
            // An element that has no stored GUID yields null rather than an exception.
            // GetAlignments relies on this to skip such elements.
            if (string.IsNullOrEmpty(guid))
                return null;

            // The lookup goes back through the document by GUID. The object returned may therefore
            // point at another element with the same GUID, not the one passed in.
            return Get(alignmentElement.Document, new Guid(guid));
        }

        /// <summary>
        ///   Checks if the document Revit stationing units has change since the alignment was created.
        ///   NOTE: ACA creates alignments in the Revit model using square feet as unit to store
        ///   the alignment coordinates. If at a later time, the stationing setting of the document is
        ///   changed, ACA will (upon verification) recreate the alignment in the Revit model to align with
        ///   the new document settings.
        /// </summary>
        /// <param name="alignmentElement">
        ///   Alignment element being verified.
        /// </param>
        internal static bool MatchesDocumentStationingUnits(Element alignmentElement)
        {
            // The stored units identifier is compared by name through NameEquals, so two
            // identifiers for the same unit that differ only in version still match.
            ForgeTypeId stationingUnits = new ForgeTypeId(AlignmentSchema.GetGeometryStationingUnits(alignmentElement));
            ForgeTypeId documentUnits = Utilities.GetStationingUnitsType(alignmentElement.Document);
            return stationingUnits.NameEquals(documentUnits);
        }

        /// <summary>
        ///   Creates an alignment element in a Revit document.
        /// </summary>
        /// <param name="document">
        ///   The document in which the alignment will be created.
        /// </param>
        /// <param name="alignmentData">
        ///   The alignment data.
        /// </param>
        internal static Alignment CreateAlignment(Document document, AlignmentData alignmentData)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));
            if (alignmentData == null)
                throw new ArgumentNullException(nameof(alignmentData));

            if (!Utilities.IsSupportedDocument(document))
                throw new InvalidOperationException("unsupported document");

            // A null element yields a null result, with no exception.
            var elem = CreateAlignmentElement(document, alignmentData);
            if (elem == null)
                return null;

            return new Alignment { Document = document, AlignmentId = elem.Id };
        }

        /// <summary>
        ///   Updates the alignment data.
        /// </summary>
        /// <param name="document">
        ///   The document containing the alignment.
        /// </param>
        /// <param name="data">
        ///   The alignment data.
        /// </param>
        internal static void UpdateAlignment(Document document, AlignmentData data)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            if (!Utilities.IsSupportedDocument(document))
                throw new InvalidOperationException("Unsupported document");

            RevitAlignmentData alignmentData = new RevitAlignmentData(document, data);

            // An alignment whose GUID is not found in the document is left alone. No element is
            // created in its place.
            var alignment = Get(document, new Guid(alignmentData.GUID));
            if (alignment == null)
                return;

            var element = alignment.Element as DirectShape;
            var type = document.GetElement(element.GetTypeId()) as DirectShapeType;
            if (element == null || type == null)
                throw new InvalidOperationException("Invalid alignment");

            // The existing stations are turned back into distances. This makes the comparison with
            // the incoming data like for like, since AlignmentData carries distances rather than
            // stations.
            AlignmentData existingData = new AlignmentData {
                JSON = AlignmentSchema.GetJSON(element),
                DisplayedStartDistance = Utilities.GetDistanceAtStation(element, alignment.DisplayedStartStation),
                DisplayedEndDistance = Utilities.GetDistanceAtStation(element, alignment.DisplayedEndStation)
            };
            // If alignment data were already up-to-date, return.
            if (existingData.Equals(data) && MatchesDocumentStationingUnits(element))
                return;

            var tbViewShapeBuilder = new ViewShapeBuilder(DirectShapeTargetViewType.DrawingView);
            foreach (var geoObj in alignmentData.TypeCurves2d)
            {
                tbViewShapeBuilder.AddCurve(geoObj as Curve);
            }
            foreach (var geoObj in alignmentData.Points2d)
            {
                tbViewShapeBuilder.AddPoint(geoObj as Point);
            }
            
            // The drawing-view shape is set before the model shape. Each SetShape call replaces
            // only the geometry for its own target, so the 2d and 3d sets are kept apart.
            type.SetShape(tbViewShapeBuilder);
            type.SetShape(new List<GeometryObject>(alignmentData.Points3d).Concat(alignmentData.TypeCurves3d).ToList());

            var alignmentGuid = alignmentData.GUID;
            var dsLib = DirectShapeLibrary.GetDirectShapeLibrary(document);
            // A GUID may be added to the definition library only once. An alignment created
            // earlier is already registered, so the type is added only when no definition is
            // found.
            var existing = dsLib.FindDefinitionType(alignmentGuid);
            if (existing == ElementId.InvalidElementId)
                dsLib.AddDefinitionType(alignmentGuid, type.Id);

            // The instance refers to the type through the library GUID, so the library must hold
            // that GUID before this call.
            var newshape = DirectShape.CreateGeometryInstance(document, alignmentGuid, alignmentData.InstanceTrf);
            element.SetShape(newshape);

            // The units are stored with the geometry so that MatchesDocumentStationingUnits can
            // later spot a change in the document's stationing setting.
            AlignmentSchema.SetGeometryStationingUnits(element, Utilities.GetStationingUnitsType(document).TypeId);
            AlignmentSchema.SetJSON(element, alignmentData.JSON);
            AlignmentSchema.SetGUID(element, alignmentData.GUID);

            AlignmentCell.SetName(element, alignmentData.Name);
            AlignmentCell.SetDescription(element, alignmentData.Description);
            // This runs after SetJSON. The conversion is given the element, whose stored data now
            // describe the new geometry, so the distance maps to a station on the updated
            // alignment.
            AlignmentCell.SetDisplayedStartStation(element, Utilities.GetStationAtDistance(element, alignmentData.DisplayedStartDistance));
            AlignmentCell.SetDisplayedEndStation(element, Utilities.GetStationAtDistance(element, alignmentData.DisplayedEndDistance));
        }

        private static DirectShape CreateAlignmentElement(Document doc, AlignmentData alignmentData)
        {
            RevitAlignmentData revitAlignmentData = new RevitAlignmentData(doc, alignmentData);

            var elementTypeName = Resources.AlignmentTypeName;
            // Duplicate names are not allowed, so the type name from resources must not already
            // belong to another type in the document.
            DirectShapeTypeOptions dsTypeOpt = new DirectShapeTypeOptions {AllowDuplicateNames = false};
            var dsType = DirectShapeType.Create(doc, elementTypeName,
                new ElementId(BuiltInCategory.OST_Alignments), dsTypeOpt);

            // Set geometry for DS type.
            dsType.AppendShape(new List<GeometryObject>(revitAlignmentData.TypeCurves3d),
                               DirectShapeTargetViewType.Model);
            // Points and curves are appended for both targets. Model geometry shows in 3d, and
            // drawing-view geometry shows in plan and drawing views.
            dsType.AppendShape(new List<GeometryObject>(revitAlignmentData.Points3d),
                               DirectShapeTargetViewType.Model);
            dsType.AppendShape(new List<GeometryObject>(revitAlignmentData.TypeCurves2d),
                               DirectShapeTargetViewType.DrawingView);
            dsType.AppendShape(new List<GeometryObject>(revitAlignmentData.Points2d),
                               DirectShapeTargetViewType.DrawingView);

            string guid = revitAlignmentData.GUID;
            var dsLib = DirectShapeLibrary.GetDirectShapeLibrary(doc);
            // The GUID is registered with the library before the instance is created, because
            // CreateElementInstance is given the same GUID.
            dsLib.AddDefinitionType(guid, dsType.Id);

            DirectShape ds = DirectShape.CreateElementInstance(
                doc,
                dsType.Id,
                new ElementId(BuiltInCategory.OST_Alignments),
                guid,
                revitAlignmentData.InstanceTrf);

            ds.ApplicationId = Resources.DefaultAlignmentApplicationId;
            ds.ApplicationDataId = Resources.DefaultAlignmentApplicationDataId; 
            
            DirectShapeOptions dsOpts = ds.GetOptions();
            // Users cannot move, copy, lock or retype the element. Its geometry is owned by the
            // stored alignment data and is rebuilt from it on update.
            dsOpts.AllowsChangeTypeId = false;
            dsOpts.AllowsCopy = false;
            dsOpts.AllowsLock = false;
            dsOpts.AllowsMove = false;
            dsOpts.PresentationType = PresentationTypeInternal.AScDoNotUse;
            // Tagging along the curve stays enabled so that station annotations can follow the
            // alignment.
            dsOpts.AllowsTagAlongCurve = true;
            ds.SetOptions(dsOpts);
            
            AlignmentSchema.SetGeometryStationingUnits(ds, Utilities.GetStationingUnitsType(doc).TypeId);
            AlignmentSchema.SetJSON(ds, revitAlignmentData.JSON);
            AlignmentSchema.SetGUID(ds, revitAlignmentData.GUID);
            
            // The cell is attached before its values are set, because the Set calls below write
            // into it.
            AlignmentCell.AttachCell(ds);
            AlignmentCell.SetName(ds, revitAlignmentData.Name);
            AlignmentCell.SetDescription(ds, revitAlignmentData.Description);
            // Displayed stations come from distances only after SetJSON. The conversion takes the
            // element, whose stored data describe this alignment.
            AlignmentCell.SetDisplayedStartStation(ds, Utilities.GetStationAtDistance(ds, revitAlignmentData.DisplayedStartDistance));
            AlignmentCell.SetDisplayedEndStation(ds, Utilities.GetStationAtDistance(ds, revitAlignmentData.DisplayedEndDistance));
            return ds;
        }

        /// <summary>
        ///     Returns the closest station to the given point.
        /// </summary>
        /// <param name="point">
        ///     3d or 2d point.
        /// </param>
        public double GetClosestStation(XYZ point)
        {
            using (var alignment = RevitAlignmentData.GetScaledAlignment(AlignmentSchema.GetJSON(Element)))
            {
                // Only the station output is used. The other values the service returns are
                // discarded.
                var status = AlignmentServer.ValuesByPoint(alignment, Document, point, out _, out _, out double station);
                if (status != AlignmentServiceStatus.Success)
                {
                    throw new InvalidOperationException("Internal error getting alignment data.");
                }
                return station;
            }
        }
        
        /// <summary>
        ///     Returns the closest 3d point on the alignment to the given point.
        /// </summary>
        /// <param name="point">
        ///     3d or 2d point.
        /// </param>
        public XYZ GetClosestPoint(XYZ point)
        {
            using (var alignment = RevitAlignmentData.GetScaledAlignment(AlignmentSchema.GetJSON(Element)))
            {
                // Only the nearest point is used. The returned point lies on the alignment in 3d,
                // even when the input point is 2d.
                var status = AlignmentServer.ValuesByPoint(alignment, Document, point, out _, out XYZ nearestPoint, out _);
                if (status != AlignmentServiceStatus.Success)
                {
                    throw new InvalidOperationException("Internal error getting alignment data.");
                }
                return nearestPoint;
            }
        }

        /// <summary>
        ///     Returns the 3d point on the alignment corresponding to the given station.
        /// </summary>
        /// <param name="station">
        ///     Station value.
        /// </param>
        public XYZ GetPointAtStation(double station)
        {
            using (var alignment = RevitAlignmentData.GetScaledAlignment(AlignmentSchema.GetJSON(Element)))
            {
                // Queries are limited to the displayed station range, not the full StartStation to
                // EndStation range. The comparisons allow a small tolerance at both ends.
                if (MathComparisonUtils.IsGreaterThan(station, DisplayedEndStation) ||
                    MathComparisonUtils.IsLessThan(station, DisplayedStartStation))
                {
                    throw new ArgumentException("Argument is out of bounds.", nameof(station));
                }
            
                // The second output, the distance, is not needed for a point query.
                var status = AlignmentServer.ValuesByStation(alignment, Document, station, out XYZ point, out _);
                if (status != AlignmentServiceStatus.Success)
                {
                    throw new InvalidOperationException("Internal error getting alignment data.");
                }
                return point;
            }
        }

        /// <summary>
        ///     Get the distance between the 2 stations along the horizontal alignment.
        /// </summary>
        public double GetDistance(double fromStation, double toStation)
        {
            using (var alignment = RevitAlignmentData.GetScaledAlignment(AlignmentSchema.GetJSON(Element)))
            {
                if (MathComparisonUtils.IsGreaterThan(fromStation, DisplayedEndStation) ||
                    MathComparisonUtils.IsLessThan(fromStation, DisplayedStartStation))
                {
                    throw new ArgumentException("Argument is out of bounds.", nameof(fromStation));
                }
                
                if (MathComparisonUtils.IsGreaterThan(toStation, DisplayedEndStation) ||
                    MathComparisonUtils.IsLessThan(toStation, DisplayedStartStation))
                {
                    throw new ArgumentException("Argument is out of bounds.", nameof(toStation));
                }
            
                // Both stations are turned into distances along the horizontal alignment, and
                // their difference is returned.
                var status = AlignmentServer.ValuesByStation(alignment, Document, fromStation, out _, out double fromDistance);
                if (status != AlignmentServiceStatus.Success)
                {
                    throw new InvalidOperationException("Internal error getting alignment data.");
                }
                status = AlignmentServer.ValuesByStation(alignment, Document, toStation, out _, out double toDistance);
                if (status != AlignmentServiceStatus.Success)
                {
                    throw new InvalidOperationException("Internal error getting alignment data.");
                }

                // The result is signed. It is negative when toStation lies before fromStation. For
                // example, from 200 to 150 gives -50 when distance tracks station one to one.
                return toDistance - fromDistance;
            }
        }
        
        /// <summary>
        /// Finds the vertical curve at the station and the parameter of the station's point on it.
        /// It returns false instead of throwing, so callers choose the exception to raise.
        /// </summary>
        private bool GetVerticalParam(Alignment3d alignment, double station, ref VCurve vCurve, ref double param)
        {
            if (alignment.Vertical == null)
            {
                throw new InvalidOperationException("Internal error getting alignment data.");
            }

            // The distance is needed to pick the vertical curve. The point's Z gives the elevation
            // used to place the station on that curve.
            var status = AlignmentServer.ValuesByStation(alignment, Document, station, out XYZ point, out var distance);
            if (status != AlignmentServiceStatus.Success)
            {
                return false;
            }

            var scode = alignment.Vertical.GetCurveAtDistance(distance, vCurve);
            if (!Utilities.Succeeded(scode, "GetVerticalParam"))
            {
                return false;
            }

            // The point is given in the profile plane. X is the distance along the alignment and Y
            // is the elevation, taken from the 3d point's Z.
            Vec2d pnt = new Vec2d { X = distance, Y = point.Z };
            bool found = vCurve.GetParamAtPoint(pnt, ref param);
            // A parameter outside 0 to 1 means the point lies off the curve found, so it counts as
            // a failure.
            if (!found || param < 0 || param > 1)
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        ///     Returns the tangent to the vertical alignment at the given station.
        /// </summary>
        public XYZ GetVCurveTangentAtStation(double station)
        {
            using (var alignment = RevitAlignmentData.GetScaledAlignment(AlignmentSchema.GetJSON(Element)))
            {
                if (MathComparisonUtils.IsGreaterThan(station, DisplayedEndStation) ||
                    MathComparisonUtils.IsLessThan(station, DisplayedStartStation))
                {
                    throw new ArgumentException("Argument is out of bounds.", nameof(station));
                }
                
                VCurve vCurve = new VCurve();
                // -1 lies outside the valid 0 to 1 range, so a value that is never set cannot pass
                // as a real parameter.
                double param = -1.0;
                if (!GetVerticalParam(alignment, station, ref vCurve, ref param))
                {
                    throw new InvalidOperationException("Internal error getting alignment data.");
                }

                var result = new Vec2d();
                bool rc = vCurve.GetTangent(param, result);
                if (!rc)
                {
                    throw new InvalidOperationException("Internal error getting alignment data.");
                }
                // The vector is in the profile plane, with X along the distance and Y as
                // elevation. It is not a direction in model coordinates, and Z is always 0.
                return new XYZ(result.X, result.Y, 0d);
            }
        }
        
        /// <summary>
        ///     Returns the normal to the vertical alignment at the given station.
        /// </summary>
        public XYZ GetVCurveNormalAtStation(double station)
        {
            using (var alignment = RevitAlignmentData.GetScaledAlignment(AlignmentSchema.GetJSON(Element)))
            {
                if (MathComparisonUtils.IsGreaterThan(station, DisplayedEndStation) ||
                    MathComparisonUtils.IsLessThan(station, DisplayedStartStation))
                {
                    throw new ArgumentException("Argument is out of bounds.", nameof(station));
                }
                
                VCurve vCurve = new VCurve();
                double param = -1.0;
                if (!GetVerticalParam(alignment, station, ref vCurve, ref param))
                {
                    throw new InvalidOperationException("Internal error getting alignment data.");
                }

                var result = new Vec2d();
                bool rc = vCurve.GetNormal(param, result);
                if (!rc)
                {
                    throw new InvalidOperationException("Internal error getting alignment data.");
                }
                // Like the tangent, this normal is in the profile plane, with X as distance and Y
                // as elevation. Z is always 0.
                return new XYZ(result.X, result.Y, 0d);
            }
        }
        
        /// <summary>
        ///     Returns the tangent to the horizontal alignment at the given station.
        /// </summary>
        public XYZ GetHCurveTangentAtStation(double station)
        {
            using (var alignment = RevitAlignmentData.GetScaledAlignment(AlignmentSchema.GetJSON(Element)))
            {
                if (MathComparisonUtils.IsGreaterThan(station, DisplayedEndStation) ||
                    MathComparisonUtils.IsLessThan(station, DisplayedStartStation))
                {
                    throw new ArgumentException("Argument is out of bounds.", nameof(station));
                }
                
                // The tangent comes from the horizontal geometry at the distance that matches the
                // station.
                double distance = alignment.GetDistanceAtStation(station);
                Vec3d point = new Vec3d();
                Vec3d tangent = new Vec3d();
                StatusCode scode = alignment.GetPointAtDistance(distance, point, tangent);
                if (!Utilities.Succeeded(scode, "GetHCurveTangentAtStation"))
                {
                    throw new InvalidOperationException("Internal error getting alignment data.");
                }

                // Z is dropped so that grade does not tilt the direction. The result is a unit
                // vector in plan.
                XYZ cross = new XYZ(tangent.X, tangent.Y, 0d);
                return cross.Normalize();
            }
        }
        
        /// <summary>
        ///     Returns the perpendicular to the horizontal alignment tangent at the given station.
        /// </summary>
        public XYZ GetHCurveNormalAtStation(double station)
        {
            using (var alignment = RevitAlignmentData.GetScaledAlignment(AlignmentSchema.GetJSON(Element)))
            {
                if (MathComparisonUtils.IsGreaterThan(station, DisplayedEndStation) ||
                    MathComparisonUtils.IsLessThan(station, DisplayedStartStation))
                {
                    throw new ArgumentException("Argument is out of bounds.", nameof(station));
                }
                
                double distance = alignment.GetDistanceAtStation(station);
                Vec3d point = new Vec3d();
                Vec3d tangent = new Vec3d();
                StatusCode scode = alignment.GetPointAtDistance(distance, point, tangent);
                if (!Utilities.Succeeded(scode, "GetHCurveNormalAtStation"))
                {
                    throw new InvalidOperationException("Internal error getting alignment data.");
                }
                
                // The perpendicular is flattened to plan and normalized, like the tangent. Z is
                // always 0.
                Vec3d perpendicular = Alignment3d.GetPerpendicular(tangent);
                XYZ cross = new XYZ(perpendicular.X, perpendicular.Y, 0d);
                return cross.Normalize();
            }
        }

        #endregion
    }
}
