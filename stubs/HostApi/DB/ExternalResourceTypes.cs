// Stand-in for the host's API: the host's own kinds of external resources.
using System;

namespace Autodesk.Revit.DB
{
    public static class ExternalResourceTypes
    {
        public static class BuiltInExternalResourceTypes
        {
            public static ExternalResourceType RevitLink { get; } = new ExternalResourceType(new Guid("5c1f0e9a-2b6d-4c1e-9f3a-0b11c10d1001"));
        }
    }
}
