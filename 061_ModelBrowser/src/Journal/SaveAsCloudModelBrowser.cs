/*
 * Carries save and cancel outcomes of the cloud save-as browser through one bubbling routed event.
 * The journal control records that event as "Action" with "Save" plus six destination values, or
 * with "Cancel" alone. On replay, Action turns those recorded arguments back into
 * SaveAsDialogHelper.OnOK or OnCancel calls. Those calls raise the event again on the browser.
 */
using System;
using System.Collections.Generic;
using AddInJournalClient;
using System.Windows;
using System.Windows.Controls;
using Autodesk.UI.Windows.WebOnDesktop.Controls;

namespace ModelBrowser.Journal
{
    public class BrowserSaveRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// The argument order here (account, region, project id, project name, folder, model name)
        /// is the order OnAction records and Action reads back.
        /// </summary>
        public BrowserSaveRoutedEventArgs(RoutedEvent routedEvent, string accountId, string region, string projectId,
            string projectName, string folderId, string modelName) : base(routedEvent)
        {
            AccountId = accountId;
            Region = region;
            ProjectId = projectId;
            ProjectName = projectName;
            FolderId = folderId;
            ModelName = modelName;
        }
        public string AccountId { get; set; }
        public string Region { get; set; }
        public string ProjectId { get; set; }
        public string ProjectName { get; set; }
        public string FolderId { get; set; }
        public string ModelName { get; set; }
    }

    public class BrowserCancelRoutedEventArgs : RoutedEventArgs
    {
        public BrowserCancelRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent) { }
    }

    public class SaveAsCloudModelBrowser : WebBrowserControl
    {
        public SaveAsCloudModelBrowser()
        {
            Name = "SaveAsCloudModelBrowser";
        }

        /// <summary>
        /// One event serves both outcomes; handlers tell save from cancel by the args type.
        /// Bubbling lets ancestor elements receive it as well.
        /// </summary>
        public static readonly RoutedEvent BrowserJournalEvent =
            EventManager.RegisterRoutedEvent("BrowserJournalEventHandler",
                RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SaveAsCloudModelBrowser));

        public event RoutedEventHandler BrowserJournalEventHandler
        {
            add { AddHandler(BrowserJournalEvent, value); }
            remove { RemoveHandler(BrowserJournalEvent, value); }
        }

        /// <summary>
        /// RaiseEvent routes by eventArgs.RoutedEvent, so the args must be built with
        /// BrowserJournalEvent to reach handlers added here.
        /// </summary>
        public void RaiseBrowserJournalEvent(RoutedEventArgs eventArgs)
        {
            RaiseEvent(eventArgs);
        }
    }


    /// <summary>
    /// Binds this journal control to SaveAsCloudModelBrowser instances.
    /// </summary>
    [JournalControlAttribute(typeof(SaveAsCloudModelBrowser))]
    public class WPFJournalSaveAsCloudModelBrowser : WPFJournalControl
    {
        public override void AddEventHandlers()
        {
            // The handler is given by name as a string, so it has to match the OnAction method
            // below.
            AddEventHandler(SaveAsCloudModelBrowser.BrowserJournalEvent, "OnAction");
        }

        void OnAction(object sender, RoutedEventArgs e)
        {
            try
            {
                // A save records seven values: "Save" then account, region, project id, project
                // name, folder and model name, matching the length-7 check in Action. Any
                // exception is written as a journal comment instead of propagating out of the UI
                // event.
                var modelPath = e as BrowserSaveRoutedEventArgs;
                if (modelPath != null)
                {
                    Record("Action", "Save", modelPath.AccountId, modelPath.Region, modelPath.ProjectId, 
                        modelPath.ProjectName, modelPath.FolderId, modelPath.ModelName);
                }

                // A cancel records "Cancel" with no further values.
                var cancelEvent = e as BrowserCancelRoutedEventArgs;
                if (cancelEvent != null)
                {
                    Record("Action", "Cancel");
                }
            }            
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }

        }

        /// <summary>
        /// Replays a recorded action. A null array does nothing, and exactly ["Cancel"] cancels the
        /// dialog. Seven values starting with "Save", such as
        /// ["Save","a1","US","p1","Proj","f1","M"], confirm it with region "US" and model name "M".
        /// Any other shape is ignored.
        /// </summary>
        public void Action(params string[] args)
        {
            if (args == null)
            {
                return;
            }

            if (args.Length == 1 && args[0] == "Cancel")
            {
                SaveAsDialogHelper.OnCancel(WPFControl);
                return;
            }

            if (args.Length == 7 && args[0] == "Save")
            {
                // The keys are the ones OnOK reads, and OnOK needs all six present.
                var modelPathJson = new Dictionary<string, string>()
                {
                    {SaveAsDialogHelper.accountIdKey, args[1]},
                    {SaveAsDialogHelper.regionNameKey, args[2]},
                    {SaveAsDialogHelper.projectIdKey, args[3]},
                    {SaveAsDialogHelper.projectNameKey, args[4]},
                    {SaveAsDialogHelper.folderIdKey, args[5]},
                    {SaveAsDialogHelper.modelNameKey, args[6]}
                };

                SaveAsDialogHelper.OnOK(WPFControl, modelPathJson);
            }
        }
    }
}
