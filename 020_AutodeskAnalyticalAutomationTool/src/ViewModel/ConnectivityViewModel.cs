using Autodesk.AnalyticalAutomationTools.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Weave.Wpf.Commands;

namespace Autodesk.AnalyticalAutomationTools.ViewModel
{
  /// <summary>
  /// A class that represents a model connectivity view model.
  /// </summary>
  public class ConnectivityViewModel : ViewModelBase
  {
    /// <summary>
    /// This is stored as given. Nothing here derives it from ConnectedNodesCount and
    /// TotalNodesCount, so its scale is set by whoever assigns it.
    /// </summary>
    double _connectivityPercentage = 0.0;
    long _connectedNodesCount = 0;
    long _totalNodesCount = 0;
    long _errorsCount = 0;
    long _warningsCount = 0;
    long _ignoredCount = 0;
    /// <summary>
    /// One tree is created per view model. Replacing it through TreeView raises a notification so
    /// bindings follow the new instance.
    /// </summary>
    TreeViewModel _treeView = new TreeViewModel();

    /// <summary>
    /// The ratio between the number of connected nodes and the total number of nodes.
    /// </summary>
    public double ConnectivityPercentage
    {
      get
      {
        return _connectivityPercentage;
      }

      set
      {
        _connectivityPercentage = value;
        OnPropertyChanged("ConnectivityPercentage");
      }
    }

    /// <summary>
    /// The number of connected nodes. 
    /// </summary>
    public long ConnectedNodesCount
    {
      get
      {
        return _connectedNodesCount;
      }

      set
      {
        _connectedNodesCount = value;
        OnPropertyChanged("ConnectedNodesCount");
      }
    }

    /// <summary>
    /// The total number of nodes.
    /// </summary>
    public long TotalNodesCount
    {
      get
      {
        return _totalNodesCount;
      }

      set
      {
        _totalNodesCount = value;
        OnPropertyChanged("TotalNodesCount");
      }
    }

    /// <summary>
    /// The number of errors associated with this model connectivity evaluation.
    /// </summary>
    public long ErrorsCount
    {
      get
      {
        return _errorsCount;
      }

      set
      {
        _errorsCount = value;
        OnPropertyChanged("ErrorsCount");
      }
    }

    /// <summary>
    /// The number of warnings associated with this model connectivity evaluation.
    /// </summary>
    public long WarningsCount
    {
      get
      {
        return _warningsCount;
      }

      set
      {
        _warningsCount = value;
        OnPropertyChanged("WarningsCount");
      }
    }

    /// <summary>
    /// The number of ignored items associated with this model connectivity evaluation.
    /// </summary>
    public long IgnoredCount
    {
      get
      {
        return _ignoredCount;
      }

      set
      {
        _ignoredCount = value;
        OnPropertyChanged("IgnoredCount");
      }
    }

    /// <summary>
    /// The tree view model.
    /// </summary>
    public TreeViewModel TreeView
    {
      get
      {
        return _treeView;
      }

      set
      {
        _treeView = value;
        OnPropertyChanged("TreeView");
      }
    }

    /// <summary>
    /// The Back button command.
    /// </summary>
    public IRelayCommand BackCommand { get; set; }

    /// <summary>
    /// The Update button command.
    /// </summary>
    public IRelayCommand UpdateCommand { get; set; }

    /// <summary>
    /// The highlight option toggle command.
    /// </summary>
    public IRelayCommand ToggleCommand { get; set; }

    /// <summary>
    /// The default constructor.
    /// </summary>
    public ConnectivityViewModel()
    {
    }

    /// <summary>
    /// Initializes default property values.
    /// </summary>
    public void InitDefaults()
    {
      // Only the counters are reset. TreeView and the commands are kept, so the tree needs its own
      // InitDefaults call. Each setter notifies even when the value was already zero.
      ConnectivityPercentage = 0;
      ConnectedNodesCount = 0;
      TotalNodesCount = 0;
      ErrorsCount = 0;
      WarningsCount = 0;
      IgnoredCount = 0;
    }
  }
}
