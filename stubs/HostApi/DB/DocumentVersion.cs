// Stand-in for the host's API: the version of a model (its id and how often it was saved), of an open document or of a file.
using System;

namespace Autodesk.Revit.DB
{
    public class DocumentVersion
    {
        public DocumentVersion(Guid versionGUID, int numberOfSaves)
        {
            VersionGUID = versionGUID;
            NumberOfSaves = numberOfSaves;
        }

        public Guid VersionGUID { get; }
        public int NumberOfSaves { get; }

        public bool IsEqual(DocumentVersion other) => other != null && other.VersionGUID == VersionGUID && other.NumberOfSaves == NumberOfSaves;
    }
}
