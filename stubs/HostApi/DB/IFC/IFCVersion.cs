// Stand-in for the host's API: the IFC schema versions an IFC export writes.
namespace Autodesk.Revit.DB.IFC
{
    public enum IFCVersion
    {
        Default = 0,
        IFC2x2 = 19,
        IFC2x3 = 20,
        IFCCOBIE = 21,
        IFCBCA = 22,
        IFC2x3CV2 = 24,
        IFC4 = 25,
        IFC4x3,
    }
}
