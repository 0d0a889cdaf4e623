using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using EnergyAnalysis.PropertyTests;

namespace PropertyTesting
{
  /// <summary>
  ///   This class collects assertions about surfaces, spaces, openings, etc. in the EnergyAnalysisDetailModel
  ///   Each one should likely be about a documented guarantee derived from the doc comments.
  /// </summary>
  public class EamProps
  {

    /// <summary>
    /// NearlyEq compares against half of this value, so two coordinates count as equal only when
    /// they differ by less than 5e-10.
    /// </summary>
    const double DOUBLE_EPS = 0.000000001;

    /// <summary>
    /// Anchored at both ends, so the whole SurfaceName must match: an orientation token (a compass
    /// point, T, B or X), a number with an optional second number, one of E/I/U, one of W/C/R/F, a
    /// number, and an optional pair of W/D/O with a number. For example, "N-1-E-W-2" and
    /// "N-1-2-E-W-2-D-3" both match, while "Q-1-E-W-2" fails at the first token.
    /// </summary>
    static Regex surfaceNameRegex = new Regex(@"^(N|NE|E|SE|S|SW|W|NW|N|T|B|X)-[0-9]+(-[0-9]+)?-(E|I|U)-(W|C|R|F)-[0-9]+(-(W|D|O)-[0-9]+)?$");

