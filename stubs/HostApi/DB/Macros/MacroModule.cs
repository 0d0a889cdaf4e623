// Stand-in for the host's API: a macro module, a project in the macro folder whose build gives its macros.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB.Macros
{
    public class MacroModule : IEnumerable<Macro>
    {
        private readonly List<Macro> m_macros = new List<Macro>();

        internal MacroModule(string name, MacroLanguageType language, string folder)
        {
            Name = name;
            MacroLanguageType = language;
            Folder = folder;
        }

        public string Name { get; }
        public MacroLanguageType MacroLanguageType { get; }
        /// <summary>Stand-in plumbing: the module's project folder.</summary>
        public string Folder { get; }

        /// <summary>The module's project file: the first project file in its folder; empty when there is none.</summary>
        public string ProjectFileName => Directory.Exists(Folder) ? Directory.GetFiles(Folder, "*.csproj").FirstOrDefault() ?? string.Empty : string.Empty;

        /// <summary>The module's main source file: the first C# file beside the project; empty when there is none.</summary>
        public string SourceFile => Directory.Exists(Folder) ? Directory.GetFiles(Folder, "*.cs").OrderBy(f => f).FirstOrDefault() ?? string.Empty : string.Empty;

        /// <summary>Stand-in plumbing: the state the host's last build left; with no project it is ProjectNotFound.</summary>
        public ModuleStatus ModuleStatus
        {
            get => ProjectFileName.Length == 0 && m_status != ModuleStatus.Disabled ? ModuleStatus.ProjectNotFound : m_status;
            set => m_status = value;
        }
        private ModuleStatus m_status = ModuleStatus.NoModulePath;

        /// <summary>Stand-in plumbing: a macro that the module's build gives.</summary>
        public Macro AddMacro(string name, System.Action run)
        {
            var macro = new Macro(this, name, run);
            m_macros.Add(macro);
            return macro;
        }

        public IEnumerator<Macro> GetEnumerator() => m_macros.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
