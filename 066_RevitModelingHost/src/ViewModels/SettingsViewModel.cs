using System.ComponentModel;

namespace RevitModelingHost.ViewModels
{
    /// <summary>The base of the settings dialog's view models and rows: tells the view of changed values.</summary>
    public class SettingsViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
