// Stand-in for the host's API: the id of an updater, the add-in's id and the updater's own.
using System;

namespace Autodesk.Revit.DB
{
    public class UpdaterId
    {
        public UpdaterId(AddInId addInId, Guid guid)
        {
            AddInId = addInId;
            Guid = guid;
        }

        public AddInId AddInId { get; }
        public Guid Guid { get; }
        public Guid GetGUID() => Guid;

        public override bool Equals(object obj) => obj is UpdaterId other && other.Guid == Guid && other.AddInId?.GUID == AddInId?.GUID;
        public override int GetHashCode() => Guid.GetHashCode();
    }
}
