/*
 * Bindable holder for the dialog's checkbox state that raises PropertyChanged only when IsChecked
 * actually changes. It also provides a range check for factor values.
 */
using System.ComponentModel;

#nullable enable
namespace Autodesk.SiteUI.UI
{
    public class MaxStabilityFactorData : INotifyPropertyChanged
    {
        private bool m_isChecked;

        public event PropertyChangedEventHandler? PropertyChanged;

        public bool IsChecked
        {
            get => m_isChecked;
            set
            {
                // Setting the same value again raises no notification.
                if (m_isChecked != value)
                {
                    m_isChecked = value; NotifyPropertyChanged(nameof(IsChecked));
                }
            }
        }

        public void NotifyPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// Accepts values in the range (0, 100]: 0 and negatives are rejected, 100 is accepted, and
        /// 100.5 is rejected.
        /// </summary>
        public static bool IsValidFactorValue(double factor) => factor > 0 && factor <= 100;
    }
}
