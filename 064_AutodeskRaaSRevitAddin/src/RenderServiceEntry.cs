using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Autodesk.RaaS.API;
using Autodesk.RaaS.API.RequestResponse;
using UserInterfaceUtility.Framework.Processes;

namespace Autodesk.RaaS.RevitAddin
{
    /// <summary>
    /// The render service's calls as the commands make them, over the requests of <see cref="RaaSServiceEntry"/>. A request that
    /// can't reach the service throws <see cref="NetWorkException"/>; a scene that the service names no place for throws
    /// <see cref="UploadException"/>.
    /// </summary>
    internal static class RenderServiceEntry
    {
        internal static void UploadFile(string tempFile, out string uri, CancellationToken cancellationToken)
        {
            uri = Send(() => RaaSServiceEntry.UploadFile(tempFile, cancellationToken));
            if (string.IsNullOrEmpty(uri))
            {
                throw new UploadException("The service named no place for the scene.");
            }
        }

        /// <summary>Submits the job; the service answers one job a camera.</summary>
        internal static void Render(string jobJson, out List<JobIdNamePair> jobs, CancellationToken cancellationToken)
        {
            List<ResponseJob> responses = Send(() =>
            {
                RaaSServiceEntry.SubmitRenderRequest(jobJson, Config.ServiceUrl + "/render/jobs", out List<ResponseJob> submitted, cancellationToken);
                return submitted;
            });
            jobs = (responses ?? new List<ResponseJob>()).Select(job => new JobIdNamePair(job.JobId, job.RenderCameraName)).ToList();
        }

        internal static void QueryRenderStatus(string jobId, out RenderingStatus status, out float progress)
        {
            RenderingStatus queried = default(RenderingStatus);
            float queriedProgress = 0;
            Send(() =>
            {
                RaaSServiceEntry.QueryStatus(Config.ServiceUrl + "/render/jobs/" + jobId, HttpMethod.Get, null, out queried, out queriedProgress);
                return true;
            });
            status = queried;
            progress = queriedProgress;
        }

        /// <summary>Opens the user's gallery on the rendering website in the browser; false when no browser starts.</summary>
        internal static bool Go2MyGallery()
        {
            try
            {
                ProcessUtils.ProcessStart(Config.WebSiteUrl + "/gallery?lang=" + Config.GetLanguage());
                return true;
            }
            catch (Win32Exception)
            {
                return false;
            }
        }

        private static T Send<T>(Func<T> request)
        {
            try
            {
                return request();
            }
            catch (AggregateException e) when (e.InnerException is HttpRequestException)
            {
                throw new NetWorkException(e.InnerException.Message, e.InnerException);
            }
            catch (AggregateException e) when (e.InnerException is OperationCanceledException)
            {
                throw e.InnerException;
            }
        }
    }
}
