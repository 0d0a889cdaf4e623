/*
 * Builds the list of Revit splice types shown in a WPF dialog and narrows it as the user types a
 * search string. The constructor collects the element ids in the splices category, wraps each with
 * the given bar type, sorts them by name and fills the filtered collection once. After that, each
 * change to the search filter dependency property rebuilds the filtered collection through the
 * property-changed override. The clear command resets the filter to null, which brings back the
 * full list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.WPFFramework;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace RebarSpliceUI.Dialog
{
    public class SpliceTypesViewModel : ViewModel, INotifyPropertyChanged
    {
        #region Dependency properties

        public static readonly DependencyProperty SpliceTypeDataProperty =
            DependencyProperty.Register("SpliceTypeData",
            typeof(ObservableCollection<SpliceTypeData>),
            typeof(SpliceTypesViewModel));

        public static readonly DependencyProperty SearchFilterProperty =
            DependencyProperty.Register("SearchFilter",
            typeof(string),
            typeof(SpliceTypesViewModel));

        #endregion

        #region Fields

        private Document m_revitDocument;
        /// <summary>
        /// Sorted master list, built once in the constructor; each filter result is a new
        /// collection copied from it, so the master list itself is never changed by filtering.
        /// </summary>
        private IList<SpliceTypeData> m_spliceTypes;

        #endregion

        #region Properties

        public RebarBarType BarType { get; set; }

        public ObservableCollection<SpliceTypeData> FilteredSpliceTypeData
        {
            get { return (ObservableCollection<SpliceTypeData>)GetValue(SpliceTypeDataProperty); }
            set { SetValue(SpliceTypeDataProperty, value); }
        }

        public string SearchFilter
        {
            get { return (string)GetValue(SearchFilterProperty); }
            set { SetValue(SearchFilterProperty, value); }
        }

        public ICommand ClearSearchStringCommand { get; private set; }

        #endregion
        #region Constructor
        public SpliceTypesViewModel(Document revitDocument, RebarBarType barType)
        {
            m_revitDocument = revitDocument;
            BarType = barType;

            ElementId spliceTypeCategoryId = new ElementId(BuiltInCategory.OST_Splices);
            var splices = new FilteredElementCollector(revitDocument)
                .OfCategoryId(spliceTypeCategoryId)
                .ToElementIds()
                .ToList();

            m_spliceTypes = new List<SpliceTypeData>();
            
            foreach (var spliceType in splices)
            {
                m_spliceTypes.Add(new SpliceTypeData(spliceType, BarType));
            }

            // Sorting the master list here keeps filtered results in name order as well, because
            // Where preserves the source order.
            m_spliceTypes = m_spliceTypes.OrderBy(typeData => typeData.SpliceTypeName).ToList();

            // Setting the filter to null goes through OnPropertyChanged, where null counts as
            // empty and every splice type is shown again.
            ClearSearchStringCommand = new DelegateCommand(param => SearchFilter = null);
            FilteredSpliceTypeData = FilterSpliceTypes(SearchFilter);
        }
        #endregion

        #region Event Handlers
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property.Equals(SearchFilterProperty))
            {
                FilteredSpliceTypeData = FilterSpliceTypes(e.NewValue as String);
                // Raises the INotifyPropertyChanged event for the filtered list in addition to the
                // dependency property change notification.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FilteredSpliceTypeData"));
            }
            base.OnPropertyChanged(e);
        }

        #endregion

        #region Search/Filter
        private ObservableCollection<SpliceTypeData> FilterSpliceTypes(String searchString)
        {
            if (string.IsNullOrEmpty(searchString))
            {
                return new ObservableCollection<SpliceTypeData>(m_spliceTypes);
            }
            else
            {
                // Matching is a case-insensitive substring test; for example, the search "lap"
                // upper-cases to "LAP" and matches a name such as "Standard Lap".
                return new ObservableCollection<SpliceTypeData>(
                    m_spliceTypes.Where(x => x.SpliceTypeName.ToUpper().Contains(SearchFilter.ToUpper()))
                    );
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
