// Stand-in for the host's API: which of the host's snappers ask the snapping servers.
using System;

namespace Autodesk.Revit.DB.ExternalService
{
    [Flags]
    public enum SnappingServers
    {
        None = 0,
        RevitSnappers = 1,
        RevitSnappers2 = 2,
    }
}
