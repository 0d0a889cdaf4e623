using System.Collections.Generic;

namespace RevitModelingHost.ViewModels
{
    /// <summary>The object mapping page: a tab of pipes, one of pipe accessories and one of mechanical equipment.</summary>
    public class ObjectMappingViewModel : SettingsViewModel
    {
        public ObjectMappingViewModel(IList<TabbedObjectMappingViewModel> tabs)
        {
            Tabs = tabs;
        }

        public IList<TabbedObjectMappingViewModel> Tabs { get; }
    }
}
