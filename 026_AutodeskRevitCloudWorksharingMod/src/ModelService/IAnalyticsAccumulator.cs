/*
 * Contract for adding PAC cache durations per hit or miss result and for logging per-region
 * analytics data or errors.
 */
using Autodesk.Revit.CloudWorksharing.ModelData.PacCache;

namespace Autodesk.Revit.CloudWorksharing.ModelData.ModelService
{
    public interface IAnalyticsAccumulator
    {
        void Reset();
        void IncrementDuration(PacCacheResult result, long duration);
        void LogAnalyticsError(string region, PacCacheResult result, long duration);
        void LogAnalyticsData(string region, bool successful);
    }
}
