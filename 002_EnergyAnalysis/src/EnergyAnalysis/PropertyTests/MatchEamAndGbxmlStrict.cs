/*
 * Compares a Revit energy analysis detail model against an exported gbXML file and returns a list
 * of readable mismatch messages; most differences become messages rather than exceptions. The main
 * method loads the XML and works in passes. First it looks up gbXML surfaces and openings by name
 * in the model. Next it matches model spaces to gbXML spaces by name and checks their area,
 * volume, CAD object id, zone, zone equipment and schedules. Then it flags gbXML spaces left
 * unmatched, and finally checks model surfaces and openings for type, adjacency, construction,
 * geometry and polygon points. The space pass fills a map from model space ids to gbXML space ids,
 * which the unmatched-space and surface-adjacency passes read, so it must run first.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Mechanical;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using static PropertyTesting.PropertyTestLibrary;

namespace EnergyAnalysis.PropertyTests
{
  /// <summary>
  /// Holds only static methods; the main check delegates CAD object id, construction and schedule
  /// comparisons to MatchEamAndGbxml and polygon checks to the two polyloop helpers below.
  /// </summary>
  class MatchEamAndGbxmlStrict
  {
    /// <summary>
    /// Checks that each element in the given EnergyAnalysisDetailModel (EAM) has an
    /// corresponding element in a gbXML file.  Similar to MatchEamAndGbxml.CheckEamGbxml
    /// but stricter and more detailed.  Requires that space names are unique.
    /// </summary>
    public static IEnumerable<string> EamMatchesgbxmlStrict(Document revitDoc, EnergyAnalysisDetailModel energyModel, string fileName)
    {
      // Every problem found is appended here, so one run reports all mismatches instead of
      // stopping at the first.
      List<string> result = new List<string>();
      XmlDocument doc = new XmlDocument();
      doc.Load(fileName);
      var root = doc.DocumentElement;
      XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
      // gbXML elements live in this namespace, so every XPath below uses the "gb" prefix bound
      // here; unprefixed names would match nothing.
      nsmgr.AddNamespace("gb", "http://www.gbxml.org/schema");
      // Revit's internal length unit is feet, so the area, volume, width and height comparisons
      // further down are only run when the file also uses feet. If the gbXML element or its
      // lengthUnit attribute is absent, this line throws.
      bool imperial = root.SelectSingleNode("//gb:gbXML", nsmgr).Attributes["lengthUnit"].Value == "Feet";
      foreach (XmlNode xmlSurface in root.SelectNodes("//gb:Surface", nsmgr))
      {
        //  match to eam surface
        var surfaceNameNode = xmlSurface.SelectSingleNode("gb:Name", nsmgr);
        if (surfaceNameNode != null)
        {
          string surfaceName = surfaceNameNode.InnerText;
          // A count other than exactly one covers both cases in the message: zero model surfaces
          // with that name, or two or more.
          if (energyModel.GetAnalyticalSurfaces().Where(surface => surfaceName == surface.SurfaceName).Count() != 1)
          {
            result.Add(" gbxml surface missing(or duplicated) from EAM: "
              + NodeInfo(xmlSurface as XmlElement) + " " + surfaceName);
          }
        }
        else
        {
          // Without a Name the surface cannot be tied to a model surface, because matching here is
          // by name only.
          result.Add(" unnamed gbxml surface, so correspondence to EAM cannot be established: " + NodeInfo(xmlSurface as XmlElement));
        }
      }
      foreach (XmlNode xmlOpening in root.SelectNodes("//gb:Opening", nsmgr))
      {
        XmlNode xmlOpeningName = xmlOpening.SelectSingleNode("gb:Name", nsmgr);
        if (xmlOpeningName != null)
        {
          string openingName = xmlOpeningName.InnerText;
          // Same exactly-one rule as for surfaces, applied to opening names across the whole
          // model.
          if (energyModel.GetAnalyticalOpenings().Where(opening => openingName == opening.OpeningName).Count() != 1)
          {
            result.Add(" gbxml opening missing(or duplicated) from EAM: " + openingName);
          }
        }
        else
        {
          result.Add(" unnamed gbxml opening, so correspondence to EAM cannot be established: " + NodeInfo(xmlOpening as XmlElement));
        }
      }
      // Filled in the space pass with model space id to gbXML space id attribute; the
      // unmatched-space pass and the surface adjacency checks read it.
      Dictionary<ElementId, string> eamSpace2GbxmlSpaceIds = new Dictionary<ElementId, string>();
      // Records (Revit schedule id, gbXML schedule id) pairs already compared, so a schedule
      // shared by many spaces is compared once.
      HashSet<(ElementId, String)> s = new HashSet<(ElementId, String)>();
      foreach (EnergyAnalysisSpace analyticalSpace in energyModel.GetAnalyticalSpaces())
      {
        // XPathLiteral quotes the composed name so names containing quote characters still form a
        // valid query; the match is on exact Name text.
        XmlNodeList xmlSpaceNames = root.SelectNodes("//gb:Space/gb:Name[text() =" + XPathLiteral(analyticalSpace.ComposedName) + "]", nsmgr);
        if (xmlSpaceNames.Count == 0)
        {
          result.Add(" space not in gbxml: " + SpaceInfo(analyticalSpace));
          continue;
        }
        else if (xmlSpaceNames.Count > 1)
        {
          result.Add($" space appears too many times in gbxml {xmlSpaceNames.Count}: {SpaceInfo(analyticalSpace)}");
          continue;
        }
        // The matched node is the Name child, so its parent is the Space element itself.
        XmlNode xmlSpace = xmlSpaceNames[0].ParentNode;
        eamSpace2GbxmlSpaceIds[analyticalSpace.Id] = xmlSpace.Attributes["id"].Value;
        // match area and volume
        if (imperial)
        {
          // Parsed with the invariant culture because gbXML numbers use a period decimal separator
          // regardless of machine locale.
          double xmlArea = Double.Parse(xmlSpace.SelectSingleNode("gb:Area", nsmgr).InnerText, CultureInfo.InvariantCulture);
          if (!aproxEq(analyticalSpace.Area, xmlArea))
          {
            result.Add($" mismatched space.Area {analyticalSpace.Area}!={xmlArea} : {SpaceInfo(analyticalSpace)}");
          }
          double xmlVol = Double.Parse(xmlSpace.SelectSingleNode("gb:Volume", nsmgr).InnerText, CultureInfo.InvariantCulture);
          if (!aproxEq(analyticalSpace.Volume, xmlVol))
          {
            result.Add($" mismatched space.Volume {analyticalSpace.Volume}!={xmlVol} : {SpaceInfo(analyticalSpace)}");
          }
        }

        // The space element id is passed as a decimal string for comparison against the CAD object
        // id recorded on the gbXML space.
        result.AddRange(MatchEamAndGbxml.CheckCADObjectId(nsmgr, analyticalSpace.Id.Value.ToString(), xmlSpace, SpaceInfo(analyticalSpace)));

        Parameter prm = analyticalSpace.get_Parameter(BuiltInParameter.SPACE_ASSOCIATED_ZONE_ID);
        // If the associated zone id does not resolve to an EnergyAnalysisZone, the whole zone
        // check is skipped.
        EnergyAnalysisZone zone = revitDoc.GetElement(prm.AsElementId()) as EnergyAnalysisZone;
        if (zone != null)
        {
          // The gbXML zone is reached through the space's zoneIdRef attribute rather than by name.
          string zoneIdRef = xmlSpace.Attributes["zoneIdRef"].Value;
          XmlNode xmlZone = root.SelectSingleNode("//gb:Zone[@id ='" + zoneIdRef + "']", nsmgr);
          string xmlZoneName = xmlZone.SelectSingleNode("gb:Name", nsmgr).InnerText;
          // A null zone name skips the name comparison but the CAD object id check below still
          // runs.
          if ((zone.Name != null) && (zone.Name != xmlZoneName))
          {
            result.Add($" mismatching Zone name {zone.Name} != {xmlZoneName}: //Zone[@id ='{zoneIdRef}']");
          }
          result.AddRange(MatchEamAndGbxml.CheckCADObjectId(nsmgr, zone.Id.Value.ToString(), xmlZone, "//Zone[@id ='" + zoneIdRef + "']"));
        }
        // ZoneEquipment
        if (analyticalSpace.GetConnectedZoneEquipment().Any())
        {
          string zoneIdRef = xmlSpace.Attributes["zoneIdRef"].Value;
          XmlNode xmlZone = root.SelectSingleNode("//gb:Zone[@id ='" + zoneIdRef + "']", nsmgr);
          var xmlZoneHVACEquipmentIds = xmlZone.SelectNodes("gb:ZoneHVACEquipmentId", nsmgr);
          // This projection is lazy; each ToList below re-runs the lookups of ZoneHVACEquipment
          // elements by their referenced ids.
          var xmlEquipments = xmlZoneHVACEquipmentIds.Cast<XmlNode>().Select(
            zoneHVACEquipmentId => root.SelectSingleNode("//gb:ZoneHVACEquipment[@id ='" + zoneHVACEquipmentId.Attributes["zoneHVACEquipmentIdRef"].Value + "']", nsmgr));
          foreach (ElementId equipmentId in analyticalSpace.GetConnectedZoneEquipment())
          {
            Element element = revitDoc.GetElement(equipmentId);
            if (element is ZoneEquipment equitment)
            {
              // Matching is by name prefix: a Revit equipment named "FCU" matches both "FCU 1" and
              // "FCU-2", and two such matches trigger the too-many message.
              var matchingXmlEquipments = xmlEquipments.ToList().Where(zoneHVACEquipment => zoneHVACEquipment.SelectSingleNode("gb:Name", nsmgr).InnerText.StartsWith(equitment.Name));
              if (matchingXmlEquipments.Count() == 0)
              {
                result.Add($"no zone equitment found with Name prefix {equitment.Name} in {string.Join(", ", xmlEquipments.ToList().Select(zoneHVACEquipment => zoneHVACEquipment.SelectSingleNode("gb:Name", nsmgr).InnerText))} : {SpaceInfo(analyticalSpace)}");
              }
              else if (matchingXmlEquipments.Count() > 1)
              {
                result.Add("too many attached zone equitment found with Name prefix " + equitment.Name
                  + " should be at most 1 per space : " + SpaceInfo(analyticalSpace));
              }
              else    // exactly 1
              {
                // All four system checks below share this branch, so they only run when exactly
                // one gbXML equipment matched the name prefix.
                XmlNode xmlEquipment = xmlEquipments.First();
                if (revitDoc.GetElement(equitment.GetZoneEquipmentData().AirSystemId) is MEPAnalyticalSystem airSystem)
                {
                  try
                  {
                    // If no AirSystem has this name, SelectSingleNode returns null and reading
                    // ParentNode throws; the catch turns that into a message so the remaining
                    // checks continue.
                    XmlNode xmlAirSystem = root.SelectSingleNode("//gb:AirSystem/gb:Name[text() ='" + airSystem.Name + "']", nsmgr).ParentNode;
                    result.AddRange(MatchEamAndGbxml.CheckCADObjectId(nsmgr, airSystem.Id.Value.ToString(), xmlAirSystem, SpaceInfo(analyticalSpace)));
                  }
                  catch (Exception e) { result.Add($"trouble with airSystem {e.Message}, {e.StackTrace}: {airSystem.Name}"); }
                }
                if (revitDoc.GetElement(equitment.GetZoneEquipmentData().ChilledWaterLoopId) is MEPAnalyticalSystem chilledWaterLoop)
                {
                  try
                  {
                    // Chilled, condenser and hot water loops are all searched among HydronicLoop
                    // elements by exact name.
                    XmlNode xmlLoop = root.SelectSingleNode("//gb:HydronicLoop/gb:Name[text() ='" + chilledWaterLoop.Name + "']", nsmgr).ParentNode;
                    result.AddRange(MatchEamAndGbxml.CheckCADObjectId(nsmgr, chilledWaterLoop.Id.Value.ToString(), xmlLoop, SpaceInfo(analyticalSpace)));
                  }
                  catch (Exception e) { result.Add($"trouble with chilledWaterLoop {e.Message}, {e.StackTrace}: {chilledWaterLoop.Name}"); }
                }
                if (revitDoc.GetElement(equitment.GetZoneEquipmentData().CondenserWaterLoopId) is MEPAnalyticalSystem condenserWaterLoop)
                {
                  try
                  {
                    XmlNode xmlLoop = root.SelectSingleNode("//gb:HydronicLoop/gb:Name[text() ='" + condenserWaterLoop.Name + "']", nsmgr).ParentNode;
                    result.AddRange(MatchEamAndGbxml.CheckCADObjectId(nsmgr, condenserWaterLoop.Id.Value.ToString(), xmlLoop, SpaceInfo(analyticalSpace)));
                  }
                  catch (Exception e) { result.Add($"trouble with condenserWaterLoop {e.Message}, {e.StackTrace}: {condenserWaterLoop.Name}"); }
                }
                if (revitDoc.GetElement(equitment.GetZoneEquipmentData().HotWaterLoopId) is MEPAnalyticalSystem hotWaterLoop)
                {
                  try
                  {
                    XmlNode xmlLoop = root.SelectSingleNode("//gb:HydronicLoop/gb:Name[text() ='" + hotWaterLoop.Name + "']", nsmgr).ParentNode;
                    result.AddRange(MatchEamAndGbxml.CheckCADObjectId(nsmgr, hotWaterLoop.Id.Value.ToString(), xmlLoop, SpaceInfo(analyticalSpace)));
                  }
                  catch (Exception e) { result.Add($"trouble with hotWaterLoop {e.Message}, {e.StackTrace}: {hotWaterLoop.Name}"); }
                }
              }
            }
            else
            {
              // Any connected id that does not resolve to a ZoneEquipment element is reported
              // instead of being checked.
              result.Add("unexpected type listed should be Autodesk.Revit.DB.Mechanical.ZoneEquipment? : " + SpaceInfo(analyticalSpace));
            }
          }
        }
        // HVACLoadType
        ElementId LoadTypeId = analyticalSpace.GetHVACLoadType();
        // The people, lighting and equipment schedules are read from the space's HVAC load type;
        // each block is skipped if its parameter does not resolve to a
        // BuildingOperatingYearSchedule.
        if (revitDoc.GetElement(LoadTypeId) is HVACLoadType schedules)
        {
          {
            ElementId occupancyYearScheduleId = schedules.get_Parameter(BuiltInParameter.HVAC_LOAD_PEOPLE_SCHEDULE).AsElementId();
            if (revitDoc.GetElement(occupancyYearScheduleId) is BuildingOperatingYearSchedule occupancyYearSchedule)
            {
              string xmlScheduleRef = xmlSpace.Attributes["peopleScheduleIdRef"].Value;
              // A pair is compared only if not seen before and fewer than five pairs have been
              // recorded, so at most five schedule comparisons run per call.
              if (!s.Contains((occupancyYearScheduleId, xmlScheduleRef)) && s.Count < 5)
              {
                XmlNode xmlSchedule = root.SelectSingleNode("//gb:Schedule[@id ='" + xmlScheduleRef + "']", nsmgr);
                result.AddRange(MatchEamAndGbxml.EamYearScheduleMatchesGbxml(revitDoc, nsmgr, root, occupancyYearSchedule, xmlSchedule));
                s.Add((occupancyYearScheduleId, xmlScheduleRef));
              }
            }
          }
          {
            ElementId lightScheduleId = schedules.get_Parameter(BuiltInParameter.HVAC_LOAD_LIGHT_SCHEDULE).AsElementId();
            if (revitDoc.GetElement(lightScheduleId) is BuildingOperatingYearSchedule lightYearSchedule)
            {
              string xmlScheduleRef = xmlSpace.Attributes["lightScheduleIdRef"].Value;
              if (!s.Contains((lightScheduleId, xmlScheduleRef)) && s.Count < 5)
              {
                XmlNode xmlSchedule = root.SelectSingleNode("//gb:Schedule[@id ='" + xmlScheduleRef + "']", nsmgr);
                result.AddRange(MatchEamAndGbxml.EamYearScheduleMatchesGbxml(revitDoc, nsmgr, root, lightYearSchedule, xmlSchedule));
                s.Add((lightScheduleId, xmlScheduleRef));
              }
            }
          }
          {
            ElementId equipmentScheduleId = schedules.get_Parameter(BuiltInParameter.HVAC_LOAD_EQUIPMENT_SCHEDULE).AsElementId();
            if (revitDoc.GetElement(equipmentScheduleId) is BuildingOperatingYearSchedule equipmentYearSchedule)
            {
              string xmlScheduleRef = xmlSpace.Attributes["equipmentScheduleIdRef"].Value;
              if (!s.Contains((equipmentScheduleId, xmlScheduleRef)) && s.Count < 5)
              {
                XmlNode xmlSchedule = root.SelectSingleNode("//gb:Schedule[@id ='" + xmlScheduleRef + "']", nsmgr);
                result.AddRange(MatchEamAndGbxml.EamYearScheduleMatchesGbxml(revitDoc, nsmgr, root, equipmentYearSchedule, xmlSchedule));
                s.Add((equipmentScheduleId, xmlScheduleRef));
              }
            }
          }
        }
      }
      foreach (XmlNode xmlSpace in root.SelectNodes("//gb:Space", nsmgr))
      {
        // ContainsValue scans every mapped id, so each gbXML space costs a pass over the map; a
        // space whose model name was missing or duplicated is reported here too.
        if (!eamSpace2GbxmlSpaceIds.ContainsValue(xmlSpace.Attributes["id"].Value))
        {
          result.Add(" gbxml space missing from EAM: " + NodeInfo(xmlSpace as XmlElement));
        }
      }
      foreach (var analyticalSurface in energyModel.GetAnalyticalSurfaces())
      {
        // Any exception escaping the checks for one surface is caught below and reported, so the
        // remaining surfaces are still inspected.
        try
        {
          var xmlSurfaceName = root.SelectSingleNode("//gb:Surface/gb:Name[text() ='" + analyticalSurface.SurfaceName + "']", nsmgr);
          if (xmlSurfaceName == null)
          {
            result.Add(" surface not in gbxml: " + SurfaceInfo(analyticalSurface));
            continue;
          }
          var xmlSurface = xmlSurfaceName.ParentNode;
          // The surface type enum's text form is compared directly to the surfaceType attribute; a
          // mismatch is reported unless both sides are Air.
          if (analyticalSurface.Type.ToString() != xmlSurface.Attributes["surfaceType"].Value)
          {
            if (!(analyticalSurface.Type == gbXMLSurfaceType.Air && "Air" == xmlSurface.Attributes["surfaceType"].Value))
            {
              result.Add($" different surfaceType, {xmlSurface.Attributes["surfaceType"].Value} != {analyticalSurface.Type}: {SurfaceInfo(analyticalSurface)}");
            }
          }
          // If the model space was never mapped (missing or duplicated name), the dictionary
          // lookup throws and the surface is reported through the outer catch.
          if (analyticalSurface.GetAnalyticalSpace() != null && 0 == xmlSurface.SelectNodes("gb:AdjacentSpaceId[@spaceIdRef ='" + eamSpace2GbxmlSpaceIds[analyticalSurface.GetAnalyticalSpace().Id] + "']", nsmgr).Count)
          {
            result.Add($" missing adjacent space GetAnalyticalSpace(), {analyticalSurface.GetAnalyticalSpace().ComposedName}, should have //AdjacentSpaceId@spaceIdRef={eamSpace2GbxmlSpaceIds[analyticalSurface.GetAnalyticalSpace().Id]}: {SurfaceInfo(analyticalSurface)}");
          }
          // The adjacent space on the other side of the surface must also appear as an
          // AdjacentSpaceId on this gbXML surface.
          if (analyticalSurface.GetAdjacentAnalyticalSpace() != null && 0 == xmlSurface.SelectNodes("gb:AdjacentSpaceId[@spaceIdRef ='" + eamSpace2GbxmlSpaceIds[analyticalSurface.GetAdjacentAnalyticalSpace().Id] + "']", nsmgr).Count)
          {
            result.Add($" missing adjacent space GetAdjacentAnalyticalSpace(), {analyticalSurface.GetAdjacentAnalyticalSpace().ComposedName}, should have //AdjacentSpaceId@spaceIdRef={eamSpace2GbxmlSpaceIds[analyticalSurface.GetAdjacentAnalyticalSpace().Id]}: {SurfaceInfo(analyticalSurface)}");
          }
          result.AddRange(MatchEamAndGbxml.CheckCADObjectId(nsmgr, analyticalSurface.Id.Value.ToString(), xmlSurface, SurfaceInfo(analyticalSurface)));
          // The construction is found through the surface's constructionIdRef attribute and
          // compared by MatchEamAndGbxml.
          var xmlConstruction = root.SelectSingleNode("//gb:Construction[@id ='" + xmlSurface.Attributes["constructionIdRef"].Value + "']", nsmgr);
          result.AddRange(MatchEamAndGbxml.EamConstructionMatchesGbxml(revitDoc, nsmgr, root, analyticalSurface.GetConstruction(), xmlConstruction));
          // Each geometry value has its own try so a missing RectangularGeometry child only skips
          // that one value.
          try
          {
            double azimuth = Double.Parse(xmlSurface.SelectSingleNode("gb:RectangularGeometry/gb:Azimuth", nsmgr).InnerText, CultureInfo.InvariantCulture);
            // Model azimuth is in radians and gbXML in degrees, so it is converted first: an
            // azimuth of π/2 becomes 90 before comparison.
            if (!aproxEq(analyticalSurface.Azimuth * 180 / Math.PI, azimuth))
            {
              result.Add($" mismatched Azimuth {analyticalSurface.Azimuth}!={azimuth}: {SurfaceInfo(analyticalSurface)}");
            }
          }
          catch (Exception e) { result.Add($" couldn't check Azimuth {e.Message} : {SurfaceInfo(analyticalSurface)}"); }
          try
          {
            double tilt = Double.Parse(xmlSurface.SelectSingleNode("gb:RectangularGeometry/gb:Tilt", nsmgr).InnerText, CultureInfo.InvariantCulture);
            // Tilt gets the same radian-to-degree conversion: a tilt of π/2 is compared as 90.
            if (!aproxEq(analyticalSurface.Tilt * 180 / Math.PI, tilt))
            {
              result.Add($" mismatched Tilt {analyticalSurface.Tilt}!={tilt}: {SurfaceInfo(analyticalSurface)}");
            }
          }
          catch (Exception e) { result.Add($" couldn't check Tilt {e.Message} : {SurfaceInfo(analyticalSurface)}"); }
          // Width and height are raw feet values, so like area they are only compared when the
          // file uses feet.
          if (imperial)
          {
            try
            {
              double width = Double.Parse(xmlSurface.SelectSingleNode("gb:RectangularGeometry/gb:Width", nsmgr).InnerText, CultureInfo.InvariantCulture);
              if (!aproxEq(analyticalSurface.Width, width))
              {
                result.Add($" mismatched surface.Width {analyticalSurface.Width}!= {width}: {SurfaceInfo(analyticalSurface)}");
              }
            }
            catch (Exception e) { result.Add($" couldn't check Width {e.Message} : {SurfaceInfo(analyticalSurface)}"); }
            try
            {
              double height = Double.Parse(xmlSurface.SelectSingleNode("gb:RectangularGeometry/gb:Height", nsmgr).InnerText, CultureInfo.InvariantCulture);
              if (!aproxEq(analyticalSurface.Height, height))
              {
                result.Add($" mismatched surface.Height {analyticalSurface.Height}!= {height}: {SurfaceInfo(analyticalSurface)}");
              }
            }
            catch (Exception e) { result.Add($" couldn't check Height {e.Message} : {SurfaceInfo(analyticalSurface)}"); }
          }
          foreach (EnergyAnalysisOpening analyticalOpening in analyticalSurface.GetAnalyticalOpenings())
          {
            // The opening must appear exactly once as a direct child Opening of this particular
            // surface, not anywhere in the file.
            if (1 != xmlSurface.SelectNodes("gb:Opening/gb:Name[text() ='" + analyticalOpening.OpeningName + "']", nsmgr).Count)
            {
              result.Add(" surface missing opening " + analyticalOpening.OpeningName + ": " + SurfaceInfo(analyticalSurface));
            }
          }
          // Only the first PlanarGeometry PolyLoop of the surface is selected, and every model
          // polyloop is checked against that single node.
          result.AddRange(CheckPolyloops(analyticalSurface.GetPolyloops(), revitDoc, imperial ? DisplayUnit.IMPERIAL : DisplayUnit.METRIC, nsmgr, xmlSurface.SelectSingleNode("gb:PlanarGeometry/gb:PolyLoop", nsmgr), "surface.GetPolyloops() " + SurfaceInfo(analyticalSurface)));
        }
        catch (Exception e) { result.Add($"trouble inspecting surface {e.Message}, {e.StackTrace}: {SurfaceInfo(analyticalSurface)}"); }
      }
      // Checks the reverse direction from the model side, searching openings across the whole file
      // rather than under a given surface.
      foreach (EnergyAnalysisOpening analyticalOpening in energyModel.GetAnalyticalOpenings())
      {
        var xmlOpeningName = root.SelectSingleNode("//gb:Opening/gb:Name[text() ='" + analyticalOpening.OpeningName + "']", nsmgr);
        if (xmlOpeningName == null)
        {
          result.Add(" GetAnalyticalOpenings() contains opening not in gbxml: " + analyticalOpening.OpeningName);
          continue;
        }
        XmlNode xmlOpening = xmlOpeningName.ParentNode;
        // Same type rule as surfaces: the enum text must equal the openingType attribute unless
        // both are Air.
        if (analyticalOpening.Type.ToString() != xmlOpening.Attributes["openingType"].Value)
        {
          if (!(analyticalOpening.Type == gbXMLOpeningType.Air && "Air" == xmlOpening.Attributes["openingType"].Value))
          {
            result.Add($" different openingType, {xmlOpening.Attributes["openingType"].Value} != {analyticalOpening.Type}: {analyticalOpening.OpeningName}");
          }
        }
        result.AddRange(MatchEamAndGbxml.CheckCADObjectId(nsmgr, analyticalOpening.Id.Value.ToString(), xmlOpening, analyticalOpening.OpeningName));
        // Construction and window type checks run only when the model opening has them; a missing
        // reference attribute then throws.
        if (analyticalOpening.GetConstruction() != null)
        {
          var xmlConstruction = root.SelectSingleNode("//gb:Construction[@id ='" + xmlOpening.Attributes["constructionIdRef"].Value + "']", nsmgr);
          result.AddRange(MatchEamAndGbxml.EamConstructionMatchesGbxml(revitDoc, nsmgr, root, analyticalOpening.GetConstruction(), xmlConstruction));
        }
        if (analyticalOpening.GetWindowType() != null)
        {
          var xmlWindowType = root.SelectSingleNode("//gb:WindowType[@id ='" + xmlOpening.Attributes["windowTypeIdRef"].Value + "']", nsmgr);
          if (analyticalOpening.GetWindowType().WindowTypeName != xmlWindowType.SelectSingleNode("gb:Name", nsmgr).InnerText)
          {
            result.Add(" mismatched GetWindowType().WindowTypeName: " + analyticalOpening.GetWindowType().WindowTypeName + ", " + analyticalOpening.OpeningName);
          }
          // A NaN transmittance is taken as unset on the model side, so the gbXML value is not
          // read or compared.
          if (!Double.IsNaN(analyticalOpening.GetWindowType().Transmittance))
          {
            double value = Double.Parse(xmlWindowType.SelectSingleNode("gb:Transmittance", nsmgr).InnerText, CultureInfo.InvariantCulture);
            if (!aproxEq(analyticalOpening.GetWindowType().Transmittance, value))
            {
              result.Add($" mismatching Transmittance {analyticalOpening.GetWindowType().Transmittance} != {value} : {analyticalOpening.GetWindowType().WindowTypeName}");
            }
          }
        }
        // Opening width and height, like surface ones, are only compared when the file uses feet,
        // each in its own try.
        if (imperial)
        {
          try
          {
            double width = Double.Parse(xmlOpening.SelectSingleNode("gb:RectangularGeometry/gb:Width", nsmgr).InnerText, CultureInfo.InvariantCulture);
            if (!aproxEq(analyticalOpening.Width, width))
            {
              result.Add($" mismatched opening.Width {analyticalOpening.Width}!= {width}: {analyticalOpening.OpeningName}");
            }
          }
          catch (Exception e) { result.Add($" couldn't check opening.Width {e.Message} : {analyticalOpening.OpeningName}"); }
          try
          {
            double height = Double.Parse(xmlOpening.SelectSingleNode("gb:RectangularGeometry/gb:Height", nsmgr).InnerText, CultureInfo.InvariantCulture);
            if (!aproxEq(analyticalOpening.Height, height))
            {
              result.Add($" mismatched opening.Height {analyticalOpening.Height}!= {height}:{analyticalOpening.OpeningName}");
            }
          }
          catch (Exception e) { result.Add($" couldn't check opening.Height {e.Message} :{analyticalOpening.OpeningName}"); }
        }
      }
      // An empty list means no mismatch was found.
      return result;
    }

    /// <summary>
    /// Quotes a value as an XPath string literal.
    /// </summary>
    private static string XPathLiteral(string value)
    {
      // Single quotes are the default; "abc" becomes 'abc'. A value containing only an apostrophe,
      // such as O'Neil, is wrapped in double quotes instead.
      if (!value.Contains("'")) return "'" + value + "'";
      if (!value.Contains("\"")) return "\"" + value + "\"";
      // XPath 1.0 literals cannot escape quotes, so a value with both kinds is split at each
      // apostrophe and rejoined with concat: a'b"c becomes concat('a',"'",'b"c').
      return "concat('" + value.Replace("'", "',\"'\",'") + "')";
    }

    /// <summary>
    /// Concatenates the results of CheckPolyloop for each loop, all compared against the same gbXML
    /// PolyLoop node.
    /// </summary>
    public static IEnumerable<string> CheckPolyloops(IList<Polyloop> polyLoops, Document revitDoc, DisplayUnit exportedUnit, XmlNamespaceManager nsmgr, XmlNode xmlPolyLoop, string info)
    {
      List<string> result = new List<string>();
      foreach (Polyloop polyLoop in polyLoops)
      {
        result.AddRange(CheckPolyloop(polyLoop, revitDoc, exportedUnit, nsmgr, xmlPolyLoop, info));
      }
      return result;
    }
    /// <summary>
    /// Each model point must match some CartesianPoint in the gbXML loop; point order and extra
    /// gbXML points are not checked.
    /// </summary>
    public static IEnumerable<string> CheckPolyloop(Polyloop polyLoop, Document revitDoc, DisplayUnit exportedUnit, XmlNamespaceManager nsmgr, XmlNode xmlPolyLoop, string info)
    {
      List<string> result = new List<string>();
      foreach (XYZ point in polyLoop.GetPoints())
      {
        // The point is mapped through the inverse of the active project location's transform
        // before unit conversion.
        XYZ gbxmlPoint = revitDoc.ActiveProjectLocation.GetTransform().Inverse.OfPoint(point);
        // Converts from internal feet to the file's unit, so with a metric file an internal 10
        // feet becomes about 3.048 meters.
        var exportedUnitId = exportedUnit == DisplayUnit.METRIC ? UnitTypeId.Meters : UnitTypeId.Feet;
        double gbx = UnitUtils.ConvertFromInternalUnits(gbxmlPoint.X, exportedUnitId);
        double gby = UnitUtils.ConvertFromInternalUnits(gbxmlPoint.Y, exportedUnitId);
        double gbz = UnitUtils.ConvertFromInternalUnits(gbxmlPoint.Z, exportedUnitId);
        bool found = false;
        foreach (XmlNode cartesianPointNode in xmlPolyLoop.SelectNodes("gb:CartesianPoint", nsmgr))
        {
          var cartesianPoints = cartesianPointNode.SelectNodes("gb:Coordinate", nsmgr);
          // The first three Coordinate children are read as x, y and z; a point with fewer than
          // three coordinates makes the indexer return null and throws.
          if (aproxEq(gbx, Double.Parse(cartesianPoints[0].InnerText, CultureInfo.InvariantCulture))
            && aproxEq(gby, Double.Parse(cartesianPoints[1].InnerText, CultureInfo.InvariantCulture))
            && aproxEq(gbz, Double.Parse(cartesianPoints[2].InnerText, CultureInfo.InvariantCulture)))
          {
            found = true;
            break;
          }
        }
        if (!found)
        {
          // The converted coordinates are reported, so the message shows values in the file's
          // units.
          result.Add($" polyloop missing point ({gbx},{gby},{gbz}) : {info}");
        }
      }
      return result;
    }
  }
}
