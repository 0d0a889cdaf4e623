/*
 * Collects every element and element type of a Revit document and packages them as an .rvz
 * archive. One of the configureDump variants must first set the output path, the IFC file name and
 * the IFC options. createDump then makes two passes over the same elements with one
 * FMEElementCreator: the first builds per-type schemas, and the second writes property rows into
 * CSV files shaped by those schemas. Between the passes, the model goes to an IFC file in the same
 * temporary folder, and that folder is then zipped to the output path. A progress form spans all
 * phases and lets the user cancel, and the temporary folder is removed on every outcome.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;

namespace FMERevitExporter
{
    class Dumper
    {
        /// <summary>
        /// Gathered once in the constructor and reused by both passes, so elements added to the
        /// document afterwards are not part of the export.
        /// </summary>
        ICollection<Element> everything_;
        private UIDocument uiDocument_;
        private Document document_;
        private FMEElementSet elementsSchema_;

        private string outputPath_;
        private string outputIFCFileName_;
        private string outputBaseFileName_;

        private ProgressForm progressBar_;

        private bool uiInteraction_;
        private IFCExportOptions exportOptions_;

        public Dumper(UIDocument uiDoc, Document doc)
        {
            uiDocument_ = uiDoc;
            document_ = doc;

            var types = new FilteredElementCollector(document_).WhereElementIsElementType();
            var instances = new FilteredElementCollector(document_).WhereElementIsNotElementType();
            // Union of the type collector and the instance collector, so the list holds both
            // element types and placed elements.
            var everything = types.UnionWith(instances);
            everything_ = everything.ToElements();
            exportOptions_ = new IFCExportOptions();

            elementsSchema_ = new FMEElementSet();

            progressBar_ = null;
            // Defaults to interactive. Only the path-based configureDump switches it off, which
            // suppresses the cancel message box.
            uiInteraction_ = true;

        }

        public bool configureDump()
        {
            bool opts = FMEExporterUI.ExporterUI.configureDump(document_, ref exportOptions_, ref outputPath_, ref outputIFCFileName_);
            // Keeps the base name in step with the IFC file name chosen during configuration.
            outputBaseFileName_ = System.IO.Path.GetFileNameWithoutExtension(outputIFCFileName_);
            return opts;
        }

        public bool configureDumpUI()
        {
            // The interactive configuration needs the UI document, which the unattended path
            // leaves null.
            if (uiDocument_ == null)
            {
                throw new Exception("A valid UI Document was not set.");
            }

            bool opts = FMEExporterUI.ExporterUI.configureDumpUI(uiDocument_, document_, ref exportOptions_, ref outputPath_, ref outputIFCFileName_);
            outputBaseFileName_ = System.IO.Path.GetFileNameWithoutExtension(outputIFCFileName_);
            return opts;
        }

        public bool configureDump(string outputRVZPath)
        {
            bool opts = false;
            if (outputRVZPath != null)
            {
                uiInteraction_ = false;
                outputPath_ = outputRVZPath;
                // For an output path of C:\out\Tower.rvz, the base name is Tower and the IFC file
                // written into the temp folder is Tower.ifc.
                outputBaseFileName_ = System.IO.Path.GetFileNameWithoutExtension(outputPath_);
                outputIFCFileName_ = this.outputBaseFileName_ + ".ifc";
                // An empty path, or a path with no file name, stops here before any IFC options
                // are read, and createDump is then not called.
                if((outputPath_.Length == 0) || (outputBaseFileName_.Length == 0))
                {
                    return false;
                }
                opts = FMEExporterUI.ExporterUI.configureDump(ref exportOptions_);
            }

            return opts;
        }

        private void writeIFC(string outputDir, string ifcFileName, IFCExportOptions exportOptions)
        {
            FMEExporterUI.ExporterUI.writeIFC(outputDir, ifcFileName, exportOptions, ref document_);
        }

        private void zipOutput(string sourceZipDir, string destZipPath)
        {
            // Deleting first is needed because ZipFile.CreateFromDirectory throws an IOException
            // when the destination file already exists.
            if (File.Exists(destZipPath))
            {
                File.Delete(destZipPath);
            }

            // Every file in the temp folder is zipped at the archive root: the IFC file, one CSV
            // per element type and the META-DATA file.
            ZipFile.CreateFromDirectory(sourceZipDir, destZipPath);

            LogFile.logMessage("Output exported to: " + destZipPath);
        }



        public void createDump()
        {
            string message = "Starting export... {0} %";
            // The total matches the increments made below: one per element in each of the two
            // passes, the element count again for the IFC write, and a tenth of it for zipping.
            // For example, 1000 elements give 3000 + 100 = 3100 steps.
            progressBar_ = new ProgressForm(message, (everything_.Count * 3) + (everything_.Count / 10));

            // A random name under the system temp path keeps separate exports apart. The folder is
            // deleted in the finally block.
            string tempDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Path.GetRandomFileName() + "_fme");
            
            try
            {
                Directory.CreateDirectory(tempDir);

                LogFile.logMessage("Starting schema processing: " + System.DateTime.Now.ToString("HH:mm:ss"));

                // First pass of schema processing
                message = "Processing schema... {0} %";
                progressBar_.setMessage(message);
                if (progressBar_.ProgressCanceled)
                {
                    throw new ProgressCanceledException();
                }

                // The same creator serves both passes, so the Schemas filled here are the ones the
                // writers consult later.
                FMEElementCreator creator = new FMEElementCreator(document_);
                
                foreach (Element e in everything_)
                {
                    try
                    {
                        object o = e;
                        // In schema mode the creator returns an element's sub-elements before the
                        // element itself, and returns nothing for an ID it has already seen.
                        foreach (FMEElement elem in creator.createFMEElements(ref o, FMEElementCreator.CreatorType.SchemaType))
                        {
                            FMEElement newElem = elem;
                            creator.Schemas.addSchemaFMEElement(ref newElem);

                        }
                        // Progress advances once per Revit element, however many FMEElements that
                        // element yielded, including none for duplicates.
                        progressBar_.increment(1);
                        if (progressBar_.ProgressCanceled)
                        {
                            throw new ProgressCanceledException();
                        }
                    }
                    catch (System.Exception ex)
                    {
                        LogFile.logMessage("Exception from processing schema.");
                        // The log line marks which pass failed. The exception itself continues to
                        // the outer handler and on to the caller.
                        throw ex;
                    }
                }

                LogFile.logMessage("Done schema processing: " + System.DateTime.Now.ToString("HH:mm:ss"));
                LogFile.logMessage("Starting geometry processing: " + System.DateTime.Now.ToString("HH:mm:ss"));

                // Export geometry
                message = "Exporting geometry. This process may take a while, please be patient... {0} %";
                progressBar_.setMessage(message);
                if (progressBar_.ProgressCanceled)
                {
                    throw new ProgressCanceledException();
                }

                // The IFC file is written into the temp folder so that it ends up inside the
                // archive next to the CSV files.
                writeIFC(tempDir, outputIFCFileName_, exportOptions_);
                // The IFC write reports no per-element progress, so its whole share is added at
                // once after it returns.
                progressBar_.increment(everything_.Count);
                if (progressBar_.ProgressCanceled)
                {
                    throw new ProgressCanceledException();
                }

                LogFile.logMessage("Done geometry processing: " + System.DateTime.Now.ToString("HH:mm:ss"));
                LogFile.logMessage("Starting properties processing: " + System.DateTime.Now.ToString("HH:mm:ss"));

                // Export properties
                message = "Exporting properties... {0} %";
                progressBar_.setMessage(message);
                if (progressBar_.ProgressCanceled)
                {
                    throw new ProgressCanceledException();
                }

                // The creator's seen-ID set still holds every ID from the schema pass. Without
                // clearing it, the data pass would return nothing.
                creator.ElementIDs.Clear();
                // The writers read schemas from the creator, so every type written in this pass
                // relies on the schema built above.
                ExportWriters writers = new ExportWriters(tempDir, creator.Schemas);

                try
                {
                    try
                    {
                        foreach (Element e in everything_)
                        {
                            object o = e;
                            foreach (FMEElement elem in creator.createFMEElements(ref o, FMEElementCreator.CreatorType.DataType))
                            {
                                FMEElement newElem = elem;
                                writers.writeElement(newElem);
                            }

                            progressBar_.increment(1);
                            if (progressBar_.ProgressCanceled)
                            {
                                throw new ProgressCanceledException();
                            }
                        }
                        // Written after all elements, as the only line of the metadata file.
                        writers.writeMetaData("REVIT_VERSION", Utils.revitVersion);
                    }
                    catch (System.Exception ex)
                    {
                        LogFile.logMessage("Exception from writing properties.");
                        throw ex;
                    }
                }
                finally
                {
                    // Closing in finally flushes and releases the files even on failure. It also
                    // happens before zipping, so the archive receives complete files.
                    writers.close();
                }

                LogFile.logMessage("Done properties processing: " + System.DateTime.Now.ToString("HH:mm:ss"));

                message = "Finishing up... {0} %";
                progressBar_.setMessage(message);
                if (progressBar_.ProgressCanceled)
                {
                    throw new ProgressCanceledException();
                }

                zipOutput(tempDir, outputPath_);
                progressBar_.increment(everything_.Count / 10);
                progressBar_.setMessage("Export completed");
            }
            catch (ProgressCanceledException)
            {
                // Cancellation ends the method normally rather than as an error, so exportRevit
                // still reports Succeeded. The message box appears only in interactive mode.
                if (uiInteraction_)
                {
                    MessageBox.Show("Export Canceled");
                }
                return;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs after success, cancellation or failure alike. The archive itself lives at
                // outputPath_, outside this folder.
                if (Directory.Exists(tempDir))
                {
                    Directory.Delete(tempDir, true);
                }
                progressBar_.Close();
            }
        }

    }
}
