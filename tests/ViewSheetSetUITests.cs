/*
 * Follows the view/sheet set dialog through its view model and its save: listing sets and
 * printable views, sorting view ids, tracking renames, and saving created, renamed and deleted
 * sets. Each model test calls Open, which loads the example viewsheets.json model, builds the
 * dialog data with view 12 as the in-session set, and puts a view model on top. The tests then
 * change the model's entities, call ViewSheetSetUtility.SaveViewSheetSets, and read the document's
 * ViewSheetSet elements. One test instead runs the host with the add-in loaded, checks the
 * service's active server, and runs the print command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.Addin.ViewSheetSetUI;
using Autodesk.Revit.Addin.ViewSheetSetUI.Model;
using Autodesk.Revit.Addin.ViewSheetSetUI.ViewModel;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.ExternalService.ExternalServices;
using Autodesk.Revit.UI;
using Host;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Part 079, the view/sheet set dialog of the host's print and export. The dialog is a WPF window, which Mono can't load:
    /// the host's job ends there, and the dialog's work is followed through its view model and the save it runs.
    /// </summary>
    public class ViewSheetSetUITests
    {
        /// <summary>
        /// The example model is found one level up from the add-ins folder, in examples.
        /// </summary>
        private static JObject Model() => ModelFile.Load(Path.Combine(HostSession.AddInsFolder, "..", "examples", "viewsheets.json"));

        /// <summary>
        /// Builds a fresh document, dialog data and view model for each test, so edits made in one
        /// test never reach another.
        /// </summary>
        private static (Document document, ViewSheetSetUIData data, ViewSheetSetViewModel model) Open()
        {
            var document = ModelFile.Open(Model(), new Application()).Document;
            var data = new ViewSheetSetUIData(document, IntPtr.Zero);
            // View 12 becomes the in-session set, the only view the dialog later shows as
            // included.
            data.SetInSessionViewIds(new[] { new ElementId(12L) });
            return (document, data, new ViewSheetSetViewModel(document, data));
        }

        /// <summary>
        /// Casts each element to View, so it suits only ids of views and sheets; the titles are
        /// joined with commas for compact comparisons.
        /// </summary>
        private static string Titles(Document document, IEnumerable<ElementId> ids) => string.Join(", ", ids.Select(id => ((View)document.GetElement(id)).Title));

        [Fact]
        public void ThePrintDialogsSetButtonAsksTheAddInsServer()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "Autodesk.Revit.Addin.ViewSheetSetUI"))
            {
                // The service has a single server, and the add-in's server must be the active one.
                var service = (SingleServerService)ExternalServiceRegistry.GetService(BuiltInExternalServices.ViewSheetSetUIService);
                Assert.Equal(new Guid("6F63A027-2EA5-4527-9E07-85BCF1119575"), service.GetActiveServerId());
                session.Open(Model());
                // The command's result names PresentationFramework, where the host's run stops.
                Assert.Contains("PresentationFramework", session.Run("VIEW_SHEET_SET"));
                // Saving after the command shows the dialog left the document alone, reported as
                // "no changes".
                session.Save();
            }
            Assert.Contains("host: asks ViewSheetSet UI for the views and sheets to print", output.ToString());
            Assert.Contains("no changes", output.ToString());
        }

        [Fact]
        public void TheDialogListsTheInSessionSetFirstAndThePrintableViews()
        {
            var (document, _, model) = Open();
            // The in-session set comes ahead of the two stored sets and starts out as the current
            // one.
            Assert.Equal(new[] { "<in-session>", "All sheets", "Plans" }, model.ViewSheetSets.Select(s => s.Name));
            Assert.IsType<InSessionViewSheetSetEntity>(model.CurrentViewSheetSetEntity);
            // The set's views first, then the others by view type and title.
            Assert.Equal("North, Level 1, Level 2, Floor plans, Framing, Site", Titles(document, model.PrintableViews.Select(v => v.Id)));
            // Only view 12, the in-session view, is marked included.
            Assert.Equal(new[] { 12L }, model.PrintableViews.Where(v => v.Included).Select(v => v.Id.Value));
        }

        [Fact]
        public void SortingByOrganizationsPutsSheetsFirstAndLeavesTheInSessionSetAsItWas()
        {
            var (document, data, model) = Open();
            var ids = new[] { 10L, 22L, 12L, 20L, 21L }.Select(id => new ElementId(id)).ToList();
            // The sorted order differs from the input order, while the dialog data's in-session
            // ids and auto-sort flag stay as Open set them.
            var sorted = model.SortViewIdsBySchemas(ids, new ElementId(1L), new ElementId(2L));
            Assert.Equal("Site, Floor plans, Framing, North, Level 1", Titles(document, sorted));
            Assert.Equal(new[] { 12L }, data.GetInSessionViewIds().Select(id => id.Value));
            Assert.False(data.GetInSessionIsAutoSortMode());
            // An empty id list sorts to an empty result.
            Assert.Empty(model.SortViewIdsBySchemas(new List<ElementId>(), new ElementId(1L), new ElementId(2L)));
        }

        [Fact]
        public void SavingCreatesRenamesAndDeletesSetsInOneTransaction()
        {
            var (document, data, model) = Open();
            var plans = model.ViewSheetSets.OfType<ViewSheetSetEntity>().Single(s => s.Name == "Plans");
            var allSheets = model.ViewSheetSets.OfType<ViewSheetSetEntity>().Single(s => s.Name == "All sheets");
            // A new set holding only view 12 is added to the list but not yet stored in the
            // document.
            model.ViewSheetSets.Add(new NewlyCreatedViewSheetSetEntity("Elevations", new[] { new ElementId(12L) }, false, ElementId.InvalidElementId, ElementId.InvalidElementId));
            // The edited Plans set is made current, so the save records it as the default set.
            model.CurrentViewSheetSetEntity = plans;
            plans.Name = "Plans and sheets";
            // Its views become ids 20 and 10, which are saved in that order as Floor plans, Level
            // 1.
            plans.ViewIds = new List<ElementId> { new ElementId(20L), new ElementId(10L) };
            // All sheets is passed in the delete list, so after the commit only Elevations and the
            // renamed set remain.
            Assert.Equal(TransactionStatus.Committed, ViewSheetSetUtility.SaveViewSheetSets(document, data, model, new List<ViewSheetSetEntity> { allSheets }, true));

            var sets = document.AllElements.OfType<ViewSheetSet>().ToDictionary(s => s.Name);
            Assert.Equal(new[] { "Elevations", "Plans and sheets" }, sets.Keys.OrderBy(n => n));
            Assert.Equal("Floor plans, Level 1", string.Join(", ", sets["Plans and sheets"].OrderedViewList.Select(v => v.Title)));
            Assert.Equal("North", string.Join(", ", sets["Elevations"].OrderedViewList.Select(v => v.Title)));
            // The set shown when OK was pressed is the one the host prints next.
            Assert.Equal(sets["Plans and sheets"].Id, data.GetDefaultViewSheetSetId());
            Assert.True(data.UsesCurrentElement);
        }

        [Fact]
        public void ARenamedSetHasChangesToSave()
        {
            var (_, _, model) = Open();
            var plans = model.ViewSheetSets.OfType<ViewSheetSetEntity>().Single(s => s.Name == "Plans");
            // A freshly loaded set reports no changes, and setting Name alone makes IsModified
            // true.
            Assert.False(plans.IsModified);
            plans.Name = "Plans and sheets";
            Assert.True(plans.IsModified);
        }

        [Fact]
        public void ANameTakenByAnotherSetFailsTheSaveAndChangesNothing()
        {
            var (document, data, model) = Open();
            var plans = model.ViewSheetSets.OfType<ViewSheetSetEntity>().Single(s => s.Name == "Plans");
            model.CurrentViewSheetSetEntity = plans;
            // The new name differs from the existing "All sheets" only in letter case, and the
            // save still treats it as taken.
            plans.Name = "all sheets";
            Assert.Equal(TransactionStatus.Error, ViewSheetSetUtility.SaveViewSheetSets(document, data, model, new List<ViewSheetSetEntity>(), true));
            // The names are as before and the document is no longer modifiable, so the failed save
            // rolled back and closed its transaction.
            Assert.Equal(new[] { "All sheets", "Plans" }, document.AllElements.OfType<ViewSheetSet>().Select(s => s.Name).OrderBy(n => n));
            Assert.False(document.IsModifiable);
        }
    }
}
