/*
 * Settable model record, returned by GetModels in the client access interface; nothing is
 * validated.
 */
using System;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement
{
    public class IModel
    {
        public Guid Id { get; set; }
        public string LogicalPath { get; set; }
        public string LineageURN { get; set; }
        public string Name { get; set; }
    }
}
