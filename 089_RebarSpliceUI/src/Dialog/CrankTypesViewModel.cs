/*
 * Supplies the crank grid for one bar type: it gathers every element of the document's crank
 * category, wraps each as a CrankTypeData tied to the bar type, and sorts them by name. The grid
 * binds to a filtered copy that is rebuilt from the full list whenever the SearchFilter dependency
 * property changes, after which PropertyChanged is raised for FilteredCrankTypeData. The clear
 * command sets the filter to null, which restores every row.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.WPFFramework;

namespace RebarSpliceUI.Dialog
{
    public class CrankTypesViewModel : ViewModel, INotifyPropertyChanged
    {
        // filter crank type data based on search filter
        public static readonly DependencyProperty CrankTypeDataProperty =
            DependencyProperty.Register("CrankTypeData", typeof(ObservableCollection<CrankTypeData>), typeof(CrankTypesViewModel));
        public static readonly DependencyProperty SearchFilterProperty =
            DependencyProperty.Register("SearchFilter", typeof(string), typeof(CrankTypesViewModel));

        private Document m_revitDocument;
        /// <summary>
        /// Full sorted list. Filtered collections hold these same CrankTypeData objects, so edits
        /// made under one filter are kept when the filter changes.
        /// </summary>
        private IList<CrankTypeData> m_crankTypes;

        public Autodesk.Revit.DB.Structure.RebarBarType BarType { get; set; }

        public ObservableCollection<CrankTypeData> FilteredCrankTypeData
        {
            get { return (ObservableCollection<CrankTypeData>)GetValue(CrankTypeDataProperty); }
            set { SetValue(CrankTypeDataProperty, value); }
        }

        public string SearchFilter
        {
            get { return (string)GetValue(SearchFilterProperty); }
            set { SetValue(SearchFilterProperty, value); }
        }

        // clear the search string
        public ICommand ClearSearchStringCommand { get; private set; }

        // event handler declaration
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The list is built once here; SearchFilter has no value yet, so the first filtered
        /// collection holds every crank type.
        /// </summary>
        public CrankTypesViewModel(Document revitDocument, Autodesk.Revit.DB.Structure.RebarBarType barType)
        {
            m_revitDocument = revitDocument;
            BarType = barType;

            ElementId crankTypeCategory = new ElementId(BuiltInCategory.OST_Cranks);
            FilteredElementCollector collector = new FilteredElementCollector(revitDocument);
            // Collects every element of the crank category, with no further type or instance
            // filter.
            collector.OfCategoryId(crankTypeCategory);

            List<ElementId> elemIds = collector.ToElementIds().ToList();
            m_crankTypes = new List<CrankTypeData>();
            foreach (ElementId id in elemIds)
            {
                m_crankTypes.Add(new CrankTypeData(id, BarType));
            }

            // sort crank types by name
            m_crankTypes = m_crankTypes.OrderBy(typeData => typeData.CrankTypeName).ToList();
            // create the command (will use SearchString to filter)
            ClearSearchStringCommand = new DelegateCommand((param) => {SearchFilter = null;});

            // Filter the crank types
            FilteredCrankTypeData = FilterCrankTypes(SearchFilter);
        }

        /// <summary>
        /// Case-insensitive substring match done by upper-casing both sides; for example, the
        /// filter "ank" keeps a type named "Crank A". An empty or null filter keeps all rows. The
        /// match reads the SearchFilter property, which already holds the new value when this is
        /// called from OnPropertyChanged.
        /// </summary>
        private ObservableCollection<CrankTypeData> FilterCrankTypes(string searchString)
        {
            // create a filtered collection of crank type data based on the contents of filter search criteria
            if (string.IsNullOrEmpty(searchString))
            {
                return new ObservableCollection<CrankTypeData>(m_crankTypes);
            }

            return new ObservableCollection<CrankTypeData>(m_crankTypes.Where(x =>
                   x.CrankTypeName.ToUpper().Contains(SearchFilter.ToUpper())));

        }

        /// <summary>
        /// Each SearchFilter change replaces the whole filtered collection rather than editing it,
        /// so the PropertyChanged event tells bindings to pick up the new instance.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // notify grid to update when filtered data changes
            if (e.Property == SearchFilterProperty)
            {
                FilteredCrankTypeData = FilterCrankTypes(e.NewValue as string);
                PropertyChanged(this, new PropertyChangedEventArgs("FilteredCrankTypeData"));
            }

            // Every change, including a SearchFilter change, is still passed to the base class.
            base.OnPropertyChanged(e);
        }
    }
}
