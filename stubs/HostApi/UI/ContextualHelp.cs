// Stand-in for the host's API: a help link that the host opens; the stand-in prints what it would open.
using System;

namespace Autodesk.Revit.UI
{
    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath)
        {
            HelpType = helpType;
            HelpPath = helpPath;
        }

        public ContextualHelpType HelpType { get; }
        public string HelpPath { get; }

        public void Launch() => Console.WriteLine($"[help] {HelpType}: {HelpPath}");
    }
}
