/*
 * Runs an interactive conversion of Revit family files. A settings dialog collects the family and
 * content library paths, then a generator converts the files on the calling thread while a
 * progress dialog runs modally on a second thread. The two threads share the progressForm and
 * progressFormShown fields: the form's Shown event sets the flag, and after generation the calling
 * thread polls it to close the form through Invoke. Errors are logged and sent to analytics rather
 * than rethrown, and a result form summarises the saved result log.
 */
using System;
using System.Linq;
using System.IO;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using System.Windows.Forms;
using System.Threading;
using log4net;
using log4net.Config;
using FormItConversionAnalytics;

namespace RFAToAXMAddon
{
    class Command_IMP
    {
        /// <summary>
        /// Path.Combine with one argument adds nothing, so log4net reads its settings from the
        /// assembly path with ".config" appended.
        /// </summary>
        static string configPath = Path.Combine(typeof(Command_IMP).Assembly.Location + ".config");
        private ILog logger;
        /// <summary>
        /// Created and shown on the progress thread but closed from the command thread, so the
        /// close goes through Invoke.
        /// </summary>
        ProgressForm progressForm;
        /// <summary>
        /// Invoke needs the form's window handle, so the form is closed only after this flag shows
        /// it has been displayed.
        /// </summary>
        private bool progressFormShown = false;
        //entrace of revit external command
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            XmlConfigurator.Configure(new FileInfo(configPath));
            logger = LogManager.GetLogger(typeof(Command_IMP));
            logger.Info("Execute");
            // Stays Succeeded on every path, including cancel and errors; failures reach the user
            // only through the result form.
            Result result = Result.Succeeded;
            bool success = true;
            ResultLog resultLog = null;
            try
            {
                ExportSettingForm exportSettingForm = new ExportSettingForm(commandData.Application.Application);

                DialogResult r = exportSettingForm.ShowDialog();
                // Any answer other than OK or Cancel logs a missing-file warning and shows the
                // same dialog again, so the loop ends only on OK or on Cancel's early return.
                while (r != DialogResult.OK)
                {
                    if (r == DialogResult.Cancel)
                    {
                        logger.Info("Click cancel button");
                        FormItAddInAnalytics.Instance.logEvent(FormItAddInAnalytics.EventCategoryTypes.Abort, FormItAddInAnalytics.EventActionTypes.click, "ImportCancelled");
                        return result;
                    }
                    else
                    {

                        FormItAddInAnalytics.Instance.logEvent(FormItAddInAnalytics.EventCategoryTypes.Warning, FormItAddInAnalytics.EventActionTypes.click, "RFAFileNotFound");

                    }
                    r = exportSettingForm.ShowDialog();

                } 

                string contentLibraryPath = exportSettingForm.getContentLibraryPath();
                string familyLibraryPath = exportSettingForm.getFamilyLibraryPath();

                // Created before generation so that, even if generation throws, the log is still
                // saved and shown below.
                resultLog = new ResultLog(familyLibraryPath, contentLibraryPath); 
                RFAToAXMGenerator generator = new RFAToAXMGenerator(familyLibraryPath, contentLibraryPath, true, resultLog);

                logger.Info("Revit Family Library Path: " + familyLibraryPath);
                logger.Info("Content Library Path: " + contentLibraryPath);

                progressFormShown = false;
                int total = exportSettingForm.totalFiles;

                // ShowDialog blocks, so the progress dialog gets its own thread and the generator
                // can run here.
                Thread thread = new Thread(delegate()
                {
                    showProgressDialog(generator, total);
                });

                thread.Start();

                try
                { 

                    string defaultTemplate = Path.Combine(Path.GetDirectoryName(typeof(Command_IMP).Assembly.Location), "RFAToAXMAddonTemplate", "default.rte");

                    // Finish events raised here reach the progress form through the handler
                    // attached in showProgressDialog.
                    generator.Generator(commandData.Application.Application, null, defaultTemplate);

                }
                catch (Exception e)
                {
                    logger.Error("Generate AXMF Error", e);
                    FormItAddInAnalytics.Instance.logException(e);
                    success = false;
                }
                finally
                {
                    // Checks every 500 ms until the form has been shown, then closes it, which
                    // ends its ShowDialog and lets the thread finish. If the thread ends without
                    // showing the form, IsAlive ends the loop instead.
                    while (thread.IsAlive)
                    {
                        if (progressFormShown)
                        {
                            progressForm.Invoke(new Action(() =>
                            {
                                progressForm.Close();
                            }));

                            progressForm = null;
                            progressFormShown = false;
                            break;
                        }
                        Thread.Sleep(500);
                    }
                    thread.Join();
                }

            }
            catch (Exception e)
            {
                logger.Error("Conversion Error", e);
                FormItAddInAnalytics.Instance.logException(e);
                success = false;
            }

            // Null only when something threw before the log was created; cancel has already
            // returned.
            if(resultLog != null)
            {
                resultLog.Save(); 

                // Success is reported only when no exception was caught and the log records no
                // failure.
                ConversionResultForm resultForm = new ConversionResultForm(resultLog.getPath(),success && ! resultLog.hasFailure());

                resultForm.ShowDialog();
            }
                       
            return result; 
        }

        void showProgressDialog(RFAToAXMGenerator generator, int totalFiles)
        {
            try
            {
                if (generator != null)
                {
                    progressForm = new ProgressForm(totalFiles);

                    if (generator != null)
                    {
                        // Cancel clicks are passed to the generator running on the command thread.
                        progressForm.cancelButtonEvent+=new ProgressForm.CancelButtonDelegate(generator.cancleClicked); 
                    }

                    generator.fileGenerateFinishEvent += new RFAToAXMGenerator.FileGenerateFinishDelegate(progressForm.OneFileGenerateFinish);
                    // Subscribed before ShowDialog so that the polling loop in Execute learns when
                    // the form can be closed.
                    progressForm.Shown += new EventHandler(progressFormHasShown);
                    progressForm.ShowDialog(); 
                }
            }
            catch (Exception e)
            {
                logger.Error("Progress dialog error", e);
                FormItAddInAnalytics.Instance.logException(e);
            }
        }

        void progressFormHasShown(Object sender, EventArgs e)
        {
            progressFormShown = true;
        }

	    void cancleClicked()
	    {
		    MessageBox.Show("cancel button clicked");
		    logger.Info("cancel button clicked");
	    }
    }
 }
