/*
 * Pairs the model's data state (up to date, out of date or version archived) with its runtime
 * state. GetModelStates returns this pair.
 */
namespace Autodesk.Revit.CloudWorksharing.ModelData.DataContracts
{
    public enum ModelDataState
    {
        UpToDate = 0,
        OutOfDate = 1,
        VersionArchived = 2
    }

    public enum ModelRuntimeState
    {
        None = 0,
        SyncQueueEnabled = 1
    }

    public class ModelStates
    {
        public ModelDataState DataState { get; set; }
        public ModelRuntimeState RuntimeState { get; set; }
    }
}
