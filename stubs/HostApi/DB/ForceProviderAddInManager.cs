// Stand-in for the host's API: keeps the add-ins that give the host member forces for its force computation command.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ForceProviderAddInManager
    {
        private static readonly ForceProviderAddInManager s_instance = new ForceProviderAddInManager();

        public static ForceProviderAddInManager GetInstance() => s_instance;

        /// <summary>Stand-in plumbing: the registered force providers.</summary>
        public List<object> AddIns { get; } = new List<object>();

        public void RegisterAddIn(object addIn) => AddIns.Add(addIn);
        public void Clean() => AddIns.Clear();
    }
}
