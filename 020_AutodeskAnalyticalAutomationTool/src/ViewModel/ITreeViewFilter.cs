/*
 * Defines item categories and a predicate that decides whether a BaseItem passes a tree-view
 * filter.
 */
namespace Autodesk.AnalyticalAutomationTools.ViewModel
{
    public enum ItemCategory
    {
        None = 0,
        Errors = 1,
        Warnings = 2,
        Ignored = 3
    }

    public interface ITreeViewFilter
    {
        bool Filter(BaseItem item);
    }
}
