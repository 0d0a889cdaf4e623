/*
 * Groups small static helpers used by the browser host. They choose the home page location from
 * Revit ini and debug settings, and turn Revit exceptions from opening a non-cloud model into task
 * dialogs. They also run Revit commands, either by postable id or by a fixed set of front-end
 * names, and bridge .NET tasks to JavaScript callbacks. The promise helpers resolve or reject a
 * callback once the work finishes, and JavaScript-side failures are reported as debug warnings
 * instead of escaping.
 */
using System;
using System.IO;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using UIFrameworkServices;

namespace ModelBrowser
{
    internal static class AddressHelper
    {
        /// <summary>
        /// Returns a prefix to which page file names are appended: the local development server
        /// when the debug flag is set, otherwise the add-in's resource folder. The folder's
        /// trailing backslash lets plain concatenation produce "&lt;assembly
        /// folder&gt;\resource\index.html".
        /// </summary>
        public static string GetBaseUrl()
        {
            const string URL_PREFIX = @"http://localhost:3000/";

            return IsLocalServerEnabled()
                ? URL_PREFIX
                : Path.Combine(Utility.GetAssemblyFolder(), @"resource\");
        }

        public static string GetHomePageUrl()
        {
            var prefix = GetBaseUrl();
            // Only the file name depends on the ini option; the prefix decides whether the page is
            // served over HTTP or loaded from disk.
            return IsUDAEnabled() ? prefix + @"udabrowser.html" : prefix + @"index.html";
        }

        private static bool IsUDAEnabled()
        {
            int IsUDAEnabled = Autodesk.Revit.ApplicationServices.Application.ReadRevitIniInteger("Misc", "UseUDAHomeAsDefault", 1);
            // Only a stored value of exactly 1 counts as enabled; 0 or any other integer selects
            // index.html.
            return (IsUDAEnabled == 1);
        }

        private static bool IsLocalServerEnabled()
        {
            return Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("EnableHomeLocalServer");
        }

        public static void ToggleUDAOption()
        {
            // Flips the ini value, so the next GetHomePageUrl call returns the other page.
            string newSetting = IsUDAEnabled() ? "0" : "1";  // Toggle setting
            Autodesk.Revit.ApplicationServices.Application.WriteRevitIniString("Misc", "UseUDAHomeAsDefault", newSetting);
        }
    }

    internal sealed class NonCloudModelExceptionsHandler
    {
        /// <summary>
        /// Picks one of three dialogs by exception subtype. Contention and unrecognized
        /// central-model failures show the same generic text, while a missing central model gets
        /// its own not-found title.
        /// </summary>
        private static void handleCentralModelExceptions(CentralModelException centralModelEx, string userVisiblePath)
        {
            if (centralModelEx is CentralModelContentionException)
            {
                TaskDialog centralContentionDialog = new TaskDialog(Properties.Resources.String_Revit_OperationCouldNotBeCompletedTitle);
                centralContentionDialog.TitleAutoPrefix = false;
                centralContentionDialog.MainInstruction = Properties.Resources.String_Revit_OperationCouldNotBeCompletedMainInstruction;
                centralContentionDialog.MainContent = Properties.Resources.String_Revit_OperationCouldNotBeCompletedContentText;
                centralContentionDialog.Show();
            }
            else if (centralModelEx is CentralModelMissingException)
            {
                TaskDialog centralMissingDialog = new TaskDialog(Properties.Resources.String_Revit_CentralModelNotFound_Title);
                centralMissingDialog.TitleAutoPrefix = false;
                centralMissingDialog.MainInstruction = Properties.Resources.String_Revit_FileCouldNotBeFound;
                centralMissingDialog.Show();
            }
            else
            {
                TaskDialog genericErrorDialog = new TaskDialog(Properties.Resources.String_Revit_OperationCouldNotBeCompletedTitle);
                genericErrorDialog.TitleAutoPrefix = false;
                genericErrorDialog.MainInstruction = Properties.Resources.String_Revit_OperationCouldNotBeCompletedMainInstruction;
                genericErrorDialog.MainContent = Properties.Resources.String_Revit_OperationCouldNotBeCompletedContentText;
                genericErrorDialog.Show();
            }
        }

        public static void handleExceptions(Exception ex, String userVisiblePath)
        {
            // Central-model exceptions are tested first and delegated. The remaining branches each
            // show one dialog, and any unrecognized exception falls back to a plain dialog
            // carrying its message.
            if (ex is CentralModelException)
                handleCentralModelExceptions(ex as CentralModelException, userVisiblePath);
            else if (ex is CorruptModelException)
            {
                TaskDialog td = new TaskDialog(Properties.Resources.String_Revit_CentralModelCorrupted_Title);
                td.MainInstruction = Properties.Resources.String_Revit_CentralModelCorrupted_MainInstruction;
                td.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
                td.TitleAutoPrefix = false;
                td.Show();
            }
            else if (ex is Autodesk.Revit.Exceptions.FileNotFoundException)
            {
                TaskDialog td = new TaskDialog(Properties.Resources.String_Revit_FileCouldNotBeFound);
                td.MainInstruction = Properties.Resources.String_Revit_CannotOpenSelectedFile;
                // The user-visible path goes into the expandable section on its own line, below
                // the invalid-path text.
                td.ExpandedContent = Properties.Resources.String_Revit_InvalidFilePath + "\n" + userVisiblePath;
                td.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
                td.TitleAutoPrefix = false;
                td.Show();

                // to solve the issue: open nonexisting file not refreshing recently used list
                EventDispatcher.Instance.DispatchEvent(new string[] { "RecentFileChanged" });
            }
            else
            {
                TaskDialog.Show("Revit", ex.Message);
            }
        }
    }

