using System.ComponentModel;

namespace AddInManagerDB.ViewModel {
    /// <summary>
    /// One row of the Add-Ins tree: an Add-In, or a manifest that holds several Add-Ins as its children.
    /// </summary>
    public class AddInItemViewModel : INotifyPropertyChanged {
        private bool m_isEnabled;
        private bool m_isExpanded;

        /// <summary>
        /// Class constructor.
        /// </summary>
        public AddInItemViewModel ( Guid addInId , string addInName , string vendorName , int loadTime , bool isEnabled , List<AddInItemViewModel> children ) {
            AddInId = addInId;
            AddInName = addInName;
            VendorName = vendorName;
            LoadTime = loadTime;
            m_isEnabled = isEnabled;
            Children = children;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Guid AddInId { get; }

        public string AddInName { get; }

        public string VendorName { get; }

        /// <summary>
        /// The load time in milliseconds; a group's is the sum of its children's known times.
        /// </summary>
        public int LoadTime { get; }

        public List<AddInItemViewModel> Children { get; set; }

        public bool HasChildren => Children.Count > 0;

        public bool IsExpanded {
            get => m_isExpanded;
            set { m_isExpanded = value; OnPropertyChanged ( nameof ( IsExpanded ) ); }
        }

        /// <summary>
        /// Whether the Add-In loads; a group is enabled when all its children are, disabled when none is, else undetermined.
        /// Setting a group sets every child.
        /// </summary>
        public bool? IsEnabled {
            get {
                if ( !HasChildren ) {
                    return m_isEnabled;
                }
                var enabled = Children.Select ( child => child.IsEnabled ).Distinct ().ToList ();
                return enabled.Count == 1 ? enabled[0] : null;
            }
            set {
                if ( HasChildren ) {
                    Children.ForEach ( child => child.IsEnabled = value ?? true );
                }
                else {
                    m_isEnabled = value ?? true;
                }
                OnPropertyChanged ( nameof ( IsEnabled ) );
            }
        }

        private void OnPropertyChanged ( string name ) => PropertyChanged?.Invoke ( this , new PropertyChangedEventArgs ( name ) );
    }
}
