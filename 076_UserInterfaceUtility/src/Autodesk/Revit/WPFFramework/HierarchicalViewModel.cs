using System.Collections.Generic;

namespace Autodesk.Revit.WPFFramework
{
    /// <summary>
    ///     Provides a base for hierarchically structured ViewModels, which leverage shared MVVM base classes.
    /// </summary>
    public class HierarchicalViewModel : ViewModel, IHierarchicalViewModel
    {
        public HierarchicalViewModel()
        {
            // Starts empty, never null, so callers can add or enumerate at once; only subclasses
            // can replace the list.
            Children = new List<IHierarchicalViewModel>();        
        }

        public List<IHierarchicalViewModel> Children { get; protected set; }
    }
}
