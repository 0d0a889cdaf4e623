// Stand-in for the host's API: the running host's user interface, with its active document and its command bindings.
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.UI
{
    public class UIApplication
    {
        internal readonly Dictionary<RevitCommandId, AddInCommandBinding> Bindings = new Dictionary<RevitCommandId, AddInCommandBinding>();

        public UIApplication(Application application)
        {
            Application = application;
        }

        public Application Application { get; }
        public UIDocument ActiveUIDocument { get; set; }
        public bool IsValidObject => true;
        /// <summary>The host's main window: the stand-in has none.</summary>
        public System.IntPtr MainWindowHandle => System.IntPtr.Zero;

        public AddInCommandBinding CreateAddInCommandBinding(RevitCommandId revitCommandId)
        {
            if (Bindings.ContainsKey(revitCommandId))
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException($"The command {revitCommandId.Name} is already bound.");
            }
            var binding = new AddInCommandBinding(revitCommandId);
            Bindings[revitCommandId] = binding;
            return binding;
        }

        public void RemoveAddInCommandBinding(RevitCommandId revitCommandId) => Bindings.Remove(revitCommandId);

        /// <summary>Loads the add-ins of a manifest while the host runs, as the host's start loads them.</summary>
        public void LoadAddIn(string manifestPath, bool isUserAction) => AddInLoader(manifestPath);

        /// <summary>Loads the add-ins that a bundle's PackageContents.xml names, as the host's start loads them.</summary>
        public void LoadPackageContents(string packageContentsPath, bool isUserAction) => PackageContentsLoader(packageContentsPath);

        /// <summary>Stand-in plumbing: the host's own loading of a manifest, and of a bundle.</summary>
        public System.Action<string> AddInLoader { get; set; } = path => throw new Autodesk.Revit.Exceptions.InvalidOperationException("The host loads no add-ins.");
        public System.Action<string> PackageContentsLoader { get; set; } = path => throw new Autodesk.Revit.Exceptions.InvalidOperationException("The host loads no bundles.");

        public static bool CanPostCommand(RevitCommandId commandId) => commandId != null;

        /// <summary>Stand-in plumbing: the binding of a command, or null.</summary>
        public AddInCommandBinding GetBinding(RevitCommandId commandId) => Bindings.TryGetValue(commandId, out var binding) ? binding : null;

        /// <summary>Stand-in plumbing: every binding, in the order they were made.</summary>
        public IEnumerable<AddInCommandBinding> AllBindings => Bindings.Values;
    }
}
