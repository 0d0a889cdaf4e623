// Stand-in for the host's API: the file formats an IFC export writes.
namespace Autodesk.Revit.DB.IFC
{
    public enum IFCFileFormat
    {
        Ifc,
        IfcXML,
        IfcZIP,
        IfcXMLZIP,
    }
}
