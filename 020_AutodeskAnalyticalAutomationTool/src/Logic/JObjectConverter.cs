/*
 * Turns a JSON result object into model-check results: connectivity figures plus lists of Revit
 * ElementIds. The ids are read from keys whose values are either one comma-separated id string or
 * an array of such strings. The constructor does all parsing in one pass and sets IsValid only
 * when every key present converted. A failure leaves IsValid false, but properties filled before
 * the failing key stay set. Missing keys keep their defaults of zero or an empty list.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AnalyticalAutomationTools.Logic
{
    public class JObjectConverter
    {
        public double ConnectivityPercentage { get; private set; }
        public long ConnectedNodesCount { get; private set; }
        public long TotalNodesCount { get; private set; }

        /// <summary>
        /// The list properties start empty, so callers can enumerate them even when a key is absent
        /// or jsonObject is null.
        /// </summary>
        public List<ElementId> UnconnectedAnalyticalNodes { get; private set; } = new List<ElementId>();
        public List<List<ElementId>> UnconnectedGroups { get; private set; } = new List<List<ElementId>>();
        public List<ElementId> ElemsRequireBoundaryConditions { get; private set; } = new List<ElementId>();
        public List<List<ElementId>> CloseNodes { get; private set; } = new List<List<ElementId>>();
        public List<ElementId> FloorNodes { get; private set; } = new List<ElementId>();
        public List<ElementId> OpeningNodes { get; private set; } = new List<ElementId>();
        public bool IsValid { get; private set; }

        public JObjectConverter(JObject jsonObject)
        {
            // A null jsonObject skips all parsing, leaving IsValid false and every property at its
            // default.
            if (jsonObject is object)
            {
                try
                {
                    // Value<T> throws if the token can't convert, which ends parsing at that key.
                    if (jsonObject.ContainsKey("ConnectivityPercentage"))
                    {
                        ConnectivityPercentage = jsonObject["ConnectivityPercentage"].Value<double>();
                    }

                    if (jsonObject.ContainsKey("ConnectedNodesCount"))
                    {
                        ConnectedNodesCount = jsonObject["ConnectedNodesCount"].Value<long>();
                    }

                    if (jsonObject.ContainsKey("TotalNodesCount"))
                    {
                        TotalNodesCount = jsonObject["TotalNodesCount"].Value<long>();
                    }

                    // This key holds one comma-separated string, e.g. "12,34" gives ids 12 and 34.
                    if (jsonObject.ContainsKey("UnconnectedNodes"))
                    {
                        UnconnectedAnalyticalNodes =
                            ToElementIds(jsonObject["UnconnectedNodes"].Value<string>());
                    }

                    // This key holds an array of strings, one group per entry. Empty strings give
                    // empty groups, which are dropped, so every stored group has at least one id.
                    if (jsonObject.ContainsKey("UnconnectedAElems"))
                    {
                        List<string> groups =
                            jsonObject[$"UnconnectedAElems"].Select(x => x.Value<string>()).ToList();

                        if (groups.Count > 0)
                        {
                            foreach (string group in groups)
                            {
                                List<ElementId> unconnectedGroup = ToElementIds(group);

                                if (unconnectedGroup.Count > 0)
                                {
                                    UnconnectedGroups.Add(unconnectedGroup);
                                }
                            }
                        }
                    }

                    // Unlike the grouped keys, these groups are flattened into one list, so the
                    // group boundaries are lost.
                    if (jsonObject.ContainsKey("AnElemsThatNeedBC"))
                    {
                        List<string> toBoundary =
                            jsonObject["AnElemsThatNeedBC"].Select(x => x.Value<string>()).ToList();

                        if (toBoundary.Count > 0)
                        {
                            foreach (string group in toBoundary)
                            {
                                List<ElementId> boundaryGroup = ToElementIds(group);

                                if (boundaryGroup.Count > 0)
                                {
                                    ElemsRequireBoundaryConditions.AddRange(boundaryGroup);
                                }
                            }
                        }
                    }

                    // Each array entry becomes its own group in CloseNodes, the same way as
                    // UnconnectedGroups.
                    if (jsonObject.ContainsKey("anElemsWithCloseNodes"))
                    {
                        List<string> closeGroups =
                            jsonObject[$"anElemsWithCloseNodes"].Select(x => x.Value<string>()).ToList();

                        if (closeGroups.Count > 0)
                        {
                            foreach (string group in closeGroups)
                            {
                                List<ElementId> closeGroup = ToElementIds(group);

                                if (closeGroup.Count > 0)
                                {
                                    CloseNodes.Add(closeGroup);
                                }
                            }
                        }
                    }

                    if (jsonObject.ContainsKey("UnconnectedFloorNodes"))
                    {
                        FloorNodes = ToElementIds(jsonObject["UnconnectedFloorNodes"].Value<string>());
                    }

                    if (jsonObject.ContainsKey("OpeningNodes"))
                    {
                        OpeningNodes = ToElementIds(jsonObject["OpeningNodes"].Value<string>());
                    }

                    // This is reached only if no read or id conversion threw, since the catch
                    // below swallows any exception without setting IsValid.
                    IsValid = true;
                }
                catch(Exception)
                {
                    //catch invalid convertion
                }                
            }
        }

        /// <summary>
        /// Splits on commas and parses each piece as a 64-bit id. Null or empty input gives an
        /// empty list. A non-numeric or empty piece, as from "12,,34" or a trailing comma, makes
        /// Convert.ToInt64 throw, and the constructor's catch turns that into IsValid false.
        /// </summary>
        private static List<ElementId> ToElementIds(string input)
        {
            List<ElementId> result = new List<ElementId>();

            if (!string.IsNullOrEmpty(input))
            {
                List<string> container = input.Split(',').ToList();

                if (container.Count > 0)
                {
                    result = container.Select(x => new ElementId(Convert.ToInt64(x))).ToList();
                }
            }

            return result;
        }
    }
}
