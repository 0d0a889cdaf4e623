// Stand-in for the host's API: the add-ins the host loaded in this session, and those its ini file says not to load.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.ApplicationServices
{
    public static class LoadedAddIns
    {
        /// <summary>The ini section and keys of the add-in loading options.</summary>
        public const string IniSection = "AddInManager";
        public const string DisabledAddInsKey = "DisabledAddIns";
        public const string DoNotLoadAddInsKey = "DoNotLoadAddIns";
        public const string DoNotLoadMacrosKey = "DoNotLoadMacros";

        /// <summary>Stand-in plumbing: the host adds each add-in it starts, in start order.</summary>
        public static IList<LoadedAddIn> All { get; } = new List<LoadedAddIn>();

        /// <summary>The ids of the add-ins the ini file says not to load.</summary>
        public static ISet<Guid> DisabledAddInIds =>
            new HashSet<Guid>(Application.ReadRevitIniString(IniSection, DisabledAddInsKey)
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(Guid.Parse));
    }
}
