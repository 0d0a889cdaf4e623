using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.CloudWorksharing.UI.DataOperations;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Xunit;

namespace Tests
{
    public class CloudWorksharingUITests
    {
        [Fact]
        public void TheStartLoadsThePartAndUnderMonoStopsAtItsOpenModelWindow()
        {
            var output = new StringWriter();
            using (TestHost.Start(output, "Autodesk.Revit.CloudWorksharing.UI"))
            {
            }
            // The open-model observer it makes first holds a WPF window: Mono has none (the load error's text depends on what failed to load before).
            Assert.Contains("add-in CloudWorksharingUI: Autodesk.Revit.CloudWorksharing.UI.CloudWorksharingUiApplication failed to start: ", output.ToString());
        }

        [Fact]
        public void TheReloadBarShowsTheMergeFromWhereTheReloadHadGot()
        {
            using (var session = TestHost.Start(new StringWriter()))
            {
                var document = session.Open(TestHost.Model()).Document;
                var application = document.Application;
                var reported = new List<double>();
                new RLOpenMergeProgressHandler(application, reported.Add);

                // A model that is not in the cloud is not followed.
                application.RaiseDocumentSynchronizingWithCentral(document);
                application.RaiseWorksharedOperationProgressChanged(new DocumentReloadLatestProgressChangedEventArgs("local", RevitAPIEventStatus.Succeeded, false));
                application.RaiseProgressChanged(new ProgressChangedEventArgs(ProgressStage.Started, "Reload", 0, 100, 0));
                application.RaiseProgressChanged(new ProgressChangedEventArgs(ProgressStage.PositionChanged, "Reload", 0, 100, 80));
                Assert.Empty(reported);
                application.RaiseDocumentSynchronizedWithCentral(document);

                document.CentralModelPath = new CloudPath("US", Guid.NewGuid(), "Project", Guid.NewGuid(), "Model");
                application.RaiseDocumentSynchronizingWithCentral(document);
                application.RaiseWorksharedOperationProgressChanged(new DocumentReloadLatestProgressChangedEventArgs("cloud", RevitAPIEventStatus.Succeeded, false));
                application.RaiseProgressChanged(new ProgressChangedEventArgs(ProgressStage.Started, "Reload", 0, 100, 0));
                // The reload's own step takes half of what is left: 40 of 100 is 20%, before the merge: hidden.
                application.RaiseProgressChanged(new ProgressChangedEventArgs(ProgressStage.PositionChanged, "Reload", 0, 100, 40));
                Assert.Empty(reported);
                application.RaiseWorksharedOperationProgressChanged(new DocumentReloadLatestProgressChangedEventArgs("cloud", RevitAPIEventStatus.Succeeded, true));
                // 80 of 100 is 40%: the merge bar shows (40 - 20) of the 80 left.
                application.RaiseProgressChanged(new ProgressChangedEventArgs(ProgressStage.PositionChanged, "Reload", 0, 100, 80));
                Assert.Equal(new[] { 0.25 }, reported);

                // Another step of the synchronization ends the reload: its step is closed at its end (50%, 30 of the 80 left),
                // and later progress no longer reaches the bar.
                application.RaiseWorksharedOperationProgressChanged(new DocumentSaveToCentralProgressChangedEventArgs("cloud", RevitAPIEventStatus.Succeeded));
                application.RaiseProgressChanged(new ProgressChangedEventArgs(ProgressStage.PositionChanged, "Reload", 0, 100, 100));
                Assert.Equal(new[] { 0.25, 0.375 }, reported);
                application.RaiseDocumentSynchronizedWithCentral(document);
            }
        }
    }
}
