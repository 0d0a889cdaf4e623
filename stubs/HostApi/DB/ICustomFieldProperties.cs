// Stand-in for the host's API: the settings of a schedule's custom field, which its edit-properties server edits.
namespace Autodesk.Revit.DB
{
    public interface ICustomFieldProperties
    {
    }
}
