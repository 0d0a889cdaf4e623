/*
 * Downloads a model data resource to a local file from a signed storage URI. It first looks for
 * the URI in a cache seeded at construction, and only when the cache has none asks the model
 * service, with retries. Download makes at most two attempts: a Forbidden status on the first
 * attempt refreshes the cached entry and tries again, while on the last attempt it becomes a
 * ServerModelCorruptedException. Storage settings are looked up per download from the cloud
 * settings for the session's model region and passed as request metadata to the storage provider,
 * whose async fetch is waited on synchronously.
 */
#region References

using Autodesk.Revit.CloudConfiguration;
using Autodesk.Revit.CloudWorksharing.ModelData.Retries;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;
using Autodesk.RevitServer.Storage;
using DataStorageClient.Exceptions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;

#endregion References

namespace Autodesk.Revit.CloudWorksharing.ModelData.ModelService.SignedUriHelper
{
    /// <summary>
    ///     Downloads model data resources using cached signed URIs.
    /// </summary>
    public class ResourceDownloadHelper : IResourceDownloadHelper
    {
        /// <summary>
        /// With a value of 1 the loop in Download runs for i = 0 and i = 1: one first try plus one
        /// retry after a cache refresh.
        /// </summary>
        private const int MaxRetries = 1;
        private ICloudConfigurationProvider _cloudConfigurationProvider;
        private ModelServiceClientImplementation _modelServiceClientImplementation;
        private readonly SignedUriCache _signedDataUriCache;
        private Retry _mRetry;

        /// <summary>
        ///     Constructer include 3 parameters.
        /// </summary>
        /// <param name="cloudConfigurationProvider">The provider for all configuration settings related to revit cloud.</param>
        /// <param name="resourcesMap">List of resource.</param>
        /// <param name="accessToken"></param>
        public ResourceDownloadHelper(ICloudConfigurationProvider cloudConfigurationProvider, List<KeyValuePair<ModelDataResourceInfo, ModelDataResourceMetadata>> resourcesMap, ModelDataAccessToken accessToken)
        {
            _cloudConfigurationProvider = cloudConfigurationProvider;
            _modelServiceClientImplementation = new ModelServiceClientImplementation(cloudConfigurationProvider);
            _signedDataUriCache = new SignedUriCache(_cloudConfigurationProvider, accessToken);
            // Seeding the cache lets the first download of each listed resource skip the model
            // service call.
            _signedDataUriCache.AddItems(resourcesMap);
            // This retry wrapper is used only for the fallback request for a data URI in
            // GetCachedSignedURIAndDownloadResource, not for the storage download itself.
            _mRetry = new Retry(new GeneralRetryAlgo(5), true);
        }

        /// <summary>
        /// Function to execute download action.
        /// </summary>
        /// <param name="resourceToDownload">resource to download</param>
        public void Download(ResourceToDownload resourceToDownload)
        {
            for (int i = 0; i <= MaxRetries; i++)
            {
                // A new stopwatch per attempt means the time recorded covers only the attempt that
                // succeeded.
                Stopwatch stopWatch = new Stopwatch();
                stopWatch.Start();
                try
                {
                    GetCachedSignedURIAndDownloadResource(resourceToDownload);
                    stopWatch.Stop();
                    // The item is marked processed only after the file download returned, and the
                    // break ends the attempts.
                    _signedDataUriCache.SetItemProcessed(resourceToDownload.ResourceInfo, stopWatch.ElapsedMilliseconds);
                    break;
                }
                catch (AggregateException ex)
                {
                    // Only AggregateException is handled here; any other exception type leaves
                    // Download at once. A Forbidden status before the last attempt is treated as a
                    // stale signed URI, so the entry is refreshed and the loop tries again.
                    if (ex.GetBaseException() is HttpRequestStatusException && ((HttpRequestStatusException)ex.GetBaseException()).StatusCode == HttpStatusCode.Forbidden && i != MaxRetries)
                    {
                        _signedDataUriCache.RefreshCache(resourceToDownload);
                    }
                    else if (ex.GetBaseException() is HttpRequestStatusException && ((HttpRequestStatusException)ex.GetBaseException()).StatusCode == HttpStatusCode.Forbidden && i == MaxRetries)
                    {
                        // On the last attempt a Forbidden status is reported as corrupted model
                        // data, keeping the aggregate's first inner exception as the cause.
                        throw new ServerModelCorruptedException("Model missing bundle from S3", ex.InnerException);
                    }
                    else if (ex.GetBaseException().InnerException is IOException)
                    {
                        // ThrowLowDiskSpaceException throws in every branch, so an IO failure
                        // never leads to another attempt.
                        ThrowLowDiskSpaceException(ex.GetBaseException().InnerException);
                    }
                    else
                    {
                        // Rethrows the original aggregate with its stack trace for every other
                        // failure.
                        throw;
                    }
                }
            }
        }

