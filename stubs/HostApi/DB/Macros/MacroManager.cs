// Stand-in for the host's API: the application's macro modules, kept in the host's macro folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB.Macros
{
    public class MacroManager : IEnumerable<MacroModule>
    {
        private const int MaxNameLength = 128;
        private static readonly ConditionalWeakTable<Application, MacroManager> s_managers = new ConditionalWeakTable<Application, MacroManager>();
        internal readonly List<MacroModule> Modules = new List<MacroModule>();

        /// <summary>The application's macro manager; made on first use with a module for each folder in the macro folder.</summary>
        public static MacroManager GetMacroManager(Application application) => s_managers.GetValue(application, a =>
        {
            var manager = new MacroManager();
            if (Directory.Exists(manager.Folder))
            {
                manager.Modules.AddRange(Directory.GetDirectories(manager.Folder).OrderBy(f => f)
                    .Select(folder => new MacroModule(Path.GetFileName(folder), MacroLanguageType.CS, folder)));
            }
            return manager;
        });

        /// <summary>Whether macros run in this session (the ini file's "do not load any macros" turns them off).</summary>
        public bool IsEnabled { get; set; } = Application.ReadRevitIniString(LoadedAddIns.IniSection, LoadedAddIns.DoNotLoadMacrosKey) != "1";

        /// <summary>Whether modules may be made, edited and removed.</summary>
        public bool IsEditEnabled { get; set; } = true;

        /// <summary>The folder of the application's macro modules, one folder each.</summary>
        public string Folder { get; set; } = Path.Combine(Path.GetTempPath(), "host-macros");

        public UserInputStatus CheckModuleName(string name, MacroLanguageType language)
        {
            if (name.Length > MaxNameLength)
            {
                return UserInputStatus.NameTooLong;
            }
            if (!(char.IsLetter(name[0]) || name[0] == '_') || !name.All(c => char.IsLetterOrDigit(c) || c == '_'))
            {
                return UserInputStatus.InvalidIdentifier;
            }
            return Modules.Any(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase)) ? UserInputStatus.DuplicatedName : UserInputStatus.OK;
        }

        /// <summary>Stand-in plumbing: adds a module in its folder under the macro folder.</summary>
        public MacroModule AddModule(ModuleSettings settings)
        {
            var module = new MacroModule(settings.Name, settings.Language, Path.Combine(Folder, settings.Name));
            Modules.Add(module);
            return module;
        }

        public IEnumerator<MacroModule> GetEnumerator() => Modules.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
