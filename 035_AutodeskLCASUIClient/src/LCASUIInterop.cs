/*
 * Builds the JSON payload that the HTML and JavaScript page reads through COM, combining
 * plugin-supplied static data and schemas with load cases, load combinations, saved filters and
 * Revit nature and usage names from the open document. getData is the entry point: it writes load
 * case and load combination entries into the stored static data object in place, then serializes
 * everything into one string. The helper methods turn lists into dynamic JSON objects.
 */
using Autodesk.LCASUIClient.Interop.Helpers;
using Autodesk.LCASUIClient.Serialization.Responses;
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Autodesk.LCASUIClient
{
    /// <summary>
    /// The public interface that will be available to the HTML + JS code
    /// Our wrapper passes our interface object to the HTML + JS code and any public
    /// method on it can be called from JavaScript code
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class LCASUIInterop
    {
        private Document _revitDoc;
        /// <summary>
        /// getData indexes into this object with string keys and overwrites the load case and load
        /// combination entries on every call, so it must support dynamic string indexing.
        /// </summary>
        private object _inputStaticData;
        private object _inputSchemas;

        public LCASUIInterop(Document revitDoc, object inputStaticData, object inputSchemas)
        {
            _revitDoc = revitDoc;
            _inputStaticData = inputStaticData;
            _inputSchemas = inputSchemas;
        }

        /// <summary>
        /// Returns a single JSON string with four top-level keys: data, schemas, filters and html,
        /// so the script receives the whole state in one COM call.
        /// </summary>
        public String getData()
        {
            try
            {
                //IN CASE INPUT SETUP BY PLUGIN
                List<string> requiredSchemas = new List<string>();
                if ((_inputStaticData as dynamic).GetType() == typeof(JObject))
                {
                    JObject jsonObject = _inputStaticData as JObject;
                    foreach (var property in jsonObject.Properties())
                    {
                        if (property.Name.Contains("autodesk.components.gardenia.structural.designCode"))
                        {
                            requiredSchemas.Add(property.Name);
                        }
                    }
                }
                if (!requiredSchemas.Contains("autodesk.components.gardenia.structural.analytical:loadCase-1.0.0"))
                {
                    requiredSchemas.Add("autodesk.components.gardenia.structural.analytical:loadCase-1.0.0");
                }

                // The initializer reads load cases from the Revit document; a null result selects
                // the fallback branch below.
                var loadCaseJsConfiguration=new LoadCasesInitializer(_revitDoc);
                var loadCases=loadCaseJsConfiguration.GetLoadCaseData();

                // When load cases exist, combinations are fetched as well. Otherwise a single load
                // case with number 0 is written, and the combinations entry is set to an empty
                // list.
                if (loadCases != null)
                {
                    (_inputStaticData as dynamic)["autodesk.components.gardenia.structural.analytical:loadCase-1.0.0"] = JToken.FromObject(loadCases);
                    (_inputStaticData as dynamic)["autodesk.components.gardenia.structural.analytical:loadCombination-2.0.0"] = JToken.FromObject(getLoadCombinations());
                }
                else
                {
                    (_inputStaticData as dynamic)["autodesk.components.gardenia.structural.analytical:loadCase-1.0.0"] = JToken.FromObject(loadCasesObject(new List<JSLoadCaseData>() {
                      new JSLoadCaseData()
                      {
                        Name="test",
                        Nature="",                                        
                        Number=0,                    
                        SubNature=null,
                        TypeId="autodesk.components.gardenia.structural.analytical:loadCase-1.0.0"
                      }
                    }));
                    (_inputStaticData as dynamic)["autodesk.components.gardenia.structural.analytical:loadCombination-2.0.0"] = JToken.FromObject(new List<LoadCombinationJson>());
                }

                // The filter values come from extensible storage fields holding the standard name
                // and the country name.
                CountryAndStandardClass filterClass = new CountryAndStandardClass()
                {
                    MyFilterCodeCombinations = ExtensibleStorageHelper.GetStorageField(StorageFields.StandardName),
                    MyFilterRegion = ExtensibleStorageHelper.GetStorageField(StorageFields.CountryName),
                };
                // Nature names and usages are read from the document on each call, so the page
                // reflects the current model.
                object inputHtml = new
                {
                    renderers = LoadCasesInitializer.GetRevitNatureNames(_revitDoc),
                    editorHelpers = LoadCombinationsInitializer.GetRevitUsages(_revitDoc)
                };

                return JsonConvert.SerializeObject(new { data = _inputStaticData, schemas = _inputSchemas, filters = filterClass, html = inputHtml });
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Public, so the script can also call it; a null result from the initializer becomes an
        /// empty list.
        /// </summary>
        public object getLoadCombinations()
        {
            try
            {
               
                var loadCombinationJSconfiguration = new LoadCombinationsInitializer(_revitDoc);
                var data = loadCombinationJSconfiguration.GetLoadCombinationData();
                if (data != null)
                {
                    return data;
                }

                return new List<LoadCombinationJson>();
            }
            catch (Exception)
            {
                throw ;
            }
        }

        /// <summary>
        /// Builds JSON text for an object keyed by each case's Number, then parses it back into a
        /// dynamic JSON object. For cases numbered 3 and 5 the text is {"3": {...}, "5": {...}}. An
        /// empty list yields {}.
        /// </summary>
        public object loadCasesObject(List<JSLoadCaseData> loadCases)
        {
            StringBuilder loadCasesStringBuilder = new StringBuilder();
            loadCasesStringBuilder.AppendLine("{");
            int i = 1;
            foreach (JSLoadCaseData loadcase in loadCases)
            {
                // The key is the case number as text, and the value is the whole case serialized.
                loadCasesStringBuilder.Append("\"" + loadcase.Number.ToString() + "\": ");
                loadCasesStringBuilder.AppendLine(JsonConvert.SerializeObject(loadcase));
                // i runs from 1 to Count, so a comma follows every entry except the last.
                if (i != loadCases.Count)
                {
                    loadCasesStringBuilder.AppendLine(",");
                }
                i = i + 1;
            }
            loadCasesStringBuilder.AppendLine("}");
            return JsonConvert.DeserializeObject<dynamic>(loadCasesStringBuilder.ToString());

        }

        /// <summary>
        /// Uses the same comma rule as loadCasesObject, but writes each serialized combination
        /// without a key before it.
        /// </summary>
        public object loadCombinationsObject(List<JSLoadCombinationData> loadCombinations)
        {
            StringBuilder loadCombinationsStringBuilder = new StringBuilder();
            loadCombinationsStringBuilder.AppendLine("{");
            int i = 1;
            foreach (JSLoadCombinationData loadcombination in loadCombinations)
            {
                loadCombinationsStringBuilder.AppendLine(JsonConvert.SerializeObject(loadcombination));
                if (i != loadCombinations.Count)
                {
                    loadCombinationsStringBuilder.AppendLine(",");
                }
                i = i + 1;
            }
            loadCombinationsStringBuilder.AppendLine("}");
            return JsonConvert.DeserializeObject<dynamic>(loadCombinationsStringBuilder.ToString());
        }


    }
}
