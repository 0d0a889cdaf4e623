using Autodesk.RaaS.API;
using Autodesk.Revit;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;

namespace Autodesk.RaaS.RevitAddin
{
    /// <summary>
    /// A class that manages all the communication with the service.
    /// </summary>
    internal class RaaSServiceEntry
    {
        #region Upload SPD

        /// <summary>
        /// This method is used to get the S3 upload endpoint from 360 render service
        /// </summary>
        /// <returns> AWS S3 Upload Endpoint </returns>
        internal static string GetS3EndPoint()
        {
            return Config.ServiceUrl + "/render/storage?host=s3";
        }

        /// <summary>
        /// Upload File to s3 and get a url path to request render
        /// </summary>
        /// <param name="tempFile">source file to be uploaded</param>
        /// <returns>path to request render</returns>
        /// <exception cref="OperationCanceledException">Thrown when Task is Cancelled</exception>
        internal static string UploadFile(string tempFile, CancellationToken cancellationToken)
        {
            // Get the upload URL
            string s3EndPoint = "";
            string finalSpdUrl = "";
            {
                string url = GetS3EndPoint();

                var request = CreateHttpRequest(url, HttpMethod.Get);

                using (HttpClient client = new HttpClient())
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // The response status is never checked, so an error reply body is parsed like
                    // a success and the two lookups below see whatever JSON the service returned.
                    var response = client.SendAsync(request, cancellationToken).Result;
                    cancellationToken.ThrowIfCancellationRequested();
                    using (Stream receiveStream = response.Content.ReadAsStreamAsync().Result)
                    {
                        using (StreamReader readStream = new StreamReader(receiveStream, Encoding.UTF8))
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            string responseRead = readStream.ReadToEnd();
                            s3EndPoint = RetrievedJsonModifier.GetPathFromJsonString(responseRead, "uploadSPDUrl");
                            finalSpdUrl = RetrievedJsonModifier.GetPathFromJsonString(responseRead, "finalSPDUrl");
                        }
                    }
                }
            }

            // Put the file to the upload URL
            {
                using (HttpClient client = new HttpClient())
                {
                    // The upload can be large, so it gets the configured timeout instead of the
                    // HttpClient default.
                    client.Timeout = TimeSpan.FromSeconds(Config.DftTimeout);
                    // The PUT carries no bearer header: the upload goes straight to the storage
                    // URL handed back by the service, not through CreateHttpRequest. The opened
                    // file stream is not disposed here.
                    var content = new StreamContent(File.OpenRead(tempFile));
                    var request = new HttpRequestMessage(HttpMethod.Put, s3EndPoint) { Content = content };

                    cancellationToken.ThrowIfCancellationRequested();
                    // The response is disposed unread; a failed status is an upload failure, so
                    // no final path is returned.
                    using (var response = client.SendAsync(request, cancellationToken).Result) { if (!response.IsSuccessStatusCode) throw new UploadException(response.ReasonPhrase); };
                    cancellationToken.ThrowIfCancellationRequested();
                }
            }

