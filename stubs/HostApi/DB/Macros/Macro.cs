// Stand-in for the host's API: one macro of a module; running it runs what the module's build gives for it.
using System;

namespace Autodesk.Revit.DB.Macros
{
    public class Macro
    {
        private readonly Action m_run;

        /// <summary>Stand-in plumbing: a macro and what running it does (the stand-in builds no code).</summary>
        public Macro(MacroModule module, string name, Action run)
        {
            MacroModule = module;
            Name = name;
            m_run = run;
        }

        public string Name { get; }
        public MacroModule MacroModule { get; }

        public void Execute() => m_run();
    }
}
