/*
 * Caches signed download URIs for a fixed set of model-data resources and fetches them from the
 * model service in batches sized by the observed download speed. AddItems fills the list once with
 * entries that have no URI. GetItem calls RefreshCache when an entry lacks a URI, and RefreshCache
 * requests URIs for the first entries still in the list. SetItemProcessed removes finished entries
 * and adds their size and time to running totals. Later batches therefore start at unprocessed
 * resources and grow or shrink with throughput.
 */
#region References

using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.CloudConfiguration;
using Autodesk.Revit.CloudWorksharing.ModelData.ModelService.SignedUriHelper;
using Autodesk.Revit.CloudWorksharing.ModelData.Retries;

#endregion References

namespace Autodesk.Revit.CloudWorksharing.ModelData.ModelService.SignedUriHelper
{
    public class SignedUriCache
    {
        //Variables

        #region Private Variables

        private readonly ModelServiceClientImplementation _modelServiceClientImplementation;
        /// <summary>
        /// Set by the first AddItems call; any later call throws.
        /// </summary>
        private bool _written;
        /// <summary>
        /// Shared by GetItem, SetItemProcessed and RefreshCache. GetItem calls RefreshCache while
        /// already holding it, which works because C# locks are re-entrant.
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// Holds only resources that are not yet processed, in the order given to AddItems; batches
        /// are always taken from the front.
        /// </summary>
        private List<SignedUriCacheEntry> _cacheEntries;
        /// <summary>
        /// Bytes and milliseconds summed over all finished downloads; both start at zero and only
        /// grow.
        /// </summary>
        private ulong _totalSize;
        private long _totalTime;
        /// <summary>
        /// Batch size used before any download finishes, and also the cap on how many entries later
        /// batch sizing scans.
        /// </summary>
        private const int InitialBatchSize = 100;
        /// <summary>
        /// Time budget for one batch, 120,000 ms, which turns the measured speed into a byte limit.
        /// </summary>
        private TimeSpan _acceptableTimeToDownload = TimeSpan.FromMinutes(2);
        private ModelDataAccessToken _accessToken;
        private Retry _mRetry;

        #endregion Private Variables

        //API
        #region Constructors

