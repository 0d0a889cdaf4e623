using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DynamoPlayer;

namespace Autodesk.AnalyticalAutomationTools.ViewModel
{
  /// <summary>
  /// A static class implementing extension methods for ViewModel classes.
  /// </summary>
  public static class ViewModelExtensions
  {
    /// <summary>
    /// Gets only the selected items by examining the visibility of the current item.
    /// Moves recursively through the child items of the argument.
    /// </summary>
    /// <param name="item">The item from which to retrieve selection.</param>
    /// <param name="doc">The document to validate</param>
    /// <returns>A list of selected element ids.</returns>
    public static List<ElementId> GetSelectedItems(this BaseItem item, Document doc)
    {
      if (item == null || doc == null)
      {
        return new List<ElementId>();
      }

      List<ElementId> selected = new List<ElementId>();
      // "Selected" here means visible after filtering: IsSelected is not consulted. Items whose id
      // no longer resolves in doc, including InvalidElementId, are skipped.
      if (item.Visibility == System.Windows.Visibility.Visible &&
        doc.GetElement(item.Id) != null)
      {
        selected.Add(item.Id);
      }

      // Children are walked whatever the parent's visibility. Results come depth-first, parent
      // before children, and duplicates are kept.
      foreach (var child in item.Children)
      {
        selected.AddRange(child.GetSelectedItems(doc));
      }

      return selected;
    }

    /// <summary>
    /// Gets the script by which to run the Dynamo script player.
    /// </summary>
    /// <param name="modelCheck">The model check desired.</param>
    /// <returns>The script name.</returns>
    public static string GetScriptName(this ModelCheckType modelCheck)
    {
      switch (modelCheck)
      {
        case ModelCheckType.ModelConnectivity:
          // A check not listed here gives an empty script name.
          return "EvaluateModelConnectivity.dyn";

        case ModelCheckType.AlignmentToLevels:
          return "EvaluateLevelAlignment.dyn";

        default:
          return string.Empty;
      }
    }

    /// <summary>
    /// Gets the input node identifier.
    /// </summary>
    /// <param name="modelCheck">The model check desired.</param>
    /// <returns>The input node identifier.</returns>
    public static Guid GetInputNodeId(this ModelCheckType modelCheck)
    {
      switch (modelCheck)
      {
        case ModelCheckType.ModelConnectivity:
        case ModelCheckType.AlignmentToLevels:
          // Both checks use the same selection input node id. Unlisted checks give Guid.Empty.
          return new Guid("742f44cf35bf47c8b1b66af2cd3080dd");

        default:
          return Guid.Empty;
      }
    }

    /// <summary>
    /// Gets unique identifier for each element from the specified collection.
    /// </summary>
    /// <param name="ids">The collection of elements to use.</param>
    /// <param name="doc">The document from which to retrieve elements.</param>
    /// <returns>A list of unique identifiers of the existing elements.</returns>
    public static List<string> GetUniqueIds(this ICollection<ElementId> ids, Document doc)
    {
      List<string> uniqueIds = new List<string>();
      foreach (var item in ids)
      {
        // Ids that no longer resolve are dropped, so the result can be shorter than the input.
        Element e = doc.GetElement(item);
        if (e != null)
        {
          uniqueIds.Add(e.UniqueId);
        }
      }

      return uniqueIds;
    }

