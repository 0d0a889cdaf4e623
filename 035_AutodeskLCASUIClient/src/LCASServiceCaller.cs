/*
 * Runs load-combination jobs on a remote HTTP service for a Revit document and polls until a job's
 * result is ready. Each request first calls SetToken to fetch a bearer token, and stops quietly if
 * none is available. CreateJob posts the job and saves the returned id in the document's
 * extensible storage. It then starts a BackgroundWorker that sleeps for the polling period and
 * fetches the job, but only while that id is still the stored one. The completion handler reads
 * storage again: after a cancel it restarts with the stored id, when the result's id matches it
 * calls the loadCombinationsReady callback, and otherwise it polls again while the page is active.
 * Clearing the stored id, as WorkThreadFunction does, ends the loop at the next completion.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading;
using Autodesk.LCASUIClient.Interop.Helpers;
using Autodesk.LCASUIClient.Serialization.Requests;
using Autodesk.LCASUIClient.Serialization.Responses;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using Routine = Autodesk.LCASUIClient.Serialization.Responses.Routine;
using TaskDialog = Autodesk.Revit.UI.TaskDialog;

namespace Autodesk.LCASUIClient
{
    /// <summary>
    /// The service calls.
    /// </summary>
    public class LCASServiceCaller
    {
        /// <summary>
        /// Built once in the constructor from settings, so changing the base URL setting later has
        /// no effect on this instance.
        /// </summary>
        private readonly Uri _baseAddress;
        /// <summary>
        /// Replaced only when a non-empty token comes back, so a failed refresh leaves the previous
        /// token in place.
        /// </summary>
        private TokenResponse _token;
        /// <summary>
        /// Cached after the first successful fetch; stays null after a failure, so the next
        /// SetRoutine call tries again.
        /// </summary>
        private Routine _routine;
        private string _jobId;
        /// <summary>
        /// One worker carries the whole polling cycle, so a new poll can start only after the
        /// previous one has completed or been cancelled.
        /// </summary>
        private BackgroundWorker _backgroundWorker;
        /// <summary>
        /// Called with the JobResponse (typed as object), the document, this caller and false once
        /// a polled job matches the stored id.
        /// </summary>
        private Action<object, Document, LCASServiceCaller, bool> _actionToExecute;
        private Document _revitDocument;
        private MessagesHelper _messagesHelper;
        private Action<StorageFields, string> _writeJobIdAction;
        // Kept as an object: the page is a WPF window, and a runtime without WPF could not load this class otherwise.
        private object _lcasPage;

        private Settings1 _settings1 = new Settings1();

        /// <summary>
        /// The client constructor.
        /// </summary>
        /// <param name="messagesHelper">the helper used to report errors.</param>
        public LCASServiceCaller(MessagesHelper messagesHelper)
        {
            // The Uri constructor throws on a null or malformed base URL, so construction fails
            // before any token request.
            _baseAddress = GetBaseAddress(_settings1.baseUrl);
            _messagesHelper = messagesHelper;
            _backgroundWorker = new BackgroundWorker();
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.WorkerSupportsCancellation = true;

            // _messagesHelper is assigned before this call because SetToken reports its errors
            // through it; a token failure is reported, not thrown.
            SetToken();
        }

        /// <summary>
        /// The client constructor.
        /// </summary>
        /// <param name="document">the Revit document.</param>
        /// <param name="messagesHelper">the helper used to report errors.</param>
        /// <param name="loadCombinationsReady">the action executed when the job result is ready.</param>
        /// <param name="writeJobIdAction">the action used to store the job id.</param>
        public LCASServiceCaller(Document document, MessagesHelper messagesHelper, Action<object, Document, LCASServiceCaller, bool> loadCombinationsReady, Action<StorageFields, string> writeJobIdAction)
        {
            _actionToExecute = loadCombinationsReady;
            _baseAddress = GetBaseAddress(_settings1.baseUrl);
            _revitDocument = document;
            _backgroundWorker = new BackgroundWorker();
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.WorkerSupportsCancellation = true;
            // Only this constructor wires the completion handler, so a caller built with the other
            // constructor polls without ever acting on the result.
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
            _messagesHelper = messagesHelper;
            _writeJobIdAction = writeJobIdAction;
            SetToken();
        }

        /// <summary>
        /// The cast happens on each get, so reading this property with a value of another type
        /// throws InvalidCastException.
        /// </summary>
        public LCASInputDataPage LcasPage { get => (LCASInputDataPage)_lcasPage; set => _lcasPage = value; }

        public ExternalCommandData CommandData { get; set; }

        public Action<StorageFields, string> GetWriteJobIdAction => _writeJobIdAction;

        public bool IsBackgroundWorker { get; set; }

        /// <summary>
        /// Clearing the stored job id makes a pending DoWork skip its fetch and makes the next
        /// completion return early, which stops polling.
        /// </summary>
        public void WorkThreadFunction()
        {
            try
            {
                ExtensibleStorageHelper.SetStorageField(StorageFields.JobId, string.Empty);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Storage is read again here because CreateJob or WorkThreadFunction may have
                // changed the id while the worker slept.
                var jobId = ExtensibleStorageHelper.GetStorageField(StorageFields.JobId);

                if(string.IsNullOrEmpty(jobId))
                {
                    return;
                }

                if (e.Cancelled)
                {
                    // CreateJob cancels a busy worker after storing a new id, so this restart
                    // polls the newest job: if job A is polling when job B is created, the worker
                    // restarts with B.
                    _backgroundWorker.RunWorkerAsync(jobId);
                }
                else
                {
                    IsBackgroundWorker = true;

                    if (_revitDocument.IsValidObject)
                    {
                        // A null result means DoWork skipped the fetch or got nothing back; in
                        // that case polling continues only while the page is active, and a null
                        // LcasPage throws into the catch below.
                        if (e.Result != null && ((JobResponse)e.Result).Id == jobId)
                        {
                            _actionToExecute(e.Result, _revitDocument, this, false);
                        }
                        else if(LcasPage.IsActive)
                        {
                            SearchForJob(jobId);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                var td = new Autodesk.Revit.UI.TaskDialog(Resources.Dialogs.LoadCombinationsTitle);
                td.Title = Resources.Dialogs.LCASResponseTitle;
                _messagesHelper.ManageError(exc);
            }
        }

        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // PoolingPeriod is in seconds, so "5" gives a 5000 ms sleep. A non-numeric value, or
            // an exception from GetJob, becomes the completion's error, and reading e.Result in
            // the completion handler then rethrows it.
            Thread.Sleep(int.Parse(_settings1.PoolingPeriod) * 1000);

            // Cancellation is checked only after the sleep, so CancelAsync takes effect at the end
            // of the current wait.
            if (_backgroundWorker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            // If the stored id changed during the sleep, the job is not fetched and the result
            // stays null.
            if ((string)e.Argument == ExtensibleStorageHelper.GetStorageField(StorageFields.JobId))
            {
                var job = GetJob((string)e.Argument);

                if (job != null)
                {
                    // The requested id overwrites the one in the response, so the completion
                    // handler compares against the id that was actually polled.
                    job.Id = (string)e.Argument;

                    if (job != null)
                    {
                        e.Result = job;
                    }
                }
            }
        }

        private Uri GetBaseAddress(string baseUrl)
        {
            return new Uri(baseUrl);
        }

        /// <summary>
        /// Gets the token.
        /// </summary>
        /// <returns></returns>
        public string GetToken()
        {
            // A new token is requested on every call; if that fails, the previously held token is
            // returned, and an empty string is returned only when none was ever obtained.
            SetToken();

            if (_token == null)
            {
                return string.Empty;
            }

            return _token.Access_token;
        }

        private void SetToken(string grant_type = "client_credentials")
        {
            try
            {
                // An exception from this check or from the token request is wrapped with the
                // GetTokenError message and reported instead of thrown.
                Helper.CheckLCASServiceParameters(_settings1);

                var webServices = new RevitWebServices();
                var accessToken = webServices.GetAccessToken();

                if (!string.IsNullOrEmpty(accessToken))
                {
                    _token = new TokenResponse();
                    _token.Access_token = accessToken;
                }
            }

            catch (Exception exc)
            {
                _messagesHelper.ManageError(new Exception(Resources.Dialogs.GetTokenError, exc));
            }
        }

        /// <summary>
        /// Search for job
        /// </summary>
        /// <param name="jobId"></param>
        public void SearchForJob(string jobId)
        {
            if (!string.IsNullOrEmpty(jobId))
            {
                _backgroundWorker.RunWorkerAsync(jobId);
            }
        }

        /// <summary>
        /// LC Routine
        /// </summary>
        /// <returns></returns>
        public Routine SetRoutine()
        {
            if (_routine == null)
            {
                // Without a token no request is made and null is returned.
                if (!string.IsNullOrEmpty(_token?.Access_token))
                {
                    try
                    {
                        var routineId = _settings1.RoutineId;

                        using (var client = new HttpClient())
                        {
                            var uri = Helper.ComposeUri(_baseAddress, "routines" + "/" + routineId);

                            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _token.Access_token);
                            client.DefaultRequestHeaders.Accept.Add(
    new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                            // Blocking on .Result wraps HTTP or network failures in an
                            // AggregateException, which the catch turns into a null return.
                            var result = client.GetStringAsync(uri).Result;
                            _routine = JsonConvert.DeserializeObject<Routine>(result);
                        }
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }
            return _routine;
        }

        /// <summary>
        /// Create job
        /// </summary>
        /// <param name="loadCasesInput"></param>
        /// <param name="designCodeId"></param>
        /// <param name="jobId"></param>
        public void CreateJob(List<JsonLoadCase> loadCasesInput, string designCodeId, string jobId = "00000000-0000-0000-00000000000000001")
        {
            // The routine fetched here is cached in _routine; the request body below names the
            // routine by the RoutineId setting.
            SetRoutine();

            var jobRequest = new JobRequest2
            {
                Routine = _settings1.RoutineId,
                Input = new LoadCasesInput()
                {
                    LoadCases = loadCasesInput,
                    DesignCodeId = new DesignCode()
                    {
                        Name = designCodeId
                    }
                }
            };

            // If no token is available, nothing is posted and the method returns without any
            // report.
            SetToken();

            if (!string.IsNullOrEmpty(_token?.Access_token))
            {
                try
                {
                    using (var client = new HttpClient())
                    {
                        var uri = Helper.ComposeUri(_baseAddress, "jobs");
                        var rq = new HttpRequestMessage(HttpMethod.Post, uri.OriginalString);
                        client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _token.Access_token);
                        client.DefaultRequestHeaders.Accept.Add(
    new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                        rq.RequestUri = uri;
                        rq.Content = new StringContent(JsonConvert.SerializeObject(jobRequest));
                        rq.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                        var taskwithMessage = client.SendAsync(rq);
                        var response = taskwithMessage.Result;

                        if (response != null)
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                var resultsLocation = response.Content.ReadAsStringAsync().Result;
                                var jobResponse = JsonConvert.DeserializeObject<JobResponse>(resultsLocation);
                                _jobId = jobResponse.Id;
                                // The stored id is the value both worker handlers compare against,
                                // so it must be written before polling starts.
                                ExtensibleStorageHelper.SetStorageField(StorageFields.JobId, _jobId);
                                Helper.CheckPoolingParameters(_settings1);

                                // With a cancel already pending, the completion handler will
                                // restart using the id just stored. A busy worker is cancelled so
                                // that its completion restarts it with the new id. An idle worker
                                // is started directly.
                                if (!_backgroundWorker.CancellationPending)
                                {
                                    if (_backgroundWorker.IsBusy)
                                    {
                                        _backgroundWorker.CancelAsync();
                                    }
                                    else
                                    {
                                        _backgroundWorker.RunWorkerAsync(_jobId);
                                    }
                                }
                            }
                            else
                            {
                                // A non-success status becomes an exception whose inner exception
                                // carries the reason phrase, and it reaches the caller.
                                throw new Exception("BadRequest", new Exception(response.ReasonPhrase));
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets a job.
        /// </summary>
        /// <returns>the job.</returns>
        public JobResponse GetJob(string jobId)
        {
            // Returns null when no token is available. HTTP failures are thrown as an
            // AggregateException from .Result, which on the worker thread ends up as the
            // completion's error.
            SetToken();

            if (!string.IsNullOrEmpty(_token?.Access_token))
            {
                try
                {
                    using (var client = new HttpClient())
                    {
                        var uri = Helper.ComposeUri(_baseAddress, "jobs" + "/" + jobId);

                        client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _token.Access_token);
                        client.DefaultRequestHeaders.Accept.Add(
    new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                        var result = client.GetStringAsync(uri).Result;
                        return JsonConvert.DeserializeObject<JobResponse>(result);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the raw response body without checking the status code. A body that is not valid
        /// JSON makes the parse below throw to the caller.
        /// </summary>
        public string DeleteJob(string jobId)
        {
            SetToken();

            if (!string.IsNullOrEmpty(_token?.Access_token))
            {
                try
                {
                    using (var client = new HttpClient())
                    {
                        var uri = Helper.ComposeUri(_baseAddress, "jobs" + "/" + jobId);

                        client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _token.Access_token);

                        client.DefaultRequestHeaders.Accept.Add(
    new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                        var response = client.DeleteAsync(uri).Result;
                        var content = response.Content.ReadAsStringAsync().Result;
                        var job = JsonConvert.DeserializeObject<JobResponse>(content);

                        return content;
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Get Load Combinations results
        /// </summary>
        /// <param name="storageLocation"></param>
        /// <returns></returns>
        public string GetLoadCombinationsFromStorage(string storageLocation)
        {
            // The token only decides whether the download is attempted; the request below carries
            // no Authorization header.
            SetToken();

            if (!string.IsNullOrEmpty(_token?.Access_token))
            {
                try
                {
                    using (var storageClient = new HttpClient())
                    {
                        using (var client = new HttpClient())
                        {
                            string result = null;
                            // The client has no base address, so storageLocation must be an
                            // absolute URL. The response is read as a zip archive.
                            Stream str = client.GetStreamAsync(storageLocation).Result;

                            if (str != null)
                            {
                                using (var archive = new ZipArchive(str, ZipArchiveMode.Read))
                                {
                                    // Each entry overwrites result, so with two entries only the
                                    // second entry's text is returned.
                                    foreach (var entry in archive.Entries)
                                    {
                                        using (Stream entryStream = entry.Open())
                                        {
                                            var reader = new StreamReader(entryStream);
                                            result = reader.ReadToEnd();
                                        }
                                    }
                                }

                                if (!string.IsNullOrEmpty(result))
                                {
                                    // Parsing makes malformed JSON throw, but the raw string is
                                    // what the method returns.
                                    var loadCombResponse = JsonConvert.DeserializeObject<JobResponse>(result);
                                    return result;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }

            // Reached when no token is available, the stream is null, or every entry is empty.
            return string.Empty;
        }

        /// <summary>
        /// Generate Stream From String
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private static Stream GenerateStreamFromString(string s)
        {
            // The writer is flushed but not disposed, because disposing it would close the stream.
            // Resetting Position to 0 lets readers start at the first byte.
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }
    }
}
