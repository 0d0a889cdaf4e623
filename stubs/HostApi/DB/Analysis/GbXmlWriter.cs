// Stand-in for the host's API: the host's gbXML export of the energy analysis model, in its plainest form: the campus's spaces
// and surfaces with their openings, the constructions, layers, materials, window types and zones, lengths in feet.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB.Analysis
{
    internal static class GbXmlWriter
    {
        private static readonly XNamespace Gb = "http://www.gbxml.org/schema";

        /// <summary>Writes the document's energy model; an export of the existing analysis needs one.</summary>
        public static bool Write(Document document, string path, GBXMLExportOptions options)
        {
            var model = EnergyAnalysisDetailModel.GetMainEnergyAnalysisDetailModel(document);
            // Only ExistingAnalysis demands a model: in the other modes this stub runs no analysis
            // of its own and writes just the analytical spaces, surfaces and openings already
            // stored in the document.
            if (model == null && options.ForceGbXMLExport == ForceGbxmlExportMode.ExistingAnalysis)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document has no energy analysis model to export.");
            }
            var toLocation = document.ActiveProjectLocation.GetTransform().Inverse;
            var spaces = new FilteredElementCollector(document).OfClass(typeof(EnergyAnalysisSpace)).Cast<EnergyAnalysisSpace>().ToList();
            var surfaces = new FilteredElementCollector(document).OfClass(typeof(EnergyAnalysisSurface)).Cast<EnergyAnalysisSurface>().ToList();
            var constructions = new FilteredElementCollector(document).OfClass(typeof(EnergyAnalysisConstruction)).Cast<EnergyAnalysisConstruction>().ToList();
            XElement Loops(System.Collections.Generic.IEnumerable<Polyloop> loops) => new XElement(Gb + "PlanarGeometry", loops.Select(loop =>
                new XElement(Gb + "PolyLoop", loop.GetPoints().Select(p => toLocation.OfPoint(p)).Select(p => new XElement(Gb + "CartesianPoint",
                    new[] { p.X, p.Y, p.Z }.Select(c => new XElement(Gb + "Coordinate", Number(c))))))));
            var root = new XElement(Gb + "gbXML",
                new XAttribute("version", "7.03"), new XAttribute("lengthUnit", "Feet"), new XAttribute("areaUnit", "SquareFeet"),
                new XAttribute("volumeUnit", "CubicFeet"), new XAttribute("temperatureUnit", "F"), new XAttribute("useSIUnitsForResults", "false"),
                new XElement(Gb + "Campus", new XAttribute("id", "campus"),
                    new XElement(Gb + "Building", new XAttribute("id", "building"), new XAttribute("buildingType", "Unknown"),
                        spaces.Select(space => new XElement(Gb + "Space", new XAttribute("id", "sp" + space.Id),
                            ZoneOf(space) is EnergyAnalysisZone zone ? new XAttribute("zoneIdRef", "zone" + zone.Id) : null,
                            new XElement(Gb + "Name", space.ComposedName), new XElement(Gb + "Area", Number(space.Area)),
                            new XElement(Gb + "Volume", Number(space.Volume)), new XElement(Gb + "CADObjectId", space.Id)))),
                    surfaces.Select(surface => new XElement(Gb + "Surface", new XAttribute("id", "su" + surface.Id),
                        new XAttribute("surfaceType", surface.Type),
                        surface.GetConstruction() is EnergyAnalysisConstruction c ? new XAttribute("constructionIdRef", "con" + c.Id) : null,
                        new XElement(Gb + "Name", surface.SurfaceName),
                        new[] { surface.GetAnalyticalSpace(), surface.GetAdjacentAnalyticalSpace() }.Where(s => s != null)
                            .Select(s => new XElement(Gb + "AdjacentSpaceId", new XAttribute("spaceIdRef", "sp" + s.Id))),
                        new XElement(Gb + "RectangularGeometry", new XElement(Gb + "Azimuth", Number(surface.Azimuth * 180 / Math.PI)),
                            new XElement(Gb + "Tilt", Number(surface.Tilt * 180 / Math.PI)),
                            new XElement(Gb + "Width", Number(surface.Width)), new XElement(Gb + "Height", Number(surface.Height))),
                        Loops(surface.GetPolyloops()),
                        surface.GetAnalyticalOpenings().Select(opening => new XElement(Gb + "Opening", new XAttribute("id", "op" + opening.Id),
                            new XAttribute("openingType", opening.Type),
                            opening.GetConstruction() is EnergyAnalysisConstruction oc ? new XAttribute("constructionIdRef", "con" + oc.Id) : null,
                            opening.GetWindowType() is EnergyAnalysisWindowType w ? new XAttribute("windowTypeIdRef", "wt" + w.Id) : null,
                            new XElement(Gb + "Name", opening.OpeningName),
                            new XElement(Gb + "RectangularGeometry", new XElement(Gb + "Width", Number(opening.Width)), new XElement(Gb + "Height", Number(opening.Height))),
                            Loops(opening.GetPolyloops()), new XElement(Gb + "CADObjectId", opening.Id))),
                        new XElement(Gb + "CADObjectId", surface.Id)))),
                constructions.Select(c => new XElement(Gb + "Construction", new XAttribute("id", "con" + c.Id),
                    new XAttribute("constructionIsSchematic", c.IsSchematic ? "true" : "false"),
                    double.IsNaN(c.HeatTransferCoefficient) ? null : new XElement(Gb + "U-value", new XAttribute("unit", "WPerSquareMeterK"), Number(c.HeatTransferCoefficient)),
                    double.IsNaN(c.Absorptance) ? null : new XElement(Gb + "Absorptance", new XAttribute("unit", "Fraction"), Number(c.Absorptance)),
                    c.GetMaterialIds().Count == 0 ? null : new XElement(Gb + "LayerId", new XAttribute("layerIdRef", "lay" + c.Id)),
                    new XElement(Gb + "Name", c.ConstructionName))),
                constructions.Where(c => c.GetMaterialIds().Count > 0).Select(c => new XElement(Gb + "Layer", new XAttribute("id", "lay" + c.Id),
                    c.GetMaterialIds().Select(m => new XElement(Gb + "MaterialId", new XAttribute("materialIdRef", "mat" + m))))),
                new FilteredElementCollector(document).OfClass(typeof(EnergyAnalysisMaterial)).Cast<EnergyAnalysisMaterial>().Select(m =>
                    new XElement(Gb + "Material", new XAttribute("id", "mat" + m.Id), new XElement(Gb + "Name", m.MaterialName),
                        // The host's internal units are feet: the file's are metres.
                        Value("R-value", "SquareMeterKPerW", m.ThermalResistance, 1.0), Value("Thickness", "Meters", m.Thickness, 0.3048),
                        Value("Conductivity", "WPerMeterK", m.ThermalConductivity, 0.3048), Value("Density", "KgPerCubicM", m.Density, 35.3146667),
                        Value("SpecificHeat", "JPerKgK", m.SpecificHeatCapacity, 0.09290304))),
                new FilteredElementCollector(document).OfClass(typeof(EnergyAnalysisWindowType)).Cast<EnergyAnalysisWindowType>().Select(w =>
                    new XElement(Gb + "WindowType", new XAttribute("id", "wt" + w.Id), new XElement(Gb + "Name", w.WindowTypeName),
                        Value("U-value", "WPerSquareMeterK", w.HeatTransferCoefficient, 1.0),
                        double.IsNaN(w.Transmittance) ? null : new XElement(Gb + "Transmittance", Number(w.Transmittance)))),
                new FilteredElementCollector(document).OfClass(typeof(EnergyAnalysisZone)).Select(zone =>
                    new XElement(Gb + "Zone", new XAttribute("id", "zone" + zone.Id), new XElement(Gb + "Name", zone.Name), new XElement(Gb + "CADObjectId", zone.Id))));
            new XDocument(root).Save(path);
            return true;
        }

        private static EnergyAnalysisZone ZoneOf(EnergyAnalysisSpace space) =>
            space.Document.GetElement(space.get_Parameter(BuiltInParameter.SPACE_ASSOCIATED_ZONE_ID)?.AsElementId()) as EnergyAnalysisZone;

        /// <summary>A value the model has (neither zero nor unset), in the file's unit.</summary>
        private static XElement Value(string name, string unit, double value, double scale) =>
            value == 0 || double.IsNaN(value) ? null : new XElement(Gb + name, new XAttribute("unit", unit), Number(value * scale));

        private static string Number(double value) => value.ToString("R", CultureInfo.InvariantCulture);
    }
}
