/*
 * Launches ProcessNum extractor client sub-processes, each paired with its own named-pipe
 * IPCServer, and routes the JSON messages they send. Run wraps StartClients in a WindowsJob.
 * StartClients creates every pipe, builds each client's arguments and temp folder, starts each
 * process on a Task through StartClient, and waits for all of them. ProcessMessage tries a chain
 * of handlers that relay some messages to other clients' pipes and raise events for others. The
 * per-client state in m_error and m_clientsClosingRvt, plus the shared cancellation source, decide
 * which clients get killed and which exit codes AnalyzeResultsOfTasks turns into exceptions, which
 * are thrown together.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Autodesk.ExtractorUtility;
using Autodesk.ExtractorUtility.Progress;
using ExtractorToolkitInterop;
using log4net;

namespace Autodesk.RevitExtractor
{
    /// <summary>
    /// This class use to create client process and receive messages from it
    /// </summary>
    internal class IPCWorker
    {
        #region Private Fields
        private static readonly ILog Log = LogManager.GetLogger(typeof(IPCWorker));
        /// <summary>
        /// Sentinel compared by reference: a client whose m_error slot holds this exact instance
        /// was killed through cancellation, and HandleExitCode then reports no exception for it.
        /// </summary>
        private static readonly StatusReportMsg KilledStatusReportMsg = new StatusReportMsg();
        /// <summary>
        /// Holds the first ERROR or TIMEOUT status per client index, or the kill sentinel. Slots
        /// are filled only when empty, so later messages never overwrite them. StartClients
        /// allocates one slot per process, and the message handlers that index it rely on that
        /// allocation having happened.
        /// </summary>
        private StatusReportMsg[] m_error;
        private readonly ConvertionOptions m_options;
        /// <summary>
        /// Client indexes that reported CLOSING_RVT. Because it is a set, repeats from one client
        /// count once. When its size reaches ProcessNum, all clients are cancelled, and
        /// AnalyzeResultsOfTasks then treats these clients' exit codes as 0.
        /// </summary>
        private ISet<int> m_clientsClosingRvt;
        /// <summary>
        /// Shared by every client task: cancelling it runs the kill callback that StartClient
        /// registers for each process still running.
        /// </summary>
        private CancellationTokenSource m_cancellationTokenSource;

        #endregion // Private Fields

        #region Events
        /// <summary>
        /// Raised when converting of one RVT part is completed successfully.
        /// </summary>
        public event PartCompleteDelegate OnPartComplete;

        /// <summary>
        /// Raised when part status is changed (started / completed successfully / failed).
        /// </summary>
        public event PartStatusChanged OnPartStatusChanged;

        /// <summary>
        /// Get progress information from Extractor clients 
        /// via <see cref="ProgressReportMessage"/> messages.
        /// </summary>
        public event ReportProgressDelegate OnProgressReported;

        /// <summary>
        /// Raised when exception is reported from Extractor client.
        /// </summary>
        public event ReportProgressDelegate OnExceptionReported;
        #endregion

        /// <summary>
        /// Constructor of IPCWorker.
        /// </summary>
        /// <param name="options">options for the converting task.</param>
        public IPCWorker(ConvertionOptions options)
        {
            m_options = options;
            m_clientsClosingRvt = new HashSet<int>();
            m_cancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Start IPCWorker, create sub-process.
        /// </summary>
        public void Run()
        {
            // The job is disposed only after StartClients returns, and StartClients returns only
            // once every client task has completed.
            using (var windowsJob = new WindowsJob())
            {
                StartClients(windowsJob);
            }
        }

        #region Helpers

        /// <summary>
        /// Client 0's pipe receives viewable IDs, 2D export failure notices and timeout notices.
        /// The list is never empty here, because messages only arrive through a pipe that is in it.
        /// </summary>
        private static IPCServer GetMainClientPipe(IEnumerable<IPCServer> pipeToClients)
        {
            return pipeToClients.First();
        }

        /// <summary>
        /// Every pipe except client 0's; object ID messages are fanned out to these.
        /// </summary>
        private static IEnumerable<IPCServer> GetAdditionalClientPipes(IEnumerable<IPCServer> pipeToClients)
        {
            return pipeToClients.Skip(1);
        }

        #endregion

        /// <summary>
        /// Invoked by each pipe's OnMessageReceived event with the sending client's index. The
        /// short-circuiting || stops at the first handler that returns true, so order matters: a
        /// StatusReportMsg is consumed before the progress and exception checks ever reparse the
        /// raw text. Only a message that no handler accepts is logged as unhandled.
        /// </summary>
        private void ProcessMessage(int clientType, string msgJson, List<IPCServer> pipeToClients)
        {
            if (string.IsNullOrWhiteSpace(msgJson))
            {
                Log.Warn("Received empty message, skip processing.");
                return;
            }
            
            // Parsed once for the type-checked handlers; the progress and exception handlers parse
            // msgJson themselves into their own shapes.
            var message = MessageFactory.FromJson(msgJson);
            if (ProcessStatusMessage(clientType, message, GetMainClientPipe(pipeToClients))
                || ProcessViewableIdMessage(clientType, message, GetMainClientPipe(pipeToClients))
                || ProcessProgressReportMessage(msgJson)
                || ProcessObjectIdsMessage(clientType, message, GetAdditionalClientPipes(pipeToClients))
                || ProcessExceptionReportMessage(msgJson)
                || ProcessExport2DFailedNotification(clientType, message, GetMainClientPipe(pipeToClients))
                || ProcessAECDMReportStatusMessage(message))
            {
                return;
            }

            Log.Warn($"Unhandled message from client {clientType}. JSON: ${msgJson}");
        }

        private bool ProcessExceptionReportMessage(string msgJson)
        {
            // Accepts any JSON that yields a non-null ExceptionMsg, whatever type MessageFactory
            // assigned to it.
            var message = JsonSerializer.Parse<ExceptionReportMessage>(msgJson);
            if (message?.ExceptionMsg == null)
            {
                return false;
            }
            OnExceptionReported?.Invoke(message.ExceptionMsg);
            return true;
        }

        private bool ProcessProgressReportMessage(string msgJson)
        {
            var message = JsonSerializer.Parse<ProgressReportMessage>(msgJson);
            // Both fields must be present. The event receives them joined with no separator, so
            // Title "Loading " and Message "50%" give "Loading 50%".
            if (message?.Message == null || message.Title == null)
            {
                return false;
            }
            OnProgressReported?.Invoke(message.Title + message.Message);
            return true;
        }

        /// <summary>
        /// Object ID lists are sent synchronously to every client except client 0, which includes
        /// the sender itself when the sender is not client 0.
        /// </summary>
        private bool ProcessObjectIdsMessage(int clientType, Message message, IEnumerable<IPCServer> additionalClientPipes)
        {
            if (!(message is DBTaskObjectIDsMsg))
            {
                return false;
            }

            SendMessageToClients(clientType, message, nameof(ProcessObjectIdsMessage), additionalClientPipes,
                                 false);

            return true;
        }

        /// <summary>
        /// Viewable IDs from any client are relayed synchronously to client 0 only.
        /// </summary>
        public bool ProcessViewableIdMessage(int clientType, Message message, IPCServer mainClientPipe)
        {
            if (!(message is ViewableIdMsg))
            {
                return false;
            }

            SendMessageToClients(clientType, message, nameof(ProcessViewableIdMessage), new[] { mainClientPipe },
                                 false);

            return true;
        }

        /// <summary>
        /// 2D export failure notices from any client are relayed synchronously to client 0 only.
        /// </summary>
        public bool ProcessExport2DFailedNotification(int clientType, Message message, IPCServer mainClientPipe)
        {
            if (!(message is Export2DFailedNotification))
            {
                return false;
            }

            SendMessageToClients(clientType, message, nameof(ProcessExport2DFailedNotification), new[] { mainClientPipe }, false);

            return true;
        }

        /// <summary>
        /// Counts distinct clients that announced closing the model. Once all ProcessNum clients
        /// have done so, cancelling kills any process still running instead of waiting for it to
        /// exit on its own.
        /// </summary>
        private void ProcessClosingModelMessage(int clientType)
        {
            m_clientsClosingRvt.Add(clientType);
            Log.Info($"Client({clientType}) is going to close model. Already collect {m_clientsClosingRvt.Count} \"CLOSING_RVT\" messages.");

            if (m_clientsClosingRvt.Count == m_options.ProcessNum)
            {
                Log.Info("Try to close all clients.");
                try
                {
                    // Cancel runs the registered kill callbacks synchronously, so each client kill
                    // happens on this message-handling thread.
                    m_cancellationTokenSource.Cancel();
                }
                catch (InvalidOperationException e)
                {
                    Log.Warn("Fail to get CancellationTokenSource.", e);
                }
                catch (Exception e) //just for safety, the possible exceptions can be handled separately.
                {
                    Log.Warn("Fail to cancel extractor.", e);
                }
            }
        }
        /// <summary>
        /// Returns true for every StatusReportMsg, so no status code falls through to later
        /// handlers. PART_COMPLETE raises only OnPartComplete, TIMEOUT goes to OnTimeOut instead of
        /// OnPartStatusChanged, and CLOSING_RVT raises no event at all.
        /// </summary>
        private bool ProcessStatusMessage(int clientType, Message message, IPCServer mainClientPipe)
        {
            var messageStatus = message as StatusReportMsg;
            if (messageStatus == null)
            {
                return false;
            }

            switch (messageStatus.Code)
            {
                case ConvertorStatus.PART_COMPLETE:
                    OnPartComplete?.Invoke(messageStatus.FilePath, 
                                               messageStatus.FileProps);
                    break;
                case ConvertorStatus.ERROR:
                    // Keeps the earliest error for this client, so a later message cannot replace
                    // the one HandleExitCode uses to explain the exit code.
                    m_error[clientType] = m_error[clientType] ?? messageStatus;
                    OnPartStatusChanged?.Invoke(messageStatus);
                    break;
                case ConvertorStatus.TIMEOUT:
                    // A timeout is recorded as this client's error in the same way, before any
                    // notification is sent.
                    m_error[clientType] = m_error[clientType] ?? messageStatus;
                    OnTimeOut(clientType, message, mainClientPipe);
                    break;
                case ConvertorStatus.CLOSING_RVT:
                    ProcessClosingModelMessage(clientType);
                    break;
                default:
                    OnPartStatusChanged?.Invoke(messageStatus);
                    break;
            }
            return true;
        }

        private bool ProcessAECDMReportStatusMessage(Message message)
        {
            var messageStatus = message as AECDMStatusReportMsg;
            if (messageStatus==null)
            {
                return false;
            }

            // Trace and Debug are written at Info level, and any unknown level also falls back to
            // Info.
            switch (messageStatus.LogLevel)
            {
                case AECDMLogLevel.Trace:
                case AECDMLogLevel.Debug:
                case AECDMLogLevel.Info:
                    Log.Info(messageStatus.Message);
                    break;
                case AECDMLogLevel.Warn:
                    Log.Warn(messageStatus.Message);
                    break;
                case AECDMLogLevel.Error:
                case AECDMLogLevel.Fatal:
                    Log.Error(messageStatus.Message); 
                    break;
                default:
                    Log.Info(messageStatus.Message);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Take actions if a message from Revit Extractor is timeout.
        /// </summary>
        /// <param name="clientType">The index of a Revit Extractor client.</param>
        /// <param name="message">The message that would take an action when it is timeout.</param>
        /// <param name="mainClientPipe">the Windows named pipe.</param>
        public void OnTimeOut(int clientType, Message message, IPCServer mainClientPipe)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            var statusReportMsg = message as StatusReportMsg;
            if (statusReportMsg == null)
            {
                return;
            }
            // Only an ERRORINFO status whose FileProps "value" entry parses into a geometry node
            // message with at least two parameters, the first being View2DExport, triggers a
            // notification. Every other message is ignored, and a null message throws.
            if (statusReportMsg.Message == DocumentStructureMsg.ERRORINFO)
            {
                if (statusReportMsg.FileProps.TryGetValue("value", out var gnm))
                {
                    var geoNodeMessage = GeometryNodeMessage.JSONParse(gnm);
                    if (geoNodeMessage != null
                        && geoNodeMessage.Parameters.Count >= 2
                        && geoNodeMessage.Parameters[0] == TimeBomb.View2DExport)
                    {
                        var timeoutMsg = new Export2DTimeoutNotification();
                        // Unlike the relays in ProcessMessage, this notice to client 0 is sent
                        // asynchronously.
                        SendMessageToClients(clientType, timeoutMsg, nameof(OnTimeOut), new[] {mainClientPipe}, true);
                    }
                }
            }
        }
        /// <summary>
        /// Send message to extractor clients.
        /// </summary>
        private static void SendMessageToClients(int clientType, Message message, string sender, IEnumerable<IPCServer> clientPipes, bool asAsync = true)
        {
            // Serialized once, and the same JSON goes to each pipe in sequence. Every caller here
            // passes asAsync explicitly.
            string msgJson = MessageFactory.ToJson(message);

            Log.Info($"{sender}, ClientType = {clientType}: begin sending message to extractor clients.");
            foreach (var pipeToClient in clientPipes)
            {
                pipeToClient.SendMessage(msgJson, asAsync);
            }
            Log.Info($"{sender}, ClientType = {clientType}: after sending message to extractor clients.");
        }

        /// <summary>
        /// Start sub-processes for Extractor client.
        /// </summary>
        /// <param name="windowsJob">The WindowsJob.</param>
        private void StartClients(WindowsJob windowsJob)
        {
            if (windowsJob == null)
            {
                throw new ArgumentNullException(nameof(windowsJob));
            }


            // Progress raised in this process goes through the same handler as pipe progress, so
            // it reaches OnProgressReported only when its text parses with both Title and Message.
            ProgressReporter.ProgressReported += progressReportMessage => { ProcessProgressReportMessage(progressReportMessage); };

            var rootFolder = FileSystem.GetRootTranslationFolder(m_options.OriginalRvtPath, m_options.indexJsonFile);
            // Gives the model path relative to the root translation folder, without the leading
            // separator. For example, root C:\t and model C:\t\a\m.rvt give a\m.rvt, which is
            // later joined onto each client's own process folder. This requires OriginalRvtPath to
            // start with rootFolder.
            var fileNameInSubFolder = m_options.OriginalRvtPath.Substring(rootFolder.Length + 1);
            // The assembly location of Executor should not be different from command ifc.exe along with extractor client.
            var outputPath = Path.GetDirectoryName(Config.ExecutorAssembly.Location);
            // Files saved in 2014 use the 2015 folder. If the version folder does not exist, the
            // client executable next to the executor assembly is used instead.
            var versionFolderName = m_options.fileSavedVersion == 2014 ? "2015" : m_options.fileSavedVersion.ToString();
            var outputVersionPath = Path.Combine(outputPath, versionFolderName);
            var exePathOfClient = Directory.Exists(outputVersionPath) ? Path.Combine(outputVersionPath, ExtractorConstants.ExtractorClientFullName) : Path.Combine(outputPath, ExtractorConstants.ExtractorClientFullName);
            Log.Info($"Revit file opened by RCE version: {versionFolderName}");

            var processNum = m_options.ProcessNum;
            // One error slot per client, indexed by clientType, and reset on every call.
            m_error = new StatusReportMsg[processNum];

            var ipcServers = new List<IPCServer>();
            var processTasks = new List<Task<int>>();

            // attach events
            for (var clientType = 0; clientType < processNum; clientType++)
            {
                var clientTypeCached = clientType; // closure should capture the current value

                // All servers are created and subscribed before any process is launched. Each
                // handler captures the whole ipcServers list, which is complete by the time
                // messages can arrive, so it can route messages to other clients.
                var ipfServer = new IPCServer(String.Format(ConvertionOptions.IPC_PIPE_TEMPLATE, clientType));
                ipcServers.Add(ipfServer);
                ipfServer.OnMessageReceived += (sender, message) => ProcessMessage(clientTypeCached, message, ipcServers);
            }


            for (var clientType = 0; clientType < processNum; clientType++)
            {
                //Prepare start info
                if ((m_options.ProcessNum > 1) && (clientType != 0))
                {
                    var subFolderPath = Path.Combine(FileSystem.GetProcessRootFolder(rootFolder, clientType),fileNameInSubFolder);
                    m_options.RvtPath = subFolderPath;
                    m_options.ClientType = clientType;
                }
                // The executor's own process ID is passed to every client through the arguments.
                m_options.RevitExtractorProcessId = Process.GetCurrentProcess().Id;

                // The arguments are m_options serialized at this moment, capturing the RvtPath and
                // ClientType just set for this client.
                var startInfo = new ProcessStartInfo(exePathOfClient, m_options.ToString())
                {
                    CreateNoWindow    = true,
                    UseShellExecute   = false,
                };

                // Create temp directory for running process
                var clientTempDir = new DirectoryInfo(Path.Combine(Path.GetTempPath(), $"{ExtractorConstants.ExtractorClientName}_{clientType}"));
                if (!clientTempDir.Exists)
                {
                    clientTempDir.Create();
                }

                // Both TMP and TEMP point at a folder unique to each client index, so concurrent
                // clients do not share a temp directory.
                startInfo.EnvironmentVariables["TMP"] = startInfo.EnvironmentVariables["TEMP"] = clientTempDir.FullName;

                var clientTypeCache = clientType;
                var ipfServerCache = ipcServers[clientType];
                // Each task starts at once, so the clients run concurrently while this loop
                // continues.
                processTasks.Add(StartClient(startInfo, clientTypeCache, ipfServerCache, windowsJob, m_cancellationTokenSource));
            }

            // WaitAll rethrows faults from any client task as an AggregateException.
            Task.WaitAll(processTasks.ToArray());
            foreach (var c in ipcServers)
            {
                c.Dispose();
            }

            AnalyzeResultsOfTasks(processTasks, out var clientExceptions, out var exitCodeList);

            // just send report to BDP
            var exitCodeMsgForBDP = new StatusReportMsg
            {
                IsCollecToBDP = true, BDPMessageType = MessageType.EXTRACTORMETRIC, Message = DocumentStructureMsg.GENERICINFO,
                FileProps = new Dictionary<string, string> { ["rvt-ClientExitCode"] = string.Join(", ", exitCodeList) }
            };
            OnPartStatusChanged?.Invoke(exitCodeMsgForBDP);

            // Failures from all clients are thrown together, after the metric has been reported.
            if (clientExceptions.Count > 0)
            {
                throw new AggregateException(
                    $"{clientExceptions.Count} Revit Extractor client sub-process(es) failed while processing the Revit model.",
                    clientExceptions);
            }
        }

        /// <summary>
        /// Check the results of tasks for excceptions or exiting failures and justify the conversion result by designed priority.
        /// </summary>
        /// <param name="processTasks">The tasks of client sub processes</param>
        /// <param name="clientExceptions">client exceptions list</param>
        /// <param name="exitCodeList">exit code list</param>
        private void AnalyzeResultsOfTasks(List<Task<int>> processTasks, out List<Exception> clientExceptions, out List<int> exitCodeList)
        {
            clientExceptions = new List<Exception>();
            exitCodeList = new List<int>();

            for (int i = 0; i < processTasks.Count; i++)
            {
                var task = processTasks[i];

                // Clients that reported CLOSING_RVT count as exit 0 even though they were killed.
                // For the others, Result does not block because WaitAll has already returned.
                var exitCode = m_clientsClosingRvt.Contains(i)? 0: task.Result;
                var taskException = HandleExitCode(i, exitCode);
                if (taskException != null)
                {
                    clientExceptions.Add(taskException);
                }

                exitCodeList.Add(exitCode);

                if (exitCode != 0)
                {
                    var logRevitJournalProcessNum = i;
                    // The journal folder is JournalPath when set; otherwise it is this client's
                    // process folder under the root translation folder.
                    var logRevitJournalFolderPath = m_options.JournalPath ??
                                                    FileSystem.GetProcessRootFolder(
                                                                    FileSystem.GetRootTranslationFolder(
                                                                            m_options.OriginalRvtPath,
                                                                            m_options.indexJsonFile),
                                                                    logRevitJournalProcessNum);

                    const int comErrorExitCode = (int)ErrorCodes.EXIT_FAILURE_COM_ERR_0xC0000005;
                    const int stoppedByUserExitCode = (int)ErrorCodes.EXIT_FAILURE_STOP_ALL_PROCESSS_BY_USR_0xC000013A;
                    // Only these two exit codes dump journal lines; any other non-zero code adds
                    // nothing beyond its exception.
                    if (exitCode == comErrorExitCode)
                    {
                        LogRevitJournal(logRevitJournalProcessNum, logRevitJournalFolderPath,
                                        ErrorCodes.EXIT_FAILURE_COM_ERR_0xC0000005.ToString());
                    }
                    else if (exitCode == stoppedByUserExitCode)
                    {
                        LogRevitJournal(logRevitJournalProcessNum, logRevitJournalFolderPath,
                                        ErrorCodes.EXIT_FAILURE_STOP_ALL_PROCESSS_BY_USR_0xC000013A.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Start one sub-process of Extractor client.
        /// </summary>
        /// <param name="startInfo">The process information of the Extractor client.</param>
        /// <param name="clientType">The index of the Extractor.</param>
        /// <param name="ipcServer">The IPC server for the Extractor client.</param>
        /// <param name="windowsJob">The WindowsJob.</param>
        /// <param name="cancellationSource">cancellation token source</param>
        /// <returns><see cref="Task"/> object of the sub-proccess.</returns>
        private Task<int> StartClient(ProcessStartInfo startInfo, int clientType, IPCServer ipcServer, WindowsJob windowsJob,
            CancellationTokenSource cancellationSource)
        {
            var cancellationToken = cancellationSource.Token;
            // Passing the token to Task.Run means a task whose token is already cancelled before
            // it starts never launches its process.
            return Task.Run(() =>
            {
                // Disposes this client's pipe as soon as its process has been handled.
                using (ipcServer)
                {
                    // create sub-process
                    var process = Process.Start(startInfo);

                    if (process == null)
                    {
                        throw new InvalidOperationException($"Unable to start {startInfo}. Quit.");
                    }

                    // Register runs the callback immediately if cancellation has already happened,
                    // so a client started after another has failed is killed at once.
                    cancellationToken.Register(() =>
                    {
                        if (process.HasExited)
                        {
                            return;
                        }
                        Log.Warn($"Kill {startInfo.FileName} with ClientType = {clientType}. Process ID = {process.Id}");
                        try
                        {
                            process.Kill();
                        }
                        catch (InvalidOperationException e)
                        {
                            Log.Info($"{startInfo.FileName} with ClientType = {clientType} already stopped.", e);
                        }
                        finally
                        {
                            // Waits at most 5000 ms for the killed process to exit. The kill
                            // marker is stored only if no error was recorded earlier, so a killed
                            // client without an earlier error yields no exception, while one with
                            // a recorded error still yields its own.
                            process.WaitForExit(5000);
                            m_error[clientType] = m_error[clientType] ?? KilledStatusReportMsg;
                        }
                    });

                    Log.Info($"{startInfo.FileName} with ClientType = {clientType} started. Process ID = {process.Id}");
                    windowsJob.AddProcess(process);

                    process.WaitForExit();
                    // May replace the process exit code with the value from a .pid file; see
                    // GetExitCode.
                    var exitCode = GetExitCode(process);

                    Log.Info($"{startInfo.FileName} with ClientType = {clientType} stopped. Exit code = {exitCode}");
                    // if any clients failed, stop other clients.
                    if (exitCode != 0 && !cancellationSource.IsCancellationRequested)
                    {
                        Log.Error($"{startInfo.FileName} with ClientType = {clientType} didn't succeed. Stopping other clients...");
                        // With throwOnFirstException set, an exception from a kill callback
                        // propagates out of Cancel and faults this task.
                        cancellationSource.Cancel(throwOnFirstException: true);
                    }

                    return exitCode;
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Logs the content of the Revit journal (without duplicate lines) to extractor log file.
        /// </summary>
        /// <param name="processNum">Revit Extractor client process number</param>
        /// <param name="journalFolder">path to the journal file's folder </param>
        /// <param name="msgErrorName">name of the current error</param>
        private void LogRevitJournal(int processNum, string journalFolder, string msgErrorName)
        {
            var directory = new DirectoryInfo(journalFolder);
            if (!directory.Exists)
            {
                return;
            }
            // Picks the most recently written journal.*.txt file. A folder with no match returns
            // without logging anything.
            if (!(directory.EnumerateFiles("journal.*.txt")
                           .OrderBy(file => file.LastWriteTime)
                           .LastOrDefault() is FileInfo file))
            {
                return;
            }
            using (var reader = new StreamReader(file.OpenRead()))
            {
                // Only lines that were actually logged are added, so each matching line is written
                // once however often it repeats in the journal.
                var readRows = new HashSet<string>(StringComparer.Ordinal);
                string readLine;
                while ((readLine = reader.ReadLine()) != null)
                {
                    if (readRows.Contains(readLine))
                    {
                        continue;
                    }

                    const string regexPatternDbgWarn = @"\bDBG_WARN\b";
                    // With no leading word boundary this also matches names such as
                    // NullReferenceException.
                    const string regexPatternException = @"Exception\b";
                    const string regexPatternModelOperation = @"\[Jrn\.ModelOperation\]";
                    const RegexOptions options = RegexOptions.None;
                    // Each match call gets its own one-minute limit; exceeding it throws
                    // RegexMatchTimeoutException.
                    TimeSpan timeout = TimeSpan.FromMinutes(1);
                    if (!Regex.Match(readLine, regexPatternDbgWarn, options, timeout).Success
                        && !Regex.Match(readLine, regexPatternException, options, timeout).Success
                        && !Regex.Match(readLine, regexPatternModelOperation, options, timeout).Success)
                    {
                        continue;
                    }

                    // For error name E and client 1, a line L is logged as "RevitJournalOnE[1]:
                    // L".
                    var messageToLog = $"RevitJournalOn{msgErrorName}[{processNum}]: {readLine}";
                    Log.Info(messageToLog);
                    readRows.Add(readLine);
                }
            }
        }

        /// <summary>
        /// Extract extractor exit code from process or from a exit code file.
        /// Exit code file is a workaround for Revit issue - they always return 0 as exit code even if Revit API
        /// the addin is using has thrown an exception.
        /// </summary>
        /// <param name="process">The extractor process.</param>
        /// <returns>The exit code.
        /// </returns>
        private int GetExitCode(Process process)
        {
            var exitCode = process.ExitCode;

            // The exit code file is consulted only for files saved in 2017 or later; for older
            // files the process exit code is returned unchanged.
            if (m_options.fileSavedVersion >= 2017)
            {
                var thisAssembly = Path.GetDirectoryName(Config.ExecutorAssembly.Location);
                if (string.IsNullOrWhiteSpace(thisAssembly))
                {
                    throw new InvalidOperationException("The location of the executing assembly can't be determined.");
                }

                // For example, version 2019 and process 1234 give <executor folder>\2019\1234.pid,
                // and only its first line is read.
                var exitCodeFilePath = Path.Combine(thisAssembly, m_options.fileSavedVersion.ToString(), $"{process.Id}.pid");

                Log.DebugFormat("about to read process {0} exit code from file {1}", process.Id, exitCodeFilePath);

                if (File.Exists(exitCodeFilePath))
                {
                    Log.Debug("exit code file exist");
                    using (var exitCodeFile = new StreamReader(exitCodeFilePath))
                    {
                        var exitCodeString = exitCodeFile.ReadLine();
                        if (Int32.TryParse(exitCodeString, out exitCode))
                        {
                            Log.DebugFormat("Read exit code {0} for process {1} from file {2}", exitCode, process.Id, exitCodeFilePath);
                        }
                        else
                        {
                            // TryParse sets exitCode to 0 on failure, so the process exit code has
                            // to be restored here.
                            exitCode = process.ExitCode;
                            Log.Warn("Unable to parse the exit code in file " + exitCodeFilePath + ". First line: " +
                                     exitCodeString);
                        }
                    }

                    // The file is deleted once read, whether or not its content parsed.
                    File.Delete(exitCodeFilePath);
                }
                else
                {
                    Log.Debug("exit code file does not exist");
                }
            }

            return exitCode;
        }

        /// <summary>
        /// A killed client always yields null, whatever its exit code. OK yields null even when an
        /// error was recorded. The listed codes map to specific exceptions that carry the recorded
        /// status message, or an empty string if none was recorded. Any other code becomes a
        /// ConversionException.
        /// </summary>
        private Exception HandleExitCode(int clientType, int exitCode)
        {
            var statusReportMsg = m_error[clientType];
            if (statusReportMsg == KilledStatusReportMsg)
            {
                return null;
            }

            var result = statusReportMsg == null ? string.Empty : statusReportMsg.Message;
            switch (exitCode)
            {
                case (int)ErrorCodes.OK:
                    return null;
                case (int)ErrorCodes.EXIT_ERROR_NO_ARGUMENT:
                    return new InvalidArgumentException("No arguments.");
                case (int)ErrorCodes.EXIT_ERROR_CE_NOT_AVAILABLE:
                    return new MissingRevitCoreEngineException(result);
                case (int)ErrorCodes.EXIT_ERROR_SEED_FILE_NOT_AVAILABLE:
                    return new MissingSeedRVTFileException(result);
                case (int)ErrorCodes.EXIT_ERROR_DB_SERVICE_NOT_AVAILABLE:
                    return RequiredServiceNotAvailableException.FromMessage(result);
                case (int)ErrorCodes.EXIT_ERROR_INVALID_PARAMETERS:
                    return new InvalidArgumentException(result);
            }
            // exit code is out of defined enum - unexpected, fatal error.
            if (statusReportMsg != null)
            {
                var errorCode = statusReportMsg.ErrorCode;
                var errorCodeStr = statusReportMsg["ErrorCode"];
                // An empty "ErrorCode" property keeps the message's own ErrorCode. Otherwise the
                // string is parsed as an ErrorCodes name or number, and an unparseable value falls
                // back to StatusStackBufferOverRun.
                if  (!string.IsNullOrEmpty(errorCodeStr) && !Enum.TryParse(errorCodeStr, out errorCode))
                {
                    // Send C# exception.
                    errorCode = ErrorCodes.StatusStackBufferOverRun;
                }
                
                return new ConversionException(statusReportMsg.Message, errorCode);
            }
            // send fatal exception
            return new ConversionException(message: $"Exit Code: {exitCode}",
                errorCode: ErrorCodes.StatusStackBufferOverRun);
        }
    }
}
