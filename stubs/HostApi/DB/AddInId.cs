// Stand-in for the host's API: the id of an add-in.
using System;

namespace Autodesk.Revit.DB
{
    public class AddInId
    {
        public AddInId(Guid guid)
        {
            GUID = guid;
        }

        public Guid GUID { get; }

        public Guid GetGUID() => GUID;
    }
}
