/*
 * Publishes a cloud model's latest version and fetches publish info through a region-specific
 * versioning client, returning each result as a JSON string. The two wrapper methods choose a
 * publish type and delegate to publishModelLatestVersion. That method sends one request and
 * validates it with Utility.CheckFluentRequestSuccess. It then either returns the completed result
 * at once or polls the job status, with a delay before each poll. The client provider sits in a
 * static field set by the constructor, so every instance uses the provider passed in most
 * recently.
 */
using Autodesk.C4R.Model.Client;
using Autodesk.Revit.CloudWorksharing.Shared;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using Autodesk.C4R.Versioning.Client;
using Autodesk.C4R.Versioning.Client.Requests;
using Autodesk.C4R.Versioning.Client.Entities;
using System.Threading.Tasks;

namespace ModelBrowserDB.C4R
{
    public class VersioningServiceClient
    {
        /// <summary>
        /// Static, so constructing another instance replaces the provider for every existing
        /// instance as well.
        /// </summary>
        public static ICloudWorksharingClientProvider<IVersioningClient> _versioningClientProvider;
        public VersioningServiceClient(ICloudWorksharingClientProvider<IVersioningClient> versioningClientProvider)
        {
            _versioningClientProvider = versioningClientProvider;
        }



        public async System.Threading.Tasks.Task<string> publishModelLatestVersionWithoutLinks(string region, Guid projectId, Guid modelId)
        {
            return await publishModelLatestVersion(region, projectId, modelId, PublishType.WithoutLinks);
        }

        public async System.Threading.Tasks.Task<string> publishModelLatestVersionWithLinks(string region, Guid projectId, Guid modelId)
        {
            return await publishModelLatestVersion(region, projectId, modelId, PublishType.WithLinks);
        }

