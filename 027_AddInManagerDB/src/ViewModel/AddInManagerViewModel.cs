using AddInManagerDB.Exceptions;
using AddInManagerDB.Properties;
using Autodesk.Revit.ApplicationServices;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace AddInManagerDB.ViewModel {
    /// <summary>
    /// The Add-Ins Manager's content: the Add-Ins the host loaded, grouped by manifest, and the loading options of its ini file.
    /// </summary>
    public class AddInManagerViewModel : INotifyPropertyChanged {
        private ObservableCollection<AddInItemViewModel> m_addinsDataManager;
        private bool m_expandAllItemsState;

        /// <summary>
        /// Class constructor: reads the Add-Ins the host loaded and the ini file's loading options.
        /// </summary>
        /// <param name="advanceMode">Whether the loading options are shown and saved too.</param>
        public AddInManagerViewModel ( bool advanceMode ) {
            AdvanceMode = advanceMode;
            var disabled = LoadedAddIns.DisabledAddInIds;
            // A manifest that names one Add-In is one row; one that names several is a group of them.
            m_addinsDataManager = new ObservableCollection<AddInItemViewModel> ( LoadedAddIns.All.GroupBy ( addIn => addIn.ManifestFile ).Select ( manifest => {
                var items = manifest.Select ( addIn => new AddInItemViewModel ( addIn.AddInId , addIn.Name , addIn.Vendor , addIn.LoadTime , !disabled.Contains ( addIn.AddInId ) , new List<AddInItemViewModel> () ) ).ToList ();
                if ( items.Count == 1 ) {
                    return items[0];
                }
                var known = items.Where ( item => item.LoadTime > Constants.UnestimatedAddInLoadTime ).ToList ();
                return new AddInItemViewModel ( Guid.Empty , System.IO.Path.GetFileNameWithoutExtension ( manifest.Key ) , items[0].VendorName ,
                    known.Count == 0 ? Constants.UnestimatedAddInLoadTime : known.Sum ( item => item.LoadTime ) , true , items );
            } ) );
            DisableAddIns = Application.ReadRevitIniString ( LoadedAddIns.IniSection , LoadedAddIns.DoNotLoadAddInsKey ) == "1";
            DisableMacros = Application.ReadRevitIniString ( LoadedAddIns.IniSection , LoadedAddIns.DoNotLoadMacrosKey ) == "1";
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool AdvanceMode { get; }

        /// <summary>
        /// The Add-Ins tree's top rows.
        /// </summary>
        public ObservableCollection<AddInItemViewModel> AddinsDataManager {
            get => m_addinsDataManager;
            set { m_addinsDataManager = value; OnPropertyChanged ( nameof ( AddinsDataManager ) ); }
        }

        /// <summary>
        /// Expands or collapses every row that has children.
        /// </summary>
        public bool ExpandAllItemsState {
            get => m_expandAllItemsState;
            set {
                m_expandAllItemsState = value;
                foreach ( var item in m_addinsDataManager.Where ( item => item.HasChildren ) ) {
                    item.IsExpanded = value;
                }
                OnPropertyChanged ( nameof ( ExpandAllItemsState ) );
            }
        }

        public string AddInItemsHeader => string.Format ( Resources.AddinItemsHeader , m_addinsDataManager.Sum ( item => item.HasChildren ? item.Children.Count : 1 ) );

        /// <summary>
        /// "Do not load any Add-Ins" at the next start.
        /// </summary>
        public bool DisableAddIns { get; set; }

        /// <summary>
        /// "Do not load any macros" at the next start.
        /// </summary>
        public bool DisableMacros { get; set; }

        /// <summary>
        /// Saves the Add-Ins that are not to load (and in advance mode the loading options) to the ini file; they apply at the next start.
        /// </summary>
        /// <exception cref="AddInsManagerException">Thrown when the ini file can't be saved.</exception>
        public void Save () {
            try {
                var disabled = m_addinsDataManager.SelectMany ( item => item.HasChildren ? item.Children : new List<AddInItemViewModel> { item } )
                    .Where ( item => item.IsEnabled == false && item.AddInId != Guid.Empty ).Select ( item => item.AddInId.ToString () );
                Application.WriteRevitIniString ( LoadedAddIns.IniSection , LoadedAddIns.DisabledAddInsKey , string.Join ( ";" , disabled ) );
                if ( AdvanceMode ) {
                    Application.WriteRevitIniString ( LoadedAddIns.IniSection , LoadedAddIns.DoNotLoadAddInsKey , DisableAddIns ? "1" : "0" );
                    Application.WriteRevitIniString ( LoadedAddIns.IniSection , LoadedAddIns.DoNotLoadMacrosKey , DisableMacros ? "1" : "0" );
                }
            }
            catch ( Exception exception ) {
                throw new AddInsManagerException ( string.Format ( Resources.FailedToSaveRevitIniFileErrorMessage , exception.Message ) , exception );
            }
        }

        private void OnPropertyChanged ( string name ) => PropertyChanged?.Invoke ( this , new PropertyChangedEventArgs ( name ) );
    }
}
