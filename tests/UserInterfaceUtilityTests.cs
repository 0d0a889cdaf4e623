/*
 * Checks the add-in utility library against the test host: external-event handlers that run
 * workers in the API context, the sign-in check, language and category mapping, JSON indentation,
 * shell process start, and MVVM notification and commands. The event tests share the singleton
 * ExternalEventsManager and drive it the same way. They register handlers and hand a worker to a
 * free one with Execute, and nothing runs until ExternalEvent.RaisePending lets the host call the
 * pending handlers. The sign-in test changes a shared web-services object and resets it in
 * finally, so other tests see it signed out.
 */
using System;
using System.IO;
using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json.Linq;
using UserInterfaceUtility.Framework.APIHandlers;
using UserInterfaceUtility.Framework.Auth;
using UserInterfaceUtility.Framework.Locale;
using UserInterfaceUtility.Framework.Processes;
using UserInterfaceUtility.Json;
using UserInterfaceUtility.MVVM;
using Xunit;

namespace Tests
{
    public class UserInterfaceUtilityTests
    {
        /// <summary>
        /// Renames the element with id 1 inside its own transaction, so a visible name change shows
        /// that the handler ran it with the document open for changes.
        /// </summary>
        private class RenameWorker : IExternalEventWorker
        {
            public void Execute(UIApplication app)
            {
                var document = app.ActiveUIDocument.Document;
                using (var transaction = new Transaction(document, "Rename"))
                {
                    transaction.Start();
                    document.GetElement(new ElementId(1L)).Name = "Renamed";
                    transaction.Commit();
                }
            }

            public string GetName() => "RenameWorker";
        }

        /// <summary>
        /// Throws from Execute, so a test can see whether the handler that ran it takes work again
        /// after the exception has reached the host.
        /// </summary>
        private class FailingWorker : IExternalEventWorker
        {
            public void Execute(UIApplication app) => throw new InvalidOperationException("The worker failed.");

            public string GetName() => "FailingWorker";
        }

        /// <summary>
        /// Minimal observable model whose setter goes through SetProperty; the notification test
        /// checks that PropertyChanged is raised only when the stored value differs.
        /// </summary>
        private class Bindable : ObservableObject
        {
            private string m_name;
            public string Name { get => m_name; set => SetProperty(ref m_name, value); }
        }

        [Fact]
        public void AWorkerRunsInTheApiContextWhenTheHostIsIdle()
        {
            using (var session = TestHost.Start(new StringWriter()))
            {
                // As an add-in's OnStartup does, in the API context.
                ExternalEventsManager.Instance.RegisterHandlers(false);
                // A single view element, id 1 and named Level 1, is all the rename worker needs.
                var view = JObject.FromObject(new { id = 1, @class = "View", category = "OST_Views", name = "Level 1" });
                var document = session.Open(TestHost.Model(view)).Document;
                // Execute returns true once a handler has accepted the worker, yet the name is
                // still unchanged on the next line: the work runs only when the host raises
                // pending events.
                Assert.True(ExternalEventsManager.Instance.Execute(new RenameWorker()));
                Assert.Equal("Level 1", document.GetElement(new ElementId(1L)).Name);
                // RaisePending returns the names of the handlers it ran, which include the handler
                // class, and only after it is the rename visible.
                Assert.Contains("CEFRevitUtils.ExternalEventHandler", ExternalEvent.RaisePending(session.UIApplication));
                Assert.Equal("Renamed", document.GetElement(new ElementId(1L)).Name);
            }
        }