    /// <summary>
    /// These are run after exports and should pass each time.
    /// </summary>
    public static readonly List<EAMProperty> EAMProperties = new List<EAMProperty>(){
      new EAMProperty()
      {
        // This first check looks for zone elements anywhere in the document and does not walk the
        // model. The other checks inspect surfaces, spaces, openings or materials one element at a
        // time.
        Why = "Should always have a zone",
        Check = AlwaysAZone,
      },
      new EAMProperty()
      {
        Why = "Zones should always have a non-empty name",
        Check = PropertyTestLibrary.AllZonesShould((EnergyAnalysisZone z) => z.Name != null && z.Name.Length > 0),
      },
      new EAMProperty(){
        Why = "Origionating elements should exist in the phase used to generate the energy model",
        TODO = "REVIT-224606",
        Check = OrigionatingElementInPhase
      },
      new EAMProperty(){
        Why = "data attached to material should be consistent",
        Check = MeterialsConsistent,
      },
      new EAMProperty()
      {
        Why = "walls should have a wall like surface type, according to the api documentation",
        Check = WallHasWallLikeType,
      },
      new EAMProperty(){
        Why = "SurfaceName should match its public api documentation",
        TODO = "REVIT-219104",
        Check = PropertyTestLibrary.AllSurfacesShould(surface => surfaceNameRegex.IsMatch(surface.SurfaceName)),
      },
      new EAMProperty()
      {
        Why = "InteriorWall should be 'adjacent to two conditioned or unconditioned spaces' according to GreenBuildingXML_Ver7.03.xsd",
        Check = PropertyTestLibrary.AllSurfacesShould(surface => surface.Type != gbXMLSurfaceType.InteriorWall || 2 == PropertyTestLibrary.AdjacentSpaces(surface))
      },
      new EAMProperty()
      {
        Why = "ExteriorWall should be 'adjacent to one conditioned or unconditioned space' according to GreenBuildingXML_Ver7.03.xsd",
        Check = PropertyTestLibrary.AllSurfacesShould(surface => surface.Type != gbXMLSurfaceType.ExteriorWall || 1 == PropertyTestLibrary.AdjacentSpaces(surface))
      },
      new EAMProperty()
      {
        Why = "Roof should be 'adjacent to one conditioned or unconditioned space' according to GreenBuildingXML_Ver7.03.xsd",
        Check = PropertyTestLibrary.AllSurfacesShould(surface => surface.Type != gbXMLSurfaceType.Roof || 1 == PropertyTestLibrary.AdjacentSpaces(surface))
      },
      new EAMProperty()
      {
        Why = "Shade should 'not adjacent to any spaces' according to GreenBuildingXML_Ver7.03.xsd",
        Check = PropertyTestLibrary.AllSurfacesShould(surface => surface.Type != gbXMLSurfaceType.Shade || 0 == PropertyTestLibrary.AdjacentSpaces(surface))
      },
      new EAMProperty()
      {
        Why = "UndergroundWall should be 'adjacent to one conditioned or unconditioned space and earth (soil)' according to GreenBuildingXML_Ver7.03.xsd",
        TODO = "REVIT-219130",
        Check = PropertyTestLibrary.AllSurfacesShould(surface => surface.Type != gbXMLSurfaceType.UndergroundWall || 1 == PropertyTestLibrary.AdjacentSpaces(surface))
      },
      new EAMProperty()
      {
        Why = "UndergroundSlab should be 'adjacent to one conditioned or unconditioned space and earth (soil)' according to GreenBuildingXML_Ver7.03.xsd",
        TODO = "REVIT-219130",
        Check = PropertyTestLibrary.AllSurfacesShould(surface => surface.Type != gbXMLSurfaceType.UndergroundSlab || 1 == PropertyTestLibrary.AdjacentSpaces(surface))
      },
      new EAMProperty()
      {
        Why = "Ceiling should be 'adjacent to two conditioned or unconditioned spaces' according to GreenBuildingXML_Ver7.03.xsd",
        TODO = "REVIT-219130",
        Check = PropertyTestLibrary.AllSurfacesShould(surface => surface.Type != gbXMLSurfaceType.Ceiling || 2 == PropertyTestLibrary.AdjacentSpaces(surface))
      },
      new EAMProperty()
      {
        Why = "UndergroundCeiling should be 'adjacent to one conditioned or unconditioned space and earth (soil)' according to GreenBuildingXML_Ver7.03.xsd",
        TODO = "REVIT-219130",
        Check = PropertyTestLibrary.AllSurfacesShould(surface => surface.Type != gbXMLSurfaceType.UndergroundCeiling || 1 == PropertyTestLibrary.AdjacentSpaces(surface)),
      },
      new EAMProperty()
      {
        Why = "SlabOnGrade should be 'adjacent to one conditioned or unconditioned space and earth (soil) ' according to GreenBuildingXML_Ver7.03.xsd",
        TODO = "REVIT-219130",
        Check = PropertyTestLibrary.AllSurfacesShould(surface => surface.Type != gbXMLSurfaceType.SlabOnGrade || 1 == PropertyTestLibrary.AdjacentSpaces(surface))
      },
      new EAMProperty()
      {
        Why = "Tilt in range",
        Check = PropertyTestLibrary.AllSurfacesShould(surface => 0 <= surface.Tilt && surface.Tilt <= Math.PI)
      },
      new EAMProperty(){
        Why = "SlabOnGrade should 'face down'",
        TODO = "REVIT-224605",
        Check = PropertyTestLibrary.AllSurfacesShould(surface => surface.Type != gbXMLSurfaceType.SlabOnGrade || (0.5 <= surface.Tilt && surface.Tilt <= Math.PI))
      },
      new EAMProperty()
      {
        Why = "surface.GetPolyloops() should have a loop",
        Check = PropertyTestLibrary.AllSurfacesShould(surface => surface.GetPolyloops().Count > 0)
      },
      new EAMProperty()
      {
        Why = "surface.GetPolyloop() should have enough points for a surface",
        Check = PropertyTestLibrary.AllSurfacesShould(surface => surface.GetPolyloops().All(loop => loop.GetPoints().Count >= 3))
      },
      new EAMProperty()
      {
        Why = "surface.GetPolyloops() should not have a loop with duplicate points",
        Check = PropertyTestLibrary.AllSurfacesShould(surface => surface.GetPolyloops().All(loop => !Duplicates(loop.GetPoints())))
      },
      new EAMProperty()
      {
        Why = "spaces should point to a valid zone",
        TODO = "REVIT-224953(re-open?)",
        Check = AlwaysPointsToZone
      },
      new EAMProperty()
      {
        Why = "spaces should have some area",
        TODO = "This might be ok?",
        Check = PropertyTestLibrary.AllSpaces(PropertyTestLibrary.Should<EnergyAnalysisSpace>(space => space.Area > 0.000001))
      },
      new EAMProperty()
      {
        Why = "space.GetClosedShell() should have a loop in rooms and spaces mode",
        Check = PropertyTestLibrary.WithSetting(setting => setting.AnalysisType == AnalysisMode.RoomsOrSpaces,
                PropertyTestLibrary.AllSpaces(PropertyTestLibrary.Should<EnergyAnalysisSpace>(space => space.GetClosedShell().Count > 0)))
      },
      new EAMProperty()
      {
        Why = "space.GetClosedShell() loops should have enough points for a surface",
        Check = PropertyTestLibrary.AllSpaces(PropertyTestLibrary.Should<EnergyAnalysisSpace>(space => space.GetClosedShell().All(loop => loop.GetPoints().Count >= 3)))
      },
      new EAMProperty()
      {
        Why = "space.GetClosedShell() should not have a loop with duplicate points",
        Check = PropertyTestLibrary.AllSpaces(PropertyTestLibrary.Should<EnergyAnalysisSpace>(space => space.GetClosedShell().All(loop => !Duplicates(loop.GetPoints()))))
      },
      new EAMProperty()
      {
        Why = "space.GetBoundary() should have a loop in rooms and spaces mode",
        Check = PropertyTestLibrary.WithSetting(setting => setting.AnalysisType == AnalysisMode.RoomsOrSpaces,
          PropertyTestLibrary.AllSpaces(PropertyTestLibrary.Should<EnergyAnalysisSpace>(space => space.GetBoundary().Count > 0)))
      },
      new EAMProperty()
      {
        Why = "every space should have an HVACLOAD",
        TODO = "REVIT-226782",
        Check = PropertyTestLibrary.AllSpaces(PropertyTestLibrary.Should<EnergyAnalysisSpace>(
          space => space.GetHVACLoadType() != ElementId.InvalidElementId))
      },
      new EAMProperty()
      {
        Why = "every space should have an OCCUPANCY SCHEDULE",
        TODO = "REVIT-226782",
        Check = PropertyTestLibrary.AllSpaces(PropertyTestLibrary.Should<EnergyAnalysisSpace>(
          space => (space.GetHVACLoadType() == ElementId.InvalidElementId) ||
          (null != space.Document.GetElement(space.Document.GetElement(space.GetHVACLoadType()).get_Parameter(BuiltInParameter.RBS_INTERNAL_PEOPLE_QUANTITY)?.AsElementId()) as BuildingOperatingYearSchedule)))
      },
      new EAMProperty()
      {
        Why = "every space should have a LIGHTING SCHEDULE",
        TODO = "REVIT-226782",
        Check = PropertyTestLibrary.AllSpaces(PropertyTestLibrary.Should<EnergyAnalysisSpace>(
          space => (space.GetHVACLoadType() == ElementId.InvalidElementId) ||
          (null != space.Document.GetElement(space.Document.GetElement(space.GetHVACLoadType()).get_Parameter(BuiltInParameter.RBS_INTERNAL_LIGHTING_QUANTITY)?.AsElementId()) as BuildingOperatingYearSchedule)))
      },
      new EAMProperty()
      {
        Why = "every space should have an POWER SCHEDULE",
        TODO = "make a ticket",
        Check = PropertyTestLibrary.AllSpaces(PropertyTestLibrary.Should<EnergyAnalysisSpace>(
          space => (space.GetHVACLoadType() == ElementId.InvalidElementId) ||
          (null != space.Document.GetElement(space.Document.GetElement(space.GetHVACLoadType()).get_Parameter(BuiltInParameter.RBS_INTERNAL_MISC_QUANTITY)?.AsElementId()) as BuildingOperatingYearSchedule)))
      },
      new EAMProperty()
      {
        Why = "space.GetBoundary() loops should have enough points for a surface.",
        Check = PropertyTestLibrary.AllSpaces(PropertyTestLibrary.Should<EnergyAnalysisSpace>(space => space.GetBoundary().All(loop => loop.GetPoints().Count >= 3)))
      },
      new EAMProperty()
      {
        Why = "space.GetBoundary() should not have a loop with duplicate points.",
        Check = PropertyTestLibrary.AllSpaces(PropertyTestLibrary.Should<EnergyAnalysisSpace>(space => space.GetBoundary().All(loop => !Duplicates(loop.GetPoints()))))
      },
      new EAMProperty()
      {
        Why = "exaclty one of GetConstruction and GetWindowType should be null, according to our documentation",
        TODO = "REVIT-224606",
        Check = PropertyTestLibrary.AllOpeningsShould(opening => (null == opening.GetConstruction() && null != opening.GetWindowType()) || (null != opening.GetConstruction() && null == opening.GetWindowType()))
      },
      new EAMProperty()
      {
        Why = "WindowTypeName should not be empty",
        Check = PropertyTestLibrary.AllOpeningsShould(opening => (null == opening.GetWindowType() || 0 < opening.GetWindowType().WindowTypeName.Length))
      },
      new EAMProperty()
      {
        Why = "windowType.GetSolarHeatGainCoefficientsForSolarIndicientAngles() should be valid",
        Check = PropertyTestLibrary.AllOpeningsShould(opening => null == opening.GetWindowType() || opening.GetWindowType().GetSolarHeatGainCoefficientsForSolarIndicientAngles().All(anglevalue => 0 <= anglevalue.Key && anglevalue.Key <= 90 && 0 <= anglevalue.Value && anglevalue.Value <= 1))
      },
      new EAMProperty()
      {
        Why = "HeatTransferCoefficient should be valid",
        Check = PropertyTestLibrary.AllOpeningsShould(opening => null == opening.GetWindowType() || 0 <= opening.GetWindowType().HeatTransferCoefficient)
      },
      new EAMProperty()
      {
        Why = "SolarHeatGainCoefficient should be valid",
        Check = PropertyTestLibrary.AllOpeningsShould(opening => null == opening.GetWindowType() || 0 <= opening.GetWindowType().SolarHeatGainCoefficient)
      },
      new EAMProperty()
      {
        Why = "Transmittance should be valid",
        Check = PropertyTestLibrary.AllOpeningsShould(opening => null == opening.GetWindowType() || (0 <= opening.GetWindowType().Transmittance && opening.GetWindowType().Transmittance <= 1))
      },
      new EAMProperty()
      {
        Why = "opening.GetPolyloops() should have a loop.",
        Check = PropertyTestLibrary.AllOpeningsShould(opening => opening.GetPolyloops().Count > 0)
      },
      new EAMProperty()
      {
        Why = "opening.GetPolyloops() loops should have anouigh points for a surface.",
        Check = PropertyTestLibrary.AllOpeningsShould(opening => opening.GetPolyloops().All(loop => loop.GetPoints().Count >= 3))
      },
      new EAMProperty()
      {
        Why = "opening.GetPolyloops() should not have a loop with duplicate points.",
        Check = PropertyTestLibrary.AllOpeningsShould(opening => opening.GetPolyloops().All(loop => !Duplicates(loop.GetPoints())))
      },

    };

