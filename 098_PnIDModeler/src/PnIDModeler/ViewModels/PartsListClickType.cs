/*
 * Names the four actions a user can take on a row in the parts list.
 */
namespace PnIDModeler.ViewModels
{
    public enum PartsListClickType
    {
        PlacePart,
        MapToExisting,
        ClearMapping,
        IgnorePart
    }
}