        [Fact]
        public void BusyHandlersRefuseWorkUntilTheHostHasRunTheirs()
        {
            using (var session = TestHost.Start(new StringWriter()))
            {
                ExternalEventsManager.Instance.RegisterHandlers(true);
                session.Open(TestHost.Model(JObject.FromObject(new { id = 1, @class = "View", category = "OST_Views", name = "Level 1" })));
                // A null worker is refused outright.
                Assert.False(ExternalEventsManager.Instance.Execute(null));
                var accepted = 0;
                // Each accepted worker holds a handler until the host runs it, so the loop counts
                // how many can be queued at once; the assert inside stops it at 100, so a pool
                // that never fills fails instead of hanging.
                while (ExternalEventsManager.Instance.Execute(new RenameWorker()))
                {
                    accepted++;
                    Assert.True(accepted < 100);
                }
                Assert.True(accepted >= 1);
                // Raising runs every queued rename and frees the handlers, so the next Execute is
                // accepted; the last RaisePending runs that worker too.
                ExternalEvent.RaisePending(session.UIApplication);
                Assert.True(ExternalEventsManager.Instance.Execute(new RenameWorker()));
                ExternalEvent.RaisePending(session.UIApplication);
            }
        }

        [Fact]
        public void AHandlerWhoseWorkerFailedTakesWorkAgain()
        {
            using (var session = TestHost.Start(new StringWriter()))
            {
                ExternalEventsManager.Instance.RegisterHandlers(false);
                session.Open(TestHost.Model(JObject.FromObject(new { id = 1, @class = "View", category = "OST_Views", name = "Level 1" })));
                // Counts the workers the handlers accept before all are taken, the pool size that
                // is compared after the failure.
                var free = 0;
                while (ExternalEventsManager.Instance.Execute(new RenameWorker()))
                {
                    free++;
                }
                // Running the queue frees the whole pool before the failing worker is handed to a
                // handler.
                ExternalEvent.RaisePending(session.UIApplication);
                Assert.True(ExternalEventsManager.Instance.Execute(new FailingWorker()));
                // The worker's exception comes out of RaisePending to its caller.
                Assert.Throws<InvalidOperationException>(() => ExternalEvent.RaisePending(session.UIApplication));
                var freeAfter = 0;
                // If the failed handler stayed taken, this count would be one less than before,
                // for example 3 instead of 4.
                while (ExternalEventsManager.Instance.Execute(new RenameWorker()))
                {
                    freeAfter++;
                }
                ExternalEvent.RaisePending(session.UIApplication);
                Assert.Equal(free, freeAfter);
            }
        }

        [Fact]
        public void SignInIsAskedForOnlyWhenSignedOutOrExpired()
        {
            // The web-services object is shared, so its flags are set directly here and put back
            // in finally.
            var webServices = AdWebServicesBase.GetInstance();
            try
            {
                // Signed in and not expired: the check passes without asking for sign-in.
                webServices.LoggedIn = true;
                Assert.True(AuthWorkflows.HandleSSOForCloudWorkflow());
                // The sign-in dialog is cancelled here, so the check stays in force.
                webServices.LoginExpired = true;
                Assert.False(AuthWorkflows.HandleSSOForCloudWorkflow());
                // Signed out with no expiry also asks for sign-in, and so the check fails.
                webServices.LoggedIn = false;
                webServices.LoginExpired = false;
                Assert.False(AuthWorkflows.HandleSSOForCloudWorkflow());
            }
            finally
            {
                webServices.LoggedIn = false;
                webServices.LoginExpired = false;
            }
        }

        [Fact]
        public void TheHostLanguageMapsToCultureTagsAndThreeLetterCodes()
        {
            using (var session = TestHost.Start(new StringWriter()))
            {
                // The language of the test host's application converts to "en".
                Assert.Equal("en", LocaleHelper.convertLanguage(session.Application.Language.ToString()));
            }
            // The input is the enum member name: Chinese_Simplified gives zh-hans, and the plain
            // name Brazilian_Portuguese gives pt-br.
            Assert.Equal("zh-hans", LocaleHelper.convertLanguage(LanguageType.Chinese_Simplified.ToString()));
            Assert.Equal("pt-br", LocaleHelper.convertLanguage("Brazilian_Portuguese"));
            // Hungarian and Dutch have three-letter codes but no culture tag; names are case-sensitive.
            Assert.Equal("en", LocaleHelper.convertLanguage("Hungarian"));
            // Lower-case "german" and null both fall back to "en".
            Assert.Equal("en", LocaleHelper.convertLanguage("german"));
            Assert.Equal("en", LocaleHelper.convertLanguage(null));
            // The three-letter mapping knows languages that the culture-tag mapping lacks, and
            // Unknown falls back to ENU.
            Assert.Equal("HUN", LocaleHelper.convertLanguageTypeToXXX(LanguageType.Hungarian));
            Assert.Equal("ENU", LocaleHelper.convertLanguageTypeToXXX(LanguageType.Unknown));
        }

