/*
 * Holds one category node for the checkable, expandable tree shown by a ScopeDialog, with child
 * nodes in an observable collection. Changes to the expanded or checked state raise
 * PropertyChanged for binding and then call back into the owning dialog, so each node must be
 * built with that dialog. A check change also makes the dialog recompute the available number
 * parameters from the categories before the tree is refreshed.
 */
namespace Autodesk.NumberingUI.GUI
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Autodesk.UI.Windows;
    using global::NumberingUI.Properties;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    public class CategoryInfo : INotifyPropertyChanged
    {
        public BuiltInCategory BuiltInCategory { get; private set; }
        public ElementId Id;
        public string Name { get; private set; }

        private ObservableCollection<CategoryInfo> _children =
            new ObservableCollection<CategoryInfo>();

        /// <summary>
        /// The setter swaps the collection without raising PropertyChanged, so a bound tree keeps
        /// showing the old collection until it is rebound.
        /// </summary>
        public ObservableCollection<CategoryInfo> Children
        {
            get { return _children; }
            set { _children = value; }
        }

        private ScopeDialog _window;

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                // With this equality guard, only a real change notifies and refreshes the tree.
                // Setting the current value again, for example from the tree's own binding, does
                // nothing.
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                    _window.RefreshTreeView();
                }
            }
        }

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            // Unlike IsExpanded there is no equality check. Every assignment, even of the current
            // value, notifies and makes the dialog recompute parameters and refresh.
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
                _window.GetAvailableNumberParametersFromCategories();
                _window.RefreshTreeView();
            }
        }

        bool _isExpanded;
        bool _isChecked;
        public CategoryInfo(BuiltInCategory category, ElementId id, string name, ScopeDialog window, bool isUsed)
        {
            this.BuiltInCategory = category;
            this.Id = id;
            Name = name;
            _window = window;
            // The initial state goes straight to the field, so construction makes no callback into
            // the window.
            _isChecked = isUsed;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
