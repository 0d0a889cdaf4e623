/*
 * Holds one tab's rows and its active filter. The IsFiltering flags mirror FiteringType for the
 * filter buttons. CurrentObjectMapping is recomputed on every read from the full row collection.
 * Every filter except NotMapped matches text in a row's class path or table id.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace RevitModelingHost.ViewModels
{
    /// <summary>One tab of the object mapping page: the P&amp;ID classes of one kind of part, which the filter buttons narrow.</summary>
    public class TabbedObjectMappingViewModel : SettingsViewModel
    {
        public enum MappingType
        {
            ePipe,
            ePipeAccessory,
            eMechanical
        }

        public enum FilterType
        {
            NoFilter,
            NotMapped,
            Volve,
            FittingReducer,
            SpecialItem
        }

        public TabbedObjectMappingViewModel(MappingType type, ObservableCollection<ObjectMapping> objectMappings)
        {
            Type = type;
            ObjectMappings = objectMappings;
        }

        public MappingType Type { get; }
        public ObservableCollection<ObjectMapping> ObjectMappings { get; }
        /// <summary>
        /// Tabs start unfiltered.
        /// </summary>
        public FilterType FiteringType { get; set; } = FilterType.NoFilter;

        /// <summary>The row the grid scrolls to.</summary>
        public int CollectionIndex { get; set; }

        public bool IsFilteringNotMapped => FiteringType == FilterType.NotMapped;
        public bool IsFilteringVolve => FiteringType == FilterType.Volve;
        public bool IsFilteringFittingReducer => FiteringType == FilterType.FittingReducer;
        public bool IsFilteringSpecialItem => FiteringType == FilterType.SpecialItem;

        /// <summary>The rows the active filter lets through; a class is told by its path among the diagram's classes, else its name.</summary>
        public IEnumerable<ObjectMapping> CurrentObjectMapping
        {
            get
            {
                switch (FiteringType)
                {
                    case FilterType.NotMapped:
                        // Filtered results are list snapshots; only the unfiltered case returns
                        // the live collection itself.
                        return ObjectMappings.Where(m => !m.IsMapped).ToList();
                    case FilterType.Volve:
                        // Matching is a case-sensitive substring test; for example, the path
                        // "EngineeringItems/InlineAssets/HandValves/GateValve" passes the Volve
                        // filter.
                        return ObjectMappings.Where(m => ClassOf(m).Contains("Valve")).ToList();
                    case FilterType.FittingReducer:
                        // A row passes when its class text contains either "Fitting" or "Reducer".
                        return ObjectMappings.Where(m => ClassOf(m).Contains("Fitting") || ClassOf(m).Contains("Reducer")).ToList();
                    case FilterType.SpecialItem:
                        return ObjectMappings.Where(m => ClassOf(m).Contains("Special")).ToList();
                    default:
                        return ObjectMappings;
                }
            }
        }

        /// <summary>
        /// Uses the path first, then the table id, then empty text, so Contains never sees null.
        /// </summary>
        private static string ClassOf(ObjectMapping mapping) => mapping.PnIDClassPath ?? mapping.PnIDTableId ?? string.Empty;
    }
}
