/*
 * Runs property checks against a gbXML file exported from a Revit energy analysis model, and
 * against the energy analysis model itself. Each GbxmlProperty's SetUp creates a building-element
 * energy model inside a transaction and exports it to a fixed file in the working directory. Run
 * finds that model and passes the document, the model and the file path to the entry's Check
 * delegate, which returns violation messages. The checks are schema validation, XPath predicates
 * on element counts, dates and attributes, and geometric tests that parse PolyLoop vertices into
 * Vector3 values. An empty result means the check found no violations.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
namespace PropertyTesting;
using System.Numerics;
using System.Xml;
using System.Xml.Schema;
using System.Globalization;

/// <summary>
/// Holds the catalogue of gbXML properties and the helpers they use. The geometry helpers depend on
/// the namespace manager mapping the prefix gb, because every XPath they run is written with that
/// prefix.
/// </summary>
public class GbxmlProps {
    /// <summary>
    /// Each entry pairs a Why text with a Check delegate whose signature is document, energy model,
    /// file path. Most entries wrap a node predicate with AllXpathShould. In those predicates, true
    /// means the matched node satisfies the rule.
    /// </summary>
    public static readonly List<GbxmlProperty> GbxmlProperties = [
        new GbxmlProperty() {
            // Validate binds the schema file at list construction, resolved from the application
            // base directory. The .xsd must therefore sit beside the assembly. The strict entry
            // below uses the same namespace with a different file.
            Why = "Should validate against latest gbxml scheme",
            TODO = "REVIT-175098...",
            TODO_ATF = "REVIT-224101",
            Check = GbxmlProps.Validate(
                "http://www.gbxml.org/schema",
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GreenBuildingXML.xsd")
            ),
        },
        new GbxmlProperty() {
            Why = "Should validate against our understanding of the gbxml schema, see GreenBuildingXML_strict.xsd",
            TODO_ATF = "REVIT-226334",
            Check = GbxmlProps.Validate(
                targetNamespace: "http://www.gbxml.org/schema",
                path: Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GreenBuildingXML_strict.xsd")
            ),
        },
        new GbxmlProperty() {
            Why = "EAM should match gbxml",
            TODO_ATF = "waiting on ATF 14.6",
            Check = EnergyAnalysis.PropertyTests.MatchEamAndGbxml.EamMatchesgbxml,
        },
        new GbxmlProperty() {
            Why = "EAM should match gbxml exactly",
            TODO = "REVIT-220071,REVIT-219535,...",
            TODO_ATF = "REVIT-224103,REVIT-226830,REVIT-226831,...",
            Check = EnergyAnalysis.PropertyTests.MatchEamAndGbxmlStrict.EamMatchesgbxmlStrict,
        },
        new GbxmlProperty() {
            Why = "Openstudio assumes 1 or more MaterialId per layer, see REVIT-219181",
            Check = PropertyTestLibrary.AllXpathShould(
                "//gb:Layer",
                (node, nsmgr) => {
                    // A Layer with zero MaterialId children fails, and any count of one or more
                    // passes.
                    return node.SelectNodes("gb:MaterialId", nsmgr).Count >= 1;
                }
            ),
        },
        new GbxmlProperty() {
            Why = "CADModelAzimuth better be 0 if it exists or we invoke more complicated bits of the specification that we likely do not support",
            Check = PropertyTestLibrary.AllXpathShould(
                "//gb:CADModelAzimuth ",
                (node, nsmgr) => {
                    // This is an exact string comparison, so a value written as "0.0" or " 0 "
                    // fails even though it is numerically zero.
                    return node.InnerText == "0";
                }
            ),
        },
        new GbxmlProperty() {
            Why = "Construction: the specific combinations of partial information we intend to support",
            Check = PropertyTestLibrary.AllXpathShould(
                "//gb:Construction",
                (node, nsmgr) => {
                    // U-value must appear exactly once in every accepted case. Absorptance and
                    // Roughness may both appear once, both be absent, or Roughness may appear
                    // alone. For example, U-value plus Absorptance without Roughness matches none
                    // of the three branches and fails. A repeated element also fails, because
                    // every count is compared exactly.
                    return ((node.SelectNodes("gb:U-value", nsmgr).Count == 1
                        && node.SelectNodes("gb:Absorptance", nsmgr).Count == 1
                        && node.SelectNodes("gb:Roughness", nsmgr).Count == 1)
                        || (node.SelectNodes("gb:U-value", nsmgr).Count == 1
                        && node.SelectNodes("gb:Absorptance", nsmgr).Count == 0
                        && node.SelectNodes("gb:Roughness", nsmgr).Count == 0)
                        || (node.SelectNodes("gb:U-value", nsmgr).Count == 1
                        && node.SelectNodes("gb:Absorptance", nsmgr).Count == 0
                        && node.SelectNodes("gb:Roughness", nsmgr).Count == 1));
                }
            ),
        },
        new GbxmlProperty() {
            Why = "Material: the specific combinations of partial information we intend to support",
            Check = PropertyTestLibrary.AllXpathShould(
                "//gb:Material",
                (node, nsmgr) => {
                    // Thickness must appear exactly once in all four accepted shapes. The shapes
                    // are all five values, R-value with Thickness only, everything except R-value,
                    // and everything except Density. For example, a Material with only R-value
                    // fails because its Thickness count is zero, and Conductivity without R-value
                    // but missing SpecificHeat also fails.
                    return ((node.SelectNodes("gb:R-value", nsmgr).Count == 1
                        && node.SelectNodes("gb:Thickness", nsmgr).Count == 1
                        && node.SelectNodes("gb:Conductivity", nsmgr).Count == 1
                        && node.SelectNodes("gb:Density", nsmgr).Count == 1
                        && node.SelectNodes("gb:SpecificHeat", nsmgr).Count == 1)
                        || (node.SelectNodes("gb:R-value", nsmgr).Count == 1
                        && node.SelectNodes("gb:Thickness", nsmgr).Count == 1
                        && node.SelectNodes("gb:Conductivity", nsmgr).Count == 0
                        && node.SelectNodes("gb:Density", nsmgr).Count == 0
                        && node.SelectNodes("gb:SpecificHeat", nsmgr).Count == 0)
                        || (node.SelectNodes("gb:R-value", nsmgr).Count == 0
                        && node.SelectNodes("gb:Thickness", nsmgr).Count == 1
                        && node.SelectNodes("gb:Conductivity", nsmgr).Count == 1
                        && node.SelectNodes("gb:Density", nsmgr).Count == 1
                        && node.SelectNodes("gb:SpecificHeat", nsmgr).Count == 1)
                        || (node.SelectNodes("gb:R-value", nsmgr).Count == 1
                        && node.SelectNodes("gb:Thickness", nsmgr).Count == 1
                        && node.SelectNodes("gb:Conductivity", nsmgr).Count == 1
                        && node.SelectNodes("gb:Density", nsmgr).Count == 0
                        && node.SelectNodes("gb:SpecificHeat", nsmgr).Count == 1)
                    );
                }
            ),
        },
        new GbxmlProperty() {
            Why = "'Azimuth ... should not be specified for opening', According to GreenBuildingXML_Ver7.03.xsd",
            TODO = "REVIT-13773",
            Check = PropertyTestLibrary.AllXpathShould(
                "//gb:Opening/gb:RectangularGeometry",
                (node, nsmgr) => {
                    // Only RectangularGeometry directly under an Opening is tested, so Azimuth
                    // elsewhere in the file is not affected by this entry.
                    return node.SelectNodes("gb:Azimuth", nsmgr).Count == 0;
                }
            ),
        },
        new GbxmlProperty() {
            Why = "'Tilt should not be specified for opening', According to GreenBuildingXML_Ver7.03.xsd",
            TODO = "REVIT-13773",
            Check = PropertyTestLibrary.AllXpathShould(
                "//gb:Opening/gb:RectangularGeometry",
                (node, nsmgr) => {
                    // This uses the same node set as the Azimuth entry above, so the two rules
                    // report separately for one RectangularGeometry.
                    return node.SelectNodes("gb:Tilt", nsmgr).Count == 0;
                }
            ),
        },
        new GbxmlProperty() {
            Why = "YearSchedule BeginDate in 2023",
            Check = PropertyTestLibrary.AllXpathShould(
                "//gb:YearSchedule/gb:BeginDate",
                (node, nsmgr) => {
                    // ParseExact accepts only the yyyy-MM-dd form. Any other text throws
                    // FormatException rather than returning false. The parsed year must equal the
                    // hard-coded year.
                    return DateTime.ParseExact(node.InnerText, format: "yyyy-MM-dd", provider: CultureInfo.InvariantCulture).Year == 2023;
                }
            ),
        },
        new GbxmlProperty() {
            Why = "YearSchedule EndDate in 2023",
            Check = PropertyTestLibrary.AllXpathShould(
                "//gb:YearSchedule/gb:EndDate",
                (node, nsmgr) => {
                    // This mirrors the BeginDate rule. An EndDate that parses but falls in another
                    // year returns false.
                    return DateTime.ParseExact(node.InnerText, format: "yyyy-MM-dd", provider: CultureInfo.InvariantCulture).Year == 2023;
                }
            ),
        },
        new GbxmlProperty() {
            Why = "YearSchedule BeginDate <= EndDate",
            Check = PropertyTestLibrary.AllXpathShould(
                "//gb:YearSchedule",
                (node, nsmgr) => {
                    // If either BeginDate or EndDate is missing, SelectSingleNode returns null and
                    // reading InnerText throws. Equal dates pass because the comparison is
                    // inclusive.
                    return (
                        DateTime.ParseExact(node.SelectSingleNode("gb:BeginDate", nsmgr).InnerText, format: "yyyy-MM-dd", provider: CultureInfo.InvariantCulture)
                        <= DateTime.ParseExact(node.SelectSingleNode("gb:EndDate", nsmgr).InnerText, format: "yyyy-MM-dd", provider: CultureInfo.InvariantCulture)
                    );
                }
            ),
        },
        new GbxmlProperty() {
            Why = "Constructions should say if they are schemeatic",
            Check = PropertyTestLibrary.AllXpathShould(
                "//gb:Construction",
                (node, nsmgr) => {
                    // Only the presence of the attribute is checked. Its value, whether true,
                    // false or anything else, is not inspected.
                    return node.Attributes["constructionIsSchematic"] != null;
                }
            ),
        },
        new GbxmlProperty() {
            Why = "Should not duplicate constructions. Cuases display issues in TotalCarbon, see REVIT-223070.",
            TODO = "REVIT-222990",
            TODO_ATF = "REVIT-226830",
            Check = NoDuplicateConstructions,
        },
        new GbxmlProperty() {
            Why = "Every PolyLoop should be planar, According to GreenBuildingXML_Ver7.03.xsd",
            TODO = "make a ticket if we are not releasing with the ATF exporter",
            TODO_ATF = "REVIT-224101",
            Check = PropertyTestLibrary.AllXpathShould("//gb:PolyLoop", CheckCoplanar),
        },
        new GbxmlProperty() {
            Why = "Every PlanarGeometry PolyLoop should be planar, According to GreenBuildingXML_Ver7.03.xsd",
            Check = PropertyTestLibrary.AllXpathShould("//gb:PlanarGeometry/gb:PolyLoop", CheckCoplanar),
        },
        new GbxmlProperty() {
            Why = "all PolyLoops in a PlanarGeometry should lie on the same plane",
            TODO_ATF = "REVIT-230561",
            Check = PropertyTestLibrary.AllXpathShould("//gb:PlanarGeometry", CheckCoplanars),
        },
        new GbxmlProperty() {
            Why = "Openings should lie on the same plane as the host surface",
            TODO = "make a ticket if we are not releasing with the ATF exporter",
            Check = PropertyTestLibrary.AllXpathShould("//gb:Opening", CheckOpeningsCoplanarWithHost),
        },
        new GbxmlProperty() {
            Why = "Every opening should have the same normal orientation as the surface that embeds it, otherwise System Anylisis may fail, see REVIT-227978",
            Check = PropertyTestLibrary.AllXpathShould("//gb:Opening", CheckOpeningOrientation),
        },
    ];
    /// <summary>
    /// Averages the vertices component-wise. For example, (0,0,0),(2,0,0),(2,2,0),(0,2,0) sum to
    /// (4,4,0), and multiplying by 0.25 gives (1,1,0). An empty list divides by zero and yields NaN
    /// components.
    /// </summary>
    public static Vector3 Controid(List<Vector3> polyloop) {
        var total = new Vector3(0, 0, 0);
        foreach (var vertex in polyloop) {
            total += vertex;
        }
        return Vector3.Multiply(total, (float)(1.0 / polyloop.Count));
    }

    /// <summary>
    /// Sums the cross products of consecutive vertex offsets from the centroid, wrapping the last
    /// vertex back to the first with the modulo, then normalizes the sum. Tracing the square above:
    /// offsets (-1,-1,0) and (1,-1,0) cross to (0,0,2), and all four pairs give (0,0,8) in total,
    /// which normalizes to (0,0,1). Counter-clockwise winding seen from +z therefore points +z.
    /// Collinear points sum to zero and Normalize then gives NaN.
    /// </summary>
    public static Vector3 GbxmlNormal(List<Vector3> polyloop) {
        Vector3 centroid = Controid(polyloop);
        Vector3 accumulatedVecPerp = new Vector3(0, 0, 0);
        for (int i = 0; i < polyloop.Count; i++) {
            // vector cross product
            accumulatedVecPerp += Vector3.Cross(
                polyloop[i] - centroid,
                polyloop[(i + 1) % polyloop.Count] - centroid
            );
        }
        return Vector3.Normalize(accumulatedVecPerp);
    }

    /// <summary>
    /// The opening's ParentNode is taken as the host surface. Only the first PolyLoop of each
    /// PlanarGeometry is used to build the normals.
    /// </summary>
    public static bool CheckOpeningOrientation(XmlNode xmlOpening, XmlNamespaceManager nsmgr) {
        var xmlPlanarHostGeometry = xmlOpening.ParentNode.SelectSingleNode("gb:PlanarGeometry", nsmgr);
        // A host whose loops disagree on a plane has no single normal to compare against, so this
        // returns true and leaves the failure to the coplanarity properties.
        if (!CheckCoplanars(xmlPlanarHostGeometry, nsmgr)) {
            // the coplanar test is more basic, skip over this test if it isn't co-planar, strict schema tests wil catch it anyways
            return true;
        }

        // The comparison below assumes the opening shares the host plane. Otherwise the normals
        // would differ for a reason this test does not report.
        if (!CheckOpeningsCoplanarWithHost(xmlOpening, nsmgr)) {
            // the coplanar test is more basic, if it isn't co-planar, skip this test, strict schema tests wil catch it anyways
            // arguably we should make this another error...
            return true;
        }

        var openingVertices = ExtractVector3s(xmlOpening.SelectSingleNode("gb:PlanarGeometry/gb:PolyLoop", nsmgr), nsmgr);
        var openingNormal = GbxmlNormal(openingVertices);

        var hostVertices = ExtractVector3s(xmlOpening.ParentNode.SelectSingleNode("gb:PlanarGeometry/gb:PolyLoop", nsmgr), nsmgr);
        var hostNormal = GbxmlNormal(hostVertices);

        // Both normals are unit length, so the dot product is the cosine of the angle between
        // them. A value above 0.9 allows roughly 25.8 degrees of deviation. Reversed winding gives
        // about -1 and fails. A NaN normal also fails, because comparisons with NaN are false.
        return Vector3.Dot(openingNormal, hostNormal) > 0.9;
    }

    /// <summary>
    /// The first three vertices of the first PolyLoop define the reference plane. Each vertex of
    /// every loop, including the first loop, must lie within 0.01 of it. The first loop needs at
    /// least three vertices, or the indexing throws.
    /// </summary>
    public static bool CheckCoplanars(XmlNode xmlPlanarGeometry, XmlNamespaceManager nsmgr) {
        var PolyLoops = xmlPlanarGeometry.SelectNodes("gb:PolyLoop", nsmgr);
        // Zero or one loop has nothing to compare across, so the test passes. A single loop's own
        // flatness is checked by CheckCoplanar.
        if (PolyLoops.Count < 2) {
            return true;
        }
        var vertices = ExtractVector3s(PolyLoops[0], nsmgr);
        var normalVec = Vector3.Cross(vertices[1] - vertices[0], vertices[2] - vertices[0]);
        foreach (XmlNode PolyLoop in PolyLoops) {
            var vectors = ExtractVector3s(PolyLoop, nsmgr);
            foreach (var vert in vectors) {
                if (Math.Abs(Vector3.Dot(normalVec, vert - vertices[0])) > 0.01) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Tests every opening vertex against the plane of the host's first PolyLoop, using the same
    /// 0.01 tolerance as CheckCoplanars. A host with no loops passes.
    /// </summary>
    public static bool CheckOpeningsCoplanarWithHost(XmlNode xmlOpening, XmlNamespaceManager nsmgr) {
        var HostPolyLoops = xmlOpening.ParentNode.SelectNodes("gb:PlanarGeometry/gb:PolyLoop", nsmgr);
        if (HostPolyLoops.Count < 1) {
            return true;
        }
        // We make an assumption that the host geometry is coplanar, the damn xraph
        // definition is so generic, I don't know how to represent this in xpath
        if (!CheckCoplanars(xmlOpening.ParentNode.SelectSingleNode("gb:PlanarGeometry", nsmgr), nsmgr)) {
            // if host isn't coplanar with itself then don't bother testing if openings are coplanar with it
            // just leave it to the other coplanar tests to nag that you made something stupid
            return true;
        }
        XmlNode planarGeometry = xmlOpening.SelectSingleNode("gb:PlanarGeometry", nsmgr);
        if (!CheckCoplanars(planarGeometry, nsmgr)) {
            // the openings are not even planar with themselves, reorting that is is beyond the scope of this test
            return true;
        }
        // We make assumptions there are 1 or more coplanar PolyLoops
        // to define an orientating plane
        var vertices = ExtractVector3s(HostPolyLoops[0], nsmgr);
        // The normal is not normalized, so the 0.01 bound on the dot product scales with the cross
        // product's length. For example, host edges (2,0,0) and (0,3,0) give normal (0,0,6), and a
        // vertex 0.002 off the plane scores 0.012, which fails.
        var normalVec = Vector3.Cross(vertices[1] - vertices[0], vertices[2] - vertices[0]);
        XmlNodeList polyLoops = xmlOpening.SelectNodes("gb:PlanarGeometry/gb:PolyLoop", nsmgr);
        foreach (XmlNode xmlPolyLoop in polyLoops) {
            var vectors = ExtractVector3s(xmlPolyLoop, nsmgr);
            foreach (var vert in vectors) {
                if (Math.Abs(Vector3.Dot(normalVec, vert - vertices[0])) > 0.01) {
                    return false;
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Uses the first three vertices to form a normal and requires every vertex's offset from the
    /// first to have an absolute dot product no greater than 0.01. For example,
    /// (0,0,0),(1,0,0),(0,1,0) give normal (0,0,1), and (1,1,0.005) scores 0.005 and passes. If the
    /// first three points are collinear, the normal is zero and every vertex passes.
    /// </summary>
    public static bool CheckCoplanar(XmlNode xmlPolyLoop, XmlNamespaceManager nsmgr) {
        var vertices = ExtractVector3s(xmlPolyLoop, nsmgr);
        // Fewer than three points cannot form a normal, so such loops pass.
        if (vertices.Count < 3) {
            return true;
        }
        var normalVec = Vector3.Cross(vertices[1] - vertices[0], vertices[2] - vertices[0]);
        foreach (var vert in vertices) {
            if (Math.Abs(Vector3.Dot(normalVec, vert - vertices[0])) > 0.01) {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Reads the first three Coordinate children of each CartesianPoint, in document order, as x, y
    /// and z. Extra coordinates are ignored. Fewer than three throws. The invariant culture makes a
    /// period the decimal separator whatever the machine locale is. The result is in float
    /// precision.
    /// </summary>
    static List<Vector3> ExtractVector3s(XmlNode xmlPolyLoop, XmlNamespaceManager nsmgr) {
        var vertices = new List<Vector3> { };
        foreach (XmlNode cartestianPoints in xmlPolyLoop.SelectNodes("gb:CartesianPoint", nsmgr)) {
            var coorx = cartestianPoints.SelectNodes("gb:Coordinate", nsmgr);
            Vector3 vert = new Vector3(
                float.Parse(coorx[0].InnerText, CultureInfo.InvariantCulture),
                float.Parse(coorx[1].InnerText, CultureInfo.InvariantCulture),
                float.Parse(coorx[2].InnerText, CultureInfo.InvariantCulture)
            );
            vertices.Add(vert);
        }
        return vertices;
    }
    /// <summary>
    /// Returns a closure so a schema check fits the Check delegate shape. The settings and schema
    /// set are rebuilt on every invocation.
    /// </summary>
    public static Func<Autodesk.Revit.DB.Document, EnergyAnalysisDetailModel, string, IEnumerable<string>> Validate(
        string targetNamespace,
        string path
    ) {
        return (revitDoc, energyModel, fileName) => {
            List<string> violations = [];
            XmlReaderSettings settings = new();
            settings.Schemas.Add(targetNamespace, path);
            settings.ValidationType = ValidationType.Schema;
            // ProcessIdentityConstraints enforces the schema's key, keyref and unique rules.
            // ReportValidationWarnings routes warnings to the handler as well, so warnings also
            // become violations.
            settings.ValidationFlags = XmlSchemaValidationFlags.ProcessIdentityConstraints | XmlSchemaValidationFlags.ReportValidationWarnings;
            settings.ValidationEventHandler += (sender, e) => {
                // Every event is collected with its severity, message and position instead of
                // being thrown. Validation therefore continues and reports all problems in one
                // pass.
                violations.Add($" {e.Severity}: {e.Message}, Line:{e.Exception.LineNumber} Pos:{e.Exception.LinePosition}");
            };
            // The empty loop reads the whole file, because schema validation happens only as the
            // reader advances through it.
            XmlReader reader = System.Xml.XmlReader.Create(fileName, settings);
            while (reader.Read()) ;
            reader.Close();
            return violations;
        };
    }
    /// <summary>
    /// For each EnergyAnalysisConstruction in the Revit document, counts the gbXML Construction
    /// names that equal its ConstructionName. Any count other than one is reported, so both a
    /// missing construction (0) and a duplicate (for example 2) appear in the output.
    /// </summary>
    public static IEnumerable<string> NoDuplicateConstructions(
        Autodesk.Revit.DB.Document revitDoc,
        EnergyAnalysisDetailModel energyModel,
        string fileName
    ) {
        List<string> collisions = [];
        var xmlDoc = new XmlDocument();
        xmlDoc.Load(fileName);
        XmlNode root = xmlDoc.DocumentElement;
        XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
        nsmgr.AddNamespace("gb", "http://www.gbxml.org/schema");
        // The set of names to check comes from the Revit model, not from the file. A Construction
        // present only in the gbXML is never counted.
        var constructions = new FilteredElementCollector(revitDoc).OfClass(typeof(Autodesk.Revit.DB.Analysis.EnergyAnalysisConstruction));
        foreach (var eleConst in constructions) {
            var construction = eleConst as EnergyAnalysisConstruction;
            if (construction == null) {
                collisions.Add(" construction incorrectly retrieved");
                continue;
            }
            int matches = 0;
            // The whole name list is rescanned for each Revit construction. Comparison is exact
            // text equality.
            foreach (XmlNode nameNode in root.SelectNodes("//gb:Construction/gb:Name", nsmgr)) {
                if (nameNode.InnerText == construction.ConstructionName) {
                    matches++;
                }
            }
            if (matches != 1) {
                collisions.Add($" construction appears wrong number of times ({matches}): {PropertyTestLibrary.ConstructionInfo(construction)}");
            }
        }
        return collisions;
    }
}

/// <summary>
/// Checks the energy analysis model directly without exporting a file. SetUp must run before Run,
/// or Run finds no model.
/// </summary>
public class EAMProperty : IProperty {
    public string Why { get; init; }
    public string? TODO { get; init; }
    public required Func<Document, EnergyAnalysisDetailModel, IEnumerable<string>> Check { get; init; }
    public void SetUp(Document RevitDoc) {
        // Revit requires model changes to happen inside a started transaction. The model is
        // created between Start and Commit.
        using var T = new Transaction(RevitDoc, "create EAM");
        T.Start();
        EnergyAnalysisDetailModelOptions options = new EnergyAnalysisDetailModelOptions();
        options.EnergyModelType = EnergyModelType.BuildingElement;
        EnergyAnalysisDetailModel.Create(RevitDoc, options);
        T.Commit();
    }

    public IEnumerable<string> Run(Document RevitDoc) {
        var energys = new FilteredElementCollector(RevitDoc).OfClass(typeof(EnergyAnalysisDetailModel)).ToElements().ToList();
        // Only exactly one energy model is accepted. None or several make Run return an empty
        // list, which reads as no violations.
        if (energys.Count == 1) {
            var energy = energys.First() as EnergyAnalysisDetailModel;
            if (energy != null) {
                return Check(RevitDoc, energy);
            }
        }
        return [];
    }
}

/// <summary>
/// Checks the exported gbXML. The export path and the Check signature add the file name to what
/// EAMProperty passes.
/// </summary>
public class GbxmlProperty : IProperty {
    private static readonly string fileName = "property-generated-gbxml-shrink.xml";
    /// <summary>
    /// This path is fixed from the working directory when the type initializes. SetUp exports to
    /// the working directory at call time, so the two agree only if the directory does not change
    /// in between.
    /// </summary>
    public static readonly string gbxmlPath = Path.Combine(Directory.GetCurrentDirectory(), fileName);
    public string Why { get; init; }
    public string? TODO { get; init; }
    public string? TODO_ATF { get; init; }
    public required Func<Document, EnergyAnalysisDetailModel, string, IEnumerable<string>> Check { get; init; }

    public void SetUp(Document RevitDoc) {
        using var T = new Transaction(RevitDoc, "create EAM");
        T.Start();
        EnergyAnalysisDetailModelOptions options = new EnergyAnalysisDetailModelOptions();
        options.EnergyModelType = EnergyModelType.BuildingElement;
        EnergyAnalysisDetailModel.Create(RevitDoc, options);
        // The export comes after model creation inside the same transaction. OpenStudio mode
        // selects the exporter this SetUp uses.
        RevitDoc.Export(Directory.GetCurrentDirectory(), fileName, new GBXMLExportOptions() { ForceGbXMLExport = ForceGbxmlExportMode.OpenStudio });
        T.Commit();
    }
    /// <summary>
    /// This is identical to SetUp except for the ATF export mode. It writes the same file name, so
    /// whichever setup runs last determines the file the checks read.
    /// </summary>
    public static void SetUpATF(Document RevitDoc) {
        using var T = new Transaction(RevitDoc, "create EAM");
        T.Start();
        EnergyAnalysisDetailModelOptions options = new EnergyAnalysisDetailModelOptions();
        options.EnergyModelType = EnergyModelType.BuildingElement;
        EnergyAnalysisDetailModel.Create(RevitDoc, options);
        RevitDoc.Export(Directory.GetCurrentDirectory(), fileName, new GBXMLExportOptions() { ForceGbXMLExport = ForceGbxmlExportMode.Atf });
        T.Commit();
    }

    public IEnumerable<string> Run(Document RevitDoc) {
        var energys = new FilteredElementCollector(RevitDoc).OfClass(typeof(EnergyAnalysisDetailModel)).ToElements().ToList();
        // As in EAMProperty, the checks run only when exactly one energy model exists. Otherwise
        // an empty list is returned.
        if (energys.Count == 1) {
            var energy = energys.First() as EnergyAnalysisDetailModel;
            if (energy != null) {
                // Every check reads the file at gbxmlPath, so the export from SetUp or SetUpATF
                // must already have written it there.
                return Check(RevitDoc, energy, gbxmlPath);
            }
        }
        return [];
    }
}