        public SignedUriCache(ICloudConfigurationProvider cloudConfigurationProvider, ModelDataAccessToken accessToken)
        {
            _modelServiceClientImplementation = new ModelServiceClientImplementation(cloudConfigurationProvider);
            _cacheEntries = new List<SignedUriCacheEntry>();
            _accessToken = accessToken;
            _mRetry = new Retry(new GeneralRetryAlgo(5), true);
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Each entry starts with a null URI and the resource size from its metadata, so the first
        /// GetItem always triggers a refresh.
        /// </summary>
        public void AddItems(IList<KeyValuePair<ModelDataResourceInfo, ModelDataResourceMetadata>> modelData)
        {
            if (_written)
            {
                throw new Exception("You may only write to the SignedUriCache once");
            }
            foreach (KeyValuePair<ModelDataResourceInfo, ModelDataResourceMetadata> resource in modelData)
            {
                _cacheEntries.Add(new SignedUriCacheEntry(resource.Key, resource.Value.ResourceSize, null));
            }
            _written = true;
        }

        public Uri GetItem(ResourceToDownload resourceToDownload)
        {
            lock (_lock)
            {
                // Single throws if the resource is not in the list, for example because it was
                // already processed, or if it appears twice.
                var item = _cacheEntries.Single(i => i.ResourceInfo.Equals(resourceToDownload.ResourceInfo));
                // An entry with no URI, either new or not matched by the last refresh, triggers a
                // refresh of the next batch and a repeated lookup. The result can still be null.
                if (item?.Uri == null)
                {
                    RefreshCache(resourceToDownload);
                    item = _cacheEntries.Single(i => i.ResourceInfo.Equals(resourceToDownload.ResourceInfo));
                }
                return item?.Uri;
            }
        }

        public void SetItemProcessed(ModelDataResourceInfo resource, long timeSpan)
        {
            lock (_lock)
            {
                // Uses the same lookup as GetItem, so a resource must still be listed when it is
                // marked processed.
                var entry = _cacheEntries.Single(entry => entry.ResourceInfo.Equals(resource));
                _totalSize += entry.ResourceSize;
                _totalTime += timeSpan;
                // Removing the entry keeps the front of the list on unprocessed resources for the
                // next refresh.
                _cacheEntries.Remove(entry);
            }
        }

        /// <summary>
        /// Recalculates the batch size and retrieves signed URIs for the next batch of resources.
        /// </summary>
        /// <param name="resourceToDownload">The resource whose session token is used for the request.</param>
        public void RefreshCache(ResourceToDownload resourceToDownload)
        {
            lock (_lock)
            {
                var batchSize = this.CalculateAverageAmountOfResources();

                //Make sure we do not go over the number of cache entries left to process
                var workingSet = _cacheEntries.Take(batchSize).ToList();
                // URIs for the whole batch come back in one request, wrapped in the retry helper,
                // as a dictionary keyed by a composite string.
                var dataUrisDict = _mRetry.FuncWith3Params(_modelServiceClientImplementation.GetDataURIsList, resourceToDownload.SessionToken, _accessToken, workingSet.Select(x => x.ResourceInfo).ToList());
                DataStorageClientUtils.LogMessage($"REVIT-Client: {dataUrisDict.Count} elements got DataUrls. {DateTime.UtcNow}");
                workingSet.ForEach(resource =>
                {
                    // The key has the form Revision|ResourceNumber|ResourceType. A resource with
                    // no matching key keeps the URI it already had.
                    string lookupKey = resource.ResourceInfo.Revision.ToString() + '|' + resource.ResourceInfo.ResourceId.ResourceNumber.ToString() + '|' + resource.ResourceInfo.ResourceId.ResourceType.ToString();
                    Uri dataURI;
                    if (dataUrisDict.TryGetValue(lookupKey, out dataURI))
                    {
                        resource.Uri = dataURI;
                    }
                });
            }
        }

        #endregion Public Methods

        //Business Logic

        #region Private Methods

        /// <summary>
        /// Based on the average download speed, how many resources should we process at once.
        /// </summary>
        private int CalculateAverageAmountOfResources()
        {
            int batchSize = 0;
            ulong sizeTotal = 0;

            //Base case where we have no downloaded anything yet.
            if (_totalSize == 0)
            {
                // No download has finished yet, so the fixed batch of 100 is used.
                return InitialBatchSize;
            }

            //Average amount of bytes downloaded per timespan.
            ulong averageDataSpeed = _totalSize / (ulong)_totalTime;
            // Bytes per ms times 120,000 ms gives the byte budget. For example, 50,000,000 bytes
            // in 10,000 ms is 5,000 bytes/ms, a budget of 600,000,000 bytes. The integer division
            // truncates, so under 1 byte/ms the budget is 0 and the batch is empty.
            double maxBatchSize = averageDataSpeed * _acceptableTimeToDownload.TotalMilliseconds;
            foreach (SignedUriCacheEntry entry in _cacheEntries.Take(InitialBatchSize))
            {
                // The check comes before the add, so the last entry taken may push the total past
                // the budget. No more than 100 entries are counted.
                if (maxBatchSize <= sizeTotal)
                {
                    break;
                }

                sizeTotal += entry.ResourceSize;
                batchSize++;
            }

            DataStorageClientUtils.LogMessage($"REVIT-Client: An average downloading speed is {averageDataSpeed} bytes per millisecond. {DateTime.UtcNow}");
            return batchSize;
        }

        #endregion Private Methods
    }

    /// <summary>
    /// One cached resource: its identity, its size from metadata, and its signed URI once
    /// RefreshCache sets it.
    /// </summary>
    public class SignedUriCacheEntry
    {
        public ModelDataResourceInfo ResourceInfo { get; set; }
        public Uri Uri { get; set; }
        public ulong ResourceSize { get; private set; }

        public SignedUriCacheEntry(ModelDataResourceInfo resourceInfo, ulong resourceSize, Uri uri)
        {
            ResourceInfo = resourceInfo;
            Uri = uri;
            ResourceSize = resourceSize;
        }
    }
}