    public class PostCommandHelper
    {
        /// <summary>
        /// Executes given command id.
        /// </summary>
        public static void Execute(Autodesk.Revit.UI.PostableCommand cmd)
        {
            // If the id is null or the handler reports it cannot execute, the call returns
            // silently, without the error dialog ExecuteCommand would show.
            var commandId = RevitCommandId.LookupPostableCommandId(cmd);
            if (commandId != null && CommandHandlerService.canExecute(commandId.Name))
            {
                ExecuteCommand(commandId.Name);
            }
        }

        /// <summary>
        /// Maps the fixed set of names sent by the web page to internal Revit command ids. Any
        /// other name, including null, hits the default branch and returns without doing anything.
        /// </summary>
        public static void Execute(string cmd)
        {
            string internalCmd;
            switch (cmd)
            {
                case "OpenRevitFile":
                    internalCmd = "ID_REVIT_FILE_OPEN";
                    break;
                case "NewRevitFile":
                    internalCmd = "ID_FILE_NEW_CHOOSE_TEMPLATE";
                    break;
                case "OpenFamilyFile":
                    internalCmd = "ID_FAMILY_OPEN";
                    break;
                case "NewFamilyFile":
                    internalCmd = "ID_FAMILY_NEW";
                    break;
                case "ToggleModelBrowser":
                    internalCmd = "ID_REVIT_MODEL_BROWSER";
                    break;

                default: return;
            }

            ExecuteCommand(internalCmd);
        }

        /// <summary>
        /// Any exception from the handler is caught and replaced by a generic error dialog with a
        /// help link in its footer, so handler failures do not reach the caller.
        /// </summary>
        private static void ExecuteCommand(string internalCmd)
        {
            try
            {
                CommandHandlerService.invokeCommandHandler(internalCmd);
            }
            catch
            {
                TaskDialog resolvingErrorDialog = new TaskDialog("Revit");
                resolvingErrorDialog.MainInstruction = Properties.Resources.String_Revit_UnknownErrorOccurred;
                resolvingErrorDialog.TitleAutoPrefix = false;
                resolvingErrorDialog.CommonButtons = TaskDialogCommonButtons.Close;
                resolvingErrorDialog.FooterText = "<a href=\"#\">" +
                    Properties.Resources.String_Revit_HowCanTheProblemBeResolved + "</a>";
                resolvingErrorDialog.Id = "TaskDialog_Revit_Unknown_Error";
                resolvingErrorDialog.Show();
            }
        }
    }

    internal class PromiseHelper
    {
        /// <summary>
        /// Does nothing when the callback is null or can no longer execute. Only
        /// InvalidOperationException from ExecuteAsync is caught; other exceptions reach the
        /// caller.
        /// </summary>
        private static void InvokeJavaScriptCallback(IJavaScriptCallback callback, params object[] args)
        {
            if (callback != null && callback.CanExecute)
            {
                try
                {
                    callback.ExecuteAsync(args);
                }
                catch (System.InvalidOperationException ex)
                {
                    // Suppress the crash due to inconsistent state of CefSharp.
                    Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn("Error when executing js callback: " + ex.Message, "Sam Porter", "2024/05/31");
                }
            }
        }

        /// <summary>
        /// Resolves with the string the task produces, or rejects with the exception message.
        /// Because action() is invoked inside the try, both a synchronous throw and a faulted task
        /// reach reject. As an async void method it returns to its caller at the first await, and
        /// the caller cannot observe completion.
        /// </summary>
        public async static void Promisify(IJavaScriptCallback resolve, IJavaScriptCallback reject, Func<System.Threading.Tasks.Task<string>> action)
        {
            try
            {
                string resolveResult = await action();
                InvokeJavaScriptCallback(resolve, resolveResult);
            }
            catch (Exception ex)
            {
                InvokeJavaScriptCallback(reject, ex.Message);
            }
        }

        /// <summary>
        /// Serialized by field name, so each entry reaches JavaScript as {error, message, payload}.
        /// </summary>
        private class Result
        {
            public bool error;
            public string message;
            public string payload;
        }

        /// <summary>
        /// Reports every task, in input order, through one callback rather than failing on the
        /// first error. Example: a task that returned "a" and a task that threw produce
        /// [{"error":false,"message":null,"payload":"a"},{"error":true,"message":...,"payload":null}].
        /// An empty list produces "[]".
        /// </summary>
        public async static void Promisify(System.Collections.Generic.IList<System.Threading.Tasks.Task<string>> tasks, IJavaScriptCallback callback)
        {
            // Wait for all the tasks to be completed
            try 
            { 
                // Failures are ignored here because each task's own status is inspected below.
                // ConfigureAwait(false) means the loop and the callback may run on a thread-pool
                // thread.
                await System.Threading.Tasks.Task.WhenAll(tasks).ConfigureAwait(false); 
            }
            catch (Exception) 
            { 
            }

            // Collect the results nad serialize back to javascript
            var results = new System.Collections.Generic.List<Result>();
            foreach (var task in tasks)
            {
                var result = new Result();
                // Canceled tasks also land in the else branch; their Exception is null, so message
                // serializes as null.
                if (task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                {
                    result.payload = task.Result;
                }
                else
                {
                    result.error = true;
                    result.message = task.Exception?.Message;
                }
                results.Add(result);
            }

            var serializedResult = Newtonsoft.Json.JsonConvert.SerializeObject(results);
            InvokeJavaScriptCallback(callback, serializedResult);
        }
    }
}
