/*
 * The view model for the substitution settings dialog, holding the substitution-enabled flag and
 * the library path. Both setters raise PropertyChanged only on a real change. A TMLibPath change
 * also notifies HasValidLibPath so that bindings depending on validity refresh. Through
 * IDataErrorInfo, an error message is reported for TMLibPath while it is empty or names neither an
 * existing directory nor an existing file; no other property is validated.
 */
namespace TwinmotionForRevit
{
    using System.ComponentModel;
    using System.IO;

    public class SubstitutionSettingsViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private bool m_substitutionEnabled;
        private string m_tmLibPath;

        /// <summary>
        /// The enabled flag comes from the saved settings, but the path comes from the separate
        /// argument. No one has subscribed yet, so these setters raise no events that anything
        /// receives.
        /// </summary>
        public SubstitutionSettingsViewModel(
            DatasmithRevitExporter.Substitution.SubstitutionSettingsManager.SubSettings settings,
            string libPath
            )
        {
            SubstitutionEnabled = settings.SubstitutionEnabled;
            TMLibPath = libPath;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool SubstitutionEnabled
        {
            get => m_substitutionEnabled;
            set
            {
                if (m_substitutionEnabled != value)
                {
                    m_substitutionEnabled = value;
                    OnPropertyChanged(nameof(SubstitutionEnabled));
                }
            }
        }

        public string TMLibPath
        {
            get => m_tmLibPath;
            set
            {
                if (m_tmLibPath != value)
                {
                    m_tmLibPath = value;
                    OnPropertyChanged(nameof(TMLibPath));
                    OnPropertyChanged(nameof(HasValidLibPath));
                }
            }
        }

        // IDataErrorInfo
        public string? Error => null;

        /// <summary>
        /// Only TMLibPath produces an error; every other property name yields null, meaning valid.
        /// </summary>
        public string? this[string name]
        {
            get
            {
                if (name == nameof(TMLibPath) && HasValidLibPath == false)
                {
                    return TwinmotionResource.DialogInvalidLibPath;
                }

                return null;
            }
        }

        /// <summary>
        /// This is checked against the file system on every read, so a folder deleted after it was
        /// selected reads as invalid the next time it is queried.
        /// </summary>
        public bool HasValidLibPath => !string.IsNullOrEmpty(TMLibPath) && (System.IO.Directory.Exists(TMLibPath) || System.IO.File.Exists(TMLibPath));
    }
}
