using Autodesk.Private.InfoCenter;
using Autodesk.Revit.UI;

namespace Autodesk.RaaS.RevitAddin
{
    /// <summary>
    /// The render button's progress on the ribbon (uploading, then rendering, then done) and the notification balloons. Each change is
    /// written to the host's journal, which is where the host keeps its UI's record.
    /// </summary>
    internal static class RevitRibbonUIUtils
    {
        private static UIControlledApplication s_application;

        public static bool ProgressVisible { get; private set; }
        public static bool Animating { get; private set; }
        public static bool Uploading { get; private set; }
        public static bool CompleteRenderingsShown { get; private set; }
        public static string LastBalloon { get; private set; }

        /// <summary>Keeps the application whose journal records the ribbon; a new session starts with the progress hidden.</summary>
        public static void registerEvensForRevitRibbonUI(UIControlledApplication application)
        {
            s_application = application;
            ProgressVisible = Animating = Uploading = CompleteRenderingsShown = false;
            LastBalloon = null;
        }

        public static void startRenderInProgressAnimation() => Set(() => Animating = true, "render animation started");

        public static void stopRenderInProgressAnimation() => Set(() => Animating = false, "render animation stopped");

        public static void updateProgress2Uploading(bool uploading) => Set(() => Uploading = uploading, uploading ? "uploading" : "rendering");

        public static void makeRenderProgressVisible() => Set(() => ProgressVisible = true, "progress shown");

        public static void makeRenderProgressInvisible() => Set(() => ProgressVisible = false, "progress hidden");

        public static void viewCompleteRenderings() => Set(() => CompleteRenderingsShown = true, "complete renderings shown");

        public static void showBalloon(string id, string title, string text, string action, BalloonFunctionClickedEventHandler handler)
        {
            Set(() => LastBalloon = id, $"balloon {id}: {title}: {text} [{action}]");
        }

        /// <summary>The balloon's link opens the gallery.</summary>
        public static void defaultBalloonFunctionsHandler(object sender, BalloonFunctionClickedEventArgs e)
        {
            RenderServiceEntry.Go2MyGallery();
        }

        private static void Set(System.Action change, string comment)
        {
            change();
            s_application?.ControlledApplication.WriteJournalComment("Raas: ribbon: " + comment, false);
        }
    }
}
