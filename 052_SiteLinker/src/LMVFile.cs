/*
 * Reads an LMV terrain package from a local folder into the SiteFile model: units, triangle
 * surfaces, coordinate system and size. Subclasses fetch or unpack the package and then call the
 * protected Load with its folder. Load opens the package, runs the parsers in a fixed order and
 * closes the package even when a parser aborts. Within each surface, near-equal vertices are
 * merged into unique points, and each three consecutive vertices are rebuilt as a triangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using LMVTKInterop;
using SiteLinker.ADP;

namespace SiteLinker
{
    public abstract class LMVFile : SiteFile
    {
        private LMVPackage package;

        public LMVFile(string fullPath) : base(fullPath)
        {
        }

        protected void Load(string lmvPath)
        {
            package = new LMVPackage(lmvPath);
            try
            {
                // A package that cannot be opened is reported with the same no-valid-surface error
                // as one whose surfaces are all unusable.
                if (!package.Open())
                {
                    ErrorHandlingUtils.GetInstance().ShowLinkError(ErrorType.NoValidSurface, null);
                    throw new AbortSiteLinkException("No valid surface in file.");
                }


                ParseUnits();
                ParseSurfaces();
                ParseCoordinateSystem();
                // GetSize is supplied by the subclass and runs last, only after every parser has
                // succeeded.
                GetSize();
            }
            finally
            {
                package.Close();
            }
        }

        /// <summary>
        /// Key comparer for the vertex map: equality uses IsAlmostEqualTo, and the hash is the sum
        /// of the hashes of X, Y and Z.
        /// </summary>
        class XYZComparer : IEqualityComparer<XYZ>
        {
            public bool Equals(XYZ x, XYZ y)
            {
                return x.IsAlmostEqualTo(y);
            }

            public int GetHashCode(XYZ obj)
            {
                return obj.X.GetHashCode() + obj.Y.GetHashCode() + obj.Z.GetHashCode();
            }
        }

        private void ParseUnits()
        {
            string unit = package.GetUnit();
            // A missing or blank unit leaves Units untouched and HasValidUnits false, and nothing
            // is reported.
            if (string.IsNullOrWhiteSpace(unit))
                return;

            ADPWorker.ReportUnit(unit);

            switch (unit)
            {
                case "ft":
                    Units.DisplayUnit = DisplayUnit.IMPERIAL;
                    Units.LinearUnit = LinearUnit.Foot;
                    break;
                case "us-ft":
                    Units.DisplayUnit = DisplayUnit.IMPERIAL;
                    Units.LinearUnit = LinearUnit.USSurveyFoot;
                    break;
                case "in":
                    Units.DisplayUnit = DisplayUnit.IMPERIAL;
                    Units.LinearUnit = LinearUnit.Inch;
                    break;
                case "mi":
                    Units.DisplayUnit = DisplayUnit.IMPERIAL;
                    Units.LinearUnit = LinearUnit.Mile;
                    break;
                case "yard":
                    Units.DisplayUnit = DisplayUnit.IMPERIAL;
                    Units.LinearUnit = LinearUnit.Yard;
                    break;
                case "mm":
                    Units.DisplayUnit = DisplayUnit.METRIC;
                    Units.LinearUnit = LinearUnit.Millimeter;
                    break;
                case "cm":
                    Units.DisplayUnit = DisplayUnit.METRIC;
                    Units.LinearUnit = LinearUnit.Centimeter;
                    break;
                case "m":
                    Units.DisplayUnit = DisplayUnit.METRIC;
                    Units.LinearUnit = LinearUnit.Meter;
                    break;
                case "km":
                    Units.DisplayUnit = DisplayUnit.METRIC;
                    Units.LinearUnit = LinearUnit.Kilometer;
                    break;
                // Any other unit string is still reported, but it leaves Units unchanged and
                // HasValidUnits false.
                default:
                    return;
            }
            HasValidUnits = true;
        }

        private void ParseSurfaces()
        {
            // Load all surfaces
            var surfaces = package.GetSurfaceInfoList();
            // GetSurfaceInfoList maps each surface name to the indices of the fragments whose
            // vertices make up that surface.
            if (surfaces.Count == 0)
            {
                ErrorHandlingUtils.GetInstance().ShowLinkError(ErrorType.NoValidSurface, null);
                throw new AbortSiteLinkException("No valid surface in file.");
            }

            // A face collects three point indices; it is then stored and replaced by a new one.
            SiteFace curFace = new SiteFace();

            foreach (string surfaceName in surfaces.Keys)
            {
                // Load points and faces from LMV
                // all surfaces are read from one LMV package
                List<List<double>> points = new List<List<double>>();
                // The vertices of all fragments in one group are concatenated, so each consecutive
                // triple still forms one triangle.
                foreach (uint index in surfaces[surfaceName])
                {
                    // some of LMV packages contain only one surface
                    // we'll start by assuming that there is one SiteSurface per LMV package
                    points.AddRange(package.GetVertexList(index));
                }

                Dictionary<XYZ, int> ptMap = new Dictionary<XYZ, int>(new XYZComparer());

                // The display name is taken from the first fragment of the group.
                string name = package.GetSurfaceName(surfaces[surfaceName][0]);
                SiteSurface curSurface = new SiteSurface(name);
                for (int j = 0; j < points.Count; j++)
                {
                    XYZ curPt = new XYZ(points[j][0], points[j][1], points[j][2]);
                    int nUniqueIndex;
                    // Example: vertices p0 to p5, where p3 matches p1, give indices 0,1,2 and
                    // 1,3,4. The two faces then share point 1, and the surface holds five points.
                    if (!ptMap.TryGetValue(curPt, out nUniqueIndex))
                    {
                        // A new point's index is the map size before insertion, so indices are
                        // handed out 0, 1, 2 in first-seen order.
                        nUniqueIndex = ptMap.Count;
                        ptMap.Add(curPt, ptMap.Count);
                    }

                    curFace.Indices.Add(nUniqueIndex);
                    // Every third vertex (j = 2, 5, 8, ...) closes a triangle.
                    if (j % 3 == 2)
                    {
                        curSurface.Faces.Add(curFace);
                        curFace = new SiteFace();
                    }
                }

                foreach (var pt in ptMap.Keys)
                {
                    curSurface.Points.Add(pt);
                }
                // A surface with fewer than three unique points or no face is dropped without an
                // error, but it is still written to the journal.
                if (curSurface.Points.Count > 2 && curSurface.Faces.Count > 0)
                {
                    Surfaces.Add(curSurface);
                }
                ErrorHandlingUtils.GetInstance().WriteToJournal("Surface name: " + curSurface.Name + ";points count: " + curSurface.Points.Count.ToString()
                    + "; faces count: " + curSurface.Faces.Count.ToString());
            }

            // The load aborts only when every group was dropped.
            if (Surfaces.Count == 0)
            {
                ErrorHandlingUtils.GetInstance().ShowLinkError(ErrorType.NoValidSurface, null);
                throw new AbortSiteLinkException("No valid surface in file.");
            }
        }

        private void ParseCoordinateSystem()
        {
            // because LMV packages are created from straight dwg files in ADP, there is no <CoordinateSystem>
            // element set as part of OGC definitions.
            // the presence of transformation and geospatial information can only be checked on the LMV file

            var georef = package.GetGeoReference();
            // Only the name is read from the georeference. The WKT field is set empty, so
            // HasValidCS rests on the name alone.
            CoordinateSysName = georef.CoordinateSystem;
            CoordinateSystem = "";
            HasValidCS = !string.IsNullOrWhiteSpace(CoordinateSysName);

            // A blank transformation means there is no reference point; otherwise the string is
            // passed to the shared GetTransformation.
            if (string.IsNullOrWhiteSpace(georef.Transformation))
            {
                HasRefPoint = false;
                return;
            }

            HasRefPoint = true;
            GetTransformation(georef.Transformation);
        }
    }
}
