/*
 * Helpers for exporting what the dockable P&ID page shows. One renders a WPF element into a bitmap
 * at the screen's device resolution and saves it as PNG, GIF or JPEG through a save dialog. The
 * other builds a default export file name from the current page or panel, checked in the same
 * order as the XML export command.
 */
using System;
using System.Drawing;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.IO;
using Autodesk.Revit.DB.Structure;
using System.Windows.Media;

using PnIDModeler.Views;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using PnIDModeler.ViewModels;

namespace RevitModelingHost
{
    public class ExportUtil
    {
        /// <summary>
        /// Does nothing when the element is null; the bitmap is rendered before the dialog opens,
        /// so rendering happens even if the user cancels.
        /// </summary>
        public static void ExportUIImage(FrameworkElement frameworkElement, string defaultImageFileName)
        {
            if (frameworkElement != null)
            {
                // ActualHeight and ActualWidth are in device-independent units; the casts truncate
                // fractions, so 200.7 becomes 200.
                int hegiht = (int)frameworkElement.ActualHeight;
                int width = (int)frameworkElement.ActualWidth;
                // FromVisual returns null when the element is not in a presentation source, e.g. a
                // hidden pane. The identity transform, 96 DPI, is then used.
                PresentationSource source = PresentationSource.FromVisual(frameworkElement);
                Matrix toDevice = source != null ? source.CompositionTarget.TransformToDevice : Matrix.Identity;

                // M11 and M22 are the display scale factors; at 150% scaling M11 is 1.5, giving
                // 144 DPI, and a 200-unit width yields Ceiling(300) = 300 pixels.
                double dpiX = toDevice.M11 * 96.0;
                double dpiY = toDevice.M22 * 96.0;

                // The pixel size comes from the truncated layout size scaled by the device transform.
                // A collapsed element with zero size makes the bitmap constructor throw.
                RenderTargetBitmap bitmap = new RenderTargetBitmap((int)Math.Ceiling(width * toDevice.M11), (int)Math.Ceiling(hegiht * toDevice.M22), dpiX, dpiY, PixelFormats.Pbgra32);
                // The element is drawn as it is laid out at this moment; content scrolled out of
                // view is not part of the image.
                bitmap.Render(frameworkElement);

                var saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog.Filter = "Image files (*.png;*.gif;*.jpg)|*.png;*.gif;*.jpg|All files (*.*)|*.*";
                saveFileDialog.FileName = defaultImageFileName;
                var result = saveFileDialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    string fileName = saveFileDialog.FileName;

                    // Lowercasing lets .PNG or .Jpg match; any other extension, including .jpeg or
                    // none, is encoded as PNG but keeps the chosen file name.
                    string extension = System.IO.Path.GetExtension(fileName).ToLower();
                    BitmapEncoder encoder;
                    switch (extension)
                    {
                        case ".gif":
                            encoder = new GifBitmapEncoder();
                            break;
                        case ".png":
                            encoder = new PngBitmapEncoder();
                            break;
                        case ".jpg":
                            encoder = new JpegBitmapEncoder();
                            break;
                        default:
                            encoder = new PngBitmapEncoder();
                            break;
                    }
                    // A single frame is added, so a GIF is a still image.
                    encoder.Frames.Add(BitmapFrame.Create(bitmap));

                    //write file
                    using (Stream stm = File.Create(fileName))
                    {
                        encoder.Save(stm);
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty string when there is no page or view model; otherwise it starts from
        /// the view model's ProjectName, which stays for the drawing-selection page or an unmatched
        /// panel. No extension is added, unlike the XML command.
        /// </summary>
        public static string GetDefaultExportFileName()
        {
            string fileName = "";
            ESWMainPage mainPage = PnIDInterop.DockableMainWindow.DockableMainPage;
            if (mainPage != null)
            {
                var vm = mainPage.DataContext as ESWViewModel;
                if (vm != null)
                {
                    fileName = vm.ProjectName;
                    var drawingSelectionViewModel = vm.CurrentPage as DrawingSelectionViewModel;
                    if (drawingSelectionViewModel == null)
                    {
                        // check current panel on right side
                        var viewerPanelViewModel = vm.CurrentPage as ViewerPanelViewModel;
                        if (viewerPanelViewModel != null)
                        {
                            var lineSelectionViewModel = viewerPanelViewModel.CurrentPanel as LineSelectionViewModel;
                            if (lineSelectionViewModel != null)
                            {
                                // Project Plant1 with drawing D-100 gives Plant1-D-100;
                                // SelectedDrawing must be set or this line throws.
                                fileName = lineSelectionViewModel.ProjectName + "-" + lineSelectionViewModel.SelectedDrawing.DrawingName;
                            }
                            else
                            {
                                var partsListViewModel = viewerPanelViewModel.CurrentPanel as PartsListViewModel;
                                if (partsListViewModel != null)
                                {
                                    // Needs both SelectedDrawing and SelectedLine; Plant1, D-100
                                    // and line L-01 give Plant1-D-100-L-01.
                                    fileName = partsListViewModel.ProjectName + "-" + partsListViewModel.SelectedDrawing.DrawingName + "-" + partsListViewModel.SelectedLine.LineTag;
                                }
                            }
                        }
                    }
                }
            }

            return fileName;
        }
    }
}