    /// <summary>
    /// Reports surfaces and openings whose host element is neither Existing, New nor Temporary in
    /// the project phase chosen in the energy settings. Other statuses, such as Demolished or
    /// Future, produce one message for each surface or opening.
    /// </summary>
    public static IEnumerable<string> OrigionatingElementInPhase(Document revitDoc, EnergyAnalysisDetailModel energyModel)
    {
      // The phase comes from the document's energy settings, so both loops test every host element
      // against the same phase.
      EnergyDataSettings settings = EnergyDataSettings.GetFromDocument(revitDoc);
      List<string> errors = new List<string>();

      // Each surface is resolved back to its host element through
      // OriginatingElementId.HostElementId.
      foreach (EnergyAnalysisSurface surface in energyModel.GetAnalyticalSurfaces())
      {
        Element e = revitDoc.GetElement(surface.OriginatingElementId.HostElementId);
        // When the host id resolves to no element, the surface is skipped rather than reported.
        // Only resolvable hosts with a disallowed status are flagged.
        if (null != e && e.GetPhaseStatus(settings.ProjectPhase) != ElementOnPhaseStatus.Existing && e.GetPhaseStatus(settings.ProjectPhase) != ElementOnPhaseStatus.New && e.GetPhaseStatus(settings.ProjectPhase) != ElementOnPhaseStatus.Temporary)
        {
          // The message includes the phase name and the actual status, so the failing case can be
          // identified without rerunning.
          errors.Add($" surface hosted to a an element that does not exist in the phase specified in energy settings({revitDoc.GetElement(settings.ProjectPhase).Name}), GetPhaseStatus={e.GetPhaseStatus(settings.ProjectPhase)}: {PropertyTestLibrary.SurfaceInfo(surface)}");
        }
      }

      // Openings go through the same rule as surfaces. Their message is built from the opening's
      // own name, type and originating element name instead of SurfaceInfo.
      foreach (EnergyAnalysisOpening opening in energyModel.GetAnalyticalOpenings())
      {
        Element e = revitDoc.GetElement(opening.OriginatingElementId.HostElementId);
        if (null != e && e.GetPhaseStatus(settings.ProjectPhase) != ElementOnPhaseStatus.Existing && e.GetPhaseStatus(settings.ProjectPhase) != ElementOnPhaseStatus.New && e.GetPhaseStatus(settings.ProjectPhase) != ElementOnPhaseStatus.Temporary)
        {
          errors.Add($" opening hosted to a an element that does not exist in the phase specified in energy settings({revitDoc.GetElement(settings.ProjectPhase).Name}), GetPhaseStatus={e.GetPhaseStatus(settings.ProjectPhase)}: {opening.OpeningName} {opening.Type}({opening.OpeningType}), {opening.OriginatingElementName}");
        }
      }

      // Surface failures come before opening failures in the result. An empty list means the check
      // passed.
      return errors;
    }