        /// <summary>
        /// Returns null when the initial response carries a job ID that is not a GUID. Throws when
        /// the initial request or any poll fails its check, or when no poll ran at all.
        /// </summary>
        public async System.Threading.Tasks.Task<string> publishModelLatestVersion(string region, Guid projectId, Guid modelId, PublishType publishType = PublishType.WithLinks)
        {
            var versioningClient = _versioningClientProvider.GetClient(region);

            // Single request, using the designated region
            System.Threading.Tasks.Task<Autodesk.Http.Fluent.JsonResponse<ModelVersionPublishResult>> task;
            string requestId;
            // Both branches assign task and requestId, so the success check below can journal the
            // request ID whichever endpoint was called.
            if (publishType == PublishType.WithoutLinks)
            {
                PublishModelLatestVersionWithoutLinksRequest singleRequest = new PublishModelLatestVersionWithoutLinksRequest
                {
                    ProjectId = projectId,
                    ModelId = modelId,
                    RequestId = Guid.NewGuid().ToString(),
                    DryRunOnly = false
                };
                task = versioningClient.PublishModelLatestVersionWithoutLinks(singleRequest);
                requestId = singleRequest.RequestId;
            }
            else 
            {
                PublishModelLatestVersionRequest singleRequest = new PublishModelLatestVersionRequest
                {
                    ProjectId = projectId,
                    ModelId = modelId,
                    RequestId = Guid.NewGuid().ToString(),
                    DryRunOnly = false
                };
                task = versioningClient.PublishModelLatestVersion(singleRequest);
                requestId = singleRequest.RequestId;
            }

            


            // Wait for response
            var publishResponse = await task.ConfigureAwait(false);

            // Checks the task's final state and then the HTTP status code. A false result, for
            // example a non-success status, is turned into an exception here.
            if (!Utility.CheckFluentRequestSuccess(
                nameof(ModelBrowserDB.C4R.VersioningServiceClient) + '.' + nameof(publishModelLatestVersion),
                $"publish model '{modelId}' in project '{projectId}' to latest version",
                requestId,
                task))
            {
                throw new Exception("Failed to publish model latest version.");
            }


            // Publishing complete
            if (publishResponse.Body.Status == ModelVersionPublishStatus.Completed)
            {
                // task.Result.Body is the same body already read through publishResponse, because
                // the task has completed.
                return Utility.convertJSON(typeof(ModelVersionPublishResult), task.Result.Body);
            }

            // Publishing still in progress, poll for status update

            // Get job ID from initial response
            var rawJobId = publishResponse.Body.JobId;
            // A job ID that does not parse as a GUID ends the method with null instead of polling.
            if (!Guid.TryParse(rawJobId, out Guid jobGuid))
            {
                return null;
            }

            // Extract polling parameters from response headers, or use default values if missing
            int? pollingFrequencySec = null; 
            // A header value that Convert.ToInt32 rejects is swallowed, leaving the value null so
            // the default below applies. For example, "30" gives 30 seconds, while "abc" falls
            // back to 45.
            if (publishResponse.Headers.TryGetValue("x-ads-publishing-poll-frequency", out string rawPollingFrequency))
            {
                try
                {
                    pollingFrequencySec = Convert.ToInt32(rawPollingFrequency);
                }
                catch
                {
                }
            }
            // With the defaults of 45 seconds and 15 polls, the total wait can reach 675 seconds,
            // about 11 minutes.
            if (!pollingFrequencySec.HasValue)
            {
                pollingFrequencySec = 45;
            }

            int? maxPollCount = null;
            // Parsed the same way as the frequency header, with failures falling back to the
            // default of 15.
            if (publishResponse.Headers.TryGetValue("x-ads-publishing-max-poll-count", out string rawMaxPollCount))
            {
                try
                {
                    maxPollCount = Convert.ToInt32(rawMaxPollCount);
                }
                catch
                {
                }
            }
            if (!maxPollCount.HasValue)
            {
                maxPollCount = 15;
            }


            GetJobStatusResponse jobResponse = null;
            // Each round waits first and then polls, leaving the loop as soon as a poll reports
            // Completed; otherwise all maxPollCount rounds run. A count of zero or less skips the
            // loop, leaving jobResponse null.
            for (var i = 0; i < maxPollCount.Value; ++i)
            {
                await Task.Delay(TimeSpan.FromSeconds(pollingFrequencySec.Value));
                GetJobStatusRequest pollRequest = new GetJobStatusRequest
                {
                    ProjectId = projectId,
                    ModelId = modelId,
                    JobId = jobGuid,
                    RequestId = Guid.NewGuid().ToString()
                };
                var getJobStatusTask = versioningClient.GetJobStatus(pollRequest);
                var pollResponse = await getJobStatusTask.ConfigureAwait(false);

                if (!Utility.CheckFluentRequestSuccess(
                    nameof(ModelBrowserDB.C4R.VersioningServiceClient) + '.' + nameof(publishModelLatestVersion) + "-poll",
                    $"publish model polling '{modelId}' in project '{projectId}' to latest version",
                    pollRequest.RequestId,
                    getJobStatusTask))
                {
                    throw new Exception("Failed to publish model latest version.");
                }

                // Only the latest poll body is kept; earlier ones are overwritten.
                jobResponse = pollResponse.Body;
                if (jobResponse.Status == ModelVersionPublishStatus.Completed)
                {
                    break;
                }
            }

            // Reached both when the job completed and when the polls ran out; only the case where
            // no poll ran throws here.
            if (jobResponse == null)
            {
                throw new Exception("Failed to publish model latest version.");
            }

            // This copy will be the response with the Revit plugin.
            // The key is to indicate full success so that the advanced model links will stay 
            // at the latest version. 
            var revitPluginJobResponse = publishResponse.Body;
            // The returned body is the initial publish response, not the last poll body. Its
            // status is set to Completed whatever the last poll reported.
            revitPluginJobResponse.Status = ModelVersionPublishStatus.Completed;
            return Utility.convertJSON(typeof(ModelVersionPublishResult), revitPluginJobResponse);

        }

        /// <summary>
        /// version defaults to -1 and is passed through unchanged in the request. Only a faulted
        /// task is treated as failure here; the HTTP status code is not examined, unlike in the
        /// publish path.
        /// </summary>
        public async System.Threading.Tasks.Task<string> getModelVersionPublishInfo(string region, Guid projectId, Guid modelId, int version = -1)
        {
            var versioningClient = _versioningClientProvider.GetClient(region);

            // Single request, using the designated region
            GetSpecificPublishedModelVersionInfoRequest singleRequest = new GetSpecificPublishedModelVersionInfoRequest
            {
                ProjectId = projectId,
                ModelId = modelId,
                Version = version,
                RequestId = Guid.NewGuid().ToString()
            };
            var task = versioningClient.GetSpecificPublishedModelVersionInfo(singleRequest);

            // Wait for response
            await task.ConfigureAwait(false);
            if (task.IsFaulted)
            {
                throw new Exception("Failed to get model version publish info.");
            }

            // Serialized against the ModelVersionPublishResult contract, the same as the publish
            // results.
            return Utility.convertJSON(typeof(ModelVersionPublishResult), task.Result.Body);
        }
    }
}
