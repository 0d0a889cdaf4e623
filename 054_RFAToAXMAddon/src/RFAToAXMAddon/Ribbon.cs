/*
 * Builds the add-in's ribbon at Revit startup: a "FormIt" panel with a "Convert Content" split
 * button holding one push button that launches RFAToAXMCommand, with availability decided by
 * RFAToAXMAvailabilityCheck. Icons come from embedded bitmaps converted to WPF images. Startup
 * also hands the application to the analytics singleton. Any exception during startup is shown in
 * a task dialog and reported to Revit as Failed.
 */
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using FormItConversionAnalytics;

namespace RFAToAXMAddon
{
    [Transaction(TransactionMode.ReadOnly), Regeneration(RegenerationOption.Manual), Journaling(JournalingMode.NoCommandData)]
    public class Ribbon : IExternalApplication
    {
        /// <summary>
        /// Revit loads the push button's command class from this assembly path.
        /// </summary>
        private static string AddInPath = typeof(Ribbon).Assembly.Location;
        private static string ButtonIconsFolder = Path.GetDirectoryName(AddInPath);

        public Result OnStartup(UIControlledApplication application)
        {
            try
            {
                FormItAddInAnalytics.Instance.setApplication(application);
                CreateFormItRibbonPanel(application);
                return Result.Succeeded;
            }
            catch (Exception e)
            {
                TaskDialog.Show("FormIt Ribbon", e.ToString());
                return Result.Failed;
            }
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        /// <summary>
        /// Saves the bitmap as BMP into memory and rewinds the stream, since Save leaves its
        /// position at the end and the image would otherwise read nothing.
        /// </summary>
        private BitmapImage GetImage(System.Drawing.Bitmap bitmap)
        {
            MemoryStream stream = new MemoryStream();
            bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            stream.Seek(0, SeekOrigin.Begin);
            image.StreamSource = stream;
            image.EndInit();
            return image;
        }

        private void CreateFormItRibbonPanel(UIControlledApplication application)
        {
            string panelName = "FormIt";
            RibbonPanel panel = application.CreateRibbonPanel(panelName);

            SplitButtonData splitButtonData = new SplitButtonData("Convert Content", "Convert Content");
            SplitButton splitButton = panel.AddItem(splitButtonData) as SplitButton;
            splitButton.LargeImage = GetImage(Properties.Resources.ConvertContent);
            splitButton.Image = GetImage(Properties.Resources.ConvertContent_S);

            // The command and availability classes are named by string, so renaming either class
            // breaks the button without a compile error.
            PushButtonData rfaButtonData = new PushButtonData("Convert Revit Families", "Convert Revit Families", AddInPath, "RFAToAXMAddon.RFAToAXMCommand");
            rfaButtonData.LargeImage = GetImage(Properties.Resources.RFAToFormIt);
            rfaButtonData.Image = GetImage(Properties.Resources.RFAToFormIt_S);
            rfaButtonData.AvailabilityClassName = "RFAToAXMAddon.RFAToAXMAvailabilityCheck";
            splitButton.AddPushButton(rfaButtonData);

            // Adds a slide-out area to the panel; no items are added after it here.
            panel.AddSlideOut();
        }
    }
}
