// Stand-in for the host's API: the macro manager of the running user interface, which makes and removes modules.
using System.IO;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB.Macros;

namespace Autodesk.Revit.UI.Macros
{
    public class UIMacroManager
    {
        private static readonly ConditionalWeakTable<UIApplication, UIMacroManager> s_managers = new ConditionalWeakTable<UIApplication, UIMacroManager>();
        private readonly MacroManager m_macroManager;

        private UIMacroManager(UIApplication uiApplication)
        {
            m_macroManager = MacroManager.GetMacroManager(uiApplication.Application);
        }

        public static UIMacroManager GetMacroManager(UIApplication uiApplication) => s_managers.GetValue(uiApplication, a => new UIMacroManager(a));

        /// <summary>Adds a module: its folder is made under the macro folder and the maker makes its project there; null if the name is refused.</summary>
        public MacroModule AddModule(ModuleSettings settings, MacroEnvironment environment, IModuleMaker maker)
        {
            if (m_macroManager.CheckModuleName(settings.Name, settings.Language) != UserInputStatus.OK)
            {
                return null;
            }
            var module = m_macroManager.AddModule(settings);
            Directory.CreateDirectory(module.Folder);
            maker.Execute(module.Folder);
            return module;
        }

        /// <summary>Removes a module and its folder.</summary>
        public void RemoveModule(MacroModule module)
        {
            m_macroManager.Modules.Remove(module);
            if (Directory.Exists(module.Folder))
            {
                Directory.Delete(module.Folder, true);
            }
        }
    }
}
