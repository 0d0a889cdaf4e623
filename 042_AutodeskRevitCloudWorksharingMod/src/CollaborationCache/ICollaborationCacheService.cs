/*
 * Declares one operation in three overloads. Each writes an RVT file to a destination path from a
 * central model, identified by region, project GUID and model GUID. The overloads differ only in
 * how a version is picked: none, a version URN, or a timeline version number.
 */
using System;

namespace Autodesk.Revit.CloudWorksharing.ModelData.CollaborationCache
{
    public interface ICollaborationCacheService
    {
        void CreateRvtFileFromCentralModel(string strDestinationPath,
            string region,
            Guid projectGuid,
            Guid modelGuid,
            bool bAsLocal,
            bool bOverwrite);

        void CreateRvtFileFromCentralModel(string strDestinationPath,
            string region,
            Guid projectGuid,
            Guid modelGuid,
            string versionUrn,
            bool bAsLocal,
            bool bOverwrite);

        void CreateRvtFileFromCentralModel(string strDestinationPath,
            string region,
            Guid projectGuid,
            Guid modelGuid,
            int timelineVersion,
            bool bAsLocal,
            bool bOverwrite);
    }
}