    /// <summary>
    /// Passes when the document contains at least one EnergyAnalysisZone element, whether or not
    /// the model's spaces refer to it.
    /// </summary>
    public static IEnumerable<string> AlwaysAZone(Document revitDoc, EnergyAnalysisDetailModel energyModel)
    {
      // Any() stops at the first zone the collector yields, so a document with zones does not need
      // a full scan.
      if (new FilteredElementCollector(revitDoc).OfClass(typeof(EnergyAnalysisZone)).Any())
      {
        return [];
      }

      // Fails with a single message, however many spaces or surfaces the model holds.
      return ["no Autodesk.Revit.DB.Analysis.EnergyAnalysisZone"];
    }

    /// <summary>
    /// For each analytical space, reads an element id from one of its built-in parameters. That id
    /// must resolve to an EnergyAnalysisZone in the same document.
    /// </summary>
    public static IEnumerable<string> AlwaysPointsToZone(Document revitDoc, EnergyAnalysisDetailModel energyModel)
    {
      List<string> errors = new List<string>();

      foreach (EnergyAnalysisSpace space in energyModel.GetAnalyticalSpaces())
      {
        // The zone link is read from this parameter's element id, not from a property on the
        // space.
        var bip = space.get_Parameter(BuiltInParameter.RBS_GBXML_CONSTRUCTION_NAME);
        Element target = revitDoc.GetElement(bip.AsElementId());
        // An invalid or dangling id resolves to null and is reported, as is an id that points at
        // any element that is not a zone.
        if (target == null || !(target is EnergyAnalysisZone))
        {
          // Each failing space gets its own message, formatted by SpaceInfo.
          errors.Add($"space does not point to a zone: {PropertyTestLibrary.SpaceInfo(space)}");
        }
      }
      return errors;
    }

