using System.ComponentModel;

namespace Autodesk.AnalyticalAutomationTools.ViewModel
{
  /// <summary>
  /// A class that implements notifications as part of INotifyPropertyChanged interface.
  /// </summary>
  public class NotifyPropertyChanged : INotifyPropertyChanged
  {
    /// <summary>
    /// A well-known event handler to notify property changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// A method to actually handle notification.
    /// </summary>
    /// <param name="propertyName">The property that changes value.</param>
    public void OnPropertyChanged(string propertyName)
    {
      // With no subscribers this is a no-op. The handler is read once, so a concurrent unsubscribe
      // cannot cause a null call.
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// A method to actually handle notification.
    /// </summary>
    /// <param name="propertyNames">Properties that change values.</param>
    protected virtual void OnPropertyChanged(string[] propertyNames)
    {
      // One event is raised per name, in array order. A null array throws.
      foreach (var propertyName in propertyNames)
      {
        OnPropertyChanged(propertyName);
      }
    }
  }
}
