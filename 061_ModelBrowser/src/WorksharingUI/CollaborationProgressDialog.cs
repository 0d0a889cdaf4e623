using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Autodesk.Revit.CloudWorksharing.DocumentManagement;
using Autodesk.Revit.DB;
using Autodesk.UI.Windows;
using ModelBrowser.ExternalEvents;

namespace ModelBrowser.WorksharingUI
{
    /// <summary>
    /// The progress of a save to the cloud: once shown it raises the external event that starts worksharing (when
    /// asked) and uploads the model; the event handlers write their steps into its status lines and begin its states.
    /// </summary>
    public class CollaborationProgressDialog : ChildWindow
    {
        private static CollaborationProgressDialog s_instance;
        private static Document s_document;
        private static string s_modelName;
        private static IProject s_project;
        private static IntPtr s_ownerWindowHandle;

        /// <summary>
        /// The flag the event handlers read: worksharing is started on the model before its upload.
        /// </summary>
        public static bool IsSingleUserCloudModel { get; private set; }

        public static void SetEventParams(Document document, string modelName, IProject project, bool isSingleUserCloudModel)
        {
            s_document = document;
            s_modelName = modelName;
            s_project = project;
            IsSingleUserCloudModel = isSingleUserCloudModel;
            s_instance = null;
        }

        public static void SetOwnerWindowHandle(IntPtr ownerWindowHandle)
        {
            s_ownerWindowHandle = ownerWindowHandle;
        }

        public static CollaborationProgressDialog Instance => s_instance ?? (s_instance = new CollaborationProgressDialog());

        public ExternalEventMgr ExternalEventMgr { get; } = new ExternalEventMgr();

        public bool ErrorHappened { get; set; }

        public TextBlock Status1 { get; } = new TextBlock { Name = "Status1", Text = CollaborateUIRes.CollaborateEnablingWorksharing };
        public TextBlock Status2 { get; } = new TextBlock { Name = "Status2", Text = CollaborateUIRes.CollaborateUploadingModel };
        public TextBlock Details { get; } = new TextBlock { Name = "Details", TextWrapping = TextWrapping.Wrap };
        public TextBlock Fail2 { get; } = new TextBlock { Name = "Fail2", TextWrapping = TextWrapping.Wrap };
        public Run HelpHyperLinkRun { get; } = new Run();
        public StackPanel UploadingModelPanel { get; } = new StackPanel { Name = "UploadingModelPanel", Visibility = Visibility.Collapsed };

        private CollaborationProgressDialog()
        {
            Name = "CollaborationProgressDialog";
            Title = CollaborateUIRes.CollaborationProgressTitle;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            if (s_ownerWindowHandle != IntPtr.Zero)
            {
                SetParent(s_ownerWindowHandle);
            }

            var closeButton = new Button { Name = "CloseButton", Content = CollaborateUIRes.Close, MinWidth = 80, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
            closeButton.Click += (sender, args) => Close();
            UploadingModelPanel.Children.Add(Status2);
            UploadingModelPanel.Children.Add(Fail2);
            var panel = new StackPanel { Margin = new Thickness(16), MinWidth = 360 };
            panel.Children.Add(Status1);
            panel.Children.Add(UploadingModelPanel);
            panel.Children.Add(Details);
            panel.Children.Add(new TextBlock(new Hyperlink(HelpHyperLinkRun)));
            panel.Children.Add(closeButton);
            Content = panel;

            // The states the event handlers begin, by name.
            foreach (var state in new[] { "Fin_Workshare", "Failed_Workshare", "Spin_Cloud", "Spin_Local", "Present_Results", "Failed_Cloud", "Failed_Local_AfterSavingOnCloud" })
            {
                Resources[state] = new Storyboard();
            }

            Loaded += (sender, args) => ExternalEventMgr.Raise(ExternalEventTaskType.StartWorksharingAndCreateWorksets,
                new object[] { s_document, s_modelName, s_project, IsSingleUserCloudModel });
            Closed += (sender, args) =>
            {
                Utils.NativeMethods.EnableWindow(s_ownerWindowHandle, true);
                s_instance = null;
            };
        }

        /// <summary>
        /// Shows the status line of the step that runs (the first, worksharing, or the second, the upload) as the current one.
        /// </summary>
        public void UpdateStatusTextColor(bool firstStep)
        {
            Status1.Foreground = firstStep ? Brushes.Black : Brushes.Gray;
            Status2.Foreground = firstStep ? Brushes.Gray : Brushes.Black;
        }
    }
}
