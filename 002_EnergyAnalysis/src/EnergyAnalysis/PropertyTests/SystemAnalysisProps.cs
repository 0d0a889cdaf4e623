/*
 * Property checks that run Revit systems analysis on an energy analysis model and return error
 * strings, where an empty result means the property holds. The five checks above CanRunOpenStudio
 * each treat a model with no analytical surfaces or no analytical spaces as passing. They build
 * SystemsAnalysisOptions with a gbXML export mode, and for some a workflow looked up by name, then
 * pass them to CanRunOpenStudio. That method runs the analysis inside a transaction and checks the
 * report. OpenStudioHasSameOutputWithAtf runs the annual simulation in both modes and compares
 * their results.json files with RecusiveCheck.
 */
using Autodesk.Revit.DB.Analysis;
using PropertyTesting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace EnergyAnalysis.PropertyTests
{
    public class SystemAnalysisProps
    {
        public static IEnumerable<String> CanRunOpenStudioWithAim(Autodesk.Revit.DB.Document revitDoc, EnergyAnalysisDetailModel energyModel)
        {
            var aimErrs = new List<String>();

            // A model with nothing to analyse yields no errors, so the property passes without
            // running the analysis.
            if (!energyModel.GetAnalyticalSurfaces().Any() || !energyModel.GetAnalyticalSpaces().Any())
            {
                return aimErrs;
            }
            return CanRunOpenStudio(revitDoc, energyModel, 
                new Autodesk.Revit.DB.Analysis.SystemsAnalysisOptions() { ForceGbXMLExport = Autodesk.Revit.DB.ForceGbxmlExportMode.Aim });
        }

        public static IEnumerable<String> CanRunOpenStudioWithAtf(Autodesk.Revit.DB.Document revitDoc, EnergyAnalysisDetailModel energyModel)
        {
            var aimErrs = new List<String>();
            if (!energyModel.GetAnalyticalSurfaces().Any() || !energyModel.GetAnalyticalSpaces().Any())
            {
                return aimErrs;
            }
            return CanRunOpenStudio(revitDoc, energyModel,
                new Autodesk.Revit.DB.Analysis.SystemsAnalysisOptions() { ForceGbXMLExport = Autodesk.Revit.DB.ForceGbxmlExportMode.Atf });
        }

        public static IEnumerable<String> CanRunHvacLoadsWithLegacy(Autodesk.Revit.DB.Document revitDoc, EnergyAnalysisDetailModel energyModel)
        {
            var aimErrs = new List<String>();

            if (!energyModel.GetAnalyticalSurfaces().Any() || !energyModel.GetAnalyticalSpaces().Any())
            {
                return aimErrs;
            }


            var w = revitDoc.Application.GetSystemsAnalysisWorkflows();

            // The workflow is looked up by its display name in the application's workflow map, so
            // the key must match exactly.
            var p = w["HVAC Systems Loads and Sizing"];

            // This check pairs the named workflow with Aim export; CanRunHvacLoadsWithAtf differs
            // only in its export mode.
            return CanRunOpenStudio(revitDoc, energyModel,
                new Autodesk.Revit.DB.Analysis.SystemsAnalysisOptions()
                {
                    WorkflowFile = p,
                    ForceGbXMLExport = Autodesk.Revit.DB.ForceGbxmlExportMode.Aim
                });
        }

        public static IEnumerable<String> CanRunHvacLoadsWithAtf(Autodesk.Revit.DB.Document revitDoc, EnergyAnalysisDetailModel energyModel)
        {
            var aimErrs = new List<String>();

            if (!energyModel.GetAnalyticalSurfaces().Any() || !energyModel.GetAnalyticalSpaces().Any())
            {
                return aimErrs;
            }


            var w = revitDoc.Application.GetSystemsAnalysisWorkflows();

            var p = w["HVAC Systems Loads and Sizing"];

            return CanRunOpenStudio(revitDoc, energyModel,
                new Autodesk.Revit.DB.Analysis.SystemsAnalysisOptions()
                {
                    WorkflowFile = p,
                    ForceGbXMLExport = Autodesk.Revit.DB.ForceGbxmlExportMode.Atf
                });
        }


        public static IEnumerable<String> OpenStudioHasSameOutputWithAtf(Autodesk.Revit.DB.Document revitDoc, EnergyAnalysisDetailModel energyModel)
        {
            var aimErrs = new List<String>();


            // Results go under the current directory in a folder named after the document title.
            // Separate legacy and atf subfolders keep the two runs from overwriting each other's
            // results.json.
            var d = Path.Combine(Directory.GetCurrentDirectory(), revitDoc.Title);
            var d_legacy = Path.Combine(d, "legacy");
            var d_atf = Path.Combine(d, "atf");

            // Both folders are created before the empty-model check, so they exist even when that
            // check returns early.
            Directory.CreateDirectory(d_legacy);
            Directory.CreateDirectory(d_atf);

            var p = revitDoc.Application.GetSystemsAnalysisWorkflows()["Annual Building Energy Simulation"];

            if (!energyModel.GetAnalyticalSurfaces().Any() || !energyModel.GetAnalyticalSpaces().Any())
            {
                return Array.Empty<String>();
            }

            // The first run is the annual simulation with Aim export, written into the legacy
            // folder.
            var errs = CanRunOpenStudio(revitDoc, energyModel,
                new SystemsAnalysisOptions()
                {
                    WorkflowFile = p,
                    OutputFolder = d_legacy,
                    ForceGbXMLExport = Autodesk.Revit.DB.ForceGbxmlExportMode.Aim
                });

            // If the Aim run fails there is no baseline to compare against. The property then
            // passes with no errors rather than reporting the Aim failure.
            if (errs.Any())
            {
                // if we dnt worok with aim, done
                return Array.Empty<String>();
            }

            aimErrs = CanRunOpenStudio(revitDoc, energyModel,
                new Autodesk.Revit.DB.Analysis.SystemsAnalysisOptions()
                {
                    WorkflowFile = p,
                    OutputFolder = d_atf,
                    ForceGbXMLExport = Autodesk.Revit.DB.ForceGbxmlExportMode.Atf
                }).ToList();
            // Errors from the Atf run are returned directly and the comparison is skipped.
            if (aimErrs.Count != 0)
            {
                return aimErrs;
            }


            // Each run leaves results.json in a run subfolder of its output folder. Legacy output
            // is the left side, so its keys drive the comparison.
            var rl = JObject.Parse(System.IO.File.ReadAllText(Path.Combine(Path.Combine(d_legacy, "run"), "results.json")));
            var rr = JObject.Parse(System.IO.File.ReadAllText(Path.Combine(Path.Combine(d_atf, "run"), "results.json")));

            return RecusiveCheck(rl, rr);

        }


        public static IEnumerable<String> CanRunOpenStudio(Autodesk.Revit.DB.Document revitDoc, EnergyAnalysisDetailModel energyModel, Autodesk.Revit.DB.Analysis.SystemsAnalysisOptions theOptions)
        {
            var aimErrs = new List<String>();

            // The new report view is created inside this transaction, which is committed after the
            // checks. Each call creates another view named APITestView1.
            using var t = new Autodesk.Revit.DB.Transaction(revitDoc, "run system anylisis report");
            t.Start();
            var newView = Autodesk.Revit.DB.Analysis.ViewSystemsAnalysisReport.Create(revitDoc, "APITestView1");
            Console.WriteLine("newView.RequestSystemsAnalysis");

            // When no folder is given, the options object passed in is changed to point at the
            // current directory plus the document title. The caller's options therefore keep that
            // folder afterwards.
            if (theOptions.OutputFolder == null || theOptions.OutputFolder == "") { 
                var d = Path.Combine(Directory.GetCurrentDirectory(), revitDoc.Title);
                Directory.CreateDirectory(d);
                theOptions.OutputFolder = d;
            }


            newView.RequestSystemsAnalysis(theOptions);
            Console.WriteLine("results");

            // There are two separate checks: the analysis must report completion, and the report
            // content path must exist as a file or a directory. Each failure adds one indented
            // message.
            if (!newView.IsAnalysisCompleted())
                aimErrs.Add($"  IsAnalysisCompleted() = {newView.IsAnalysisCompleted()}");
            if (!(File.Exists(newView.GetReportContent()) || Directory.Exists(newView.GetReportContent())))
                aimErrs.Add($"  GetReportContent() = {newView.GetReportContent()}");
            t.Commit();

            return aimErrs;
        }



        /// <summary>
        /// Compares two JSON trees and returns one message per difference found. dbgPath carries
        /// the dotted key path from the root, for example ".a.b".
        /// </summary>
        public static IEnumerable<string> RecusiveCheck(JToken l, JToken r, string dbgPath = "")
        {
            var diff = new List<String>();

            // Two nulls count as equal; exactly one null is a difference.
            if (l is not null || r is not null)
            { 
                if (l is null && r is not null)
                {
                    diff.Add($" diff at {dbgPath}, null != {r}");
                }
                else if (l is not null && r is null)
                {
                    diff.Add($" diff at {dbgPath}, {l} != null");
                }
                else if (!JToken.DeepEquals(l, r))
                { 
                    // This point is reached only when the tokens are not deep-equal. A type change
                    // is reported without looking deeper.
                    if (l.Type != r.Type)
                    {
                        diff.Add($"mismatched type at {dbgPath}, {l}!= {r}");
                    }
                    else if (l.Type == JTokenType.Float 
                        && l  as JValue is var leftValue && leftValue is not null
                        && r as JValue is var rightValue && rightValue is not null)
                    {
                        // Floats pass if they differ by at most 90% of the left value's magnitude
                        // plus 3. For l=100 the threshold is 93, so r=150 (difference 50) passes
                        // and r=200 (difference 100) fails. For l=0, any r within 3 passes.
                        if (Math.Abs((Double)leftValue.Value - (Double)rightValue.Value) > Math.Abs(.9 * (Double)leftValue.Value) + 3.0)
                        {
                            diff.Add($"signifigant diff at {dbgPath}, {l} !~ {r}");
                        }
                    }
                    else if (l is JObject jl)
                    {
                        // Only the left object's keys are walked. A key missing on the right gives
                        // null from the indexer and is reported as a null difference. Keys found
                        // only on the right are not visited.
                        foreach (KeyValuePair<string, JToken?> property in jl)
                        {
                            diff.AddRange(RecusiveCheck(property.Value, r[property.Key], dbgPath + "." + property.Key));
                        }
                    }
                    else
                    {
                        // Unequal arrays, strings, integers and other non-object, non-float values
                        // are each reported as one difference, without going deeper.
                        diff.Add($"other diff at {dbgPath}, {l} !~ {r}");
                    }

                }
            }

            return diff;
        }

    }
}
