/*
 * Counts the steel objects in a Revit document and reports the counts as text values keyed by
 * attribute name. ProcessModelData opens each steel object returned for the document and passes it
 * to ProcessObjectData. That method sends connection objects to ProcessSteelConnectionData and
 * feature objects to ProcessFeatureObject, and counts the remaining kinds itself. Every counter
 * lives in one shared dictionary that the constructor seeds with zeros. Connection rule names are
 * tallied in a second dictionary. GetModelDataAnalytics then flattens both dictionaries, plus the
 * hashed model path, into one string dictionary.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// Holds per-instance tallies, so one instance gathers counts for one document; nothing resets
    /// them between ProcessModelData calls.
    /// </summary>
    class SteelModelDataAnalytics
    {
        /// <summary>
        /// Key names for the counters and for the model path, shared by the seeding code, the
        /// increment calls and the output dictionary.
        /// </summary>
        internal static class AttributeName
        {
            public static string ModelPath = "ModelPath";
            public static string NumSteelBeamElements = "NumSteelBeamElements";
            public static string NumSteelColumnElements = "NumSteelColumnElements";
            public static string NumTotalBeamElements = "NumTotalBeamElements";
            public static string NumTotalColumnElements = "NumTotalColumnElements";
            public static string NumProfileObjects = "NumProfileObjects";
            public static string NumPlateElements = "NumPlateElements";
            public static string NumTotalPlateObjects = "NumTotalPlateObjects";
            public static string NumBoltPatternElements = "NumBoltPatternElements";
            public static string NumTotalBoltPatternObjects = "NumTotalBoltPatternObjects";
            public static string NumAnchorPatternElements = "NumAnchorPatternElements";
            public static string NumTotalAnchorPatternObjects = "NumTotalAnchorPatternObjects";
            public static string NumShearStudPatternElements = "NumShearStudPatternElements";
            public static string NumTotalShearStudPatternObjects = "NumTotalShearStudPatternObjects";
            public static string NumWeldElements = "NumWeldElements";
            public static string NumTotalWeldObjects = "NumTotalWeldObjects";
            public static string NumStandaloneHolePatternObjects = "NumStandaloneHolePatternObjects";
            public static string NumStandaloneShorteningObjects = "NumStandaloneShorteningObjects";
            public static string NumStandaloneCopeSkewedObjects = "NumStandaloneCopeSkewedObjects";
            public static string NumStandaloneCornerCutObjects = "NumStandaloneCornerCutObjects";
            public static string NumStandaloneContourCutObjects = "NumStandaloneContourCutObjects";
            public static string NumTotalHolePatternObjects = "NumTotalHolePatternObjects";
            public static string NumTotalShorteningObjects = "NumTotalShorteningObjects";
            public static string NumTotalCopeSkewedObjects = "NumTotalCopeSkewedObjects";
            public static string NumTotalCornerCutObjects = "NumTotalCornerCutObjects";
            public static string NumTotalContourCutObjects = "NumTotalContourCutObjects";
            public static string NumStandardConnectionElements = "NumStandardConnectionElements";
            public static string NumCustomConnectionElements = "NumCustomConnectionElements";
            public static string NumGenericConnections = "NumGenericConnections";
            public static string NumFailedConnections = "NumFailedConnections";
            public static string NumSubConnectionElements = "NumSubConnectionElements";
            public static string NumSteelConnectionElements = "NumSteelConnectionElements";
            public static string NumTotalSteelConnectionObjects = "NumTotalSteelConnectionObjects";
            public static string NumTotalSteelObjects = "NumTotalSteelObjects";
            public static string NumStandardSteelConnections = "NumStandardSteelConnections";
            public static string NumNonAutodeskSteelConnections = "NumNonAutodeskSteelConnections";
        }

        /// <summary>
        /// Set only after ProcessModelData gets past both early returns; until then it stays empty
        /// and ModelPath is left out of the output.
        /// </summary>
        private string _docPathName = string.Empty;

        /// <summary>
        /// Maps a lower-cased connection rule name to how many connection objects use it. Its keys
        /// are reported with a "Num_" prefix.
        /// </summary>
        private Dictionary<string, int> _mapConnType2Num = null;

        /// <summary>
        /// Maps an AttributeName key to its count; every counter is read and written through the
        /// helper methods below.
        /// </summary>
        private Dictionary<string, int> _modelDataCountStatistics = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public SteelModelDataAnalytics()
        {
            // Seeding every counter with zero makes each key appear in the output even when the
            // model has none of that kind.
            _modelDataCountStatistics = new Dictionary<string, int>();

            AddOrUpdateAttributeValue(AttributeName.NumSteelBeamElements, 0);
            AddOrUpdateAttributeValue(AttributeName.NumSteelColumnElements, 0);
            AddOrUpdateAttributeValue(AttributeName.NumTotalBeamElements, 0);
            AddOrUpdateAttributeValue(AttributeName.NumTotalColumnElements, 0);

            AddOrUpdateAttributeValue(AttributeName.NumProfileObjects, 0);
            AddOrUpdateAttributeValue(AttributeName.NumPlateElements, 0);
            AddOrUpdateAttributeValue(AttributeName.NumTotalPlateObjects, 0);
            AddOrUpdateAttributeValue(AttributeName.NumBoltPatternElements, 0);
            AddOrUpdateAttributeValue(AttributeName.NumTotalBoltPatternObjects, 0);
            AddOrUpdateAttributeValue(AttributeName.NumAnchorPatternElements, 0);
            AddOrUpdateAttributeValue(AttributeName.NumTotalAnchorPatternObjects, 0);
            AddOrUpdateAttributeValue(AttributeName.NumShearStudPatternElements, 0);
            AddOrUpdateAttributeValue(AttributeName.NumTotalShearStudPatternObjects, 0);
            AddOrUpdateAttributeValue(AttributeName.NumWeldElements, 0);
            AddOrUpdateAttributeValue(AttributeName.NumTotalWeldObjects, 0);            

            AddOrUpdateAttributeValue(AttributeName.NumStandaloneHolePatternObjects, 0);
            AddOrUpdateAttributeValue(AttributeName.NumStandaloneShorteningObjects, 0);
            AddOrUpdateAttributeValue(AttributeName.NumStandaloneContourCutObjects, 0);
            AddOrUpdateAttributeValue(AttributeName.NumStandaloneCornerCutObjects, 0);
            AddOrUpdateAttributeValue(AttributeName.NumStandaloneCopeSkewedObjects, 0);
            AddOrUpdateAttributeValue(AttributeName.NumTotalHolePatternObjects, 0);
            AddOrUpdateAttributeValue(AttributeName.NumTotalShorteningObjects, 0);
            AddOrUpdateAttributeValue(AttributeName.NumTotalContourCutObjects, 0);
            AddOrUpdateAttributeValue(AttributeName.NumTotalCornerCutObjects, 0);
            AddOrUpdateAttributeValue(AttributeName.NumTotalCopeSkewedObjects, 0);
            
            AddOrUpdateAttributeValue(AttributeName.NumStandardConnectionElements, 0);
            AddOrUpdateAttributeValue(AttributeName.NumCustomConnectionElements, 0);
            AddOrUpdateAttributeValue(AttributeName.NumGenericConnections, 0);
            AddOrUpdateAttributeValue(AttributeName.NumSubConnectionElements, 0);
            AddOrUpdateAttributeValue(AttributeName.NumFailedConnections, 0);
            AddOrUpdateAttributeValue(AttributeName.NumSteelConnectionElements, 0);
            AddOrUpdateAttributeValue(AttributeName.NumTotalSteelConnectionObjects, 0);
            AddOrUpdateAttributeValue(AttributeName.NumTotalSteelObjects, 0);
            AddOrUpdateAttributeValue(AttributeName.NumStandardSteelConnections, 0);
            AddOrUpdateAttributeValue(AttributeName.NumNonAutodeskSteelConnections, 0);

            // Starts empty; entries are created only by IncrementCountOfConnectionType, so rule
            // names that never occur produce no keys.
            _mapConnType2Num = new Dictionary<string, int>();
        }

        /// <summary>
        /// Process the data of the given linked model and return the analyzed data
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns> A dictionary where the key is the name of the attribute and the value is the number of the occurrencies
        public Dictionary<string, string> ProcessModelData(Document doc)
        {            
            // A null document, or one with no steel attachments, returns null rather than an empty
            // dictionary, and it leaves all counters and the path untouched.
            if (doc == null)
            {
                return null;
            }

            //When model is opened by link
            SteelAttDocument steelAttDocLink = SteelModelManager.Instance.GetAttachments(doc);
            if(steelAttDocLink == null)
            {
                return null;
            }

            // Recorded before any counting so the path is included in the result even when the
            // model has no steel objects.
            _docPathName = ModelPathUtils.HashDocumentPathName(doc);

            // Link data converts a steel object's handle into the matching Revit element id; an
            // invalid id means the object has no Revit element of its own.
            RvtExtLink linkData = steelAttDocLink.RevitLink;

            //== Get beams and columns for Revit

            //Beam
            FilteredElementCollector collectorRvtBeams = new FilteredElementCollector(doc);
            // Framing and column ids are held in hash sets so each steel object can be classified
            // with a constant-time lookup inside the loop below.
            collectorRvtBeams.OfClass(typeof(FamilyInstance)).
                OfCategory(BuiltInCategory.OST_StructuralFraming);
            HashSet<ElementId> rvtBeamsIds = new HashSet<ElementId>(collectorRvtBeams.ToElementIds());

            //Column
            FilteredElementCollector collectorRvtColumns = new FilteredElementCollector(doc);
            collectorRvtColumns.OfClass(typeof(FamilyInstance)).
                OfCategory(BuiltInCategory.OST_StructuralColumns);
            HashSet<ElementId> rvtColumnsIds = new HashSet<ElementId>(collectorRvtColumns.ToElementIds());

            //== Get main ASObjects as linked and process their data
            ClassTypeFilter filter = SteelDwgServices.GetFilterForRvtUserRelevantObjects();
            // Only objects that pass the filter are counted, so every total below is relative to
            // this filtered set.
            ObjectId[] arrASObjects = ElementSelection.GetASElements(doc, filter, true);            

            // Rule names found in this set are counted as standard connections in
            // ProcessSteelConnectionData; any other rule name is counted as non-Autodesk.
            HashSet<string> steelConnectionsCommands = ConnectionTypesContainer.Instance.GetListOfCommands();            

            foreach(var asObjId in arrASObjects)
            {
                // If Open returns null, the object skips every per-type counter but is still
                // counted in NumTotalSteelObjects below.
                FilerObject fo = DatabaseManager.Open(asObjId);
                if(fo != null)
                {
                    //ASObjects are already filtered to use relevant objects and only those that are element links.
                    //They may also have IsObjectFromLink = true if they belong to a referenced Model
                    ElementId idRvt = linkData.GetRevitId(fo.Handle);
                    // Type-based counting happens first. The framing/column check that follows is
                    // independent of object type, so one object can raise, for example, both a
                    // plate counter and NumSteelBeamElements.
                    ProcessObjectData(doc, fo, idRvt, steelConnectionsCommands);

                    // The two id sets come from different categories, so an id matches at most one
                    // of them; the else-if also keeps any object from being counted twice.
                    if (rvtBeamsIds.Contains(idRvt))
                    {
                        IncrementValueOfAttribute(AttributeName.NumSteelBeamElements);
                    }
                    else if (rvtColumnsIds.Contains(idRvt)) //AS can translate columns as beams.
                    {
                        IncrementValueOfAttribute(AttributeName.NumSteelColumnElements);
                    }
                }

                // Runs for every returned id, including ones that failed to open, so this total
                // can exceed the sum of the per-type counts.
                IncrementValueOfAttribute(AttributeName.NumTotalSteelObjects);
            }


            // Both values are read only after the loop, because ProcessSteelConnectionData builds
            // them up while the objects are visited.
            int numConnections = GetAttributeValue(AttributeName.NumSteelConnectionElements);
            int numCustomConn = GetAttributeValue(AttributeName.NumCustomConnectionElements);


            FilteredElementCollector collStandardConnHandlerFab = new FilteredElementCollector(doc);
            collStandardConnHandlerFab.OfClass(typeof(StructuralConnectionHandler))
                .OfCategory(BuiltInCategory.OST_StructConnections);
            // The number of connection handlers in the structural connections category is the base
            // figure for the generic-connection result below.
            int numGenerated = collStandardConnHandlerFab.GetElementCount();

            // These ids are taken from the same collector, so only handlers in this category are
            // checked for warnings.
            ICollection<ElementId> arrRvTIds = collStandardConnHandlerFab.ToElementIds();

            FilteredElementCollector collStandardConnHandlerSub = new FilteredElementCollector(doc);
            collStandardConnHandlerSub.OfClass(typeof(StructuralConnectionHandler))
                .OfCategory((BuiltInCategory)(-2009049));
            int numSubConn = collStandardConnHandlerSub.GetElementCount();
            // Standard connections are what remains after sub-connections and custom connections
            // are removed from the linked connection count. Example: 10 connections, 2
            // sub-connections and 3 custom gives 10 - 2 - 3 = 5.
            int numConnStd = numConnections - numSubConn - numCustomConn;
            // Generic connections are the handlers left over after standard and custom ones.
            // Continuing the example with 12 handlers: 12 - 5 - 3 = 4. The subtraction has no
            // floor, so a negative value is passed through unchanged.
            int numConnGen = numGenerated - numConnStd - numCustomConn;

            foreach(ElementId id in arrRvTIds)
            {
                // A handler with at least one async warning counts once as failed, however many
                // warnings it has.
                if(RvtExtWarnings.CountOfAsyncWarnings(doc, id) > 0)
                {
                    IncrementValueOfAttribute(AttributeName.NumFailedConnections);
                }
            }

            // These five keys are overwritten rather than incremented, so they show this call's
            // values, while the counters incremented above keep growing across calls on the same
            // instance.
            AddOrUpdateAttributeValue(AttributeName.NumStandardConnectionElements, numConnStd);
            AddOrUpdateAttributeValue(AttributeName.NumGenericConnections, numConnGen);
            AddOrUpdateAttributeValue(AttributeName.NumSubConnectionElements, numSubConn);
            AddOrUpdateAttributeValue(AttributeName.NumTotalBeamElements, rvtBeamsIds.Count);
            AddOrUpdateAttributeValue(AttributeName.NumTotalColumnElements, rvtColumnsIds.Count);

            // The result is built from the instance state, so calling GetModelDataAnalytics again
            // afterwards returns the same values.
            return GetModelDataAnalytics();
        }

        /// <summary>
        /// Returns a new dictionary each time; changing it does not affect the stored counts.
        /// </summary>
        public Dictionary<string, string> GetModelDataAnalytics()
        {
            Dictionary<string, string> attDics = new Dictionary<string, string>();

            // ModelPath is added only once a path has been recorded. None of the counter keys is
            // named ModelPath, so this Add cannot collide with them.
            if (!string.IsNullOrEmpty(_docPathName))
            {
                attDics.Add(AttributeName.ModelPath, _docPathName);
            }

            // Every seeded counter is written out as a decimal string, including counters that are
            // still zero.
            foreach (var dicEntry in _modelDataCountStatistics)
            {
                attDics.Add(dicEntry.Key, dicEntry.Value.ToString());
            }

            foreach (var dicEntry in _mapConnType2Num)
            {
                // The "Num_" prefix contains an underscore that no AttributeName counter key has,
                // so these keys stay separate from the counter keys when they are added.
                string key = "Num_" + dicEntry.Key;

                attDics.Add(key, dicEntry.Value.ToString());
            }

            return attDics;
        }

        /// <summary>
        /// Objects are counted by the first check that matches: connection, then Beam, then feature
        /// object, then the listed object types. Any type not listed is ignored.
        /// </summary>
        private void ProcessObjectData(Document doc, FilerObject filerObject, ElementId idRvt, HashSet<string> steelConnectionsCommands)
        {
            if (filerObject == null)
            {
                return;
            }

            // A connection object goes only to the connection counters, even if it would also
            // match a later check.
            if (filerObject is AutoConstructionObject)
            {
                ProcessSteelConnectionData(doc, filerObject, idRvt, steelConnectionsCommands);
            }
            else if (filerObject is Beam)
            {                
                //When Revit id is invalid then its a profile:
                if (idRvt == ElementId.InvalidElementId)
                {                    
                    // A Beam that has a valid Revit id adds nothing here; it is counted only
                    // through the framing/column check in ProcessModelData.
                    IncrementValueOfAttribute(AttributeName.NumProfileObjects);
                }
            }
            else if (filerObject is FeatureObject)
            {
                // Feature objects are counted by their own type switch, which separates standalone
                // features from driven ones.
                ProcessFeatureObject(filerObject);
            }
            else
            {
                // Each case follows one rule: the "Elements" counter goes up only when the object
                // has a Revit element, and the "Total" counter goes up in every case, so Elements
                // never exceeds Total.
                switch (filerObject.Type())
                {
                    case FilerObject.eObjectType.kPlate:
                        {
                            if (idRvt != ElementId.InvalidElementId)
                            {
                                IncrementValueOfAttribute(AttributeName.NumPlateElements);
                            }
                            IncrementValueOfAttribute(AttributeName.NumTotalPlateObjects);
                        }
                        break;
                    // All seven pattern types are counted together as bolt patterns; anchor and
                    // shear stud patterns are listed separately below and use their own counters.
                    case FilerObject.eObjectType.kBoltPattern:
                    case FilerObject.eObjectType.kTekaBoltPattern:
                    case FilerObject.eObjectType.kAssymConnPattern:
                    case FilerObject.eObjectType.kHilti_Pattern:
                    case FilerObject.eObjectType.kMeister_Pattern:
                    case FilerObject.eObjectType.kOverlayPattern:
                    case FilerObject.eObjectType.kFoundationPlatePattern:
                        {
                            if (idRvt != ElementId.InvalidElementId)
                            {
                                IncrementValueOfAttribute(AttributeName.NumBoltPatternElements);
                            }
                            IncrementValueOfAttribute(AttributeName.NumTotalBoltPatternObjects);
                        }
                        break;
                    case FilerObject.eObjectType.kAnchorBoltPattern:
                        {
                            if (idRvt != ElementId.InvalidElementId)
                            {
                                IncrementValueOfAttribute(AttributeName.NumAnchorPatternElements);
                            }
                            IncrementValueOfAttribute(AttributeName.NumTotalAnchorPatternObjects);
                        }
                        break;
                    case FilerObject.eObjectType.kShearStudPattern:
                        {
                            if (idRvt != ElementId.InvalidElementId)
                            {
                                IncrementValueOfAttribute(AttributeName.NumShearStudPatternElements);
                            }
                            IncrementValueOfAttribute(AttributeName.NumTotalShearStudPatternObjects);
                        }
                        break;                    
                    case FilerObject.eObjectType.kWeldEntity:
                        {
                            if (idRvt != ElementId.InvalidElementId)
                            {
                                IncrementValueOfAttribute(AttributeName.NumWeldElements);
                            }
                            IncrementValueOfAttribute(AttributeName.NumTotalWeldObjects);
                        }
                        break;
                }
            }
        }

        

        /// <summary>
        /// Receives only connection objects. It classifies each by type and rule name and then
        /// updates the two connection totals that apply to all of them.
        /// </summary>
        private void ProcessSteelConnectionData(Document doc, FilerObject filerObject, ElementId idRvt, HashSet<string> steelConnectionsCommands)
        {
            if (filerObject == null)
            {
                return;
            }

            // An object whose type value as an integer is 199 counts as a custom connection. It
            // skips the rule-name branch but still reaches the shared totals below.
            if ((int)filerObject.Type() == 199)
            {                
                IncrementValueOfAttribute(AttributeName.NumCustomConnectionElements);                
            }
            else if (filerObject.Type() == FilerObject.eObjectType.kUserAutoConstructionObject)
            {
                // The as-cast returns null for an object of another runtime class, and that case
                // skips the rule-name counting.
                UserAutoConstructionObject userAutoConstruction = filerObject as UserAutoConstructionObject;

                if (userAutoConstruction != null)
                {
                    string connectionName = userAutoConstruction.NewRuleTypeRunName;

                    if (!string.IsNullOrEmpty(connectionName))
                    {
                        // The per-type tally uses the lower-cased name, so names that differ only
                        // in case share one "Num_" entry. The command-set lookup below uses the
                        // name as written.
                        IncrementCountOfConnectionType(userAutoConstruction.NewRuleTypeRunName.ToLower());

                        // With a null command set, neither the standard nor the non-Autodesk
                        // counter moves, but the per-type tally above still does.
                        if (steelConnectionsCommands != null)
                        {
                            if (steelConnectionsCommands.Contains(connectionName))
                            {
                                IncrementValueOfAttribute(AttributeName.NumStandardSteelConnections);
                            }
                            else
                            {
                                IncrementValueOfAttribute(AttributeName.NumNonAutodeskSteelConnections);
                            }
                        }
                    }                    
                }                
            }
            
            // This counter feeds the standard-connection calculation in ProcessModelData, so it
            // must be complete before that subtraction runs.
            if (idRvt != ElementId.InvalidElementId)
            {
                IncrementValueOfAttribute(AttributeName.NumSteelConnectionElements);
            }

            // Every connection object reaching this point is counted here, whether it is custom,
            // user-defined or neither.
            IncrementValueOfAttribute(AttributeName.NumTotalSteelConnectionObjects);
        }

        /// <summary>
        /// A feature counts as standalone when it has no driving passive construction object; every
        /// feature of a listed type adds to its Total counter either way.
        /// </summary>
        private void ProcessFeatureObject(FilerObject filerObject)
        {
            if (filerObject == null)
            {
                return;
            }

            // ProcessObjectData calls this only after an is-check, so this cast succeeds there;
            // the null return covers any other caller.
            FeatureObject fo = filerObject as FeatureObject;
            if (fo == null)
            {
                return;
            }

            // Paired types share one counter: contour and retained cuttings count as contour cuts,
            // and plain and slotted hole patterns count as hole patterns. Other feature types are
            // ignored.
            switch (filerObject.Type())
            {
                case FilerObject.eObjectType.kContourCutting:
                case FilerObject.eObjectType.kRetainedCutting:
                    {
                        if(!fo.HasDrivingPassiveConstructionObject)
                        {
                            IncrementValueOfAttribute(AttributeName.NumStandaloneContourCutObjects);
                        }

                        IncrementValueOfAttribute(AttributeName.NumTotalContourCutObjects);
                    }
                    break;
                case FilerObject.eObjectType.kShorteningEntity:
                    {
                        if(!fo.HasDrivingPassiveConstructionObject)
                        {
                            IncrementValueOfAttribute(AttributeName.NumStandaloneShorteningObjects);
                        }

                        IncrementValueOfAttribute(AttributeName.NumTotalShorteningObjects);
                    }
                    break;
                case FilerObject.eObjectType.kPartCornerCut:
                    {
                        if(!fo.HasDrivingPassiveConstructionObject)
                        {
                            IncrementValueOfAttribute(AttributeName.NumStandaloneCornerCutObjects);
                        }

                        IncrementValueOfAttribute(AttributeName.NumTotalCornerCutObjects);
                    }
                    break;
                case FilerObject.eObjectType.kSlopedCutting:
                    {
                        if(!fo.HasDrivingPassiveConstructionObject)
                        {
                            IncrementValueOfAttribute(AttributeName.NumStandaloneCopeSkewedObjects);
                        }

                        IncrementValueOfAttribute(AttributeName.NumTotalCopeSkewedObjects);                        
                    }
                    break;
                case FilerObject.eObjectType.kHolePattern:
                case FilerObject.eObjectType.kSlottedHolePattern:
                    {
                        if (!fo.HasDrivingPassiveConstructionObject)
                        {
                            IncrementValueOfAttribute(AttributeName.NumStandaloneHolePatternObjects);
                        }

                        IncrementValueOfAttribute(AttributeName.NumTotalHolePatternObjects);                        
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes the exact value given, replacing any earlier one. A null or empty name is
        /// ignored.
        /// </summary>
        private void AddOrUpdateAttributeValue(string attName, int value)
        {
            if (!string.IsNullOrEmpty(attName))
            {
                if (!_modelDataCountStatistics.ContainsKey(attName))
                {
                    _modelDataCountStatistics.Add(attName, value);
                }
                else
                {
                    _modelDataCountStatistics[attName] = value;
                }
            }
        }

        /// <summary>
        /// Returns -1 only for a null or empty name. For any other name that is not stored,
        /// TryGetValue sets the out value to 0, so the result is 0.
        /// </summary>
        private int GetAttributeValue(string attName)
        {
            int value = -1;

            if (!string.IsNullOrEmpty(attName))
            {
                _modelDataCountStatistics.TryGetValue(attName, out value);
            }

            return value;
        }

        /// <summary>
        /// Starts a counter that was not seeded at 1. A null or empty name is ignored.
        /// </summary>
        private void IncrementValueOfAttribute(string attName)
        {
            if (string.IsNullOrEmpty(attName))
            {
                return;
            }

            if (_modelDataCountStatistics.ContainsKey(attName))
            {
                ++_modelDataCountStatistics[attName];
            }
            else
            {
                _modelDataCountStatistics.Add(attName, 1);
            }
        }

        /// <summary>
        /// Callers pass the lower-cased rule name; an empty name adds no entry, so the output never
        /// contains a bare "Num_" key.
        /// </summary>
        private void IncrementCountOfConnectionType(string connectionTypeName)
        {
            if (string.IsNullOrEmpty(connectionTypeName))
            {
                return;
            }

            if (_mapConnType2Num.ContainsKey(connectionTypeName))
            {
                ++_mapConnType2Num[connectionTypeName];
            }
            else
            {
                _mapConnType2Num.Add(connectionTypeName, 1);
            }
        }
    }
}
