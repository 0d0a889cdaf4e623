using System;
using System.Collections.Generic;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement
{
    /// <summary>
    /// Plain data holder for one cloud project (a class despite the I- name, like IModel); the
    /// external services say where the project lives in the document-management service.
    /// </summary>
    public class IProject
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public int Version { get; set; }
        public IList<IExternalService> ExternalServices { get; set; }
    }
}
