using Autodesk.AnalyticalAutomationTools.ViewModel;
using Autodesk.Revit.DB;
using System;
using System.Linq;

namespace Autodesk.AnalyticalAutomationTools.ViewModel
{
  /// <summary>
  /// Defines basic search capabilities. A client may add additional search criteria through a secondary filter.
  /// </summary>
  public sealed class DefaultTreeViewFilter : ITreeViewFilter
  {
    /// <summary>
    /// Defines a search text criteria.
    /// </summary>
    public string SearchText { get; set; } = string.Empty;

    /// <summary>
    /// Defines the secondary filter object.
    /// </summary>
    public ITreeViewFilter AdditionalFilter { get; set; }

    /// <summary>
    /// Applies a filter criteria by examining all child elements and label strings.
    /// </summary>
    /// <param name="item">The data item representing a node in the tree view.</param>
    /// <returns>Yes/No</returns>
    public bool Filter(BaseItem item)
    {
      if (item != null)
      {
        // The filter is applied by examining all children first. This also means that
        // if one of the lower levels contains a match then the whole sub-tree will pass the filter.
        foreach (BaseItem childItem in item.Children)
        {
          // Any matching descendant makes this item pass, even when its own header does not match.
          if (Filter(childItem))
          {
            return true;
          }
        }
      
        if (AdditionalFilter != null)
        {
          // When set, the additional filter must accept the item before the text check runs. If it
          // rejects the item, the result is false.
          if (AdditionalFilter.Filter(item))
          {
            return FilterByText(item);
          }
        }
        else
        {
          return FilterByText(item);
        }
      }

      return false;
    }

    /// <summary>
    /// Applies the default textual filter.
    /// </summary>
    /// <param name="item">The data item representing a node in the tree view.</param>
    /// <returns>Yes/No</returns>
    private bool FilterByText(BaseItem item)
    {
      var textContent = item.Header;
      // Empty search text lets every item through, subject only to the additional filter.
      if (string.IsNullOrEmpty(SearchText))
      {
        return true;
      }
      // This is a case-insensitive substring match. For example, "beam" matches "Steel Beam 12".
      return textContent.IndexOf(SearchText, StringComparison.InvariantCultureIgnoreCase) >= 0;
    }
  }
}
