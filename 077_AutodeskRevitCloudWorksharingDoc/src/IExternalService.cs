using System.Collections.Generic;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement
{
    /// <summary>
    /// Plain data holder for one external service of a project: the service name, the project's id
    /// in that service, and its other keys (hub, region, folder) in Data.
    /// </summary>
    public class IExternalService
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public IDictionary<string, object> Data { get; set; }
    }
}
