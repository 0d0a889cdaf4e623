using System.Collections.Generic;

namespace Autodesk.Revit.WPFFramework
{
    /// <summary>
    /// A screen model that holds child screen models, as in a tree.
    /// </summary>
    public interface IHierarchicalViewModel : IViewModel
    {
        List<IHierarchicalViewModel> Children { get; }
    }
}
