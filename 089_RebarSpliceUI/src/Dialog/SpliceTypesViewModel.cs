/*
 * Supplies the splice grid for one bar type. Every element of the document's splice category
 * becomes a SpliceTypeData tied to the bar type, and the list is sorted by name. A filtered copy
 * is rebuilt and announced whenever the SearchFilter dependency property changes, and the clear
 * command resets the filter to null to show all rows. A one-way value converter negates booleans
 * for bindings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.WPFFramework;

namespace RebarSpliceUI.Dialog
{
    public class SpliceTypesViewModel : ViewModel, INotifyPropertyChanged
    {
        // filter splice type data based on search filter
        public static readonly DependencyProperty SpliceTypeDataProperty =
            DependencyProperty.Register("SpliceTypeData", typeof(ObservableCollection<SpliceTypeData>), typeof(SpliceTypesViewModel));
        public static readonly DependencyProperty SearchFilterProperty =
            DependencyProperty.Register("SearchFilter", typeof(string), typeof(SpliceTypesViewModel));

        /// <summary>
        /// Full sorted list. Filtered collections hold these same SpliceTypeData objects, so edits
        /// made under one filter are kept when the filter changes.
        /// </summary>
        private IList<SpliceTypeData> m_spliceTypes;

        private Document m_revitDocument;

        public Autodesk.Revit.DB.Structure.RebarBarType BarType { get; set; }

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

        // clear the search string
        public ICommand ClearSearchStringCommand { get; private set; }

        // event handler declaration
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// The list is built once here; SearchFilter has no value yet, so the first filtered
        /// collection holds every splice type.
        /// </summary>
        public SpliceTypesViewModel(Document revitDocument, RebarBarType barType)
        {
            m_revitDocument = revitDocument;
            BarType = barType;

			ElementId spliceTypeCategory = new ElementId(BuiltInCategory.OST_Splices);
            FilteredElementCollector collector = new FilteredElementCollector(revitDocument);
            // Collects every element of the splice category, with no further type or instance
            // filter.
            collector.OfCategoryId(spliceTypeCategory);

            List<ElementId> elemIds = collector.ToElementIds().ToList();
            m_spliceTypes = new List<SpliceTypeData>();
            foreach (ElementId id in elemIds)
            {
                m_spliceTypes.Add(new SpliceTypeData(id, BarType));
			}

			// sort splice type by name
			m_spliceTypes = m_spliceTypes.OrderBy(typeData => typeData.SpliceTypeName).ToList();

            // create the command (will use SearchFilter to filter)
            ClearSearchStringCommand = new DelegateCommand((param) => { SearchFilter = null; });

            // Filter the splice types data
            FilteredSpliceTypeData = FilterSpliceTypes(SearchFilter);
        }



        /// <summary>
        /// Case-insensitive substring match done by upper-casing both sides; for example, "lap"
        /// keeps a type named "Standard Lap". An empty or null filter keeps all rows. The match
        /// reads the SearchFilter property, which already holds the new value when this is called
        /// from OnPropertyChanged.
        /// </summary>
        private ObservableCollection<SpliceTypeData> FilterSpliceTypes(string searchString)
        {
            // create a filtered collection of splice type data based on the contents of filter search criteria
            if (string.IsNullOrEmpty(searchString))
            {
                return new ObservableCollection<SpliceTypeData>(m_spliceTypes);
            }

            return new ObservableCollection<SpliceTypeData>(m_spliceTypes.Where(x =>
                   x.SpliceTypeName.ToUpper().Contains(SearchFilter.ToUpper())));

        }

        /// <summary>
        /// Each SearchFilter change replaces the whole filtered collection, so the PropertyChanged
        /// event tells the grid to bind to the new instance.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // notify grid to update when filtered data changes
            if (e.Property == SearchFilterProperty)
            {
                FilteredSpliceTypeData = FilterSpliceTypes(e.NewValue as string);
                PropertyChanged(this, new PropertyChangedEventArgs("FilteredSpliceTypeData"));
            }

            // Every change, including a SearchFilter change, is still passed to the base class.
            base.OnPropertyChanged(e);
        }
    }

    /// <summary>
    /// A value converter to invert the visibility based on the 
    /// current checkbox state
    /// </summary>
    [ValueConversion(typeof(bool), typeof(bool))]
    public class InverseBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Returns false for any target type other than bool; otherwise it returns the negated
        /// input.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(bool))
                return false;

            // The value must be a bool; null or another type makes the unboxing cast throw.
            return !(bool)value;
        }

        public object ConvertBack(object value,
            Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion back is not supported, so bindings that use this converter can only run
            // from source to target.
            throw new NotSupportedException();
        }
    }

}
