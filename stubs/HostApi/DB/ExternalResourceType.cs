// Stand-in for the host's API: a kind of external resource (such as a linked model), compared by its Guid.
using System;

namespace Autodesk.Revit.DB
{
    public class ExternalResourceType : GuidEnum
    {
        public ExternalResourceType(Guid guid) : base(new Autodesk.Revit.Proxy.DB.GuidEnumProxy(guid)) { }
    }
}
