// Stand-in for the host's API: ElementOwnerComparer, with the members the steel add-ins use.
namespace Autodesk.Revit.DB.Steel
{
    public class ElementOwnerComparer
    {
    }
}