            // The caller submits renders against this final path, not the upload URL the file was
            // just sent to.
            return finalSpdUrl;
        }

        #endregion Upload SPD

        #region Send Render Request

        /// <summary>
        /// This method sends the reqeust about rendering to the specified service.
        /// </summary>
        /// <param name="input">Render parameter in json format.</param>
        /// <param name="serviceUrl">Url of rendering service.</param>
        /// <param name="responseJob">Return value of the rendering job ids</param>
        /// <param name="cancellationToken">Cancellation Token of render request</param>
        /// <exception cref="OperationCanceledException">Thrown when Task is Cancelled</exception>
        /// <exception cref="ArgumentNullException">Thrwon when input or serviceUrl is null</exception>
        internal static void SubmitRenderRequest(string input, string serviceUrl, out List<ResponseJob> responseJob, CancellationToken cancellationToken)
        {
            if (input == null || serviceUrl == null)
            {
                throw new ArgumentNullException("Render request input or serviceUrl is null.");
            }

            var reqStr = Encoding.UTF8.GetBytes(input);

            var request = CreateHttpRequest(serviceUrl, HttpMethod.Post);

            using (HttpClient client = new HttpClient())
            {
                var byteContent = new ByteArrayContent(reqStr);
                byteContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                request.Content = byteContent;

                cancellationToken.ThrowIfCancellationRequested();
                // Every call builds its own HttpClient; the request is sent synchronously by
                // blocking on Result.
                var response = client.SendAsync(request, cancellationToken).Result;
                cancellationToken.ThrowIfCancellationRequested();
                {
                    using (Stream receiveStream = response.Content.ReadAsStreamAsync().Result)
                    {
                        using (StreamReader readStream = new StreamReader(receiveStream))
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            string res = readStream.ReadToEnd();
                            // The body is deserialized without checking the status code, so an
                            // error reply may throw or leave responseJob null.
                            responseJob = JsonConvert.DeserializeObject<List<ResponseJob>>(res);
                            return;
                        }
                    }
                }
            }
        }

        #endregion Send Render Request

        #region Query Status

        /// <summary>
        /// This method queries the status of a rendering job from the specified service.
        /// </summary>
        /// <param name="url">Url of query service.</param>
        /// <param name="method">Http method.For query, it should be GET or POST.</param>
        /// <param name="status">Rendering job status.</param>
        /// <param name="progress">Rendering job progress.</param>
        internal static void QueryStatus(string url, HttpMethod method, List<RequestParam> reqParams,
                                                      out RenderingStatus status, out float progress)
        {
            // url should have already contained job id, no need to provide job id here.
            if (url == null)
            {
                throw new ArgumentNullException("Query url is null!");
            }

            // Defaults keep the out values defined on every early return: status is the enum's
            // zero value and progress is 0.
            status = default(RenderingStatus);
            progress = 0.0f;

            var request = CreateHttpRequest(url, method, reqParams);

            using (HttpClient client = new HttpClient())
            {
                // Unlike upload and submit, this call takes no cancellation token and blocks until
                // the service answers.
                var response = client.SendAsync(request).Result;
                using (Stream receiveStream = response.Content.ReadAsStreamAsync().Result)
                {
                    using (StreamReader readStream = new StreamReader(receiveStream))
                    {
                        string res = readStream.ReadToEnd();

                        dynamic r = JsonConvert.DeserializeObject(res);
                        // Reading "count" happens before the null check below, so a null parse
                        // result fails here rather than returning.
                        if (r["count"] < 1)
                            return;

                        if (r == null || r["renderings"] == null)
                            return;

                        if (r["renderings"][0] == null)
                            return;

                        // Only the first rendering is read; any further entries in the array are
                        // ignored.
                        dynamic jobInfo = r["renderings"][0]["JobInfo"];
                        if (jobInfo == null)
                            return;

                        // Enum.Parse throws if the service sends a status name the enum does not
                        // define; it is case-sensitive.
                        status = (RenderingStatus)Enum.Parse(typeof(RenderingStatus), (string)jobInfo["JobStatus"]);
                        progress = (float)jobInfo["Progress"];
                    }
                }
            }
        }

        #endregion Query Status

        #region Authentication

        internal static string GetAdSSOOAuth2AccessToken()
        {
            try
            {
                var infoCenterService = AdWebServicesBase.GetInstance();
                // Any failure while checking the login state, including the check itself throwing,
                // surfaces as an AuthenticationException.
                if (infoCenterService == null || !infoCenterService.IsLoggedIn() || infoCenterService.IsLoginExpired()) throw new AuthenticationException();
            }
            catch (Exception)
            {
                throw new AuthenticationException();
            }

            // The instance is fetched again here; the token is taken only after the login checks
            // above passed.
            return AdWebServicesBase.GetInstance().GetOAuth2AccessToken();
        }

        internal static HttpRequestMessage CreateHttpRequest(string url, HttpMethod method,
                                               List<RequestParam> param = null)
        {
            // A blank url yields null rather than an exception, so callers that set Content or
            // send the result would then fail on null.
            if (string.IsNullOrWhiteSpace(url))
                return null;

            // The token is fetched before the URI is built, so an expired login throws even when
            // the url is valid.
            var token = GetAdSSOOAuth2AccessToken();

            var endpointUri = new Uri(GetUrlWithParameter(url, param));
            var request = new HttpRequestMessage() { RequestUri = endpointUri, Method = method };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

            return request;
        }

        internal static string GetUrlWithParameter(string basicUrl, List<RequestParam> param = null)
        {
            var builder = new UriBuilder(basicUrl);
            if (param != null && param.Count != 0)
            {
                var paramList = param.Select(kvp => string.Format("{0}={1}", kvp.Name, kvp.Value));
                // Setting Query replaces any query already in basicUrl; for example
                // "…/render/storage?host=s3" with one parameter a=1 becomes "…?a=1". Names and
                // values are not escaped.
                builder.Query = string.Join("&", paramList);
            }

            return builder.ToString();
        }

        #endregion Authentication
    }
}
