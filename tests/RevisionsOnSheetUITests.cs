/*
 * Builds a small model of two sheets and four revisions, then checks the revisions-on-sheet
 * feature against it. It covers the host command that opens the dialog, the rows a settings
 * binding shows for a set of sheets, how saving those rows changes each sheet's revisions, and the
 * help entry written to the journal. The static helpers turn ids and numbers into element JSON,
 * and Model combines them into one model. Open loads that model as a document and returns sheets 1
 * and 2 in that order, so sheets[0] is always A101.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Host;
using Newtonsoft.Json.Linq;
using RevisionsOnSheetUI;
using RevisionsOnSheetUI.Settings;
using Xunit;

namespace Tests
{
    public class RevisionsOnSheetUITests
    {
        /// <summary>
        /// AdditionalRevisionIds is a text parameter of revision ids; both sheets get "12", which
        /// is what makes revision 12 hand-added on each of them.
        /// </summary>
        private static JObject Sheet(long id, string number, string added) =>
            JObject.FromObject(new { id, @class = "ViewSheet", category = "OST_Sheets", name = number, parameters = new { SheetNumber = number, AdditionalRevisionIds = added } });

        /// <summary>
        /// Rows show the Description ("Issue n"), not the element name "Rn", which is why the row
        /// names asserted below read "Issue 1" to "Issue 4".
        /// </summary>
        private static JObject Revision(long id, int sequence) =>
            JObject.FromObject(new { id, @class = "Revision", name = "R" + sequence, parameters = new { SequenceNumber = sequence, Description = "Issue " + sequence, RevisionDate = "2024-0" + sequence + "-01" } });

        /// <summary>
        /// A cloud ties one revision to one view through nested id objects; the three clouds put
        /// revision 11 on sheet 1 and revision 14 on both sheets.
        /// </summary>
        private static JObject Cloud(long id, long revision, long sheet) =>
            JObject.FromObject(new { id, @class = "RevisionCloud", name = "Cloud", parameters = new { RevisionId = new { id = revision }, OwnerViewId = new { id = sheet } } });

        // Revision 11 is clouded on sheet 1 only, 12 is added by hand to both sheets, 13 is on neither, 14 is clouded on both.
        private static JObject Model() => TestHost.Model(Sheet(1, "A101", "12"), Sheet(2, "A102", "12"), Revision(11, 1), Revision(12, 2), Revision(13, 3),
            Revision(14, 4), Cloud(21, 11, 1), Cloud(22, 14, 1), Cloud(23, 14, 2));

        private static (Document document, List<ViewSheet> sheets) Open()
        {
            var document = ModelFile.Open(Model(), new Application()).Document;
            // The cast relies on ids 1 and 2 being the two sheets that Model builds.
            return (document, new[] { 1L, 2L }.Select(id => (ViewSheet)document.GetElement(new ElementId(id))).ToList());
        }

        [Fact]
        public void TheHostOpensTheDialogForTheSelectedSheets()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output))
            {
                var model = Model();
                // The selection names both sheets, so the host's message lists A101 then A102.
                model["selection"] = new JArray(1, 2);
                session.Open(model);
                // The dialog is a WPF window, which Mono can't load: the job ends there.
                Assert.Contains("PresentationFramework", session.Run("REVISIONS_ON_SHEET"));
                // Save still runs after the command failed; the output asserted below reports that
                // nothing changed.
                session.Save();
            }
            Assert.Contains("host: opens the revisions on sheet dialog for A101, A102", output.ToString());
            Assert.Contains("no changes", output.ToString());
        }

        [Fact]
        public void RowsShowWhetherEverySomeOrNoSheetShowsTheRevision()
        {
            var (document, sheets) = Open();
            var rows = new RevisionsOnSheetSettingsBinding(document, sheets).Revisions;
            Assert.Equal(new[] { "Issue 1", "Issue 2", "Issue 3", "Issue 4" }, rows.Select(r => r.RevisionName));
            // Revision 11 is clouded on one of the two sheets, so its state is null (mixed); 12
            // (hand-added on both) and 14 (clouded on both) are true; 13 is false.
            Assert.Equal(new bool?[] { null, true, false, true }, rows.Select(r => r.IsRevisionOnSheet));
            // Only revision 11 is mixed because of its clouds; revision 12 is hand-added on every
            // sheet, so no cloud forces its state.
            Assert.Equal(new[] { true, false, false, false }, rows.Select(r => r.CloudsForceIndeterminate));
            // Clouds on every sheet keep revision 14 on them: its row can't be changed.
            Assert.Equal(new[] { true, true, true, false }, rows.Select(r => r.CanManuallyAddRevision));
        }

        [Fact]
        public void SavingAddsCheckedRevisionsAndTakesUncheckedOnesOffTheSheets()
        {
            var (document, sheets) = Open();
            var settings = new RevisionsOnSheetSettingsBinding(document, sheets);
            // Null leaves revision 11 as it is on each sheet, false takes 12 off both sheets'
            // hand-added lists, and true adds 13 to both.
            settings.Revisions[0].IsRevisionOnSheet = null;
            settings.Revisions[1].IsRevisionOnSheet = false;
            settings.Revisions[2].IsRevisionOnSheet = true;
            settings.SaveChanges();
            // GetAllRevisionIds includes cloud revisions: A101 shows 11 and 14 from its clouds
            // plus the newly added 13, and no longer shows 12.
            Assert.Equal(new[] { 11L, 13L, 14L }, sheets[0].GetAllRevisionIds().Select(id => id.Value));
            Assert.Equal(new[] { 13L, 14L }, sheets[1].GetAllRevisionIds().Select(id => id.Value));

            // Checking revision 11 adds it by hand to the sheet without its cloud.
            settings = new RevisionsOnSheetSettingsBinding(document, sheets);
            settings.Revisions[0].IsRevisionOnSheet = true;
            settings.SaveChanges();
            // A102 now carries 11 beside 13; sorting keeps the check independent of the list's
            // order.
            Assert.Equal(new[] { 11L, 13L }, sheets[1].GetAdditionalRevisionIds().Select(id => id.Value).OrderBy(v => v));
        }

        [Fact]
        public void ARevisionDeletedWhileTheDialogIsOpenFailsTheSaveAndChangesNoSheet()
        {
            var (document, sheets) = Open();
            var settings = new RevisionsOnSheetSettingsBinding(document, sheets);
            settings.Revisions[1].IsRevisionOnSheet = false;
            settings.Revisions[2].IsRevisionOnSheet = true;
            using (var transaction = new Transaction(document, "Delete"))
            {
                transaction.Start();
                // Revision 13 is deleted after the rows were read, so the pending change that adds
                // 13 points at a missing element.
                document.Delete(new ElementId(13L));
                transaction.Commit();
            }
            // The dialog shows this error in a task dialog and stays open.
            Assert.Throws<Autodesk.Revit.Exceptions.ArgumentException>(() => settings.SaveChanges());
            // Both sheets still list only 12, so the removal of 12, asked for in the same save,
            // was not applied either.
            Assert.All(sheets, sheet => Assert.Equal(new[] { 12L }, sheet.GetAdditionalRevisionIds().Select(id => id.Value)));
        }

        [Fact]
        public void HelpIsRecordedInTheHostsAnalytics()
        {
            var journal = new StringWriter();
            // The analytics singleton writes through the application's journal, so the application
            // has to be set before any data is collected.
            RevisionsOnSheetUIAnalytics.Instance.setApplication(new Application { Journal = journal });
            RevisionsOnSheetUIAnalytics.Instance.collectADPData(new Dictionary<string, string> { ["Rvt.Attr.HelpAccessed"] = "Revisions on Sheet Help Accessed" });
            // The journal line holds a feature prefix, a semicolon, then the key=value pair that
            // was collected.
            Assert.Contains("Rvt.RevisionsOnSheet;Rvt.Attr.HelpAccessed=Revisions on Sheet Help Accessed", journal.ToString());
        }
    }
}
