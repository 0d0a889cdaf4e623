// Stand-in for the host's API: the keys of the analytics data that the cloud collaboration session gathers.
namespace Autodesk.Revit.C4R
{
    public enum SkyscraperFacetConstants
    {
        SkyscraperTimeKey,
        SkyscraperOperationKey,
        SkyscraperResultKey,
        SkyscraperRegionKey,
        SkyscraperModelFileSize,
        CacheHitCount,
        CacheMissCount,
        CloudWorksharingOperation,
        CloudWorksharingRegion,
        CloudWorksharingExitStatus,
        CloudWorksharingTotalPACPreparationTimeMilliSec,
        ModelSizeInBytes,
        Operation,
        HubId,
        CorrelationId,
        OperationResult,
        SyncWithCentralIsConcurrent,
    }
}
