// Stand-in for the host CAD program: its export of the open model to IFC, as its headless engine runs it for the translation
// broker's CREATEIFC (part 014): "EXPORT_IFC:PATH,VERSION" (an IFCVersion name, e.g. IFC2x3 or IFC4x3).
using System;
using System.IO;
using Autodesk.Revit.DB.IFC;

namespace Host
{
    public static class IfcExportJob
    {
        public static string Export(HostSession session)
        {
            var arguments = (session.JobArguments ?? string.Empty).Split(',');
            if (arguments.Length != 2 || !Enum.TryParse(arguments[1], true, out IFCVersion version))
            {
                return "no IFC version";
            }
            var path = Path.GetFullPath(arguments[0]);
            var options = new IFCExportOptions { FileVersion = version };
            return session.ActiveUIDocument.Document.Export(Path.GetDirectoryName(path), Path.GetFileName(path), options) ? "exported" : "not exported";
        }
    }
}
