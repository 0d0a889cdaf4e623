/*
 * Reads a LandXML file into site surfaces that a Revit site link can use. Load parses the XML,
 * checks for a LandXML element and calls Parse. Parse reads each Surface element through
 * ParseSurface, keeps composite surfaces apart, merges surfaces that share a GUID description,
 * renames duplicate names, and then reads units and the coordinate system. A fault inside one
 * surface is journaled and only that surface is dropped. A fault at file level is shown to the
 * user and rethrown as AbortSiteLinkException, as is a file that yields no surface.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SiteLinker.ADP;

namespace SiteLinker
{
    public class LandXMLFile : SiteFile
    {
        /// <summary>
        /// Set only once the LandXML element check passes; Parse and the unit and coordinate-system
        /// parsers read from it.
        /// </summary>
        private XmlDocument m_xmlDoc;
        /// <summary>
        /// Surfaces named by a SurfVolume entry; they are held here instead of in the inherited
        /// Surfaces list.
        /// </summary>
        private List<SiteSurface> m_CompositeSurfaces;

        public LandXMLFile(string fullPath)
          : base(fullPath)
        {
        }

        /// <summary>
        /// Load must finish before any surface, unit or coordinate data is read. Parse runs inside
        /// the try, so an AbortSiteLinkException it throws (for example "No surface in the file.")
        /// is reported as InvalidXML.
        /// </summary>
        public override void Load()
        {
            try
            {
                // read an image of the .xml file as an XML document
                var landXmlDocument = new XmlDocument();
                // With no resolver, external entities and DTDs referenced by the file are not
                // fetched.
                landXmlDocument.XmlResolver = null;
                landXmlDocument.Load(FullPath);

                // check to see if this is truly a landxml file
                XmlNodeList landXmlNode = landXmlDocument.GetElementsByTagName("LandXML");
                // GetElementsByTagName searches the whole document, so a LandXML element anywhere
                // passes this check, not just at the root.
                if (landXmlNode.Count < 1)
                    throw new Exception("Not a LandXML file.");

                m_xmlDoc = landXmlDocument;
                m_CompositeSurfaces = new List<SiteSurface>();

                // parse the xml
                Parse();
                // Runs only when Parse did not throw.
                GetSize();
            }
            catch (PathTooLongException e)
            {
                // A path that is too long gets its own error type. Every other failure falls to
                // the general handler below.
                ErrorHandlingUtils.GetInstance().ShowLinkError(ErrorType.PathTooLong, e.Message);
                throw new AbortSiteLinkException(e.Message);
            }
            catch (Exception e)
            {
                ErrorHandlingUtils.GetInstance().ShowLinkError(ErrorType.InvalidXML, e.Message);
                throw new AbortSiteLinkException(e.Message);
            }

            // Reached after a successful parse. It catches files whose every Surface was dropped
            // by ParseSurface or went into the composite list.
            if (Surfaces.Count == 0)
            {
                ErrorHandlingUtils.GetInstance().ShowLinkError(ErrorType.NoValidSurface, null);
                throw
                  new AbortSiteLinkException("No valid surface in file.");
            }
        }

        /// <summary>
        /// The first surface keeps its name. Each later surface with the same name gets a numbered
        /// suffix that skips names other surfaces already use.
        /// </summary>
        private void RenameDuplicatedNames()
        {
            Dictionary<string, int> containedCount = new Dictionary<string, int>();
            Dictionary<string, SiteSurface> existingSurfaces = new Dictionary<string, SiteSurface>();
            foreach (SiteSurface surface in Surfaces)
            {
                // Holds every original name, so a generated name such as "EG(1)" will not clash
                // with a surface that was really called "EG(1)".
                existingSurfaces[surface.Name] = surface;
            }

            foreach (SiteSurface surface in Surfaces)
            {
                // The stored value is the next suffix to try. For surfaces A, A, A the second
                // becomes "A(1)" and the third "A(2)". If a surface named "A(1)" already exists,
                // the second becomes "A(2)" and the third "A(3)".
                if (!containedCount.ContainsKey(surface.Name))
                {
                    containedCount[surface.Name] = 1;
                }
                else
                {
                    int count;
                    string name;
                    do
                    {
                        // Post-increment: the current value goes into the name, and the stored
                        // value moves on for the next duplicate or retry.
                        count = containedCount[surface.Name]++;
                        name = string.Format("{0}({1})", surface.Name, count);
                    }
                    // make sure not conflicting with exisitng names of other surfaces
                    while (existingSurfaces.ContainsKey(name));

                    // Renaming happens after the do-loop, so containedCount stays keyed by the
                    // original name.
                    surface.Name = name;
                }
            }
        }

        /// <summary>
        /// Any exception, including a missing linearUnit attribute or an unusual Units layout, ends
        /// in the Foot default and leaves HasValidUnits unset.
        /// </summary>
        private void ParseUnits()
        {
            try
            {
                XmlNodeList units = m_xmlDoc.GetElementsByTagName("Units");
                // There must be exactly one Units element, and it must have exactly one child
                // element such as Metric or Imperial.
                if (units.Count != 1 || units[0].ChildNodes.Count != 1)
                    throw new AbortSiteLinkException("Has more than one unit.");
                XmlNode metric = units[0].FirstChild;
                // The DisplayUnit is set only for Metric; any other child name leaves it as it
                // was.
                if (string.Compare(metric.Name, "Metric", true) == 0)
                    Units.DisplayUnit = DisplayUnit.METRIC;
                XmlNode linearUnit = metric.Attributes["linearUnit"];
                LinearUnit unitDesired = LinearUnit.Foot;
                var digitMatch = new Regex(@"\d");
                // Enum.TryParse also accepts numeric strings such as "2", so any value with a
                // digit is rejected. Only a named LinearUnit member, in any letter case, is used.
                if (!digitMatch.IsMatch(linearUnit.Value) &&
                  Enum.TryParse(linearUnit.Value, true, out unitDesired))
                {
                    // use xml units only if its linearUnit match enumeration (e.g.: Foot, Mile, Yard, USSurveyFoot, Inch)
                    Units.LinearUnit = unitDesired;
                    HasValidUnits = true;
                }
            }
            catch (Exception)
            {
                // A failed TryParse that throws nothing leaves LinearUnit as it was; only an
                // exception forces Foot.
                Units.LinearUnit = LinearUnit.Foot;
            }
        }

        /// <summary>
        /// Returns null when any step fails, so the caller drops that surface. A missing name or
        /// desc attribute leaves those properties null.
        /// </summary>
        private SiteSurface ParseSurface(XmlNode surfaceNode)
        {
            SiteSurface curSurface = null;
            try
            {
                // create the building site
                curSurface = new SiteSurface(surfaceNode.Attributes.GetNamedItem("name")?.Value.ToString());
                curSurface.Description = surfaceNode.Attributes.GetNamedItem("desc")?.Value.ToString();
                // The Count test runs before the null test, so the null test never guards it.
                if (surfaceNode.ChildNodes.Count == 0 || null == surfaceNode.ChildNodes)
                    throw new AbortSiteLinkException("No surface found.");

                // boundary parser
                XmlNode boundaries = surfaceNode["SourceData"]?["Boundaries"];
                if (boundaries != null)
                {
                    List<SiteBoundary> sbs = new List<SiteBoundary>();
                    foreach (XmlNode child in boundaries.ChildNodes)
                    {
                        if (string.Compare(child.Name, "Boundary", true) == 0)
                        {
                            // bndType is matched with case; values other than "outer" and "void",
                            // or no attribute, give BoundaryType.Unknown.
                            XmlNode boundaryType = child.Attributes.GetNamedItem("bndType");
                            string boundaryTypeString = boundaryType == null ? string.Empty : boundaryType.Value;
                            bool IsHaveOuterBoundary = false;
                            BoundaryType bt = BoundaryType.Unknown;
                            switch (boundaryTypeString)
                            {
                                case "outer":
                                    bt = BoundaryType.Outer;
                                    if (IsHaveOuterBoundary)
                                        throw new AbortSiteLinkException("Found more than one outer boundaries.");
                                    IsHaveOuterBoundary = true;
                                    break;
                                case "void":
                                    bt = BoundaryType.Void;
                                    break;
                                default:
                                    break;
                            }
                            XmlNode edgeTrimStr = child.Attributes.GetNamedItem("edgeTrim");
                            // bool.Parse throws on anything but "true" or "false" (any case),
                            // which drops the whole surface.
                            bool edgeTrim = edgeTrimStr != null && bool.Parse(edgeTrimStr.Value);
                            SiteBoundary sb = new SiteBoundary(bt, edgeTrim);
                            // Matches PntList2D or PntList3D in any case. Other child names give
                            // an empty "step" group, TryParse fails, and the child is skipped.
                            Regex pntListRegex = new Regex("PntList(?<step>[23])D", RegexOptions.IgnoreCase);
                            foreach (XmlNode bdn in child.ChildNodes)
                            {
                                int step = 0;
                                if (int.TryParse(pntListRegex.Match(bdn.Name).Groups["step"].Value, out step))
                                {
                                    IList<XYZ> pnts;
                                    // A failed parse aborts the surface. Points from several
                                    // PntList children of one boundary are appended in order.
                                    if (!bdn.InnerText.TryParseSSV(step, out pnts))
                                        throw new AbortSiteLinkException(string.Format("Invalid {0}D boundary point count.", step));
                                    sb.PointList.AddRange(pnts);
                                }
                            }
                            sbs.Add(sb);
                        }
                    }
                    curSurface.Boundaries = sbs;
                }

                // definition parser, different between LandXMLFile & LMVFile
                XmlNode definition = surfaceNode["Definition"];
                // A missing Definition element makes this indexer throw NullReferenceException,
                // which the catch below turns into a dropped surface.
                XmlNode points = definition["Pnts"];
                if (points == null)
                    throw new AbortSiteLinkException("Less than 3 points.");

                // Maps each LandXML point id to its zero-based position in curSurface.Points, in
                // document order. For example, ids 10, 7 and 42 map to 0, 1 and 2, so ids can be
                // sparse or unordered.
                var Id2Pnt = new Dictionary<int, int>();
                // Load the points we will use when creating the faces
                foreach (XmlNode p in points.ChildNodes)
                {
                    // the order of ID doesn't matter.
                    int id = 0;
                    if (!int.TryParse(p.Attributes.GetNamedItem("id").Value, out id))
                        throw new AbortSiteLinkException("Invalid id for point.");
                    try
                    {
                        // Dictionary.Add throws on a repeated key; that is rethrown as a
                        // duplicate-id error.
                        Id2Pnt.Add(id, Id2Pnt.Count);
                    }
                    catch
                    {
                        throw new AbortSiteLinkException("Duplicate point id.");
                    }

                    XYZ curPoint;
                    if (!p.InnerText.TryParseSSV(out curPoint))
                        throw new AbortSiteLinkException("Surface contains invalid point.");
                    curSurface.Points.Add(curPoint);
                }
                // A surface needs at least three points to form a face.
                if (curSurface.Points.Count < 3)
                    throw new AbortSiteLinkException("Less than 3 points.");

                // the faces are optional in landxml
                XmlNode faces = definition["Faces"];
                // HasPointsOnlySurfaces is a file-wide flag. One surface without faces sets it,
                // and nothing here clears it.
                if (faces == null || faces.ChildNodes.Count == 0 || null == faces.ChildNodes)
                {
                    HasPointsOnlySurfaces = true;
                }
                else
                {
                    // Load the faces
                    foreach (XmlNode f in faces.ChildNodes)
                    {
                        string[] faceValues = f.InnerText.CleanAndSplitSpace();
                        // Only the first three values are used. Fewer than three, or a value that
                        // is not an integer, throws and drops the surface.
                        int p1 = int.Parse(faceValues[0]);
                        int p2 = int.Parse(faceValues[1]);
                        int p3 = int.Parse(faceValues[2]);

                        SiteFace curFace;
                        try
                        {
                            // Face values are LandXML point ids, not positions. A face "10 7 42"
                            // with the map above becomes indices 0, 1 and 2. An unknown id raises
                            // KeyNotFoundException.
                            curFace = new SiteFace(Id2Pnt[p1], Id2Pnt[p2], Id2Pnt[p3]);
                        }
                        catch
                        {
                            throw new AbortSiteLinkException("No corresponding point for face.");
                        }

                        // check if the face is invisible.
                        XmlNode flipStatus = f.Attributes.GetNamedItem("i");    // the value is either 1 or 0.
                        // Any value other than "1", or no attribute, leaves the face visible.
                        if (flipStatus != null && string.Compare(flipStatus.Value, "1", true) == 0)
                            curFace.Invisible = true;

                        curSurface.Faces.Add(curFace);
                    }
                }
            }
            catch (Exception e)
            {
                // Partly built surfaces are discarded; the user is warned by surface name, and the
                // journal gets the detail.
                if (curSurface != null)
                {
                    ErrorHandlingUtils.GetInstance().AddReadLandXMLWarning(curSurface.Name);
                    ErrorHandlingUtils.GetInstance().WriteToJournal(string.Format("{0}: {1}", surfaceNode.Name, e.Message));
                    return null;
                }
                else
                {
                    // curSurface is still null here, so the method returns null after journaling.
                    ErrorHandlingUtils.GetInstance().WriteToJournal(e.Message);
                }
            }
            return curSurface;
        }

        private void ParseCoordinateSystem()
        {
            try
            {
                // load LandXml <CoordinateSystem> element, and set the coordinate system information
                XmlNodeList coordSysList = m_xmlDoc.GetElementsByTagName("CoordinateSystem");
                // With no CoordinateSystem, or more than one, all coordinate-system properties and
                // flags stay as they were.
                if (coordSysList.Count != 1)
                {
                    throw new AbortSiteLinkException("File contains no or more than one Coordinate System.");
                }
                var coordSys = coordSysList[0];
                // A missing system name attribute throws here and is only journaled, leaving HasValidCS
                // and HasRefPoint unset.
                CoordinateSystem = coordSys.Attributes["ogcWktCode"]?.Value ?? string.Empty;
                CoordinateSysName = coordSys.Attributes["horizontalCoordinateSystemName"].Value;
                // Either a WKT code or a system name alone is enough to count as valid.
                HasValidCS = !string.IsNullOrWhiteSpace(CoordinateSystem + CoordinateSysName);

                //get transformation from FieldNote element
                if (coordSys["FieldNote"] == null)
                {
                    HasRefPoint = false;
                    return;
                }

                // Set before GetTransformation runs, so an exception there is journaled with
                // HasRefPoint still true.
                HasRefPoint = true;
                var fieldNote = coordSys["FieldNote"].InnerText;
                GetTransformation(fieldNote);
            }
            catch (Exception e)
            {
                ErrorHandlingUtils.GetInstance().WriteToJournal(e.Message);
            }
        }

        /// <summary>
        /// Parses the loaded landxml document
        /// </summary>
        private void Parse()
        {
            //get composite surface names
            List<string> compSurfaceNames = new List<string>();
            // Composite surface names are collected first, so they can be matched against each
            // parsed surface by its original name, before any renaming.
            XmlNodeList surfVolumesList = m_xmlDoc.GetElementsByTagName("SurfVolumes");
            foreach (XmlNode surfVolumes in surfVolumesList)
            {
                foreach (XmlNode childNode in surfVolumes.ChildNodes)
                {
                    // The SurfVolume element name is compared ignoring case; a SurfVolume with no
                    // name attribute adds nothing.
                    if (string.Compare(childNode.Name, "SurfVolume", true) == 0)
                    {
                        XmlNode nodeName = childNode.Attributes.GetNamedItem("name");
                        if (nodeName != null)
                            compSurfaceNames.Add(nodeName.Value);
                    }
                }
            }

            // Load all surfaces
            XmlNodeList surfaceList = m_xmlDoc.GetElementsByTagName("Surface");
            // Tag matching is exact, so a "Surfaces" container element is not picked up, only
            // "Surface" elements.
            if (null == surfaceList || surfaceList.Count == 0)
            {
                throw new AbortSiteLinkException("No surface in the file.");
            }
            foreach (XmlNode surfaceNode in surfaceList)
            {
                SiteSurface curSurface = ParseSurface(surfaceNode);
                if (null != curSurface)
                {
                    if (compSurfaceNames.Contains(curSurface.Name))
                    {
                        m_CompositeSurfaces.Add(curSurface);
                    }
                    else
                    {
                        // Surfaces whose description parses as a GUID are merged: points and faces
                        // of a later one are appended to the first surface with the same description.
                        Guid guid = Guid.Empty;
                        bool isParseSuccess = Guid.TryParse(curSurface.Description, out guid);
                        if (!isParseSuccess)
                        {
                            Surfaces.Add(curSurface);
                            continue;
                        }
                        else
                        {
                            // Only the first earlier surface with the same description receives
                            // the merge. The later surface's name and boundaries are not carried
                            // over.
                            IEnumerable<SiteSurface> surfaces = Surfaces.Where(surface => surface.Description == curSurface.Description && curSurface.Description != string.Empty);
                            if (null != surfaces && surfaces.Count() != 0)
                            {
                                SiteSurface existingSameSurface = surfaces.ElementAt(0);
                                // The later surface's points are appended, and its face indices
                                // are shifted past the points already there.
                                int pointOffset = existingSameSurface.Points.Count;
                                existingSameSurface.Points.AddRange(curSurface.Points);
                                foreach (var face in curSurface.Faces)
                                {
                                    // For example, if the first surface already holds 100 points,
                                    // a face (0, 1, 2) of the later surface becomes (100, 101,
                                    // 102).
                                    face.Indices = face.Indices.Select(index => index + pointOffset).ToList();
                                    existingSameSurface.Faces.Add(face);
                                }
                            }
                            else
                            {
                                Surfaces.Add(curSurface);
                            }
                        }
                    }
                }
            }
            // Runs after merging, so merged surfaces do not take part in renaming, and composite
            // surfaces are never renamed.
            RenameDuplicatedNames();

            // Both parsers catch and journal their own exceptions, so bad unit or coordinate data
            // never stops Load.
            ParseUnits();
            ParseCoordinateSystem();
        }
    }
}
