namespace Autodesk.AnalyticalAutomationTools.ViewModel
{
  /// <summary>
  /// A base class for ViewModel classes wrapping notification.
  /// </summary>
  public abstract class ViewModelBase : NotifyPropertyChanged
  {
  }
}
