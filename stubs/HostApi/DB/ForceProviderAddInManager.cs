// Stand-in for the host's API: keeps the add-ins that give the host member forces for its force computation command.
using System.Collections.Generic;
using System.Linq;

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
        public void DeregisterAddIn(object addIn) => AddIns.Remove(addIn);

        /// <summary>The registered provider of that name; null when none.</summary>
        public object GetAddIn(string name) => AddIns.OfType<IForceProviderAddIn>().FirstOrDefault(addIn => addIn.GetName() == name);

        public List<string> GetAddInNames() => AddIns.OfType<IForceProviderAddIn>().Select(addIn => addIn.GetName()).ToList();

        /// <summary>The force paths of the provider of that name; none when there is no such provider.</summary>
        public List<string> GetForcePaths(string addInName, Document document) =>
            (GetAddIn(addInName) as IForceProviderAddIn)?.GetForcePaths(document) ?? new List<string>();
    }
}
