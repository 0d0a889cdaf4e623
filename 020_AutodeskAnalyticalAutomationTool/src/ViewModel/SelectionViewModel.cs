using System.Windows.Controls;
using Autodesk.AnalyticalAutomationTools.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Weave.Wpf.Commands;

namespace Autodesk.AnalyticalAutomationTools.ViewModel
{
  /// <summary>
  /// A class that represents a selection view model.
  /// </summary>
  public class SelectionViewModel : ViewModelBase
  {
    long _selectedElements = 0;
    bool _isRunning = false;
    /// <summary>
    /// This default matches what InitDefaults restores.
    /// </summary>
    ModelCheckType _currentModelCheckId = ModelCheckType.ModelConnectivity;

    /// <summary>
    /// The help link.
    /// </summary>
    public string HelpLink
    {
      get
      {
        // The value is read from resources on every get and never raises a notification.
        return Properties.Resources.R126;
      }
    }

    /// <summary>
    /// The number of selected elements in the current project.
    /// </summary>
    public long SelectedElements
    {
      get
      {
        return _selectedElements;
      }

      set
      {
        _selectedElements = value;
        OnPropertyChanged("SelectedElements");
        // ShowWarningIcon is derived from SelectedElements, so it must be raised on every change
        // here.
        OnPropertyChanged("ShowWarningIcon");
      }
    }

    /// <summary>
    /// Shows whether there are no selected elements in the project.
    /// </summary>
    public bool ShowWarningIcon
    {
      get
      {
        // This is true for zero and for any negative count.
        return SelectedElements <= 0;
      }
    }

    /// <summary>
    /// Checks if the Dynamo script is running. Changed when the user clicks on the Run/Cancel buttons.
    /// </summary>
    public bool IsRunning
    {
      get
      {
        return _isRunning;
      }

      set
      {
        _isRunning = value;
        OnPropertyChanged("IsRunning");
      }
    }

    /// <summary>
    /// Gets or sets the current model check id. 
    /// </summary>
    public ModelCheckType CurrentModelType
    {
      get
      {
        return _currentModelCheckId;
      }

      set
      {
        _currentModelCheckId = value;
        OnPropertyChanged("CurrentModelType");
      }
    }

    /// <summary>
    /// The Run command.
    /// </summary>
    public IRelayCommand RunCommand { get; set; }

    /// <summary>
    /// The Cancel command.
    /// </summary>
    public IRelayCommand CancelCommand { get; set; }

    /// <summary>
    /// The RequestNavigate command.
    /// </summary>
    public IRelayCommand RequestNavigateCommand { get; set; }

    /// <summary>
    /// The default constructor.
    /// </summary>
    public SelectionViewModel()
    {
    }

    /// <summary>
    /// Initializes default property values.
    /// </summary>
    public void InitDefaults()
    {
      // Resetting the count to zero also raises ShowWarningIcon, so the warning shows after a
      // reset.
      SelectedElements = 0;
      IsRunning = false;
      CurrentModelType = ModelCheckType.ModelConnectivity;
    }
  }
}