        private void ThrowLowDiskSpaceException(Exception ex)
        {
            // Keeps the low 16 bits of the HResult, the Win32 error code part; for example
            // 0x80070070 becomes 0x70.
            int hResult = ex.HResult & ((1 << 16) - 1);
            if (hResult == 0x70) // ERROR_DISK_FULL
            {
                throw new InsufficientResourcesException("Low disk space", ex);
            }
            else
            {
                // Other IO errors are thrown as the bare IOException rather than the wrapping
                // aggregate.
                throw ex;
            }
        }

        /// <summary>
        ///     Function to execute download action.
        /// </summary>
        internal void GetCachedSignedURIAndDownloadResource(ResourceToDownload resourceToDownload)
        {
            // A cache hit avoids calling the service; a miss asks the service through the retry
            // wrapper using the session token, access token and resource info.
            Uri streamUrl = _signedDataUriCache.GetItem(resourceToDownload) ?? _mRetry.FuncWith3Params(_modelServiceClientImplementation.GetDataURI, resourceToDownload.SessionToken, resourceToDownload.ModelDataAccessToken, resourceToDownload.ResourceInfo);
            if (streamUrl != null)
            {
                DownloadFileFromRSStorage(resourceToDownload.SessionToken, streamUrl, resourceToDownload.LocalDataFile);
            }
            else
            {
                // Reached only when neither the cache nor the service produced a URI.
                throw new ServiceException("Cannot get signed URL for resource" + resourceToDownload.ResourceInfo.ToString());
            }
        }

        /// <summary>
        ///     Function to download with stream url.
        /// </summary>
        /// <param name="serviceModelSessionToken">session</param>
        /// <param name="streamUrl">stream url</param>
        /// <param name="strLocalDataFile">local data file</param>
        internal void DownloadFileFromRSStorage(ServiceModelSessionToken serviceModelSessionToken, Uri streamUrl, string strLocalDataFile)
        {
            // The configuration is rebuilt on every download, costing three blocking
            // cloud-settings lookups.
            RevitServerStorageConfiguration rsConfiguration = getRSStorageConfiguration(serviceModelSessionToken);
            IDataStorage dataStorage = DataStorageProvider.Instance.GetStorageProvider(rsConfiguration);

            var getDataRequest = new GetDataRequest { Uri = streamUrl };
            if (rsConfiguration != null)
            {
                // Copies the region and DataLocation attributes into the request metadata so the
                // provider knows which bucket and region to read.
                foreach (var entry in rsConfiguration.Attributes)
                {
                    getDataRequest.Metadata.Add(entry.Key, entry.Value);
                }
            }

            // The token is never cancelled, and the call blocks until the task ends; a null task
            // means nothing is waited on.
            var ret = dataStorage.GetFileAsync(getDataRequest, strLocalDataFile, new CancellationToken());
            if (ret != null)
                WaitHelper.WaitTask(ret);
        }

        internal RevitServerStorageConfiguration getRSStorageConfiguration(ServiceModelSessionToken sessionToken)
        {
            Dictionary<string, string> attributes = new Dictionary<string, string>();

            // Result blocks the caller, and a failed lookup surfaces as an AggregateException.
            string s3Region = _cloudConfigurationProvider.GetCloudSettings().GetS3BucketRegionAsync(sessionToken.ModelLocation.Region).Result;
            attributes.Add(_cloudConfigurationProvider.S3BucketRegionKey, s3Region);

            string s3BucketName = _cloudConfigurationProvider.GetCloudSettings().GetS3BucketNameAsync(sessionToken.ModelLocation.Region).Result;
            attributes.Add("DataLocation", s3BucketName);

            // The provider name is not added to the attributes; it is passed separately and used
            // by DataStorageProvider to pick the storage implementation.
            string dataStorageProviderName = _cloudConfigurationProvider.GetCloudSettings().GetDataStorageProviderNameAsync(sessionToken.ModelLocation.Region).Result;

            return new RevitServerStorageConfiguration(attributes, dataStorageProviderName);
        }

    }
}
