/*
 * Reports the conversion command available at all times, ignoring the application and selection.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace RFAToAXMAddon
{
    public class RFAToAXMAvailabilityCheck : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return true;
        }
    }
}
