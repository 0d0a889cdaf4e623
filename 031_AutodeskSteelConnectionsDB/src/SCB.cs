using System.Diagnostics;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>Where in the source the caller stands, for assertions that name it.</summary>
    internal static class SCB
    {
        /// <summary>The caller's line; 0 without debugging symbols.</summary>
        public static int LINE => new StackFrame(1, true).GetFileLineNumber();

        /// <summary>The caller's source file; empty without debugging symbols.</summary>
        public static string FILE => new StackFrame(1, true).GetFileName() ?? string.Empty;
    }
}
