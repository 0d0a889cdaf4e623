using System;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.CloudWorksharing.UI
{
    /// <summary>
    /// Opens cloud models for the user: the live model, or a past version of it. Part 017 implements it and registers it for the extended API.
    /// </summary>
    public interface ICloudWorksharingDataOperationsUiService
    {
        void OpenModel(string region, Guid projectGuid, Guid modelGuid, string modelType, string displayName, OpenOptions oopts);

        void OpenModelAtVerison(string region, Guid projectGuid, Guid modelGuid, string modelType, int version, string displayName,
            string displayTime, int displayVersion, OpenOptions oopts);
    }
}
