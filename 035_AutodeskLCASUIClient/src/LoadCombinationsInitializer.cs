/*
 * Builds the JSON-ready list of load combinations from a Revit document in the constructor: for
 * each LoadCombination it records name, id, type and state as strings, the names of its usages,
 * and one component per member that is a load case or another combination, with its factor.
 * GetLoadCombinationData returns that list by reference, so callers share it. GetRevitUsages
 * separately lists every LoadUsage as an id/name pair.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.LCASUIClient
{
    /// <summary>
    /// Load Combinations Initializer
    /// </summary>
    public class LoadCombinationsInitializer
    {
        private List<JSLoadCombinationData> _data;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="doc"></param>
        public LoadCombinationsInitializer(Document doc)
        {
            var lc_collector = new FilteredElementCollector(doc);
            var lcElements = lc_collector.OfClass(typeof(Autodesk.Revit.DB.Structure.LoadCombination)).ToElements();

            var loadCaseCollector = new FilteredElementCollector(doc);
            var loadCaseCollection = lc_collector.OfClass(typeof(Autodesk.Revit.DB.Structure.LoadCase)).ToElements();

            _data = new List<JSLoadCombinationData>();

            foreach (var element in lcElements)
            {
                var lc_data = new JSLoadCombinationData();
                var lc = element as Autodesk.Revit.DB.Structure.LoadCombination;
                lc_data.Name = lc.Name;

                lc_data.Id = lc.Id.Value;
                // Type and State are enums turned into strings by ToString, so the JSON carries
                // their member names.
                lc_data.Type = lc.Type.ToString();
                lc_data.State = lc.State.ToString();

                var lc_usagesIds = lc.GetUsageIds();
                lc_data.Usage = GetUsageNames(doc, lc_usagesIds);

                // Every combination gets the same fixed type identifier string in its _typeId
                // field.
                lc_data.TypeId = "autodesk.components.gardenia.structural.analytical:loadCombination-2.0.0";

                // load case components
                var lc_components = lc.GetComponents();

                foreach (var component in lc_components)
                {
                    // A member is either a load case or another combination; which one decides the
                    // pair of id and name fields that is filled, leaving the other pair null. A
                    // member that is neither, or missing, adds no component, so Components can be
                    // shorter than GetComponents.
                    var memberElement = doc.GetElement(component.LoadCaseOrCombinationId);

                    if (memberElement is Autodesk.Revit.DB.Structure.LoadCase)
                    {
                        lc_data.Components.Add(new LoadCombinationComponent() { Factor = component.Factor, LoadCaseId = memberElement.Id.Value, LoadCaseName = (memberElement as Autodesk.Revit.DB.Structure.LoadCase).Name });
                    }
                    else if (memberElement is Autodesk.Revit.DB.Structure.LoadCombination)
                    {
                        lc_data.Components.Add(new LoadCombinationComponent() { Factor = component.Factor, LoadCombinationId = memberElement.Id.Value, LoadCombinationName = (memberElement as Autodesk.Revit.DB.Structure.LoadCombination).Name });
                    }
                }

                _data.Add(lc_data);
            }
        }

        /// <summary>
        /// Names come back in the order of the ids; an id resolving to no element leaves uLC null,
        /// and reading its Name then throws.
        /// </summary>
        private List<string> GetUsageNames(Document doc, IList<ElementId> usages)
        {
            var usagesNames = new List<string>();

            foreach (var usage in usages)
            {
                var uLC = doc.GetElement(usage);
                usagesNames.Add(uLC.Name);
            }

            return usagesNames;
        }

        /// <summary>
        /// Gets Revit usages
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static List<JsConfigurationElement> GetRevitUsages(Document doc)
        {
            var lc_collector = new FilteredElementCollector(doc);
            var lcElements = lc_collector.OfClass(typeof(Autodesk.Revit.DB.Structure.LoadUsage)).ToElements();

            var elementsList = new List<JsConfigurationElement>();

            foreach (var element in lcElements)
            {
                // Raw element names, the same strings GetUsageNames gives for a combination's
                // usages, so the two lists can be matched by name.
                elementsList.Add(new JsConfigurationElement() { Name = element.Name, Id = element.Id.Value });
            }

            return elementsList;
        }

        /// <summary>
        /// Gets load combinations data
        /// </summary>
        /// <returns></returns>
        public List<JSLoadCombinationData> GetLoadCombinationData()
        {
            return _data;
        }
    }
}
