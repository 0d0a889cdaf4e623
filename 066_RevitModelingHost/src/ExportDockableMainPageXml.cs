/*
 * Saves the list shown in the dockable P&ID main page as an XML file when run as a Revit external
 * command. What gets exported depends on the page's ESWViewModel: its current page and, for a
 * viewer page, its current right-side panel. That gives drawings (or drawings plus lines under a
 * search), the lines of one drawing, or the parts of one line. Each branch proposes a file name
 * from project, drawing and line names, shows a save dialog, and writes the matching exporter
 * collection with XmlSerializer. Cancelling, or a page or panel that matches no branch, writes
 * nothing, and the command still returns Succeeded.
 */
using System;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Controls;
using System.Windows;

using System.Windows.Forms;
using PnIDModeler.Views;
using PnIDModeler.ViewModels;
using System.Collections.ObjectModel;
using PnIDModeler;

namespace RevitModelingHost
{
    /// <summary>
    /// The command changes no Revit elements; it only reads view-model state and writes a file, so
    /// manual transaction mode needs no transaction here.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]
    [JournalingAttribute(JournalingMode.UsingCommandData)]
    public class ExportDockableMainPageXml : IExternalCommand
    {
        /// <summary>
        /// The commandData, message and elements arguments are not used; the result depends only on
        /// the state of the dockable page.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // If the page or its data context is absent or of another type, the nested checks fall
            // through and nothing is exported.
            ESWMainPage mainPage = PnIDInterop.DockableMainWindow.DockableMainPage;
            if (mainPage != null)
            {
                var vm = mainPage.DataContext as ESWViewModel;
                if (vm != null)
                {
                    // The drawing-selection page is checked first; the viewer page's right panel
                    // is examined only when that page is not current.
                    var drawingSelectionViewModel = vm.CurrentPage as DrawingSelectionViewModel;
                    if (drawingSelectionViewModel != null)
                    {
                        // For a project named Plant1 the dialog proposes Plant1.xml; the user may
                        // change it, and the chosen path then replaces this value.
                        string file = drawingSelectionViewModel.ProjectName + ".xml";
                        var saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                        saveFileDialog.Filter = "XML files(*.xml)|*.xml|All files(*.*)|*.*";
                        saveFileDialog.FileName = file;
                        var result = saveFileDialog.ShowDialog();
                        if (result == System.Windows.Forms.DialogResult.OK)
                        {
                            file = saveFileDialog.FileName;
                            // Both serializers are built before the branch, but the line
                            // serializer is used only when search text is present.
                            XmlSerializer XMSFormatter1 = new XmlSerializer(typeof(ObservableCollection<DrawingInfoViewModelExporter>));
                            XmlSerializer XMSFormatter2 = new XmlSerializer(typeof(ObservableCollection<LineInfoViewModelExporter>));
                            // FileMode.Create truncates an existing file at that path, and
                            // FileShare.ReadWrite lets other handles read or write it while it is
                            // open.
                            Stream fStream = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);

                            // With no search text the full drawings list becomes the document
                            // root; with search text the filtered drawing and line collections are
                            // written instead.
                            if (String.IsNullOrEmpty(SearchText.getSearchText()))
                            {
                                XMSFormatter1.Serialize(fStream, drawingSelectionViewModel.DrawingsListExporter);
                            }
                            else
                            {
                                // Both lists go under one root element through one writer, so the
                                // file stays a single XML document with one declaration.
                                using (var writer = System.Xml.XmlWriter.Create(fStream, new System.Xml.XmlWriterSettings { Indent = true }))
                                {
                                    writer.WriteStartElement("SearchResult");
                                    XMSFormatter1.Serialize(writer, drawingSelectionViewModel.DrawingCollectionExporter);
                                    // The line collection goes after the drawings, so a reader
                                    // sees drawings first inside SearchResult.
                                    XMSFormatter2.Serialize(writer, drawingSelectionViewModel.LineCollectionExporter);
                                    writer.WriteEndElement();
                                }
                            }

                            fStream.Close();
                        }
                    }
                    else
                    {
                        // check current panel on right side
                        var viewerPanelViewModel = vm.CurrentPage as ViewerPanelViewModel;
                        if (viewerPanelViewModel != null)
                        {
                            var lineSelectionViewModel = viewerPanelViewModel.CurrentPanel as LineSelectionViewModel;
                            if (lineSelectionViewModel != null)
                            {
                                // Expects SelectedDrawing to be set, since its DrawingName is read
                                // before the dialog opens; project Plant1 and drawing D-100 give
                                // Plant1-D-100.xml.
                                string file = lineSelectionViewModel.ProjectName + "-" + lineSelectionViewModel.SelectedDrawing.DrawingName + ".xml";
                                var saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                                saveFileDialog.Filter = "XML files(*.xml)|*.xml|All files(*.*)|*.*";
                                saveFileDialog.FileName = file;
                                var result = saveFileDialog.ShowDialog();
                                if (result == System.Windows.Forms.DialogResult.OK)
                                {
                                    file = saveFileDialog.FileName;
                                    XmlSerializer XMSFormatter1 = new XmlSerializer(typeof(ObservableCollection<LineInfoViewModelExporter>));
                                    Stream fStream = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                                    XMSFormatter1.Serialize(fStream, lineSelectionViewModel.LineCollectionExporter);
                                    fStream.Close();
                                }
                            }
                            else
                            {
                                var partsListViewModel = viewerPanelViewModel.CurrentPanel as PartsListViewModel;
                                if (partsListViewModel != null)
                                {
                                    // Reads both SelectedDrawing and SelectedLine, so both must be
                                    // set; Plant1, D-100 and line L-01 give Plant1-D-100-L-01.xml.
                                    string file = partsListViewModel.ProjectName + "-" + partsListViewModel.SelectedDrawing.DrawingName + "-" + partsListViewModel.SelectedLine.LineTag + ".xml";
                                    var saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                                    saveFileDialog.Filter = "XML files(*.xml)|*.xml|All files(*.*)|*.*";
                                    saveFileDialog.FileName = file;
                                    var result = saveFileDialog.ShowDialog();
                                    if (result == System.Windows.Forms.DialogResult.OK)
                                    {
                                        file = saveFileDialog.FileName;
                                        // The serializer type has to match the runtime type of
                                        // PartsListExporter, or Serialize throws
                                        // InvalidOperationException.
                                        XmlSerializer XMSFormatter1 = new XmlSerializer(typeof(ObservableCollection<PartInfoViewModelExporter>));
                                        Stream fStream = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                                        XMSFormatter1.Serialize(fStream, partsListViewModel.PartsListExporter);
                                        fStream.Close();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Succeeded is returned even on cancel or when no page matched, so Revit never reports
            // this command as failed.
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