        [Fact]
        public void CategoriesAreListedByNumberWithTheirLabels()
        {
            // Keys are the category enum's integer values written as decimal strings; values are
            // the labels.
            var categories = LocaleHelper.GetCategories();
            Assert.Equal("Title Blocks", categories[((int)BuiltInCategory.OST_TitleBlocks).ToString()]);
            Assert.Equal("Sheets", categories["-2000100"]);
            // INVALID gets no entry.
            Assert.False(categories.ContainsKey(((int)BuiltInCategory.INVALID).ToString()));
        }

        [Fact]
        public void JsonIsIndentedWithoutTouchingStrings()
        {
            // With the default arguments each level indents two spaces, lines end in CRLF, a colon
            // is followed by one space, and each array element goes on its own line.
            Assert.Equal("{\r\n  \"a\": [\r\n    1,\r\n    2\r\n  ]\r\n}", SerializerUtils.FormatOutput("{\"a\":[1,2]}"));
            // The extra arguments give a tab as the indent character, one per level; the braces,
            // comma, colon and escaped quote inside the string value are left as they are.
            Assert.Equal("{\r\n\t\"k\": \"x\\\"{,}:\"\r\n}", SerializerUtils.FormatOutput("{\"k\":\"x\\\"{,}:\"}", '\t', 1));
            // A closing brace with nothing open throws ArgumentOutOfRangeException instead of
            // returning text.
            Assert.Throws<ArgumentOutOfRangeException>(() => SerializerUtils.FormatOutput("}"));
        }

        [Fact]
        public void AFileIsOpenedThroughTheShell()
        {
            // A unique temp path keeps runs apart; the script writes "opened" into the file named
            // by its first argument.
            var target = Path.Combine(Path.GetTempPath(), "uiutility-" + Guid.NewGuid().ToString("N"));
            var script = target + ".sh";
            File.WriteAllText(script, "#!/bin/sh\necho opened > \"$1\"\n");
            // The script must have its execute bit set before it can be started directly.
            System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
            // The path-and-arguments overload starts the script with the target as its argument;
            // waiting for exit makes sure the file is written before it is read.
            using (var process = ProcessUtils.ProcessStart(script, target))
            {
                process.WaitForExit();
            }
            Assert.Equal("opened", File.ReadAllText(target).Trim());
            // The other overload opens through the shell whatever the caller set.
            var startInfo = new System.Diagnostics.ProcessStartInfo(script, target + ".2") { UseShellExecute = false };
            // UseShellExecute is switched on in the caller's own start-info object, not in a copy.
            ProcessUtils.ProcessStart(startInfo).WaitForExit();
            Assert.True(startInfo.UseShellExecute);
            Assert.True(File.Exists(target + ".2"));
        }

        [Fact]
        public void BoundPropertiesNotifyOnlyWhenTheyChange()
        {
            var bindable = new Bindable();
            var changed = 0;
            // Every notification must be for Name; the counter records how many there are.
            bindable.PropertyChanged += (s, e) => { Assert.Equal("Name", e.PropertyName); changed++; };
            bindable.Name = "A";
            // Setting the same value again raises nothing, so "A", "A", "B" gives two
            // notifications.
            bindable.Name = "A";
            bindable.Name = "B";
            Assert.Equal(2, changed);
            object received = null;
            var command = new RelayCommand<object>(p => received = p);
            // No can-execute predicate was given, and CanExecute returns true even for null.
            Assert.True(command.CanExecute(null));
            // Execute hands its argument to the action unchanged.
            command.Execute(5);
            Assert.Equal(5, received);
        }
    }
}
