/*
 * Runs a command-line extraction of one RVT model. Main times the run and reports metrics. Run
 * parses the arguments, loads error messages, validates the input file, prepares the process
 * environment and loads index.json, then RunExtraction checks the file's version and type and
 * hands a job to the client communicator. LoadIndexJson sets the static outputRoot and
 * outputFolder fields that RunExtraction reads, so index.json must be loaded before extraction
 * starts. Copied per-process source folders and the private temp root are removed in
 * RunExtraction's finally block. Metrics go through TranslationWorkerLogger as an EXTRACTORMETRIC
 * prefix followed by a small JSON object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using log4net;
using System.Runtime.InteropServices;
using Autodesk.ExtractorUtility.Log;
using Autodesk.ExtractorUtility;
using ExtractorToolkitInterop;
using Autodesk.Revit.IO;
using Mono.Options;

namespace Autodesk.RevitExtractor
{
    public class Program
    {
        #region Private Field

        /// <summary>
        /// Holds the process folders made by CopySourceRvtFiles. Each folder is recorded before its
        /// copy starts, so RunExtraction's finally block also deletes a partly copied folder. The
        /// list is never cleared, so it covers every copy made during the run.
        /// </summary>
        private static List<string> s_copiedFolderList = new List<string>();

        #endregion

        #region Protected Field
        /// <summary>
        /// Holds the folder that contains index.json, set by LoadIndexJson. RunExtraction passes it
        /// to DocumentStructureTask and to the job message; Run always calls LoadIndexJson first,
        /// so it is set by then.
        /// </summary>
        private static string outputRoot = null;
        /// <summary>
        /// Holds the "output" subfolder of outputRoot. LoadIndexJson empties it on every run, and
        /// it becomes the job's Output.
        /// </summary>
        private static string outputFolder = null;
        /// <summary>
        /// Holds the assembly informational version read in Main. It stays empty when that
        /// attribute is absent, and the empty value is then still written as the log property and
        /// the rvt-BuildCommit metric.
        /// </summary>
        private static string commitHash = string.Empty;
        #endregion
         
        #region Private Class Field

        /// <summary>
        /// Kept in a static field so the garbage collector cannot reclaim the delegate while native
        /// code still holds a pointer to it after SetConsoleCtrlHandler.
        /// </summary>
        private static Win32.ConsoleCtrlDelegate _handler;
        /// <summary>
        /// Assigned in Main only after the log4net global properties are set. Every helper here
        /// logs through it, so none of them may run before that assignment.
        /// </summary>
        private static ILog log;

        #endregion

        #region Private Class Methods

        /// <summary>
        /// handler to catch the event when user click the close butten directly, the Client will be kill also.
        /// </summary>
        /// <param name="sig">Enum of the kind of operations on the console</param>
        /// <returns></returns>
        private static bool Handler(Win32.CtrlTypes sig)
        {
            // Every listed signal falls through to the same path, and unlisted signals do too, so
            // any console control event ends in KillClients.
            switch (sig)
            {
                case Win32.CtrlTypes.CTRL_C_EVENT:
                case Win32.CtrlTypes.CTRL_BREAK_EVENT:
                case Win32.CtrlTypes.CTRL_CLOSE_EVENT:
                case Win32.CtrlTypes.CTRL_LOGOFF_EVENT:
                case Win32.CtrlTypes.CTRL_SHUTDOWN_EVENT:
                    break;
            }

            // clean up client process. 
            KillClients();
            // Returning true marks the signal as handled, so the default handler does not end the
            // process for Ctrl+C or Ctrl+Break. For close, logoff and shutdown, Windows still ends
            // the process once the handler returns.
            return true;
        }
        #endregion
        #region Main

        /// <summary>
        /// Command line arguments
        /// </summary>
        class Arguments
        {
            /// <summary>
            /// Whether to debug client
            /// </summary>
            public bool DebugClient;

            /// <summary>
            /// Specify the RCE path for plugins to be loaded
            /// </summary>
            public string RCEPath;

            /// <summary>
            /// Specify the path for the user configuration file
            /// </summary>
            public string IndexjsonPath;

            /// <summary>
            /// Specify the path for the Revit file to be converted
            /// </summary>
            public string RVTFilePath;
        
            /// <summary>
            /// Specify the log path for the plugins
            /// </summary>
            public string LogPath;
            
            /// <summary>
            /// Specify the path for journal file latest folder used by RevitExtractor
            /// </summary>
            public string JournalPath;
        }

        /// <summary>
        /// Revit Extractor Main
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            // Makes console output UTF-8, so non-ASCII paths and messages are not replaced by the
            // console code page's fallback characters.
            Console.OutputEncoding = Encoding.UTF8;
            // Marks the start of the whole run, argument parsing included; the difference with
            // endTime is reported as rvt-ElapsedTime.
            var startTime = DateTime.UtcNow;

            // Passing false excludes inherited attributes. The array is empty when the assembly
            // has no informational version, and commitHash then keeps its empty default.
            object[] attributes = Assembly.GetAssembly(typeof(Program)).GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false);
            if (attributes.Any())
            {
                commitHash = attributes.Cast<AssemblyInformationalVersionAttribute>().First().InformationalVersion;
            }
            // Both properties are set before LogManager.GetLogger creates the logger. logPath
            // starts at the default, and Run replaces it with the argument value once the
            // arguments are parsed.
            log4net.GlobalContext.Properties["commitHash"] = commitHash;
            log4net.GlobalContext.Properties["logPath"] = ConvertionOptions.DEFAULT_LOG_PATH;
            log = LogManager.GetLogger(typeof(Program));
            // Run maps argument, error-message, validation and environment failures to ErrorCodes
            // values rather than exceptions, and that value becomes the exit code.
            var exitCode = Run(args);

            var endTime = DateTime.UtcNow;
            var elapsedTime = endTime - startTime;

            log.InfoFormat("Total Time: {0}", elapsedTime.ToString());
            // Doubled braces are literal braces in the interpolated string. Elapsed milliseconds
            // are truncated to a whole number, so 12.3456 s is written as the prefix followed by
            // {"rvt-ElapsedTime":"12345"}.
            string metricsKey = $"{MessageType.EXTRACTORMETRIC}{{\"rvt-ElapsedTime\":\"{(Int64)elapsedTime.TotalMilliseconds}\"}}";
            TranslationWorkerLogger.WriteLog(metricsKey);

            if (exitCode != ErrorCodes.OK)
            { 
                 log.InfoFormat("RevitExtractor exit with error code {0}({1}).", exitCode, (int)exitCode);
            }
            else
            {
                log.InfoFormat("RevitExtractor exit with code {0}({1}).", exitCode, (int)exitCode);
            }
            // The exit code is the numeric value of the ErrorCodes member, so OK and each failure
            // leave the process as whatever integer that enum assigns.
            return (int)exitCode;
        }

        private static Arguments ParseArguments(string[] args)
        {
            // These are the defaults for absent options. logPath falls back to DEFAULT_LOG_PATH
            // below, while rcePath and journalPath stay null. debugclient takes no value:
            // Mono.Options passes a non-null value when it is given and null for the -debugclient-
            // form.
            var debugClient = false;
            string rcePath = null;
            string logPath = null;
            string journalPath = null;
            // Each option accepts a lower- and an upper-camel spelling separated by '|'. A
            // trailing '=' means the option needs a value, given as -logPath=C:\logs or -logPath
            // C:\logs.
            var p = new OptionSet()
            {
                {
                    "rcePath=|RCEPath=", "RCE path",
                    path => rcePath = path
                },
                {
                    "logPath=|LogPath=", "log path folder",
                    path => logPath = path
                },
                {
                    "journalPath=|JournalPath=", "journal path folder",
                    path => journalPath = path
                },
                {
                    "debugclient", "debug client",
                    debug => debugClient = (debug != null)
                }
            };

            List<string> restArgs;
            try
            {
                // Parse consumes recognised options wherever they appear and returns the remaining
                // arguments in order, so the two paths may come before or after the options. A
                // value-taking option given without a value raises OptionException.
                restArgs = p.Parse(args.ToArray());    
            }
            catch (OptionException ex)
            {
                throw new InvalidArgumentException("Invalid Additional Arguments: " + ex.Message);
            }

            // Only the first two leftover arguments are used, so extra positional arguments are
            // ignored. Having fewer than two is the only usage error raised here.
            if (restArgs.Count < 2)
            {
                throw new InvalidArgumentException(
                    "Invalid Arguments - Usage: RevitExtractor.exe <index.json path / folder>  <input file path> [-RCEPath rcePath] [-LogPath logPath] [-journalPath journalPath] [-debugclient]");
            }

            // Positional order matters: the first leftover is the index.json path and the second
            // is the RVT file.
            return new Arguments
            {
                IndexjsonPath = restArgs[0],
                RVTFilePath = restArgs[1],
                RCEPath = rcePath,
                DebugClient = debugClient,
                LogPath = logPath ?? ConvertionOptions.DEFAULT_LOG_PATH,
                JournalPath = journalPath
            };
        }

        private static ErrorCodes ValidateInputArguments(Arguments arguments)
        {
            // Checks only that the file exists; its extension and version are examined later in
            // RunExtraction.
            var rvtFile = new FileInfo(arguments.RVTFilePath);
            if (!rvtFile.Exists)
            {
                log.Error(@"Seed RVT file cannot be found: " + rvtFile.FullName);
                return ErrorCodes.MissingSeedRVTFileError;
            }
            var rvtFilePath = rvtFile.FullName;
            // Stores the absolute path back into arguments, so Run, the job message and later
            // logging all see the full path even when a relative one was passed.
            arguments.RVTFilePath = rvtFilePath;
            log.InfoFormat("         Input File: {0}", rvtFilePath);
            // Logs the size in mebibytes as an unrounded double: 1,572,864 bytes logs as 1.5MB and
            // 5,242,880 bytes as 5MB.
            log.InfoFormat("          File Size: {0}", (((rvtFile.Length / Math.Pow(1024, 2)).ToString()) + "MB"));
            if (arguments.RCEPath != null)
            {
                log.InfoFormat(" Specified RCE path: {0}", arguments.RCEPath);
            }

            return ErrorCodes.OK;
        }

        private static ErrorCodes CleanUpRuntimeEnv()
        {
            // Any other process with this executable's name counts as a prior instance. This run
            // then returns ResourceNotAvailable without extracting, and Main exits with that code.
            var currentProcess = PriorProcess();
            // Checked before KillClients, so a second launch returns without killing the client
            // processes that the running instance still uses. The close handler below is likewise
            // installed only after this check passes.
            if (currentProcess != null)
            {
                // Show current instance, if hidden. If we wanted something more user friendly here we could do some IPC or reinvoke the command.
                Win32.ShowWindowAsync(currentProcess.MainWindowHandle, Win32.SW_SHOWNORMAL);
                log.InfoFormat(@"RevitExtractor instance is already running");
                return ErrorCodes.ResourceNotAvailable;
            }

            // kill client processes which may reuse memory filling memory map
            KillClients();

            // Set up exception handlers
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // Some biolerplate to react to close window event
            _handler += new Win32.ConsoleCtrlDelegate(Handler);
            Win32.SetConsoleCtrlHandler(_handler, true);

            return ErrorCodes.OK;
        }

        /// <summary>
        /// Returns the first failure code it meets, or the code from communicator.Run. Whatever
        /// happens, the finally block saves a bubble if none exists, deletes copied process folders
        /// and clears the temp root. Rejections are also added to documentStructure as fatal
        /// messages.
        /// </summary>
        private static ErrorCodes RunExtraction(string rvtFilePath, IndexJson indexJson, string RCEPath, string logPath, string journalPath, ErrorMessageManager emm)
        {
            var ret = ErrorCodes.OK;
            // Constructed before anything can fail, so the finally block can always use it.
            var documentStructure = new DocumentStructureTask(rvtFilePath, outputRoot, emm);
            // Points TMP and TEMP at Config.TempRoot. On failure it returns null and leaves the
            // system temp folder in place.
            string tempRoot = ResetTempRoot();
            // Path.GetTempPath reads TMP and TEMP, so after a successful reset this logs the new
            // root rather than the system default.
            log.InfoFormat("          Temp Root: {0}", Path.GetTempPath());

            try
            {
                // revit need spooler service, try to ensure it is started
                bool spoolerStatus = SystemService.StartSpoolerService();
                log.InfoFormat($"Spooler service started: {spoolerStatus}");

                var communicator = RCEClientCommunicator.Instance;

                RevitFileInfo rvtFileInfo = null;
                // AIM storage is checked against the AECDM version bounds; every other storage
                // type uses the general bounds.
                var revitEarliestVersion = indexJson.PropertyDbStorageType == PropertyDbStorageType.AIM ? Config.EarliestAECDMRevitFileVersion : Config.EarliestRevitFileVersion;
                var revitLatestVersion = indexJson.PropertyDbStorageType == PropertyDbStorageType.AIM ? Config.LatestAECDMRevitFileVersion : Config.LatestRevitFileVersion;
                try
                {
                    // A null result is turned into NotSupportedException so that it is reported
                    // the same way as an unreadable format.
                    rvtFileInfo = RvtVersionChecker.GetFileInfo(rvtFilePath);
                    if (rvtFileInfo == null)
                    {
                        throw new NotSupportedException();
                    }
                }
                catch (NotSupportedException)
                {
                    // rvtFileInfo stays null here, which skips every branch below and goes
                    // straight to the finally block.
                    documentStructure
                        .AddMessage(new GeometryNodeMessage(GeometryNodeMessageType.FatalError,
                            ErrorCodes.InvalidVersion));
                    ret = ErrorCodes.InvalidVersion;
                }
                catch (InvalidOperationException)
                {
                    // InvalidOperationException is treated as a file older than the earliest
                    // supported version, and the message carries that bound.
                    documentStructure.AddMessage(
                        new GeometryNodeMessage(GeometryNodeMessageType.FatalError,
                            ErrorCodes.UnsupportedVersionOlder, revitEarliestVersion.ToString()));
                    ret = ErrorCodes.UnsupportedVersionOlder;
                }
                var inputLanguage = Language.English_USA;
                if (rvtFileInfo != null)
                {
                    // A value of -1 means Format did not parse as an integer. The RVTVersion
                    // property is then not reported, and for .rvt files -1 falls below any
                    // non-negative earliest bound, so the file is rejected as too old.
                    var fileversion = GetRvtFileSavedVersion(rvtFileInfo);
                    if (fileversion > 0)
                    {
                        documentStructure.Receive(new StatusReportMsg()
                        {
                            Message = DocumentStructureMsg.DOCINFO,
                            FileProps = new Dictionary<string, string> { { "RVTVersion", fileversion.ToString() } }
                        });
                    }

                    // The type is decided by the extension of the LastSavedPath recorded in the
                    // file info, not by the input file's name. It is lower-cased, so ".RFA"
                    // matches too. Any extension not matched below submits no job and leaves ret
                    // unchanged.
                    var rvtFileExtension = FileSystem.GetFileExtension(rvtFileInfo.LastSavedPath).ToLower();
                    if (rvtFileExtension.Equals(".rte"))
                    {
                        // RTE file is not supported
                        documentStructure
                            .AddMessage(new GeometryNodeMessage(GeometryNodeMessageType.FatalError,
                                ErrorCodes.UnsupportedFileType_rte));
                        ret = ErrorCodes.UnsupportedFileType_rte;
                    }
                    else if (rvtFileExtension.Equals(".rft"))
                    {
                        // RFT file is not supported
                        documentStructure
                            .AddMessage(new GeometryNodeMessage(GeometryNodeMessageType.FatalError,
                                ErrorCodes.UnsupportedFileType_rft));
                        ret = ErrorCodes.UnsupportedFileType_rft;
                    }
                    else if (rvtFileExtension.Equals(".rfa"))
                    {
                        documentStructure
                            .AddMessage(new GeometryNodeMessage(GeometryNodeMessageType.FatalError,
                                ErrorCodes.UnsupportedFileType_rfa));
                        ret = ErrorCodes.UnsupportedFileType_rfa;
                    }
                    else if (rvtFileExtension.Equals(".rvt"))
                    {
                        // Emit the RVT file format
                        var rvtFormatMetrics =
                            $"{MessageType.EXTRACTORMETRIC}{{\"rvt-VersionNumber\":\"{fileversion}\"}}";
                        TranslationWorkerLogger.WriteLog(rvtFormatMetrics);

                        // Both bounds are inclusive, so a file saved at exactly the earliest or
                        // latest version proceeds to extraction.
                        if (fileversion < revitEarliestVersion)
                        {
                            log.ErrorFormat(
                                "RevitExtractor doesn't support the Revit file version {0} which is older than Revit {1}.",
                                rvtFileInfo.Format, revitEarliestVersion);
                            documentStructure
                                .AddMessage(new GeometryNodeMessage(GeometryNodeMessageType.FatalError,
                                    ErrorCodes.UnsupportedVersionOlder, revitEarliestVersion.ToString()));
                            ret = ErrorCodes.UnsupportedVersionOlder;
                        }
                        else if (fileversion > revitLatestVersion)
                        {
                            log.ErrorFormat(
                                "RevitExtractor doesn't support the Revit file version {0} which is later than Revit {1}.",
                                rvtFileInfo.Format, revitLatestVersion);
                            documentStructure
                                .AddMessage(new GeometryNodeMessage(GeometryNodeMessageType.FatalError,
                                    ErrorCodes.UnsupportedVersionLater));
                            ret = ErrorCodes.UnsupportedVersionLater;
                        }
                        else
                        {
                            // revit saved languge version
                            inputLanguage = rvtFileInfo.LanguageWhenSaved;
                            log.Info("Revit file saved language:" + rvtFileInfo.LanguageWhenSaved.ToString());
                            // Collects the input, the output locations and the parameters that
                            // RvtExportOptionsHelper.BuildFrom turns into export options.
                            var submitMsg = new SubmitJobMsg();
                            var outputFileName = string.Empty;
                            submitMsg.Inputs.Add(new InputFile { Path = rvtFilePath });
                            if (string.IsNullOrEmpty(outputFileName))
                            {
                                var inputFile = new FileInfo(rvtFilePath);
                                outputFileName = inputFile.Name.Substring(0, inputFile.Name.Length - 4);
                            }

                            submitMsg.Output = outputFolder;
                            submitMsg.OutputRoot = outputRoot;
                            submitMsg.IndexJsonFile = indexJson.FilePath;
                            submitMsg.RCEPath = RCEPath;
                            submitMsg.LogPath = logPath;

                            // Replaced only when the central path is non-empty and contains one of
                            // the known path markers.
                            var modelSubscriptionType = ExtractorConstants.OtherPath; // initiate with default path

                            // The property pattern is true only for a non-null, non-empty
                            // CentralPath. The comparison uses the upper-cased path, so a constant
                            // containing lower-case letters can never match. The first marker
                            // found, in the order A360Path, BIM360Path, ACCPath, wins.
                            if (rvtFileInfo.CentralPath is { Length: > 0 })
                            {
                                if (rvtFileInfo.CentralPath.ToUpper()
                                    .Contains(ExtractorConstants.A360Path))
                                {
                                    modelSubscriptionType = ExtractorConstants.A360Path;
                                }
                                else if (rvtFileInfo.CentralPath.ToUpper()
                                         .Contains(ExtractorConstants.BIM360Path))
                                {
                                    modelSubscriptionType = ExtractorConstants.BIM360Path;
                                }
                                else if (rvtFileInfo.CentralPath.ToUpper()
                                         .Contains(ExtractorConstants.ACCPath))
                                {
                                    modelSubscriptionType = ExtractorConstants.ACCPath;
                                }
                            }

                            // Reports the chosen type, so local and other non-cloud files are
                            // counted under OtherPath.
                            var filePathTypeMetrics =
                                $"{MessageType.EXTRACTORMETRIC}{{\"rvt-FilePathType\":\"{modelSubscriptionType}\"}}";
                            TranslationWorkerLogger.WriteLog(filePathTypeMetrics);

                            // A360 / BIM360 / ACC
                            if (modelSubscriptionType.Equals(ExtractorConstants.A360Path) ||
                                modelSubscriptionType.Equals(ExtractorConstants.BIM360Path) ||
                                modelSubscriptionType.Equals(ExtractorConstants.ACCPath))
                            {
                                // Only the three cloud subscription types reach this branch.
                                submitMsg.Parameters.Add("isCloudModel", true);

                                // For unzipped input whose XrefMap has more than one key, the
                                // linked RVTs are moved into the seed file's folder. Zipped input
                                // and single-entry maps are left where they are.
                                if (!(indexJson?.IsZipped ?? false))
                                {
                                    if (indexJson?.XrefMap?.Keys.Count > 1)
                                    {
                                        // Move other RVTs from INPUT folder up to PROCESSING folder
                                        MoveRvtsToFolder(indexJson.XrefMap.Keys,
                                            Path.GetDirectoryName(Path.GetFullPath(rvtFilePath)));
                                    }
                                }
                            }

                            // Run returns before extraction when index.json fails to load, so
                            // indexJson is non-null here. The 2D and 3D flags are passed through
                            // unchanged.
                            if (indexJson != null)
                            {
                                submitMsg.Parameters.Add("export2D", indexJson.Has2DViewing);
                                submitMsg.Parameters.Add("svf", indexJson.Has3DViewing);
                            }

                            submitMsg.Parameters.Add("svfGeometryPackSize", Config.SvfGeometryPackSize);
                            submitMsg.Parameters.Add("rvtlanguage", inputLanguage.ToString());
                            submitMsg.Parameters.Add("fileSavedVersion", fileversion);
                            submitMsg.Parameters.Add("exportInstanceofAttribute", Config.ExportInstanceofAttribute);
                            submitMsg.Parameters.Add("rasterImageType", Config.RasterQualityType2D);
                            // Built after every parameter has been added. The journal path, temp
                            // root, document GUID and process count below are set directly on the
                            // options instead.
                            var options = RvtExportOptionsHelper.BuildFrom(submitMsg);
                            // An empty or null journal argument keeps whatever BuildFrom set.
                            if (!string.IsNullOrEmpty(journalPath))
                            {
                                options.JournalPath = journalPath;
                            }

                            // Only a successfully reset temp root is passed on; when ResetTempRoot
                            // returned null, the options keep their built value.
                            if (!string.IsNullOrWhiteSpace(tempRoot))
                            {
                                options.TempRoot = tempRoot;
                            }

                            // A fresh GUID per run, so two extractions of the same file get
                            // different document identifiers.
                            options.DocGUID = Guid.NewGuid().ToString();

                            var processNum = 1;
                            // The total covers every .rvt file under the root translation folder,
                            // such as moved linked models, not just the input file. The megabyte
                            // value is only reported as a metric, while the byte total drives the
                            // process count.
                            var totalFilesSize = CalculateRvtModelSize(rvtFilePath, indexJson?.FilePath ?? string.Empty);
                            var modelSize = FileUtility.ByteConvertMB(totalFilesSize);
                            var modelSizeMetrics = $"{MessageType.EXTRACTORMETRIC}{{\"rvt-ComposedDesignSize\":\"{modelSize}\"}}";
                            TranslationWorkerLogger.WriteLog(modelSizeMetrics);
                            if (!indexJson.Has2DViewing ||
                                indexJson.PropertyDbStorageType == PropertyDbStorageType.AIM)
                            {
                                // Cloud models that have F2D flag false and all AECDM Models
                                processNum = 1; //support one thread for cloud model that doesn't have F2D
                            }
                            else
                            {
                                // The process count is either 1 or Config.MaxParallelism,
                                // depending on whether the byte total lies within the configured
                                // bounds.
                                processNum = CalculateProcessNumByFileSize(totalFilesSize);
                            }

                            options.ProcessNum = processNum;

                            // Each extra process gets its own copy of the translation folder. For
                            // example, processNum 3 creates copies for indices 1 and 2, and none
                            // is made for index 0.
                            if (processNum > 1)
                            {
                                CopySourceRvtFiles(
                                    FileSystem.GetRootTranslationFolder(rvtFilePath, indexJson?.FilePath ?? string.Empty),
                                    processNum);
                            }

                            // documentStructure is handed to the communicator wrapped in a
                            // LogConvertor. The return value of Run then replaces the OK that ret
                            // still holds.
                            communicator.OnNewJob(new LogConvertor(documentStructure), options);
                            ret = communicator.Run();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception in the block, including one from the communicator, becomes
                // InternalError. Fatal messages already added to documentStructure remain.
                log.Fatal("Failed to run Revit Extractor.", exception);
                ret = ErrorCodes.InternalError;
            }
            finally
            {
                // The bubble is saved only when no skeleton bubble file exists yet and storage is
                // not AIM. The flag passed says whether the run ended with OK.
                if (!File.Exists(documentStructure.SkeletonBubblePath))
                {
                    if (indexJson?.PropertyDbStorageType != PropertyDbStorageType.AIM)
                    {
                        documentStructure.SaveBubble(ret == ErrorCodes.OK);
                    }
                }
                // Removes the copies made by CopySourceRvtFiles whether extraction succeeded or
                // not.
                foreach (string folder in s_copiedFolderList)
                {
                    if (Directory.Exists(folder))
                    {
                        // Resets file attributes first, because Directory.Delete fails on
                        // read-only files.
                        SetAttributesNormal(new DirectoryInfo(folder));
                        try
                        {
                            // Only IOException is caught and logged here; the remaining folders
                            // are still attempted.
                            Directory.Delete(folder, recursive: true);
                        }
                        catch (IOException e)
                        {
                            log.Warn($"Cannot delete copied Revit file folder: {folder}.", e);
                        }
                    }
                }

                // tempRoot is null when ResetTempRoot could not set it up, so the system temp
                // folder is never cleared here; ClearTempRoot swallows most failures.
                if (tempRoot != null)
                {
                    // Try to clean up as much as possible but not insist because the process may still own some files in the temp folder
                    try
                    {
                        // Errors are logged as warnings and never change ret.
                        ClearTempRoot(new DirectoryInfo(tempRoot));
                    }
                    catch (Exception e)
                    {
                        log.Warn($"Cannot clear temp root folder {tempRoot} for {Config.ExecutorAssembly.GetName().Name}.", e);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Runs each step in a fixed order and stops at the first failure code: arguments, log
        /// path, error messages, debug flag, input validation, runtime environment, index.json,
        /// non-xref link download, then extraction.
        /// </summary>
        private static ErrorCodes Run(string[] args)
        {
            Arguments arguments;
            try
            {
                // A parse failure is written through TranslationWorkerLogger, and the run exits
                // with InvalidArgument before any other setup happens.
                arguments = ParseArguments(args);
            }
            catch (InvalidArgumentException exception)
            {
                TranslationWorkerLogger.WriteLog("Wrong arguments: " + exception.Message);
                return ErrorCodes.InvalidArgument;
            }
            
            // set up log path according to given argument first thing, so that all message can be written to the file
            log4net.GlobalContext.Properties["logPath"] = arguments.LogPath;
            // Loaded after the log path is set, so its failure is logged to the requested folder.
            // A load failure ends the run with ErrorMessageManagerLoadingError.
            ErrorMessageManager emm;
            try
            {
                emm = ErrorMessageManager.Load();

            }
            catch (Exception ex)
            {
                var msg = ExceptionMessageBuilder.CreateMessage("Failed to load ErrorMessageManager.", ex);
                log.Error(msg, ex);
                return ErrorCodes.ErrorMessageManagerLoadingError;
            }
            
            // bool value indicating whether client side keep alive after current conversion finished(debug mode)
            if (arguments.DebugClient)
            {
                // Only ever sets the flag to true; an absent flag or the -debugclient- form leaves
                // DebugConfig unchanged.
                DebugConfig.DebugClient = true;
            }

            ErrorCodes ret;
            ret = ValidateInputArguments(arguments);
            if (ret != ErrorCodes.OK)
            {
                return ret;
            }

            // Runs after validation, so a missing input file exits before any clients are killed
            // or handlers installed.
            ret = CleanUpRuntimeEnv();
            if (ret != ErrorCodes.OK)
            {
                return ret;
            }

            TranslationWorkerLogger.WriteLog(MessageType.EXTRACTORMETRIC + "{\"rvt-BuildCommit\":\"" + commitHash +"\"}");
            log.Info(@"Revit file path: " + arguments.RVTFilePath + ".");

            // Also sets outputRoot and outputFolder and empties the output folder. A null result,
            // such as from a missing file, ends the run with InvalidArgument.
            var indexJson = LoadIndexJson(arguments.IndexjsonPath);
            if (indexJson == null)
            {
                return ErrorCodes.InvalidArgument;
            }
            // The download result is only logged, so a failed link download does not stop
            // extraction.
            HandleNonXrefLinksDownload(arguments, indexJson);
            return RunExtraction(arguments.RVTFilePath, indexJson, arguments.RCEPath, arguments.LogPath, arguments.JournalPath, emm);
        }


        #endregion

        private static string MaskCredential(string credential)
        {
            return credential[..3] + new string((credential.Substring(3, credential.Length - 6).SelectMany(ch => "*").ToArray())) + credential[^3..];
        }

        /// <summary>
        /// Download non-xref links for the cloud model via DownloadNonXrefRvtLinksHelper.dll.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="indexRegion"></param>
        /// <param name="currentExtractorEnv"></param>
        /// <param name="modelLineageUrn"></param>
        /// <param name="forgeProjectId"></param>
        /// <param name="getCredentialKey"></param>
        /// <param name="getCredentialSecret"></param>
        /// <param name="getCredentialSecretFallback"></param>
        /// <returns></returns>
        private static ErrorCodes DownloadCloudModelNonXRefLinks(string filePath, string indexRegion, EnvironmentCode currentExtractorEnv, string modelLineageUrn, string forgeProjectId, Func<string> getCredentialKey, Func<string> getCredentialSecret, Func<string> getCredentialSecretFallback)
        {
            // The helper is optional. It is looked up in a subfolder beside the running assembly,
            // and when it is absent the method returns OK with nothing downloaded.
            string downloadNonXrefLinksHelperDllPath =
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) +
                "\\DownloadNonXrefRvtLinksHelper\\DownloadNonXrefRvtLinksHelper.dll";
            if (!File.Exists(downloadNonXrefLinksHelperDllPath))
            {
                return ErrorCodes.OK;
            }
            // First throws InvalidOperationException when the helper assembly has no type with
            // that name.
            Type typeofNonXRefLinks = Assembly.LoadFrom(downloadNonXrefLinksHelperDllPath).GetTypes().First(t => t.Name == "CloudModelNonXRefLinks");
            try
            {
                // Calls the helper method by name through reflection, passing the eight arguments
                // in this order.
                var result = typeofNonXRefLinks.InvokeMember("DownloadCloudModelNonXRefLinks", System.Reflection.BindingFlags.InvokeMethod, null, "", new object[] { filePath, indexRegion, currentExtractorEnv, modelLineageUrn, forgeProjectId, getCredentialKey, getCredentialSecret, getCredentialSecretFallback });
                // The boxed result must be a ValueTuple of int and long, or the cast throws. The
                // first item is read as an ErrorCodes value and the second as an end time.
                var (returnErrorCode, endTime) = ((int, long))result;
                // An end time of zero writes no metric.
                if (endTime != 0)
                {
                    TranslationWorkerLogger.WriteLog($"{MessageType.EXTRACTORMETRIC}{{\"rvt-NonXrefLinksDownloadTime\":\"{endTime}\"}}");
                }
                return (ErrorCodes)returnErrorCode;
            }
            catch (MissingMethodException)
            {
                log.Error("Method DownloadCloudModelNonXRefLinks not found");
                // Raised when no matching method is found; it is reported with its own error code
                // instead of propagating.
                return ErrorCodes.DownloadCloudModelNonXRefLinksError;
            }
        }

        /// <summary>
        /// Download non-xref links for cloud model.
        /// </summary>
        /// <param name="arguments"></param>
        /// <param name="indexJson"></param>
        private static void HandleNonXrefLinksDownload(Arguments arguments, IndexJson indexJson)
        {
            // Runs only when the WORKER.ENV environment variable is set and non-empty.
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("WORKER.ENV")))
            {
                // Credentials are passed as delegates, so the WorkerEnvironment values are read
                // only when the helper invokes them.
                ErrorCodes downloadResult = DownloadCloudModelNonXRefLinks(arguments.RVTFilePath, indexJson.Region,
                    WorkerEnvironment.CurrentEnvironmentCode, indexJson.LineageUrn, indexJson.ProjectId,
                    () => WorkerEnvironment.CredentialKey,
                    () => WorkerEnvironment.CredentialSecret,
                    () => WorkerEnvironment.CredentialSecretFallback);
                log.InfoFormat((downloadResult != ErrorCodes.OK)? "RevitExtractor->DownloadCloudModelNonXRefLinks exit with error code {0}({1})." : "RevitExtractor->DownloadCloudModelNonXRefLinks exit with code {0}({1}).", downloadResult, (int)downloadResult);
            }
            else
            {
                log.Info("Env is local stack->Skip download non-xref links for cloud model.");
            }

        }

        /// <summary>
        /// Method to remove Protected, Hidden, System and Read-only file attributes  
        /// </summary>
        /// <param name="dir">Directory Info</param>
        private static void SetAttributesNormal(DirectoryInfo dir)
        {
            // Recurses into subfolders before this folder's files, so the whole tree is processed.
            // The attributes of the folders themselves are left unchanged.
            foreach (var subDir in dir.GetDirectories())
            {
                SetAttributesNormal(subDir);
            }

            // A failure on a single file is ignored, so one locked file does not stop the rest.
            foreach (FileInfo file in dir.GetFiles())
            {
                try
                {
                    if (file != null && file.Exists)
                    {
                        file.Attributes = FileAttributes.Normal;
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Copies source RVT files to multiple process folders
        /// </summary>
        /// <param name="inputFolder">Source folder</param>
        /// <param name="processNmu">Total process number</param>
        private static void CopySourceRvtFiles(string inputFolder, int processNmu)
        {
            // The loop starts at 1, so processNmu 4 yields process folders 1, 2 and 3. When the
            // input folder is missing, every iteration does nothing.
            for (int i = 1; i< processNmu ; i++)
            {
                if (Directory.Exists(inputFolder))
                {
                    var processFolder = FileSystem.GetProcessRootFolder(inputFolder, i);
                    // A folder left by an earlier run is removed first, because DirectoryCopy does
                    // not overwrite and would throw on existing files.
                    if (Directory.Exists(processFolder))
                    {
                        SetAttributesNormal(new DirectoryInfo(processFolder));
                        Directory.Delete(processFolder, recursive: true);
                    }
                    // Recorded before the copy, so a copy that throws midway is still deleted in
                    // RunExtraction's finally block.
                    s_copiedFolderList.Add(processFolder);//Clean the copied folders in next method.
                    DirectoryCopy(inputFolder, processFolder, copySubDirs: true);
                }
            }
        }
        /// <summary>
        /// Copy folder recursively
        /// </summary>
        /// <param name="sourceDirName">Source</param>
        /// <param name="destDirName">Dest</param>
        /// <param name="copySubDirs">True if want copy sub folders</param>
        private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {

            var dir = new DirectoryInfo(sourceDirName);
            var subDirs = dir.GetDirectories();

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

            // If the dest folder doesn't exist use the source to create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            //Start copying files.
            var files = dir.GetFiles();
            foreach (var file in files)
            {
                var destFilePath = Path.Combine(destDirName, file.Name);
                // overwrite is false, so an existing file at the destination makes CopyTo throw
                // IOException.
                file.CopyTo(destFilePath, false);
            }

            // If copying subdirectories return copy the transferred subdirectories.
            if (copySubDirs)
            {                      
                // copySubDirs is passed down, so true copies the whole tree.
                foreach (var subdir in subDirs)
                {
                    var newDestinationDir = Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, newDestinationDir, copySubDirs);
                }
            }          
        }

        /// <summary>
        /// This function will move RVT files from one folder to another.
        /// </summary>
        /// <param name="pathToRvts">List of paths to the RVT files</param>
        /// <param name="pathToFolder">Path to the folder to move RVT files to</param>
        private static void MoveRvtsToFolder(IEnumerable<string> pathToRvts, string pathToFolder)
        {
            // Fewer than two paths is treated as nothing to move.
            if (pathToRvts == null || pathToRvts.Count() < 2 || string.IsNullOrEmpty(pathToFolder))
            {
                return;
            }
            if (!Directory.Exists(pathToFolder))
            {
                log.ErrorFormat("Cannot find seed RVT folder to move: {0}", pathToFolder);
                return;
            }

            foreach (var pathToRvt in pathToRvts)
            {
                // Full paths are compared, so relative and absolute forms of the same file match.
                // A file already in the target folder is skipped.
                var sourcePath = Path.GetFullPath(pathToRvt);
                var destPath = Path.GetFullPath(Path.Combine(pathToFolder, Path.GetFileName(pathToRvt)));
                if (sourcePath != destPath)
                {
                    // Never overwrites: an existing destination or a missing source is logged as
                    // an error and only that file is skipped, while the rest continue.
                    if (File.Exists(destPath))
                    {
                        log.ErrorFormat("File {0} already exists. Cannot move {1} to it.", destPath, sourcePath);
                    }
                    else if (!File.Exists(sourcePath))
                    {
                        log.ErrorFormat("Cannot find file {0} to move.", sourcePath);
                    }
                    else
                    {
                        File.Move(sourcePath, destPath);
                        log.InfoFormat("Moved {0} to {1}", sourcePath, destPath);
                    }
                }
            }
        }

        /// <summary>
        /// Implements the logic for unhandled exception 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Logs the exception with a stack-trace hash from GetStackTraceHashCode, then kills
            // the clients. This handler does not stop the runtime from ending the process.
            var ex = e.ExceptionObject as Exception;
            var msg = ExceptionMessageBuilder.CreateMessage("Unhandled Exception in Revit Extractor", ex, ex.GetStackTraceHashCode());
            log.Error(@"Unhandled Exception in Revit Extractor: " + msg, ex);
            // clean up client processes
            KillClients();
        }       

        /// <summary>
        /// determine whether current instance is already running
        /// </summary>
        /// <returns>the current process id</returns>
        private static Process PriorProcess()
        {
            // Matches by process name only, so any process running an executable with the same
            // name counts, whatever its path or user.
            var current = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcessesByName(current.ProcessName);
            foreach (Process process in processes)
                if (process.Id != current.Id)
                    return process;
            return null;
        }

        /// <summary>
        /// kill the client processes
        /// </summary>
        private static void KillClients()
        {
            // Matches by ExtractorConstants.ExtractorClientName, so it also ends clients left
            // behind by earlier runs.
            Process[] runningClients = Process.GetProcessesByName(ExtractorConstants.ExtractorClientName);
            foreach (Process client in runningClients)
            {
                client.Kill();
                // Waits up to 60 seconds per client, so several stuck clients can each delay this
                // call by up to a minute.
                client.WaitForExit(60000);
                log.DebugFormat(@"{0} is killed", client.ProcessName);
            }
            //check once again if there are still clients running.
            runningClients = Process.GetProcessesByName(ExtractorConstants.ExtractorClientName);
            // This second lookup only logs the number of survivors at debug level; they are not
            // killed again.
            if (runningClients.Length != 0)
                log.Debug(@"Clients not killed, " + @"count: " + runningClients.Length);
        }

        /// <summary>
        /// Delete temp root folder
        /// </summary>
        /// <param name="folder"></param>
        private static void ClearTempRoot(DirectoryInfo folder) {
            // A null or missing folder is a no-op.
            if(folder == null || !folder.Exists){
                return;
            }
            // Attributes are reset so read-only files do not block the recursive delete. Any
            // delete error is swallowed, which can leave partial contents in place.
            SetAttributesNormal(folder);
            try{
                folder.Delete(recursive: true);
            }
            catch(Exception){}
        }

        /// <summary>
        /// Clear temp root folder and reset it
        /// </summary>
        /// <returns>new temp root, if failed null (the default System temp root stays in use)</returns>
        private static string  ResetTempRoot() {
            // Config.TempRoot is emptied and recreated on every run, so nothing from an earlier
            // run is kept in it.
            DirectoryInfo tempRoot = new DirectoryInfo(Config.TempRoot);
            try{
                // clear temp root folder
                ClearTempRoot(tempRoot);
                
                // reset temp root folder
                tempRoot.Create();

                // reset TMP and TEMP environmental variables of Extractor process
                Environment.SetEnvironmentVariable("TMP", tempRoot.FullName, EnvironmentVariableTarget.Process);
                // Process-scope changes apply to this process and are inherited by any child
                // processes it starts afterwards. Path.GetTempPath also picks them up.
                Environment.SetEnvironmentVariable("TEMP", tempRoot.FullName, EnvironmentVariableTarget.Process);
                return tempRoot.FullName;
            }
            catch(Exception ex) {
                log.Warn($"Cannot reset temp root folder for {Config.ExecutorAssembly.GetName().Name} to {tempRoot.FullName}.", ex);
                // On failure null is returned, so the system temp path stays in use and is not
                // cleared, and TMP/TEMP may still be unchanged.
                return null;
            }
        }

        private static int GetRvtFileSavedVersion(RevitFileInfo rvtFileInfo)
        {

            //Convert file version to int
            int fileversion;
            // Format is expected to be a plain integer such as "2023", which gives 2023. A null
            // file info, a null Format or non-numeric text gives -1.
            if (!Int32.TryParse(rvtFileInfo?.Format, out fileversion))
                return -1;
            return fileversion;
        }

        /// <summary>
        /// Calculates how many processes to utilize according to the model size
        /// </summary>
        /// <param name="totalFileSize">The total size of the RVT files</param>
        /// <returns>Process number</returns>
        private static int CalculateProcessNumByFileSize(long totalFileSize)
        {
            // Both bounds are inclusive, so a total exactly equal to either bound still gets
            // Config.MaxParallelism. Anything outside them gets a single process.
            if (totalFileSize < Config.MultiProcessFloorFileSize ||
                totalFileSize > Config.MultiProcessCeilingTotalFilesSize)
            {
                return 1;
            }
            return Config.MaxParallelism;
        }

        /// <summary>
        /// Calculates the model size
        /// </summary>
        /// <param name="rvtFilePath">The RVT file path</param>
        /// <param name="indexJsonFilePath">The index.json path</param>
        /// <returns>Model size</returns>
        private static long CalculateRvtModelSize(string rvtFilePath, string indexJsonFilePath)
        {
            // Searches all subfolders, so RVT files anywhere under the translation root count
            // toward the total; with no such files the sum is 0.
            var rootTranslationfPath = FileSystem.GetRootTranslationFolder(rvtFilePath, indexJsonFilePath);
            var filesSize = new DirectoryInfo(rootTranslationfPath);
            return filesSize.GetFiles("*.rvt", SearchOption.AllDirectories).Sum(f => f.Length);
        }

        /// <summary>
        /// Load the index json.
        /// </summary>
        /// <param name="indexJsonPath">Json file path</param>
        /// <returns>IndexJson class</returns>
        private static IndexJson LoadIndexJson(string indexJsonPath)
        {
            var indexJsonFile = new FileInfo(indexJsonPath);
            // outputRoot is the folder of the given path even when the file does not exist. The
            // output folder is emptied before that existence check.
            outputRoot = indexJsonFile.DirectoryName;
            outputFolder = Path.Combine(outputRoot, @"output");

            FileSystem.CleanDir(outputFolder);
            log.InfoFormat("        Output Root: {0}", outputRoot);
            // A missing file returns null without calling LoadFrom.
            var indexJson = indexJsonFile.Exists ? IndexJson.LoadFrom(indexJsonFile.FullName) : null;

            if (indexJson != null)
            {
                log.InfoFormat(@"         index.json: {0}", indexJson.ToString());
                log.InfoFormat(@"    Export 2D Views: {0}", indexJson.Has2DViewing);
                log.InfoFormat(@"    Export 3D Views: {0}", indexJson.Has3DViewing);
            }
            else
            {
                log.Info(
                    "No index.json provided, Please refer \"https://git.example/revit/Extractor/blob/master/Template/SimpleInputFileTemplate/index.json\" and \"https://wiki.example/pages/viewpage.action?spaceKey=aeceng&title=Revit+Extractor+Application+Input+Arguments\"to write index.json file.");
            }

            return indexJson;
        }
    }
}
