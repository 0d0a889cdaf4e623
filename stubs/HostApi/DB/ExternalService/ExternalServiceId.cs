// Stand-in for the host's API: the id of one of the host's external services, compared by its Guid.
using System;

namespace Autodesk.Revit.DB.ExternalService
{
    public class ExternalServiceId : GuidEnum
    {
        public ExternalServiceId(Guid guid) : base(new Autodesk.Revit.Proxy.DB.GuidEnumProxy(guid)) { }
    }
}
