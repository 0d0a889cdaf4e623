// Stand-in for the host's API: decides whether an add-in's button is enabled.
namespace Autodesk.Revit.UI
{
    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories);
    }
}
