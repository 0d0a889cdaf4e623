/*
 * Chooses latest or full revisions when reading, each with a verbose variant. BeginReadData takes
 * this value.
 */
namespace Autodesk.Revit.CloudWorksharing.ModelData.DataContracts
{
    public enum ReadDataOption
    {
        LatestRevisions = 0,
        LatestRevisionsVerbose = 1,
        FullRevisions = 2,
        FullRevisionsVerbose = 3
    }
}
