/*
 * Reduces a Revit model to a smaller one that still fails a chosen property check. It does this by
 * repeatedly deleting random batches of elements from a fixed set of categories. Shrink drives the
 * loop: each round wraps its deletions in a transaction group, each single deletion runs in its
 * own transaction whose failures EatFailures handles, and HasIssue then runs the property inside a
 * group that is always rolled back. A batch that keeps the failure is committed and saved, and one
 * that loses it is undone. RevitDoc, Prop and DebugOutput must be set before Shrink is called.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using PropertyTesting;
using System.IO;

namespace EnergyAnalysis.PropertyTests
{
    public class Shrinker
    {
        public Document RevitDoc {get; init;} = null!;
        public IProperty Prop { get; init; } = null!;
        public StreamWriter DebugOutput { get; init; } = null!;

        /// <summary>
        /// Collects the ids of every element in the listed categories; these are the only elements
        /// Shrink picks for deletion. It queries the document afresh on each call, so the result
        /// reflects deletions already made and is empty once no such elements remain.
        /// </summary>
        private List<ElementId> GetSafeElements()
        {
            return new FilteredElementCollector(RevitDoc).WherePasses(
                new LogicalOrFilter([
                    // keep building elemnts 
                    new ElementCategoryFilter(BuiltInCategory.OST_Door),
                    new ElementCategoryFilter(BuiltInCategory.OST_Point),
                    new ElementCategoryFilter(BuiltInCategory.OST_SectionBox),
                    new ElementCategoryFilter(BuiltInCategory.OST_DetailComponents),
                    new ElementCategoryFilter(BuiltInCategory.OST_GenericModel),
                    new ElementCategoryFilter(BuiltInCategory.OST_Furniture),
                    new ElementCategoryFilter(BuiltInCategory.OST_IOSModelGroups),
                    new ElementCategoryFilter(BuiltInCategory.OST_MassGlazingPanel),
                    new ElementCategoryFilter(BuiltInCategory.OST_MassCurtainWallPanel),
                    new ElementCategoryFilter(BuiltInCategory.OST_MassCurtainWallMullion),
                    new ElementCategoryFilter(BuiltInCategory.OST_MassCurtainWallGrid),
                    new ElementCategoryFilter(BuiltInCategory.OST_MassWallPanel),
                    new ElementCategoryFilter(BuiltInCategory.OST_MassRailing),
                    new ElementCategoryFilter(BuiltInCategory.OST_MassMullion),
                    new ElementCategoryFilter(BuiltInCategory.OST_MassEdgeSupport),
                    new ElementCategoryFilter(BuiltInCategory.OST_MassPanelSupport),
                    new ElementCategoryFilter(BuiltInCategory.OST_MassJunction),
                    new ElementCategoryFilter(BuiltInCategory.OST_MassCornerSupport),
                    new ElementCategoryFilter(BuiltInCategory.OST_MassJunctionSupport),
                    new ElementCategoryFilter(BuiltInCategory.OST_PlanRegionIds),
                    new ElementCategoryFilter(BuiltInCategory.OST_MEPAHUConnectionPoints),
                    new ElementCategoryFilter(BuiltInCategory.OST_MultistoryFloor),
                    new ElementCategoryFilter(BuiltInCategory.OST_EPlusIdsShown),
                    new ElementCategoryFilter(BuiltInCategory.OST_VisualizationModelGroups),
                    new ElementCategoryFilter(BuiltInCategory.OST_GenericModelVoid),
                    new ElementCategoryFilter(BuiltInCategory.OST_GenericModelSet),
                    new ElementCategoryFilter(BuiltInCategory.OST_VisFaceSets),
                    new ElementCategoryFilter(BuiltInCategory.OST_SketchLines),


                    new ElementCategoryFilter(BuiltInCategory.OST_NAConceptualSpacesCategory),
                    new ElementCategoryFilter(BuiltInCategory.OST_NAConceptualSurfacesCategory),
                    new ElementCategoryFilter(BuiltInCategory.OST_NAInfiltrationCategory),
                    new ElementCategoryFilter(BuiltInCategory.OST_NALocationSitesCategory),
                    new ElementCategoryFilter(BuiltInCategory.OST_NAConceptualShadesCategory),
                    new ElementCategoryFilter(BuiltInCategory.OST_NAInternalMassCategory),
                    new ElementCategoryFilter(BuiltInCategory.OST_NASpatialScheduleCategory),
                    new ElementCategoryFilter(BuiltInCategory.OST_NASurfacePropConstrCategory),
                    new ElementCategoryFilter(BuiltInCategory.OST_NAProjInfo),
                    new ElementCategoryFilter(BuiltInCategory.OST_NARegularSurfasCategory),
                    new ElementCategoryFilter(BuiltInCategory.OST_NARegularSpacesCategory),
                    new ElementCategoryFilter(BuiltInCategory.OST_AnalyticalSources),

                    //other
                    new ElementCategoryFilter(BuiltInCategory.OST_IESLightingData),
                    new ElementCategoryFilter(BuiltInCategory.OST_IOSAttributes),
                    new ElementCategoryFilter(BuiltInCategory.OST_DsModelLayerAttribute),
                    new ElementCategoryFilter(BuiltInCategory.OST_AnnotationDataStorage),
                    new ElementCategoryFilter(BuiltInCategory.OST_AnnotationValveTrainAssemblies)
                    ]))
                .ToElementIds()
                .ToList();
        }

        /// <summary>
        /// Runs maxAttempts rounds with an adaptive batch size that starts at one sixteenth of the
        /// deletable elements. It grows by 4/3 after a batch that keeps the failure and halves
        /// after one that loses it. For example, with 160 elements it starts at 10, and the inner
        /// loop runs while j &lt; 11.01, so 12 deletions are tried. Success makes the size 13.33
        /// (15 tries next), and failure makes it 5 (7 tries next). Because the bound is at least
        /// 1.01, a round always tries at least two deletions.
        /// </summary>
        public void Shrink(int maxAttempts) {
            // Captured once, before any save, so every successful round saves under the same name
            // and overwrites the previous reduced copy.
            origionalfilename = RevitDoc.Title;

            double numberToTry = GetSafeElements().Count / 16.0;
            Random rand = new Random();

            for (int i = 0; i < maxAttempts; i++)
            {
                // The group lets a whole batch of per-element transactions be undone at once when
                // the batch turns out not to keep the failure.
                using var tg = new TransactionGroup(RevitDoc, "Shrink delete group");
                tg.Start();
                DebugOutput.WriteLine($"srink attempt {i}, # of potential elements to delete: {GetSafeElements().Count}, try to eat {numberToTry}");

                var anyDeleted = false;
                for (int j = 0; j < numberToTry + 1.01; j++) {

                    // Re-queried on every pick because earlier deletions in this batch may have
                    // removed candidates.
                    var safeIds = GetSafeElements();
                    var id = safeIds[rand.Next(safeIds.Count)];
                    // Ids whose element cannot be fetched are logged and skipped, and the skip
                    // still uses up one of this batch's tries.
                    if (RevitDoc.GetElement(id) == null)
                    {
                        DebugOutput.WriteLine($"skipping {id.Value} which was unretrievable (this is probably a bug)");
                        continue;
                    }
                    DebugOutput.WriteLine($"try to delete ={id.Value}, {RevitDoc.GetElement(id).Category.Id.Value}");
                    DebugOutput.Flush();

                    // Each deletion gets its own transaction, so one element's failures are
                    // handled apart from the rest of the batch. A fresh EatFailures is created for
                    // each transaction, so its retry flag applies to this transaction only.
                    using var t = new Transaction(RevitDoc, "try to delete");
                    var fho = t.GetFailureHandlingOptions();
                    fho.SetForcedModalHandling(false);
                    fho.SetClearAfterRollback(true);
                    fho.SetFailuresPreprocessor(new EatFailures() { Output = DebugOutput });
                    t.SetFailureHandlingOptions(fho);
                    t.Start();


                    try
                    {
                        // Unpinning is attempted first; if it throws, the error is logged and
                        // deletion is still tried.
                        RevitDoc.GetElement(id).Pinned = false;
                    }
                    catch (Exception e)
                    {
                        DebugOutput.WriteLine($"can't unpin elementid={id.Value}: {e.Message}");
                    }
                    try { 
                        // Delete returns the ids it removed, so this log line is informational
                        // only; the retrieval check below decides whether the element counts as
                        // deleted.
                        var r = RevitDoc.Delete(id);
                        if (r.Contains(id))
                        {
                            DebugOutput.WriteLine($"claims deleted elementid={id.Value}");
                        }
                    }
                    catch (Exception e) {
                        DebugOutput.WriteLine($"can't delete elementid={id.Value}: {e.Message}");
                    }
                    // Success is judged by the element no longer being retrievable, checked before
                    // Commit.
                    if (RevitDoc.GetElement(id) == null)
                    {
                        DebugOutput.WriteLine($"confirm deleted elementid={id.Value}");
                        anyDeleted = true;
                    }
                    var status = t.Commit();
                    if (status != TransactionStatus.Committed)
                    {
                        DebugOutput.WriteLine($"uncommitted transaction attempting to delete elementid={id.Value}: {status.ToString()}");
                    }
                }

                // With nothing removed there is nothing to test, so the group is undone and the
                // batch size is left unchanged.
                if (!anyDeleted) {
                    DebugOutput.WriteLine("none deleted");
                    tg.RollBack();
                    continue;
                }

                // The failure still reproduces, so the deletions are kept, the reduced model is
                // saved with overwrite, and a larger batch is tried next round.
                if (HasIssue())
                {
                    DebugOutput.WriteLine("SRANK!");
                    tg.Commit();
                    RevitDoc.SaveAs(origionalfilename + "-min.rvt", new SaveAsOptions() { OverwriteExistingFile = true });
                    numberToTry *= 4.0/3.0;
                    continue;
                }
                else
                {
                    DebugOutput.WriteLine("try again!");
                    // The failure vanished, so the batch is undone and the next one is half as
                    // large.
                    tg.RollBack();
                    numberToTry /= 2.0;
                }

            }
        }

        private string origionalfilename = "";
        /// <summary>
        /// Runs the property's SetUp and Run inside a group that the finally block always rolls
        /// back, so the check leaves no changes in the model. Any reported message counts as the
        /// issue being present. An exception is logged and counts as absent, which makes Shrink
        /// roll the batch back.
        /// </summary>
        private bool HasIssue()
        {
            using var tg = new TransactionGroup(RevitDoc, "check transaction");
            tg.Start();
            try
            {
                Prop.SetUp(RevitDoc);
                DebugOutput.WriteLine("CHECK");
                var err = Prop.Run(RevitDoc);
                foreach (var aerr in err) {
                    DebugOutput.WriteLine(aerr);
                }
                return err.Any();

            }
            catch (Exception e)
            {
                DebugOutput.WriteLine("error: " + e.Message);
                DebugOutput.WriteLine("       " + e.StackTrace);

            }
            finally {
                tg.RollBack();
            }
            return false;
        }


        /// <summary>
        /// Failure preprocessor for a single deletion transaction. On the first pass with messages
        /// it logs them, deletes the warnings and asks to commit. If messages appear again in the
        /// same transaction, the flag makes it roll back instead. With no messages it lets
        /// processing continue.
        /// </summary>
        internal class EatFailures : IFailuresPreprocessor
        {
            public StreamWriter Output { get; init; } = null!;
            private bool already = false;
            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                IList<FailureMessageAccessor> warnings
                  = failuresAccessor.GetFailureMessages();

                if (warnings.Any())
                {
                    Output.WriteLine("transaction warning detected");
                    foreach (FailureMessageAccessor warning in warnings)
                    {
                        Output.WriteLine(" " + warning.GetDescriptionText());
                    }
                    if (already)
                    {
                        Output.WriteLine("already tried to commit: ProceedWithRollBack");
                        return FailureProcessingResult.ProceedWithRollBack;
                    }
                    failuresAccessor.DeleteAllWarnings();
                    already = true;
                    return FailureProcessingResult.ProceedWithCommit;
                }

                return FailureProcessingResult.Continue;
            }
        }




    }
}
