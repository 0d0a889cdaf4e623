using System;

namespace Autodesk.Revit.CloudWorksharing.ModelData
{
    // This interface provides a unified access to the local document metadata.
    public interface ILocalDocumentMetadataAccessor
    {
        /// <summary>
        /// Identifies the latest version this local copy knows of, by episode, number and version
        /// URN.
        /// </summary>
        Guid LatestEpisodeGuid { get; }
        int LatestVersionNumber { get; }
        string LatestVersionUrn { get; }
        string Region { get; }
        Guid ProjectGuid { get; }
        Guid CentralModelGuid { get; }
        Guid LocalModelGuid { get; }
    }
}
