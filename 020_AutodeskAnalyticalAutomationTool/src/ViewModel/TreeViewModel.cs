using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.Weave.Wpf.Commands;

namespace Autodesk.AnalyticalAutomationTools.ViewModel
{
  /// <summary>
  /// A class that represents a tree view model.
  /// </summary>
  public class TreeViewModel : ViewModelBase
  {
    /// <summary>
    /// Defines a filter implementation. Optional dependency.
    /// </summary>
    public ITreeViewFilter TreeViewFilter { get; set; } = new DefaultTreeViewFilter();

    private ObservableCollection<BaseItem> _children = new ObservableCollection<BaseItem>();
    private ObservableCollection<BaseItem> _selectedItems = new ObservableCollection<BaseItem>();

    /// <summary>
    /// Defines the collection of selected items (multi-select).
    /// </summary>
    public ObservableCollection<BaseItem> SelectedItems
    {
      get
      {
        return _selectedItems;
      }

      set
      {
        _selectedItems = value;
        OnPropertyChanged("SelectedItems");
      }
    }

    /// <summary>
    /// A collection of child items. Currently, supporting 2 level tree view.
    /// </summary>
    public ObservableCollection<BaseItem> Children
    {
      get
      {
        return _children;
      }

      set
      {
        _children = value;
        OnPropertyChanged("Children");
      }
    }

    /// <summary>
    /// Selection changed command.
    /// </summary>
    public IRelayCommand SelectedItemChangedCommand { get; set; }

    /// <summary>
    /// Search box text changed command.
    /// </summary>
    public IRelayCommand TextChangedCommand { get; set; }

    /// <summary>
    /// The CTRL+C handler.
    /// </summary>
    public IRelayCommand CopyItemCommand { get; set; }

    /// <summary>
    /// The default constructor.
    /// </summary>
    public TreeViewModel()
    {
      // SelectedItemChangedCommand is not created here and stays null until the owner assigns it.
      TextChangedCommand = new RelayCommand<TextChangedEventArgs>(OnSearchTextChanged);
      CopyItemCommand = new RelayCommand<KeyEventArgs>(OnCopyItemCommand);
    }

    /// <summary>
    /// Initializes default property values.
    /// </summary>
    public void InitDefaults()
    {
      // The collections are cleared in place so bindings on these instances stay attached.
      // Replacing them would need the setters.
      SelectedItems.Clear();
      Children.Clear();
    }

    /// <summary>
    /// Applies filter to the collection of child items.
    /// </summary>
    public void ApplyFilter()
    {
      // A null filter leaves every item's visibility as it was.
      if (TreeViewFilter != null)
      {
        Children.ApplyFilter(TreeViewFilter.Filter);
      }
    }

    /// <summary>
    /// Handles search box text changes.
    /// </summary>
    /// <param name="args">The event parameters.</param>
    private void OnSearchTextChanged(TextChangedEventArgs args)
    {
      if (args != null)
      {
        TextBox searchBox = args.Source as TextBox;
        if (searchBox != null)
        {
          // Search text reaches only a DefaultTreeViewFilter. Other filters still run but see no
          // text. When args is null, the filter is reapplied with the current text.
          if (TreeViewFilter is DefaultTreeViewFilter searchBoxFilter)
          {
            searchBoxFilter.SearchText = searchBox.Text;
          }
        }
      }

      ApplyFilter();
    }

    /// <summary>
    /// Handles CTRL+C command.
    /// </summary>
    /// <param name="args">The event parameters.</param>
    private void OnCopyItemCommand(KeyEventArgs args)
    {
      if (SelectedItems.Count > 0)
      {
        // Headers are sorted in the current culture's string order, not selection order, and
        // joined one per line. For example, selecting "Wall 2" then "Beam 1" copies "Beam 1" above
        // "Wall 2".
        var itemsAsStrings = SelectedItems.Select(x => x.Header).ToList();
        if (itemsAsStrings.Count > 0)
        {
          itemsAsStrings.Sort();
          var stringToCopy = string.Join(Environment.NewLine, itemsAsStrings);
          // This is empty only when a single item with an empty header is selected. Several empty
          // headers still join into line breaks.
          if (!string.IsNullOrEmpty(stringToCopy))
          {
            System.Windows.Clipboard.SetText(stringToCopy);
          }
        }
      }
    }
  }
}
