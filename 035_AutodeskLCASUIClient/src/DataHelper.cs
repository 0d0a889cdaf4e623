/*
 * Defines the JSON shapes for load cases, load combinations with their components, and plain
 * id/name pairs, and builds the load case list from a Revit document. LoadCasesInitializer does
 * all its work in its constructor: it collects every LoadCase element, turns each into a
 * JSLoadCaseData with a reworked nature string, and keeps the list for GetLoadCaseData.
 * GetRevitNatureNames is static and independent of that list, returning each LoadNature as an
 * id/name pair. The JsonProperty attributes fix the JSON names, so renaming a C# property leaves
 * the JSON unchanged but editing an attribute changes it.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.LCASUIClient
{
    /// <summary>
    /// JSON data
    /// </summary>
    public class JSLoadCaseData
    {
        /// <summary>
        /// Name
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Id
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// Number
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "number")]
        public int Number { get; set; }

        /// <summary>
        /// Nature
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "nature")]
        public string Nature { get; set; }

        /// <summary>
        /// TypeId
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "_typeId")]
        public string TypeId { get; set; }

        /// <summary>
        /// SubNature
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "subNature")]
        public string SubNature { get; set; }

        /// <summary>
        /// Use LC
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "useforLC")]
        public bool UseforLC { get; set; }
    }

    /// <summary>
    /// JSON Load combination data
    /// </summary>
    public class JSLoadCombinationData
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public JSLoadCombinationData()
        {
            // Components starts as an empty list so callers can Add to it straight away, as
            // LoadCombinationsInitializer does; Usage has no such default and stays null until it
            // is assigned.
            Components = new List<LoadCombinationComponent>();
        }

        /// <summary>
        /// Name
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Id
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// Type
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        /// <summary>
        /// State
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "state")]
        public string State { get; set; }

        /// <summary>
        /// Usage
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "usage")]
        public List<string> Usage { get; set; }

        /// <summary>
        /// TypeId
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "_typeId")]
        public string TypeId { get; set; }

        /// <summary>
        /// Components
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "components")]
        public List<LoadCombinationComponent> Components { get; set; }
    }

    /// <summary>
    /// JS Load combination component
    /// </summary>
    public class LoadCombinationComponent
    {
        /// <summary>
        /// Id
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "loadCaseId")]
        public long? LoadCaseId { get; set; }

        /// <summary>
        /// LoadCaseName
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "loadCaseName")]
        public string LoadCaseName { get; set; }

        /// <summary>
        /// LoadCombinationId
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "loadCombinationId")]
        public long? LoadCombinationId { get; set; }

        /// <summary>
        /// Load Combination Name
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "loadCombinationName")]
        public string LoadCombinationName { get; set; }

        /// <summary>
        /// Factor
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "factor")]
        public double Factor { get; set; }
    }

    /// <summary>
    /// ConfigurationElement
    /// </summary>
    public class JsConfigurationElement
    {
        /// <summary>
        /// Id
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "id")]
        public long? Id { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// Load Case Initializer
    /// </summary>
    public class LoadCasesInitializer
    {
        /// <summary>
        /// Filled once by the constructor; GetLoadCaseData hands out this same list, so changes a
        /// caller makes to it show up in later calls.
        /// </summary>
        private List<JSLoadCaseData> _data;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="doc"></param>
        public LoadCasesInitializer(Document doc)
        {
            // The collector is filtered to LoadCase elements, which is why each element below can
            // be cast without a type check.
            var lc_collector = new FilteredElementCollector(doc);
            var lcElements = lc_collector.OfClass(typeof(LoadCase)).ToElements();

            _data = new List<JSLoadCaseData>();

            foreach (var element in lcElements)
            {
                var lc_data = new JSLoadCaseData();
                var lc = element as LoadCase;
                lc_data.Name = lc.Name;

                // by default the load case is used in LC
                lc_data.UseforLC = true;
                lc_data.Id = lc.Id.Value;
                // NatureId may resolve to no element or to one of another type; the as-cast then
                // gives null and Nature is left null below.
                var lcNature = doc.GetElement(lc.NatureId) as LoadNature;

                if (lcNature != null)
                {
                    string subname = string.Empty;
                    // The nature name is rewritten so its first underscore becomes a colon and
                    // later ones stay, e.g. "Live_Roof_A" splits into [Live, Roof, A], the loop
                    // rebuilds "Roof_A", and the result is "Live:Roof_A".
                    string[] splitName = lcNature.Name.Split('_');

                    // A name without an underscore gives one part, leaves subname empty and falls
                    // through to the unchanged name below.
                    if (splitName.Length > 1)
                    {
                        // Rejoins the parts after the first with underscores; empty parts met
                        // while subname is still empty are dropped, so "Live__X" gives "Live:X"
                        // and "Live_" gives "Live:".
                        for (int i = 1; i < splitName.Length; i++)
                        {
                            if (string.IsNullOrEmpty(subname))
                            {
                                subname = splitName[i];
                            }
                            else
                            {
                                subname = subname + "_" + splitName[i];
                            }
                        }

                        subname = splitName[0] + ":" + subname;
                    }

                    // subname is only empty here when the name had no underscore, so the Replace
                    // leaves the name as it is.
                    if (string.IsNullOrEmpty(subname))
                    {
                        lc_data.Nature = lcNature.Name.Replace('_', ':');
                    }
                    else
                    {
                        lc_data.Nature = subname;
                    }
                }
                else
                {
                    lc_data.Nature = null;
                }

                lc_data.Number = lc.Number;
                // Every load case gets the same fixed type identifier string in its _typeId field.
                lc_data.TypeId = "autodesk.components.gardenia.structural.analytical:loadCase-1.0.0";
                _data.Add(lc_data);
            }
        }

        /// <summary>
        /// Gets load cases data
        /// </summary>
        /// <returns></returns>
        public List<JSLoadCaseData> GetLoadCaseData()
        {
            return _data;
        }

        /// <summary>
        /// Gets load natures from Revit
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static List<JsConfigurationElement> GetRevitNatureNames(Document doc)
        {
            var lc_collector = new FilteredElementCollector(doc);
            var lcElements = lc_collector.OfClass(typeof(LoadNature)).ToElements();
            var elementsList = new List<JsConfigurationElement>();

            foreach (var element in lcElements)
            {
                // Each nature keeps its raw name, unlike the Nature string the constructor builds,
                // where the first underscore becomes a colon.
                elementsList.Add(new JsConfigurationElement() { Name = element.Name, Id = element.Id.Value });
            }

            return elementsList;
        }
    }
}