    /// <summary>
    /// Checks that each energy analysis material in the document obeys ThermalResistance =
    /// Thickness / ThermalConductivity, within an absolute tolerance of 0.001. For example, with
    /// thickness 0.2 and conductivity 0.5 the ratio is 0.4: a resistance of 0.4004 passes, and
    /// 0.402 fails.
    /// </summary>
    public static IEnumerable<string> MeterialsConsistent(Document revitDoc, EnergyAnalysisDetailModel energyModel)
    {
      List<string> errors = new List<string>();
      // The materials are collected from the whole document, not from surfaces in the model.
      var materials = new FilteredElementCollector(revitDoc).OfClass(typeof(EnergyAnalysisMaterial));
      foreach (var m in materials)
      {
        EnergyAnalysisMaterial mat = (EnergyAnalysisMaterial)m;
        // A material is compared only when all three values are non-zero and not NaN. This skips
        // materials with missing data and keeps the division away from a zero conductivity.
        if (0 != mat.Thickness && !double.IsNaN(mat.Thickness) && 0 != mat.ThermalResistance && !double.IsNaN(mat.ThermalResistance) && 0 != mat.ThermalConductivity && !double.IsNaN(mat.ThermalConductivity) && NotEq(mat.Thickness / mat.ThermalConductivity, mat.ThermalResistance))
        {
          // The message shows both sides of the equation and the material name.
          errors.Add($"Thickness={mat.Thickness} / ThermalConductivity={mat.ThermalConductivity} = {mat.Thickness / mat.ThermalConductivity} != {mat.ThermalResistance} = ThermalResistance: {mat.MaterialName}");
        }
      }
      return errors;
    }

