/*
 * Builds property checks over a Revit energy analysis model and its exported gbXML file, each
 * reporting failures as a sequence of strings. Should wraps a boolean predicate so that a pass
 * yields no messages, a fail yields one empty message and a thrown exception yields a message with
 * its text and stack trace. The All... factories return functions of the document and detail model
 * that run a check on every surface, space, opening or zone and append a description of the
 * offending item to each message. WithSetting gates another check on the document's energy
 * settings, and AllXpathShould runs a predicate over nodes selected from the gbXML file.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PropertyTesting
{
    public class PropertyTestLibrary
    {


        /// <summary>
        /// Returns the literal text "null" for a missing element so callers can concatenate the
        /// result without their own null check.
        /// </summary>
        public static String nameOrnull(Autodesk.Revit.DB.Element e)
        {
            if (e == null) return "null"; else return e.Name;
        }



        public static String ConstructionInfo(EnergyAnalysisConstruction construction)
        {
            return construction.ConstructionName + "(" + construction.Name + "), " + construction.Description;
        }



        public static String SurfaceInfo(EnergyAnalysisSurface surface)
        {
            return surface.SurfaceName + " " +
                surface.Type + "(" + surface.SurfaceType + "), " +
                surface.OriginatingElementName + ", " +
                surface.SurfaceId + ", " +
                surface.GetConstruction().Name;
        }



        public static String SpaceInfo(EnergyAnalysisSpace space)
        {
            return space.SpaceName + "," +
                       space.ComposedName + "; " +
                       space.Description
                     + ", area=" + space.Area;

        }


        /// <summary>
        /// Each message that func yields for a surface gets that surface's SurfaceInfo appended.
        /// The doc argument is not used, and because SelectMany is lazy, surfaces are only read
        /// when the result is enumerated.
        /// </summary>
        public static Func<Document, EnergyAnalysisDetailModel, IEnumerable<string>> AllSurfaces(Func<EnergyAnalysisSurface, IEnumerable<string>> func)
        {
            return (Document doc, EnergyAnalysisDetailModel eam) =>
            {
                return eam.GetAnalyticalSurfaces().SelectMany(surface =>
                {
                    return func(surface).Select(s => s + " " + SurfaceInfo(surface));
                });
            };
        }



        /// <summary>
        /// Because the predicate goes through Should, a passing surface adds nothing and a failing
        /// one adds a single line that is a space followed by its description.
        /// </summary>
        public static Func<Document, EnergyAnalysisDetailModel, IEnumerable<string>> AllSurfacesShould(Func<EnergyAnalysisSurface, bool> pred)
        {
            return (Document doc, EnergyAnalysisDetailModel eam) =>
            {
                return eam.GetAnalyticalSurfaces().SelectMany(surface =>
                {
                    return PropertyTestLibrary.Should(pred)(surface).Select(s => s + " " + SurfaceInfo(surface));
                });
            };
        }



        /// <summary>
        /// Zones are collected from the document with a FilteredElementCollector instead of from
        /// the detail model, which this function ignores. Each failure is tagged with the zone
        /// element's Name.
        /// </summary>
        public static Func<Document, EnergyAnalysisDetailModel, IEnumerable<string>> AllZonesShould(Func<EnergyAnalysisZone, bool> pred)
        {
            return (Document revitDoc, EnergyAnalysisDetailModel _) =>
            {
                var zones = new FilteredElementCollector(revitDoc).OfClass(typeof(EnergyAnalysisZone));
                return zones.SelectMany(e =>
                {
                    var zone = (EnergyAnalysisZone)(e);
                    return PropertyTestLibrary.Should(pred)(zone).Select(z => z + " " + e.Name);
                });
            };
        }





        /// <summary>
        /// Settings are read each time the returned function runs, so the gate follows the
        /// document's current state. When settingPred is false, the empty list reads to callers the
        /// same as a check with no failures.
        /// </summary>
        public static Func<Document, EnergyAnalysisDetailModel, IEnumerable<string>> WithSetting(Func<EnergyDataSettings, bool> settingPred,
            Func<Document, EnergyAnalysisDetailModel, IEnumerable<string >> func)
        {
            return (Document doc, EnergyAnalysisDetailModel eam) =>
            {
                EnergyDataSettings settings = EnergyDataSettings.GetFromDocument(doc);
                if (settingPred(settings))
                    return func(doc, eam);
                else
                    return new List<string>(); 
            };
        }




        public static Func<Document, EnergyAnalysisDetailModel, IEnumerable<string>> AllSpaces(Func<EnergyAnalysisSpace, IEnumerable<string>> func)
        {
            return (Document doc, EnergyAnalysisDetailModel eam) =>
            {
                return eam.GetAnalyticalSpaces().SelectMany(space =>
                {
                    return func(space).Select(s => s + " " + SpaceInfo(space));
                });
            };
        }



        public static Func<Document, EnergyAnalysisDetailModel, IEnumerable<string>> AllOpeningsShould(Func<EnergyAnalysisOpening, bool> pred)
        {
            return (Document doc, EnergyAnalysisDetailModel eam) =>
            {
                return eam.GetAnalyticalOpenings().SelectMany(opening =>
                {
                    // The opening's name, type, surface type and originating element are appended
                    // inline to each failure message.
                    return Should(pred)(opening).Select(s => s + $" {opening.OpeningName} {opening.Type}({opening.OpeningType}), {opening.OriginatingElementName}");
                });
            };
        }


        /// <summary>
        /// Callers count failures by the number of strings returned. Only exceptions thrown while
        /// invoking pred are caught and turned into a message.
        /// </summary>
        public static Func<T, IEnumerable<String>> Should<T>(Func<T, Boolean> pred)
        {
            return (T t) =>
            {
                try
                {
                    if (pred.Invoke(t))
                        return new string[] { };
                    else
                        return new[] { "" };
                }
                catch (Exception e)
                {
                    return new[] { "Exception "+e.Message+" "+e.StackTrace.ToString()};
                }
            };
        }


        /// <summary>
        /// Counts distinct non-null spaces among the two: both null gives 0, the same non-null
        /// space twice gives 1, and two different non-null spaces give 2.
        /// </summary>
        public static int CountUniqueNotNull(EnergyAnalysisSpace a, EnergyAnalysisSpace b)
        {
            if (a == b)
            {
                return ((a == null) ? 0 : 1);
            }
            else
            {
                return ((a == null) ? 0 : 1) + ((b == null) ? 0 : 1);
            }
        }


        /// <summary>
        /// Counts non-null entries without removing duplicates, so a surface whose space and
        /// adjacent space are the same object yields 2.
        /// </summary>
        public static int AdjacentSpaces(EnergyAnalysisSurface surface)
        {
            var a = surface.GetAnalyticalSpace();
            var b = surface.GetAdjacentAnalyticalSpace();

            return (new List<EnergyAnalysisSpace> { a, b}).Count(space => space != null);
        }



        public static bool aproxEq(double a, double b)
        {
            // Absolute tolerance of 0.1, so 2.0 and 2.05 compare equal while 2.0 and 2.15 do not.
            return Math.Abs(a - b) < 0.1;
        }


        /// <summary>
        /// Checks the node itself first, then walks up parent elements until one carries an id
        /// attribute, returning a location such as "//Name@id=value", or an empty string if no
        /// ancestor has one.
        /// </summary>
        public static String NodeInfo(System.Xml.XmlNode node)
        {
            var ele = node as System.Xml.XmlElement;
            if (ele != null && ele.HasAttribute("id"))
            {
                return "//" + ele.Name + "@id=" + ele.GetAttribute("id");
            }
            var parent = (node.ParentNode as System.Xml.XmlElement);
            if (parent != null)
                return NodeInfo(parent);

            return "";
        }

        public static Func<Document, EnergyAnalysisDetailModel, string, IEnumerable<string>> AllXpathShould(String xpath, Func<System.Xml.XmlNode, System.Xml.XmlNamespaceManager, bool> pred)
        {
            // The gbXML file is loaded again on every call. The "gb" prefix is bound to the gbXML
            // namespace, so xpath must use gb: to match elements in that namespace.
            return (Document RevitDoc, EnergyAnalysisDetailModel eam, String gbxmlPath) =>
            {
                var list = new List<string>();
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.Load(gbxmlPath);
                System.Xml.XmlNode root = doc.DocumentElement;
                System.Xml.XmlNamespaceManager ns = new System.Xml.XmlNamespaceManager(doc.NameTable);
                ns.AddNamespace("gb", "http://www.gbxml.org/schema");
                System.Xml.XmlNodeList nodes = root.SelectNodes(xpath, ns);


                foreach (System.Xml.XmlNode node in nodes)
                {
                    // Each failing node adds one line of a space plus its location, matching the
                    // blank-message style that Should produces.
                    if (!pred(node, ns))
                        list.Add(" " + NodeInfo(node));
                }
                return list;
           };
        }
    }
}
