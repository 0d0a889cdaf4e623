/*
 * Cross-checks the energy analytical model of a Revit document against a gbXML file and collects
 * each mismatch as a text message. EamMatchesgbxml walks the model's spaces, then its surfaces,
 * then its openings, and finds each gbXML counterpart by its Name element. It passes
 * constructions, materials and operating schedules to the helper methods, and appends the message
 * list each one returns. The space loop must run first, because it fills the map from space ids to
 * gbXML Space ids that the surface adjacency check reads. Material values are converted from model
 * units with fixed factors before they are compared.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Xml;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Mechanical;
using PropertyTesting;

namespace EnergyAnalysis.PropertyTests
{
    /// <summary>
    /// Holds only static methods and no fields, so each call to EamMatchesgbxml reparses the file
    /// and starts with empty message lists.
    /// </summary>
    public class MatchEamAndGbxml
    {
        /// <summary>
        /// Returns one message string for each failed check, so an empty result means nothing
        /// mismatched. Some failures throw out of the method instead: a missing gbXML root element
        /// or lengthUnit attribute, an error inside the space loop, and any error inside the
        /// opening loop.
        /// </summary>
        public static IEnumerable<string> EamMatchesgbxml(Document revitDoc, EnergyAnalysisDetailModel energyModel, string fileName)
        {
            var messages = new List<string>();


            var gbxml = new XmlDocument();
            // With no resolver set, Load does not fetch external entities or DTDs that the file
            // references.
            gbxml.XmlResolver = null;
            gbxml.Load(fileName);

            XmlNode root = gbxml.DocumentElement;
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(gbxml.NameTable);
            // Every query below uses the gb prefix, so an element is found only if it is in this
            // schema namespace.
            nsmgr.AddNamespace("gb", "http://www.gbxml.org/schema");

            // Area and Volume are compared only when the file declares lengthUnit Feet; any other
            // unit skips those two checks.
            bool feet = root.SelectSingleNode("//gb:gbXML", nsmgr).Attributes["lengthUnit"].Value == "Feet";


            // Maps each matched analytical space to the id attribute of its gbXML Space element.
            // The surface loop reads it for the AdjacentSpaceId checks, so a space skipped below
            // has no entry.
            var spaceIdToGbxmlZone = new Dictionary<ElementId, string>();
            // Records each (model schedule id, gbXML schedule id) pair already compared. People,
            // lighting and equipment schedules share it, so a pair repeated across spaces is
            // checked once and at most five comparisons run in total.
            var matchPeopleMatrices = new HashSet<(ElementId eam, string gbxml)>();

            //gbxml typically contains data for types that are NOT used by EAM to generate the gbxml.
            // Do not report mismatches for unused data

            // Go from EAM so that we dont have to ID EAM date from the gbxml
            foreach (var space in energyModel.GetAnalyticalSpaces())
            {
                // Match spaces by Name since CADObjectId is not stored in EAM.
                // this might have ambiguities if mulitple spaces have the same name

                var gbSpaces = root.SelectNodes($"//gb:Space/gb:Name[text() ={XPathLiteral(space.ComposedName)}]", nsmgr);
                // XPathLiteral quotes the name so that a name with an apostrophe still forms a
                // valid query. When zero or several Space elements have that name, all remaining
                // checks for the space are skipped, including the schedule checks.
                if (gbSpaces.Count == 0)
                {
                    messages.Add($" space not in gbxml: {PropertyTestLibrary.SpaceInfo(space)}");
                    continue;
                }
                else if (gbSpaces.Count > 1)
                {
                    messages.Add($" space appears too many times in gbxml {gbSpaces.Count}: {PropertyTestLibrary.SpaceInfo(space)}");
                    continue;
                }


                // The query matched the Name element, so its parent is the Space element whose
                // attributes and children are read from here on.
                var gbxmlSpace = gbSpaces[0].ParentNode;
                spaceIdToGbxmlZone[space.Id] = gbxmlSpace.Attributes["id"].Value; // save mapping for later

                if (feet)
                {
                    // The text is parsed with the invariant culture, so a decimal point is
                    // expected whatever the machine's locale; a missing Area element throws out of
                    // the run.
                    var gbxmlArea = double.Parse(gbxmlSpace.SelectSingleNode("gb:Area", nsmgr).InnerText, CultureInfo.InvariantCulture);
                    if (!PropertyTestLibrary.aproxEq(space.Area, gbxmlArea)) 
                        messages.Add($" mismatched space.Area {space.Area}!={gbxmlArea} : {PropertyTestLibrary.SpaceInfo(space)}");

                    var gbxmlVolume = double.Parse(gbxmlSpace.SelectSingleNode("gb:Volume", nsmgr).InnerText, CultureInfo.InvariantCulture);
                    if (!PropertyTestLibrary.aproxEq(space.Volume, gbxmlVolume))
                        messages.Add($" mismatched space.Volume {space.Volume}!={gbxmlVolume} : {PropertyTestLibrary.SpaceInfo(space)}");
                }

                // Only spaces with connected zone equipment get these checks. The chain runs from
                // the Space's zoneIdRef to the Zone, then its ZoneHVACEquipmentId references, then
                // the ZoneHVACEquipment elements they name.
                if (space.GetConnectedZoneEquipment().Any())
                {
                    var gbxmlZone = gbxmlSpace.Attributes["zoneIdRef"].Value; 
                    var gBxmlZoneNode = root.SelectSingleNode($"//gb:Zone[@id ='{gbxmlZone}']", nsmgr);

                    var zoneHVACEquipmentIds = gBxmlZoneNode.SelectNodes("gb:ZoneHVACEquipmentId", nsmgr);
                    // The Select is lazy, so each ToList below runs the id lookups again. A
                    // reference with no matching element yields null, and the Name read below then
                    // throws.
                    var zoneHVACEquipments2 = zoneHVACEquipmentIds.Cast<XmlNode>().Select(zoneHVACEquipmentId => root.SelectSingleNode($"//gb:ZoneHVACEquipment[@id ='{zoneHVACEquipmentId.Attributes["zoneHVACEquipmentIdRef"].Value}']", nsmgr));

                    foreach (var equipmentId in space.GetConnectedZoneEquipment())
                    {
                        // A connected id that is not a ZoneEquipment element only adds a message.
                        var equitment = revitDoc.GetElement(equipmentId) as ZoneEquipment;
                        if (equitment != null)
                        {
                            // Experimental!!! Use a reasonable string match to find the source zone equipment
                            var gbxmlZonesHVAC = zoneHVACEquipments2.ToList().Where(zoneHVACEquipment => zoneHVACEquipment.SelectSingleNode("gb:Name", nsmgr).InnerText.StartsWith(equitment.Name));
                            // Matching is by prefix: equipment named AHU matches gbXML names AHU
                            // and AHU-2 alike, and is reported as too many when both are attached
                            // to the zone.
                            if (gbxmlZonesHVAC.Count() == 0) messages.Add($"no zone equitment found with Name prefix {equitment.Name} in {string.Join(", ", zoneHVACEquipments2.ToList().Select(zoneHVACEquipment => zoneHVACEquipment.SelectSingleNode("gb:Name", nsmgr).InnerText))} : {PropertyTestLibrary.SpaceInfo(space)}");
                            else if (gbxmlZonesHVAC.Count() >1) messages.Add($"too many attached zone equitment found with Name prefix {equitment.Name} should be at most 1 per space : {PropertyTestLibrary.SpaceInfo(space)}");
                            else {
                                var gbxmlZoneHVAC = zoneHVACEquipments2.First();

                                // Each of the four systems linked from the zone equipment data is
                                // looked up in gbXML by name and must carry the Revit element id
                                // as its CADObjectId. An id that does not resolve to an
                                // MEPAnalyticalSystem skips that system.
                                var airSystem = revitDoc.GetElement(equitment.GetZoneEquipmentData().AirSystemId) as MEPAnalyticalSystem;
                                if(airSystem != null) try { 
                                        // The name is put inside single quotes as it is, so a name
                                        // containing an apostrophe makes the query throw. That, or
                                        // a missing node, lands in the catch and becomes a
                                        // message.
                                        var gbxmlAirSystem = root.SelectSingleNode($"//gb:AirSystem/gb:Name[text() ='{airSystem.Name}']", nsmgr).ParentNode;
                                        messages.AddRange(CheckCADObjectId(nsmgr, airSystem.Id.Value.ToString(), gbxmlAirSystem, $"{PropertyTestLibrary.SpaceInfo(space)}"));
                                    } catch (Exception ex) { messages.Add($"trouble with airSystem {ex.Message}, {ex.StackTrace}: {airSystem.Name}"); }

                                var chilledWaterLoop = revitDoc.GetElement(equitment.GetZoneEquipmentData().ChilledWaterLoopId) as MEPAnalyticalSystem;
                                if(chilledWaterLoop != null) try { 
                                        // Chilled, condenser and hot water loops are all searched
                                        // among HydronicLoop elements by name alone, so the first
                                        // loop with that name in document order is the one
                                        // compared.
                                        var gbmlChilledWaterLoop = root.SelectSingleNode($"//gb:HydronicLoop/gb:Name[text() ='{chilledWaterLoop.Name}']", nsmgr).ParentNode;
                                        messages.AddRange(CheckCADObjectId(nsmgr, chilledWaterLoop.Id.Value.ToString(), gbmlChilledWaterLoop, $"{PropertyTestLibrary.SpaceInfo(space)}"));
                                    } catch (Exception ex) { messages.Add($"trouble with chilledWaterLoop {ex.Message}, {ex.StackTrace}: {chilledWaterLoop.Name}"); }

                                var condenserWaterLoop = revitDoc.GetElement(equitment.GetZoneEquipmentData().CondenserWaterLoopId) as MEPAnalyticalSystem;
                                if(condenserWaterLoop != null) try { 
                                        var gbxmlCondenserWaterLoop = root.SelectSingleNode($"//gb:HydronicLoop/gb:Name[text() ='{condenserWaterLoop.Name}']", nsmgr).ParentNode;
                                        messages.AddRange(CheckCADObjectId(nsmgr, condenserWaterLoop.Id.Value.ToString(), gbxmlCondenserWaterLoop, $"{PropertyTestLibrary.SpaceInfo(space)}"));
                                    } catch (Exception ex) { messages.Add($"trouble with condenserWaterLoop {ex.Message}, {ex.StackTrace}: {condenserWaterLoop.Name}"); }

                                var hotWaterLoop = revitDoc.GetElement(equitment.GetZoneEquipmentData().HotWaterLoopId) as MEPAnalyticalSystem;
                                if (hotWaterLoop != null) try {
                                        var gbxmlHotWaterLoop = root.SelectSingleNode($"//gb:HydronicLoop/gb:Name[text() ='{hotWaterLoop.Name}']", nsmgr).ParentNode;
                                        messages.AddRange(CheckCADObjectId(nsmgr, hotWaterLoop.Id.Value.ToString(), gbxmlHotWaterLoop, $"{PropertyTestLibrary.SpaceInfo(space)}"));
                                    } catch (Exception ex) { messages.Add($"trouble with hotWaterLoop {ex.Message}, {ex.StackTrace}: {hotWaterLoop.Name}"); }
                            }
                        }
                        else messages.Add($"unexpected type listed should be Autodesk.Revit.DB.Mechanical.ZoneEquipment? : {PropertyTestLibrary.SpaceInfo(space)}");
                    }
                }

                // The schedule checks read the space's HVAC load type. A space with none, or whose
                // element is not an HVACLoadType, skips all three.
                var eloadTypeId = space.GetHVACLoadType();
                var loadType = revitDoc.GetElement(eloadTypeId) as HVACLoadType;
                if (loadType != null)
                {
                    // Only a schedule that resolves to a BuildingOperatingYearSchedule is
                    // compared; an id with no such element skips it.
                    var peopleScheduleId = loadType.get_Parameter(BuiltInParameter.SPACE_OCCUPANCY_SCHEDULE_PARAM).AsElementId();
                    var eam_peopleSchedule = revitDoc.GetElement(peopleScheduleId) as BuildingOperatingYearSchedule;
                    if (eam_peopleSchedule != null)
                    {
                        var peopleScheduleIdf = gbxmlSpace.Attributes["peopleScheduleIdRef"].Value;
                        // Repeated pairs are skipped, and the Count limit stops new comparisons
                        // once five pairs are stored, whichever schedule kind filled them. For
                        // example, after five distinct people schedules no lighting or equipment
                        // schedule is compared.
                        if (!matchPeopleMatrices.Contains((peopleScheduleId, peopleScheduleIdf)) && matchPeopleMatrices.Count < 5)
                        {
                            var gbxml_peopleSchedule = root.SelectSingleNode($"//gb:Schedule[@id ='{peopleScheduleIdf}']", nsmgr);
                            messages.AddRange(EamYearScheduleMatchesGbxml(revitDoc, nsmgr, root, eam_peopleSchedule, gbxml_peopleSchedule));
                            matchPeopleMatrices.Add((peopleScheduleId, peopleScheduleIdf));
                        }
                    }

                    var lightScheduleId = loadType.get_Parameter(BuiltInParameter.SPACE_LIGHTING_SCHEDULE_PARAM).AsElementId();
                    var eam_lightSchedule = revitDoc.GetElement(lightScheduleId) as BuildingOperatingYearSchedule;
                    if (eam_lightSchedule != null)
                    {
                        // Lighting schedules follow the same steps and share the same set and
                        // five-pair cap; here the gbXML id comes from lightScheduleIdRef.
                        var peopleScheduleIdf = gbxmlSpace.Attributes["lightScheduleIdRef"].Value;
                        if (!matchPeopleMatrices.Contains((lightScheduleId, peopleScheduleIdf)) && matchPeopleMatrices.Count < 5)
                        {
                            var gbxml_lightSchedule = root.SelectSingleNode($"//gb:Schedule[@id ='{peopleScheduleIdf}']", nsmgr);
                            messages.AddRange(EamYearScheduleMatchesGbxml(revitDoc, nsmgr, root, eam_lightSchedule, gbxml_lightSchedule));
                            matchPeopleMatrices.Add((lightScheduleId, peopleScheduleIdf));
                        }
                    }

                    var equipmentScheduleId = loadType.get_Parameter(BuiltInParameter.SPACE_EQUIPMENT_SCHEDULE_PARAM).AsElementId();
                    var eam_equipmentSchedule = revitDoc.GetElement(equipmentScheduleId) as BuildingOperatingYearSchedule;
                    if (eam_equipmentSchedule != null)
                    {
                        // Equipment schedules take their gbXML id from equipmentScheduleIdRef; a
                        // Space without that attribute throws, because the attribute lookup
                        // returns null.
                        var peopleScheduleIdf = gbxmlSpace.Attributes["equipmentScheduleIdRef"].Value;
                        if (!matchPeopleMatrices.Contains((equipmentScheduleId, peopleScheduleIdf)) && matchPeopleMatrices.Count < 5)
                        {
                            var gbxml_equipmentSchedule = root.SelectSingleNode($"//gb:Schedule[@id ='{peopleScheduleIdf}']", nsmgr);
                            messages.AddRange(EamYearScheduleMatchesGbxml(revitDoc, nsmgr, root, eam_equipmentSchedule, gbxml_equipmentSchedule));
                            matchPeopleMatrices.Add((equipmentScheduleId, peopleScheduleIdf));
                        }
                    }
                }


            }

            // Surfaces are checked after all spaces, so spaceIdToGbxmlZone is complete. Any
            // exception for one surface, including a missing map entry, is caught and reported,
            // and the loop moves on.
            foreach (var surface in energyModel.GetAnalyticalSurfaces())
            {
                try
                {
                    // Names are not very unique in gbxml and EnergyAnalysisSurface does not map back to the generator element
                    var gbxmlSurface = root.SelectSingleNode($"//gb:Surface/gb:Name[text() ='{surface.SurfaceName}']", nsmgr);
                    // Only the first Surface with this name is used, since SelectSingleNode
                    // returns the first match in document order. A name with an apostrophe throws
                    // into the catch.
                    if (gbxmlSurface == null)
                    {
                        messages.Add($" surface not in gbxml: {PropertyTestLibrary.SurfaceInfo(surface)}");
                        continue;
                    }
                    var gbxmlSpaceSurface = gbxmlSurface.ParentNode;


                    // Enum names are compared as text with the surfaceType attribute. The one
                    // difference not reported is a ShadingSurface written as Air.
                    if (surface.Type.ToString() != gbxmlSpaceSurface.Attributes["surfaceType"].Value)
                    {
                        if(!((surface.Type == gbXMLSurfaceType.ShadingSurface && "Air" == gbxmlSpaceSurface.Attributes["surfaceType"].Value)))
                            messages.Add($" different surfaceType, {gbxmlSpaceSurface.Attributes["surfaceType"].Value} != {surface.Type}: {PropertyTestLibrary.SurfaceInfo(surface)}");
                    }
                    // Order matters: the first AdjacentSpaceId must reference the surface's own
                    // space and the second its adjacent space, both as gbXML Space ids taken from
                    // the map.
                    var adjacentSpaces = gbxmlSpaceSurface.SelectNodes("gb:AdjacentSpaceId", nsmgr);


                    if (surface.GetAnalyticalSpace() != null)
                    {
                        // If this space was never matched in the space loop, the dictionary lookup
                        // throws KeyNotFoundException, and the whole surface is reported as
                        // trouble instead.
                        if (adjacentSpaces.Count < 1 || adjacentSpaces[0].Attributes["spaceIdRef"].Value != spaceIdToGbxmlZone[surface.GetAnalyticalSpace().Id])
                            messages.Add($"missing primary adjacent space GetAnalyticalSpace(), {surface.GetAnalyticalSpace().ComposedName}, should have //AdjacentSpaceId@spaceIdRef={spaceIdToGbxmlZone[surface.GetAnalyticalSpace().Id]}: {PropertyTestLibrary.SurfaceInfo(surface)}");
                    }

                    if (surface.GetAdjacentAnalyticalSpace() != null)
                    {
                        if (adjacentSpaces.Count < 2 || adjacentSpaces[1].Attributes["spaceIdRef"].Value != spaceIdToGbxmlZone[surface.GetAdjacentAnalyticalSpace().Id])
                            messages.Add($" missing adjacent space GetAdjacentAnalyticalSpace(), {surface.GetAdjacentAnalyticalSpace().ComposedName}, should have //AdjacentSpaceId@spaceIdRef={spaceIdToGbxmlZone[surface.GetAdjacentAnalyticalSpace().Id]}: {PropertyTestLibrary.SurfaceInfo(surface)}");
                    }

                    // The Surface element must carry the Revit surface id as its CADObjectId.
                    messages.AddRange(CheckCADObjectId(nsmgr, surface.Id.Value.ToString(), gbxmlSpaceSurface, $"{PropertyTestLibrary.SurfaceInfo(surface)}"));
                    

                    // The construction check starts from the constructionIdRef attribute; a
                    // missing attribute throws into the catch.
                    var gbxmlConstructionId = gbxmlSpaceSurface.Attributes["constructionIdRef"].Value;
                    var gbxmlConstruction = root.SelectSingleNode($"//gb:Construction[@id ='{gbxmlConstructionId}']", nsmgr);
                    messages.AddRange(EamConstructionMatchesGbxml(revitDoc, nsmgr, root, surface.GetConstruction(), gbxmlConstruction));
                }
                catch (Exception ex)
                {
                    messages.Add($"trouble inspecting surface {ex.Message}, {ex.StackTrace}: {PropertyTestLibrary.SurfaceInfo(surface)}");
                }
            }

            // Openings are matched by name like surfaces. An opening with no gbXML match is
            // skipped without a message, and with no try block here, any exception ends the whole
            // run.
            foreach (var opening in energyModel.GetAnalyticalOpenings())
            {
                var gbxmlOpening = root.SelectSingleNode($"//gb:Opening/gb:Name[text() ='{opening.OpeningName}']", nsmgr);
                if (gbxmlOpening != null)
                {
                    var gbxmlSpaceOpening = gbxmlOpening.ParentNode;

                    if (opening.Type.ToString() != gbxmlSpaceOpening.Attributes["openingType"].Value)
                    {
                        // As with surfaces, a ShadingOpening written as Air is not reported.
                        if (!(opening.Type == gbXMLOpeningType.ShadingOpening && "Air" == gbxmlSpaceOpening.Attributes["openingType"].Value))
                            messages.Add($" different openingType, {gbxmlSpaceOpening.Attributes["openingType"].Value} != {opening.Type}: {opening.OpeningName}");
                    }

                    messages.AddRange(CheckCADObjectId(nsmgr, opening.Id.Value.ToString(), gbxmlSpaceOpening, $"{opening.OpeningName}"));


                    // The construction and window type checks run only when the opening has one in
                    // the model.
                    if (opening.GetConstruction() != null)
                    {
                        var gbxmlConstructionId = gbxmlSpaceOpening.Attributes["constructionIdRef"].Value;
                        var gbxmlConstruction = root.SelectSingleNode($"//gb:Construction[@id ='{gbxmlConstructionId}']", nsmgr);
                        messages.AddRange(EamConstructionMatchesGbxml(revitDoc, nsmgr, root, opening.GetConstruction(), gbxmlConstruction));
                    }

                    if (opening.GetWindowType() != null)
                    {
                        var gbxmlWindowTypeId = gbxmlSpaceOpening.Attributes["windowTypeIdRef"].Value;
                        var gbxmlWindowType = root.SelectSingleNode($"//gb:WindowType[@id ='{gbxmlWindowTypeId}']", nsmgr);

                       

                        if (opening.GetWindowType().WindowTypeName != gbxmlWindowType.SelectSingleNode($"gb:Name", nsmgr).InnerText)
                        {
                            messages.Add($" mismatched GetWindowType().WindowTypeName: {opening.GetWindowType().WindowTypeName}, {opening.OpeningName}");
                        }

                        // Transmittance is compared only when the model value is set; NaN skips
                        // it.
                        if (!double.IsNaN(opening.GetWindowType().Transmittance))
                        {
                            var gbxmlTransmitness = double.Parse(gbxmlWindowType.SelectSingleNode($"gb:Transmittance", nsmgr).InnerText, CultureInfo.InvariantCulture);
                            if (!PropertyTestLibrary.aproxEq(opening.GetWindowType().Transmittance, gbxmlTransmitness))
                                messages.Add($" mismatching Transmittance {opening.GetWindowType().Transmittance} != {gbxmlTransmitness} : {opening.GetWindowType().WindowTypeName}");
                        }
                    }
                }
            }

            // Messages appear in processing order: spaces, then surfaces, then openings.
            return messages;
        }

        /// <summary>
        /// Builds an XPath string literal. It uses single quotes when the value has none, double
        /// quotes when it has no double quote, and otherwise a concat that inserts each apostrophe
        /// as a double-quoted piece. For a'b"c this traces to concat('a',"'",'b"c'). A null value
        /// throws.
        /// </summary>
        private static string XPathLiteral(string value)
        {
            if (!value.Contains("'")) return "'" + value + "'";
            if (!value.Contains("\"")) return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Compares the CADObjectId child of the given element with the expected id text. A missing
        /// child throws inside the try and becomes a message, so the caller gets a list back rather
        /// than an exception.
        /// </summary>
        public static List<string> CheckCADObjectId(XmlNamespaceManager nsmgr, string CADObjectId, XmlNode gbxmlSpace, string info)
        {
            var messages = new List<string>();
            try
            {
                var CADObjectIdg = gbxmlSpace.SelectSingleNode("gb:CADObjectId", nsmgr).InnerText;
                if (CADObjectIdg != CADObjectId)
                    messages.Add($"mismatched {CADObjectId}!={CADObjectIdg}=CADObjectId : {info}");

            }
            catch (Exception ex) { messages.Add($"CADObjectId {ex.Message} : {info}"); }
            return messages;
        }

        /// <summary>
        /// Each numeric property is compared only when the model value is neither NaN nor zero, so
        /// unset or zero properties never need their gbXML element. When a property is checked, a
        /// missing element throws to the caller.
        /// </summary>
        public static IEnumerable<string> EamMeterialMatchesGbxmlMeterial(XmlNamespaceManager nsmgr,EnergyAnalysisMaterial material, XmlNode gbxmlMeterial, string info)
        {
            var messages = new List<string>();


            var gbxmlMaterialName = gbxmlMeterial.SelectSingleNode("gb:Name", nsmgr).InnerText;
            if (material.MaterialName != null && material.MaterialName != gbxmlMaterialName)
                messages.Add($" mismatching Material name {material.MaterialName} != {gbxmlMaterialName}: {info}");

            if (!double.IsNaN(material.ThermalResistance) && material.ThermalResistance != 0)
            {
                var gbxmlRvalue = double.Parse(gbxmlMeterial.SelectSingleNode("gb:R-value", nsmgr).InnerText, CultureInfo.InvariantCulture);
                if (!PropertyTestLibrary.aproxEq(material.ThermalResistance, gbxmlRvalue))
                    messages.Add($" mismatching R-value = {gbxmlRvalue} != {material.ThermalResistance}=material.ThermalResistance : {material.MaterialName}");
            }

            if (!double.IsNaN(material.Thickness) && material.Thickness != 0)
            {
                var gbxmlThickness = double.Parse(gbxmlMeterial.SelectSingleNode("gb:Thickness", nsmgr).InnerText, CultureInfo.InvariantCulture);
                // Thickness is converted from feet to meters: 0.5 ft times 0.3048 gives 0.1524,
                // which is compared with the gbXML value.
                if (!PropertyTestLibrary.aproxEq(material.Thickness * 0.3048, gbxmlThickness))
                    messages.Add($" mismatching Thickness={gbxmlThickness} meters != {material.Thickness} ft = material.Thickness : {material.MaterialName}");
            }

            if (!double.IsNaN(material.ThermalConductivity) && material.ThermalConductivity != 0)
            {
                var gbxmlConductivity = double.Parse(gbxmlMeterial.SelectSingleNode("gb:Conductivity", nsmgr).InnerText, CultureInfo.InvariantCulture);
                // Conductivity is scaled by 0.3048 before comparing with the gbXML value in watts
                // per meter-kelvin; a model value of 2 becomes 0.6096.
                if (!PropertyTestLibrary.aproxEq(material.ThermalConductivity * 0.3048, gbxmlConductivity))
                    messages.Add($" mismatching Conductivity={gbxmlConductivity} WPerMeterK != {material.ThermalConductivity} kg*ft/(k*s^3) = material.ThermalConductivity : {material.MaterialName}");
            }

            if (!double.IsNaN(material.SpecificHeatCapacity) && material.SpecificHeatCapacity != 0)
            {
                var gbxmlSpecificHeat = double.Parse(gbxmlMeterial.SelectSingleNode("gb:SpecificHeat", nsmgr).InnerText, CultureInfo.InvariantCulture);
                // Specific heat is scaled by 0.09290304, the square-feet-to-square-meters factor,
                // so 1000 in model units is compared with 92.90304.
                if (!PropertyTestLibrary.aproxEq(material.SpecificHeatCapacity * 0.09290304, gbxmlSpecificHeat))
                    messages.Add($" mismatching SpecificHeat={gbxmlSpecificHeat} JPerKgK != {material.SpecificHeatCapacity} ft^2/(k*s^2) = material.SpecificHeatCapacity : {material.MaterialName}");
            }
            
            if (!double.IsNaN(material.Density) && material.Density != 0)
            {
                var gbxmlDensity = double.Parse(gbxmlMeterial.SelectSingleNode("gb:Density", nsmgr).InnerText, CultureInfo.InvariantCulture);
                // Density is scaled by 35.3146667, the number of cubic feet in a cubic meter, so 2
                // kg per cubic foot is compared with about 70.63 kg per cubic meter.
                if (!PropertyTestLibrary.aproxEq(material.Density * 35.3146667, gbxmlDensity))
                    messages.Add($" mismatching SpecificHeat={gbxmlDensity} KgPerCubicM != {material.Density} kg/(ft^3) = material.Density : {material.MaterialName}");
            }

            return messages;
        }

        /// <summary>
        /// Compares a model construction with its gbXML Construction in this order: U-value,
        /// Absorptance, the schematic flag, then the layer materials pair by pair. Only the
        /// Absorptance and material steps catch their own exceptions; a missing U-value or a null
        /// gbxmlConstruction throws to the caller.
        /// </summary>
        public static IEnumerable<string> EamConstructionMatchesGbxml(Document revitDoc, XmlNamespaceManager nsmgr, XmlNode root, EnergyAnalysisConstruction construction, XmlNode gbxmlConstruction)
        {
            var messages = new List<string>();

            // Unlike the other numeric checks, a zero U-value is still compared.
            if (!double.IsNaN(construction.HeatTransferCoefficient))
            {
                var gbxmlUvalue = double.Parse(gbxmlConstruction.SelectNodes($"gb:U-value", nsmgr)[0].InnerText, CultureInfo.InvariantCulture);
                if (!PropertyTestLibrary.aproxEq(construction.HeatTransferCoefficient, gbxmlUvalue))
                    messages.Add($" mismatching U-value={gbxmlUvalue} != {construction.HeatTransferCoefficient}=HeatTransferCoefficient on construction : {PropertyTestLibrary.ConstructionInfo(construction)}");
            }

            if (!double.IsNaN(construction.Absorptance) && construction.Absorptance != 0)
            {
                try
                {
                    var gbxmlAbsorptance = double.Parse(gbxmlConstruction.SelectNodes($"gb:Absorptance", nsmgr)[0].InnerText, CultureInfo.InvariantCulture);
                    if (!PropertyTestLibrary.aproxEq(construction.Absorptance, gbxmlAbsorptance))
                        messages.Add($" mismatching Absorptance={gbxmlAbsorptance} != {construction.Absorptance}=Absorptance on construction : {PropertyTestLibrary.ConstructionInfo(construction)}");
                }
                catch (Exception ex) { messages.Add($" couldn't check Absorptance {ex.Message} : {PropertyTestLibrary.ConstructionInfo(construction)}"); }
            }

            // The schematic flag is compared only when the attribute is present. Its text must
            // parse as true or false, or bool.Parse throws out of this method.
            if (gbxmlConstruction.Attributes["constructionIsSchematic"] != null && construction.IsSchematic != bool.Parse(gbxmlConstruction.Attributes["constructionIsSchematic"].Value))
                messages.Add($" mismatching @constructionIsSchematic={gbxmlConstruction.Attributes["constructionIsSchematic"].Value} != {construction.IsSchematic}=IsSchematic  on construction: {PropertyTestLibrary.ConstructionInfo(construction)}");

            // Cross check materials and their order
            try
            {
                var revitMaterialIdsFromLayers = construction.GetMaterialIds();

                // Only the first LayerId is followed, and only the first Layer with that id is
                // read. Its MaterialId children give the gbXML material order.
                var gbxmlLayerId = gbxmlConstruction.SelectNodes($"gb:LayerId", nsmgr)[0].Attributes["layerIdRef"].Value;
                var gbxmlLayer = root.SelectNodes("//gb:Layer[@id='" + gbxmlLayerId + "']", nsmgr);
                List<string> gbxmlLayerMaterialIds = new List<string>();
                foreach (XmlNode gbxmlLayerMaterialId in gbxmlLayer[0].SelectNodes("gb:MaterialId", nsmgr))
                {
                    gbxmlLayerMaterialIds.Add(gbxmlLayerMaterialId.Attributes["materialIdRef"].Value);
                }

                // A count mismatch is reported, but the pairwise check still runs because Zip
                // stops at the shorter list. With 3 model ids and 2 gbXML ids, only the first 2
                // pairs are compared.
                if (revitMaterialIdsFromLayers.Count != gbxmlLayerMaterialIds.Count)
                {
                    messages.Add($" GetMaterialIds().Count={revitMaterialIdsFromLayers.Count}!={gbxmlLayerMaterialIds.Count} the number of gbxml Layers : {PropertyTestLibrary.ConstructionInfo(construction)}");
                }

                foreach ((var revitMaterialIdFromLayer, var gbxmlLayerMaterialId) in revitMaterialIdsFromLayers.Zip(gbxmlLayerMaterialIds, (a, b) => (a, b))) {
                    // A pair is compared only when the model id resolves to an
                    // EnergyAnalysisMaterial and the gbXML Material exists. In that case continue
                    // skips the failure message, which every other pair receives.
                    var material = revitDoc.GetElement(revitMaterialIdFromLayer) as EnergyAnalysisMaterial;
                    if (material != null) {
                        var gbxmlMeterial = root.SelectSingleNode("//gb:Material[@id ='" + gbxmlLayerMaterialId + "']", nsmgr);
                        if(gbxmlMeterial!=null) { 

                            messages.AddRange(EamMeterialMatchesGbxmlMeterial(nsmgr, material, gbxmlMeterial, PropertyTestLibrary.ConstructionInfo(construction)));
                            continue;
                        }

                    }
                    messages.Add($" GetMaterialId does not point to meterial //Material[@id ='" + gbxmlLayerMaterialId + "'] : " + PropertyTestLibrary.ConstructionInfo(construction));
                }
            }
            catch (Exception ex)
            {
                messages.Add($" couldn't GetMaterialIds {ex.Message} {ex.StackTrace} : {PropertyTestLibrary.ConstructionInfo(construction)}");
            }

            return messages;
        }

        /// <summary>
        /// Checks one gbXML Schedule against a model year schedule in two passes. The first expands
        /// each YearSchedule date range into a map from day to week schedule id. The second walks
        /// each day of the fixed year in the loop below and compares the day schedule's name with
        /// the model's schedule for that day.
        /// </summary>
        public static IEnumerable<string> EamYearScheduleMatchesGbxml(Document revitDoc, XmlNamespaceManager nsmgr, XmlNode root, BuildingOperatingYearSchedule yearSchedule, XmlNode gbxmlSchedule)
        {
            var messages = new List<string>();

            var gbxmlScheduleName = gbxmlSchedule.SelectSingleNode("gb:Name", nsmgr).InnerText;
            if (yearSchedule.ScheduleName != gbxmlScheduleName)
                messages.Add($" mismatching SPACE_OCCUPANCY_SCHEDULE_PARAM Schedule name {yearSchedule.ScheduleName} != {gbxmlScheduleName}: {PropertyTestLibrary.NodeInfo(gbxmlSchedule)}");

            // Keyed by day. A later YearSchedule overwrites an earlier one on the days they share.
            var yearSchedule2 = new Dictionary<DateTime, string>();

            var yearScheduleNodes = gbxmlSchedule.SelectNodes("gb:YearSchedule", nsmgr);
            foreach (XmlNode yearScheduleNode in yearScheduleNodes)
            {
                var beginDateString = yearScheduleNode.SelectSingleNode("gb:BeginDate", nsmgr).InnerText;
                // Dates must be exactly yyyy-MM-dd; any other form makes ParseExact throw, and
                // neither this method nor the space loop that calls it catches that.
                var beginDate = DateTime.SpecifyKind(DateTime.ParseExact(beginDateString, "yyyy-MM-dd", CultureInfo.InvariantCulture), DateTimeKind.Utc);
                var endDate = DateTime.SpecifyKind(DateTime.ParseExact(yearScheduleNode.SelectSingleNode("gb:EndDate", nsmgr).InnerText, "yyyy-MM-dd", CultureInfo.InvariantCulture), DateTimeKind.Utc);
                // The range includes both ends, so equal begin and end dates give one day. A day
                // already present is reported as an overlap and then overwritten, so one range
                // ending on the day the next begins reports that single day.
                for (var day = beginDate; day <= endDate; day = day.AddDays(1))
                {
                    if (yearSchedule2.ContainsKey(day))
                        messages.Add($"overlapping schedules {day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)} : {PropertyTestLibrary.NodeInfo(yearScheduleNode)}//BeginDate[test()='{beginDateString}']");
                    yearSchedule2[day] = yearScheduleNode.SelectSingleNode("gb:WeekScheduleId", nsmgr).Attributes["weekScheduleIdRef"].InnerText;
                }
            }
            // Only days of this fixed year are checked. Days outside it are expanded but never
            // compared, and a file whose ranges lie in another year reports every day as a gap.
            for (var day = DateTime.SpecifyKind(new DateTime(2023, 1, 1), DateTimeKind.Utc); day < DateTime.SpecifyKind(new DateTime(2024, 1, 1), DateTimeKind.Utc); day = day.AddDays(1))
            {
                if (!yearSchedule2.ContainsKey(day))
                    messages.Add($"schedule gap " + day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " : " + PropertyTestLibrary.NodeInfo(gbxmlSchedule));
                else
                {
                    // Only the first Day element of the week schedule is read, so one day schedule
                    // is compared for every day in that week. A missing WeekSchedule or
                    // DaySchedule throws.
                    var daySchedule = root.SelectSingleNode("//gb:WeekSchedule[@id ='" + yearSchedule2[day] + "']", nsmgr).
                        SelectSingleNode("gb:Day", nsmgr).Attributes["dayScheduleIdRef"].InnerText;
                    var daySchedule2 = root.SelectSingleNode("//gb:DaySchedule[@id ='" + daySchedule + "']", nsmgr);
                    // The model's day schedule for the same date is compared with the gbXML one by
                    // name only.
                    var dayForEam = yearSchedule.GetScheduleForDay(day);

                    var daySchedule2Name = daySchedule2.SelectSingleNode("gb:Name", nsmgr).InnerText;

                    if (dayForEam.ScheduleName != daySchedule2Name)
                        messages.Add($" mismatching day Schedule name {dayForEam.ScheduleName} != {daySchedule2Name}: //DaySchedule[@id ='{daySchedule}']");
                }
            }
            return messages;
        }
    }
}
