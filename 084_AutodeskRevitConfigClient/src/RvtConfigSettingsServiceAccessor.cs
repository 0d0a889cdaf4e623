/*
 * Downloads a Revit configuration JSON document from a service URI and keeps a local file copy to
 * fall back on. GetConfigSettingsDataAsync drives the flow: GetServiceSettingsAsync runs the GET
 * through a Polly retry policy wrapped around a per-attempt timeout, then checks the status and a
 * SHA-512 checksum header before returning the body. A good result is written to the cache file
 * when a cache folder is configured. Exceptions on that path are logged and the cached file's
 * contents, or null, are returned instead. Each attempt's response is stored on the shared HTTP
 * client wrapper, which the retry predicate, the final checks and Dispose all use.
 */
using Polly;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Autodesk.Revit.Config.Client
{
    /// <summary>
    /// Accessor to Revit asset settings service used to read settings.  
    /// </summary>
    public class RvtConfigSettingsServiceAccessor : IRvtConfigSettingsAccessor
    {
        private readonly ILogger mLog;
        private readonly Uri mUri;
        private readonly IHttpClientWrapper mHttpClientWrapper;
        /// <summary>
        /// Full path of the cache file, or empty when the ConfigCacheFolder app setting is missing;
        /// an empty path turns off saving, and File.Exists returns false for it, so reading finds
        /// nothing.
        /// </summary>
        private readonly string mLocalCacheFilePath;
        private static readonly string ConfigCacheFolderKey = "ConfigCacheFolder";
        private bool disposedValue;

        internal RvtConfigSettingsServiceAccessor(ILogger logger, Uri uri, IHttpClientWrapper httpClientWrapper)
        {     
            mLog = logger;
            mUri = uri ?? throw new ArgumentNullException(nameof(uri));
            mHttpClientWrapper = httpClientWrapper ?? throw new ArgumentNullException(nameof(httpClientWrapper));

            mLocalCacheFilePath=ConfigurationManager.AppSettings[ConfigCacheFolderKey];
            // A missing app setting comes back as null; this turns it into an empty string so
            // later checks never see null.
            mLocalCacheFilePath = string.IsNullOrEmpty(mLocalCacheFilePath) ? string.Empty: mLocalCacheFilePath;
            if (!string.IsNullOrWhiteSpace(mLocalCacheFilePath))
            {
                //Replace "/" with "_", to avoid creating invalid file path
                string configfileName = mUri.LocalPath.TrimStart('/').Replace('/', '_');
                // Example: a URI whose LocalPath is /config/revit/settings gives the file name
                // config_revit_settings inside the configured folder.
                mLocalCacheFilePath = Path.Combine(mLocalCacheFilePath, configfileName);
            }
        }
        public ILogger GetLogger()
        {
            return mLog;
        }
        /// <summary>
        /// Download failures, including timeouts, non-success status codes and checksum mismatches,
        /// are caught here, so the caller gets fresh JSON, stale cached JSON, or null.
        /// </summary>
        public async Task<string> GetConfigSettingsDataAsync()
        {
            try
            {
                mLog?.LogMessage($"Start downloading Revit config from service {mUri}.");
                var result = await GetServiceSettingsAsync().ConfigureAwait(false);
                mLog?.LogMessage("Finish downloading Revit config from service.");

                if (!string.IsNullOrWhiteSpace(mLocalCacheFilePath))
                {
                  // Runs only after status and checksum checks passed, so a failed download does
                  // not overwrite the cached copy.
                  SaveToLocalFile(result);
                }
                return result;
            }
            catch (Exception ex)
            {
                string exceptionMessage = Utils.GetExceptionMessage(ex);
                mLog?.LogMessage($"Fail to download revit config from service: Exception is {exceptionMessage}");
                return ReadFromLocalFile();
            }
        }
        public RevitConfiguration ParseData(string jsonData)
        {
            return Utils.ParseJsonDataAsConfigSettings(jsonData);
        }

        #region private Methods
        /// <summary>
        /// Best-effort write; a missing folder or access error is only logged.
        /// </summary>
        private void SaveToLocalFile(string jsonConfigs)
        {
            try
            {
                File.WriteAllText(mLocalCacheFilePath, jsonConfigs);
            }
            catch(Exception ex)
            {
                //Eat the exception, as it's just a best-effort to cache RVT cloud config. 
                //Here just log the exception for debugging. We ignore the exception here in order to continue to enjoy RVT cloud service.
                this.mLog?.LogMessage("Ignore the failure of saving revit cloud config to local file: Exception is " + ex.ToString());
            }                         
        }
        /// <summary>
        /// Returns null when the file is absent, the path is empty, or the read throws; on success
        /// the whole cached text is written to the log.
        /// </summary>
        private string ReadFromLocalFile()
        {
            string result=null;
            if (File.Exists(mLocalCacheFilePath))
            {
                try
                {
                    using (StreamReader reader = File.OpenText(mLocalCacheFilePath))
                    {
                        //Read file content
                        result= reader.ReadToEnd();
                    }
                    mLog?.LogMessage($"Read revit cloud config {result} from local file: {mLocalCacheFilePath} successfully.");
                }
                catch (Exception ex)
                {
                    //Eat the exception, as it's just a best-effort. 
                    //Here just log the exception for debugging. We ignore the exception here in order not to break the operation for Asset download & install.
                    mLog?.LogMessage("Fail to read revit cloud config from local file: Exception is " + ex.ToString());
                }
            }    
            return result;
        }
        private static HttpClient CreateHttpClient(HttpMessageHandler messageHandler)
        {
            HttpClient client = new HttpClient(messageHandler);
            // Fallback User-Agent, kept if reading this assembly's version info throws.
            string commonHeaderMainVersion = "Autodesk.Revit.Config.Client/Unknown";
            try
            {
                FileVersionInfo infoVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                commonHeaderMainVersion = $"{infoVersion.ProductName}/{infoVersion.FileVersion}";
            }
            catch { }

            client.DefaultRequestHeaders.Add("Accept-Language", "en-GB,en;q=0.9,en-US;q=0.8");
            client.DefaultRequestHeaders.Add("Accept", "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8");
            client.DefaultRequestHeaders.Add("User-Agent", commonHeaderMainVersion);
            return client;
        }
        internal static IHttpClientWrapper CreateHttpClientWrapper()
        {
            // With automatic decompression off, a compressed body is not expanded by the handler,
            // so the bytes hashed by CheckSum are the body exactly as received.
            var httpClient = CreateHttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.None });
            return new HttpClientWrapper(httpClient);           
        }    

        private async Task<string> GetServiceSettingsAsync()
        {
            // Retry is the outer policy and timeout the inner one, so each attempt gets its own
            // 10-second limit. Every attempt overwrites HttpResult on the shared wrapper, so after
            // the policy returns it holds the last response.
            HttpResponseWrapper httpResponseMessageWrapper = await Policy.WrapAsync(GetRetryPolicy(), GetCallTimeoutPolicy()).ExecuteAsync(async () =>
                {
                    mHttpClientWrapper.HttpResult = await mHttpClientWrapper.GetAsync(mUri).ConfigureAwait(false);
                    return new HttpResponseWrapper(mHttpClientWrapper);
                }).ConfigureAwait(false);

            // When retries run out on a handled result, the policy returns that last response
            // instead of throwing, so a final non-success status is turned into an exception here.
            mHttpClientWrapper.HttpResult.EnsureSuccessStatusCode();

            // The checksum is checked again because the retry policy can also give up and return a
            // response whose checksum failed.
            if(!CheckSum(httpResponseMessageWrapper, mLog))
            {
                throw new HttpRequestException("Fail to pass checksum");
            }

            return await mHttpClientWrapper.HttpResult.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        private static IAsyncPolicy<HttpResponseWrapper> GetCallTimeoutPolicy()
        {
            // A timeout raises Polly's TimeoutRejectedException, which the retry policy does not
            // handle, so it ends the whole download and leads to the cache fallback.
            return Policy.TimeoutAsync<HttpResponseWrapper>(10, Polly.Timeout.TimeoutStrategy.Pessimistic,
                (context, timespan, task) =>
                {
                    // With the pessimistic strategy the abandoned call may still be running; the
                    // continuation observes it so that a later fault is not left unobserved.
                    return task?.ContinueWith(t => { });
                }
               );
        }

        private static bool NeedRetry(System.Net.HttpStatusCode statuscode)
        {
            int intStatusCode = (int)statuscode;
            // Examples: 404 and 503 are retried; 429, 200 and 3xx codes are not.
            return intStatusCode >= 400 && (intStatusCode != 429);
        }
        private IAsyncPolicy<HttpResponseWrapper> GetRetryPolicy()
        {
            // validateChecksum is captured by both the result predicate and the retry callback, so
            // the log reports the checksum outcome of the attempt that triggered the retry.
            Random jitterer = new Random();
            bool validateChecksum = false;

            // Up to 5 retries, so 6 attempts at most, with waits of 2, 4, 8, 16 and 32 seconds,
            // each plus 0 to 999 ms of random jitter.
            return Policy
                .Handle<HttpRequestException>(httpEx =>
                {
                    if (httpEx != null && httpEx.InnerException != null)
                    {
                        //In .Net framework 4.6, InnerException should be always set to bubble up WebException, when HTTP call fails.  
                        if (httpEx.InnerException is WebException webException)
                        {
                            // Throwing from the predicate lets the inner WebException escape the
                            // policy at once, so status codes that NeedRetry rejects are not
                            // retried.
                            if (webException.Response is HttpWebResponse responseContent && !NeedRetry(responseContent.StatusCode))
                            {
                                //throw the original exception.
                                throw httpEx.InnerException;
                            }
                        }
                    }
                    // Any other HttpRequestException, including one with no inner exception, is
                    // retried.
                    return true;
                })
                .OrResult<HttpResponseWrapper>(r =>
                {
                    var result = NeedRetry(r.GetHttpResponse().StatusCode);
                    if (result == false)
                    {
                        // A success status still causes a retry when the body does not match the
                        // checksum header.
                        if(r.GetHttpResponse().IsSuccessStatusCode)
                        {
                            validateChecksum = CheckSum(r, mLog);
                            result = !validateChecksum;
                        } else
                        {
                            // Non-success codes that are not retried, such as 429, are returned as
                            // they are and later fail EnsureSuccessStatusCode.
                            mLog?.LogMessage($"Get Service Settings without Retry due to: {r.GetHttpResponse().StatusCode}.");
                        }
                    }
                    return result;
                })
                .WaitAndRetryAsync(5, retryAttempt =>
                    TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)) +
                    TimeSpan.FromMilliseconds(jitterer.Next(0, 1000)), (delg, ts, context) =>
                    {
                        // When the attempt threw, Result is null, so the status is logged as
                        // empty.
                        string httpStatusCode = delg.Result != null ? delg.Result.GetHttpResponse().StatusCode.ToString() : string.Empty;
                        string checksumState = ((httpStatusCode == HttpStatusCode.OK.ToString()) && validateChecksum) ? "Succeed" : "Failed" + (delg.Exception != null ? " for exception" : "");
                        mLog?.LogMessage($"Get Service Settings Retry: Correlation {context.CorrelationId}" +
                                            $", HttpStatusCode {httpStatusCode}" +
                                            $", CheckSum {checksumState}" +
                                            $", Exception {Utils.GetExceptionMessage(delg.Exception)}" +
                                            $", Timespan {ts}");
                    });
        }

        private static bool CheckSum(HttpResponseWrapper rsp, ILogger logger)
        {
            var header = rsp.GetCheckSumHeader();

            // Blocks until the body bytes are read; Task.Run keeps the wait off the caller's
            // synchronization context.
            var computedHash = ComputeHash(Task.Run(() => rsp.GetHttpResponse().Content.ReadAsByteArrayAsync()).Result);

            // Ordinal comparison is case-sensitive, so the header must be the lowercase hex form
            // that ComputeHash produces.
            bool isOk = string.CompareOrdinal(header,computedHash) == 0;
            if (!isOk && logger != null)
            {
                // On a mismatch the full body is logged between ^ and $ markers so leading or
                // trailing whitespace stays visible.
                logger.LogMessage($"Contents from server(cache) are: ^{rsp.GetHttpResponse().Content.ReadAsStringAsync().Result}$");
            }
            return isOk;
        }

        private static string ComputeHash(byte[] stream)
        {
            using (var sha512 = SHA512.Create())
            {
                // BitConverter yields text such as AB-01-FF; removing dashes and lowercasing gives
                // ab01ff, so a SHA-512 digest becomes 128 hex characters.
                return BitConverter.ToString(sha512.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag is set first, so repeated Dispose calls dispose the wrapper only once; a
            // call with disposing false does nothing.
            if (!disposedValue && disposing)
            {
                disposedValue = true;
                mHttpClientWrapper?.Dispose();
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put clean-up code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