    /// <summary>
    /// Every surface whose host element is in the Walls category must have the InteriorWall,
    /// ExteriorWall, UndergroundWall or Shade type. For example, a wall that yields a Roof or
    /// Ceiling surface is reported.
    /// </summary>
    public static IEnumerable<string> WallHasWallLikeType(Document revitDoc, EnergyAnalysisDetailModel energyModel)
    {
      List<string> errors = new List<string>();
      foreach (EnergyAnalysisSurface surface in energyModel.GetAnalyticalSurfaces())
      {
        // Surfaces whose host id does not resolve to an element are not checked.
        Element e = revitDoc.GetElement(surface.OriginatingElementId.HostElementId);
        if (null != e && BuiltInCategory.OST_Walls == e.Category.BuiltInCategory && gbXMLSurfaceType.InteriorWall != surface.Type && gbXMLSurfaceType.ExteriorWall != surface.Type && gbXMLSurfaceType.UndergroundWall != surface.Type && gbXMLSurfaceType.Shade != surface.Type)
        {
          // The message includes the surface type that was found.
          errors.Add($" surface produced by a wall does not have a wall like type, surface.Type = {surface.Type}: {PropertyTestLibrary.SurfaceInfo(surface)}");
        }
      }

      return errors;
    }

    /// <summary>
    /// Strict absolute comparison on a single coordinate. Duplicates uses it to treat points as the
    /// same point.
    /// </summary>
    public static bool NearlyEq(double x, double y)
    {
      return Math.Abs(x - y) < DOUBLE_EPS / 2;
    }

    /// <summary>
    /// This uses a much coarser tolerance than NearlyEq and is not its negation. For example,
    /// values 1e-6 apart are neither NearlyEq nor NotEq.
    /// </summary>
    public static bool NotEq(double x, double y)
    {
      // Absolute tolerance only, so large magnitudes get no relative allowance.
      return Math.Abs(x - y) >= 0.001;
    }

    /// <summary>
    /// Reports whether any two points in the list coincide, not only adjacent ones. Lists with zero
    /// or one point return false.
    /// </summary>
    public static bool Duplicates(IList<XYZ> points)
    {
      // Each pair is tested once, with j starting after i, so the cost grows with the square of
      // the point count.
      for (int i = 0; i < points.Count(); ++i)
      {
        for (int j = i + 1; j < points.Count(); ++j)
        {
          // All three coordinates must be nearly equal. Points that match in X and Y but differ in
          // Z are distinct.
          if (NearlyEq(points[i].X, points[j].X) && NearlyEq(points[i].Y, points[j].Y) && NearlyEq(points[i].Z, points[j].Z))
          {
            // Returns on the first coinciding pair without counting further duplicates.
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// These open the Energy Analysis Tool and so only need to run once at wizard launch
    /// </summary>
    public static readonly List<EAMProperty> SlowEAMProperties = [
      new EAMProperty(){
        // The three slow checks are all methods of SystemAnalysisProps. This list only pairs them
        // with a description and a note.
        Why = "openstudio can run from the API in the defualt configuration via Aim Export",
        TODO = "only works with NOBLEInSingleProcess debug mode",
        Check = SystemAnalysisProps.CanRunOpenStudioWithAim
      },
      new EAMProperty(){
        Why = "openstudio can run from the API in the defualt configuration via ATF Export",
        TODO = "only works with NOBLEInSingleProcess debug mode",
        Check = SystemAnalysisProps.CanRunOpenStudioWithAtf
      },
      new EAMProperty(){
        Why = "if legacy openstudio runs then it can also run via ATF Export (API in the defualt configuration)",
        TODO = "only works with NOBLEInSingleProcess debug mode",
        Check = SystemAnalysisProps.OpenStudioHasSameOutputWithAtf
      },
    ];
  }
}
