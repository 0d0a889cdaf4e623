// Stand-in for the host's API: a context menu item that runs an external command of an add-in assembly.
namespace Autodesk.Revit.UI
{
    public class CommandMenuItem
    {
        public CommandMenuItem(string name, string className, string assemblyName)
        {
            Name = name;
            ClassName = className;
            AssemblyName = assemblyName;
        }

        public string Name { get; }
        public string ClassName { get; }
        public string AssemblyName { get; }

        /// <summary>Stand-in plumbing: the class that says whether the item is available.</summary>
        public string AvailabilityClassName { get; private set; }

        public void SetAvailabilityClassName(string availabilityClassName) => AvailabilityClassName = availabilityClassName;
    }
}
