// Stand-in for the host's API: how a new family instance takes part in the structure.
namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType
    {
        NonStructural,
        Beam,
        Brace,
        Column,
        Footing,
        UnknownFraming,
    }
}
