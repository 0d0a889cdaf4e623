// Stand-in for the steel modelling library: the folders the joint assemblies are looked for in.
using System.Collections.Generic;

namespace Autodesk.AdvanceSteel.Modelling
{
    public static class ASAssemblyLocator
    {
        /// <summary>Stand-in plumbing: the folders added, in order.</summary>
        public static List<string> SearchPaths { get; } = new List<string>();

        public static void AddSearchPaths(string path)
        {
            if (!SearchPaths.Contains(path))
                SearchPaths.Add(path);
        }
    }
}
