using System;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Brushes = System.Windows.Media.Brushes;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;

namespace Autodesk.AnalyticalAutomationTools.ViewModel
{
  /// <summary>
  /// A class that represents a tree item.
  /// </summary>
  public class BaseItem : NotifyPropertyChanged
  {
    /// <summary>
    /// The tree view item header.
    /// </summary>
    string header = string.Empty;

    /// <summary>
    /// The icon name.
    /// </summary>
    string iconName = string.Empty;

    /// <summary>
    /// The icon brush.
    /// </summary>
    System.Windows.Media.Brush iconFill = new System.Windows.Media.BrushConverter().ConvertFrom("#FF000000") as SolidColorBrush;
    
    /// <summary>
    /// The element for the main item.
    /// </summary>
    ElementId id = ElementId.InvalidElementId;

    /// <summary>
    /// The child items.
    /// </summary>
    ObservableCollection<BaseItem> children = new ObservableCollection<BaseItem>();

    /// <summary>
    /// A tree node for model-check results. Visibility drives filtering, and VisibleCount counts
    /// only visible direct children.
    /// </summary>
    private bool isExpanded;
    private bool isSelected;
    /// <summary>
    /// This starts at the enum default, Visible, so new items count as shown before any filter
    /// runs.
    /// </summary>
    private System.Windows.Visibility visibility;

    /// <summary>
    /// Null means the item has no category.
    /// </summary>
    private ItemCategory? category;

    /// <summary>
    /// The item heading.
    /// </summary>
    public string Header
    {
      get
      {
        return header;
      }

      set
      {
        header = value;
        OnPropertyChanged("Header");
      }
    }

    /// <summary>
    /// The ID to link to the node item.
    /// </summary>
    public ElementId Id
    {
      get
      {
        return id;
      }

      set
      {
        id = value;
        OnPropertyChanged("Id");
      }
    }

    /// <summary>
    /// Is the item currently expanded in the view.
    /// </summary>
    public bool IsExpanded
    {
      get
      {
        return isExpanded;
      }

      set
      {
        isExpanded = value;
        OnPropertyChanged("IsExpanded");
      }
    }

    /// <summary>
    /// Is the item currently selected.
    /// </summary>
    public bool IsSelected
    {
      get
      {
        return isSelected;
      }

      set
      {
        isSelected = value;
        OnPropertyChanged("IsSelected");
      }
    }

    /// <summary>
    /// Defines the visibility property for this item.
    /// We can implement a filter by updating this value.
    /// </summary>
    public System.Windows.Visibility Visibility
    {
      get
      {
        return visibility;
      }
      set
      {
        visibility = value;
        OnPropertyChanged("Visibility");
        // FilterRecursively sets a parent's Visibility after its children. That is what raises the
        // parent's VisibleCount notification, because a child changing its own visibility does not
        // notify its parent.
        OnPropertyChanged("VisibleCount");
      }
    }

    /// <summary>
    /// The number of visible row items.
    /// </summary>
    public int VisibleCount
    {
      get
      {
        // Only direct children are counted, not grandchildren. For example, three children with
        // one collapsed gives 2.
        return Children.Count(x => x.Visibility == System.Windows.Visibility.Visible);
      }
    }

    /// <summary>
    /// A collection of child items. Currently, supported by 2 level indentation only.
    /// </summary>
    public ObservableCollection<BaseItem> Children
    {
      get
      {
        return children;
      }

      set
      {
        children = value;
        OnPropertyChanged("Children");
        // Replacing the collection raises VisibleCount. Adding to or removing from the existing
        // collection does not.
        OnPropertyChanged("VisibleCount");
      }
    }

    /// <summary>
    /// The associated category value for a tree item.
    /// </summary>
    public ItemCategory? Category
    {
      get
      {
        return category;
      }

      set
      {
        category = value;
        OnPropertyChanged("Category");
      }
    }

    /// <summary>
    /// The predefined icon name.
    /// </summary>
    public string IconName
    {
      get
      {
        return iconName;
      }

      set
      {
        iconName = value;
        OnPropertyChanged("IconName");
      }
    }

    /// <summary>
    /// The brush associated to the icon.
    /// </summary>
    public System.Windows.Media.Brush IconFill
    {
      get
      {
        return iconFill;
      }

      set
      {
        iconFill = value;
        OnPropertyChanged("IconFill");
      }
    }

    /// <summary>
    /// Default constructor
    /// </summary>
    /// <param name="header">The tree view item header string.</param>
    /// <param name="id">The element assigned to that tree view item (optional).</param>
    /// <param name="itemCategory">The category of the tree view item (optional).</param>
    public BaseItem(string header, ElementId id = null, ItemCategory? itemCategory = null)
    {
      Header = header;

      // A null id keeps InvalidElementId.
      if (id != null)
      {
        Id = id;
      }

      // The field is assigned directly, so no Category notification fires during construction.
      category = itemCategory;
    }
  }
}