    /// <summary>
    /// Gets a brush associated with a specified tree view item category value.
    /// </summary>
    /// <param name="type">The tree view item category.</param>
    /// <returns>A solid color brush.</returns>
    public static System.Windows.Media.SolidColorBrush GetBrushForCategory(this ItemCategory type)
    {
      System.Windows.Media.BrushConverter convertor = new System.Windows.Media.BrushConverter();
      System.Windows.Media.SolidColorBrush brush = null;
      // Any category outside these three cases returns null, which leaves the item's IconFill
      // null.
      switch (type)
      {
        // Error
        case ItemCategory.Errors:
          // The colour follows the theme at call time. Brushes already assigned are not updated
          // when the theme changes.
          if (UIThemeManager.CurrentTheme == UITheme.Dark)
          {
            brush = convertor.ConvertFrom("#DD2222") as System.Windows.Media.SolidColorBrush;
          }
          else
          {
            brush = convertor.ConvertFrom("#EB5555") as System.Windows.Media.SolidColorBrush;
          }
          break;

        // Warning
        case ItemCategory.Warnings:
          if (UIThemeManager.CurrentTheme == UITheme.Dark)
          {
            brush = convertor.ConvertFrom("#FAA21B") as System.Windows.Media.SolidColorBrush;
          }
          else
          {
            brush = convertor.ConvertFrom("#FBB549") as System.Windows.Media.SolidColorBrush;
          }
          break;

        // Ignored
        case ItemCategory.Ignored:
          // Ignored uses the same colour in both themes.
          if (UIThemeManager.CurrentTheme == UITheme.Dark)
          {
            brush = convertor.ConvertFrom("#8558C5") as System.Windows.Media.SolidColorBrush;
          }
          else
          {
            brush = convertor.ConvertFrom("#8558C5") as System.Windows.Media.SolidColorBrush;
          }
          break;
      }

      return brush;
    }

    /// <summary>
    /// Gets a tree view item instance. The category is initialized.
    /// </summary>
    /// <param name="header">The tree view item header.</param>
    /// <param name="id">The element id to associate with that item.</param>
    /// <param name="itemCategory">The category of the tree view item.</param>
    /// <returns>A tree view item instance.</returns>
    public static BaseItem CreateItem(this string header, ElementId id, ItemCategory itemCategory)
    {
      BaseItem item = new BaseItem(header, id, itemCategory);
      item.IconFill = itemCategory.GetBrushForCategory();
      // The icon name is fixed, and only its fill varies by category.
      item.IconName = "PlaybackRecordS";
      return item;
    }

    /// <summary>
    /// Traverses a collection of tree view items to find displayed elements only.
    /// </summary>
    /// <param name="collection">A collection of tree view items.</param>
    /// <param name="predicate">The filter criteria.</param>
    public static void ApplyFilter(this ObservableCollection<BaseItem> collection, Predicate<BaseItem> predicate)
    {
      if (collection == null || collection.Count == 0 || predicate == null)
      {
        return;
      }

      foreach (var item in collection)
      {
        FilterRecursively(item, predicate);
      }
    }

    /// <summary>
    /// Recursively goes by all trees starting with the item argument.
    /// Uses a filter lambda to filter the values by text.
    /// </summary>
    /// <param name="item">A base item, the main tree item.</param>
    /// <param name="predicate">The filter criteria.</param>
    public static void FilterRecursively(this BaseItem item, Predicate<BaseItem> predicate)
    {
      if (item == null || predicate == null)
      {
        return;
      }

      // Handle leaf items.
      if (item.Children.Count == 0)
      {
        item.Visibility = predicate.Invoke(item) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
      }

      // Children must be filtered before the parent's visibility is set, because that step reads
      // their VisibleCount.
      foreach (var child in item.Children)
      {
        FilterRecursively(child, predicate);
      }

      // Handle the parent item.
      if (item.Children.Count > 0)
      {
        item.Visibility = item.VisibleCount > 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
      }
    }

    /// <summary>
    /// Recursively goes by all trees starting with the item argument to deselect the items 
    /// in the tree view control.
    /// </summary>
    /// <param name="item">A main item to process.</param>
    public static void UnselectItems(this BaseItem item)
    {
      if (item != null)
      {
        item.IsSelected = false;
        // Items are collapsed as well as deselected, throughout the subtree.
        item.IsExpanded = false;
        foreach (var child in item.Children)
        {
          UnselectItems(child);
        }
      }
    }
  }
}
