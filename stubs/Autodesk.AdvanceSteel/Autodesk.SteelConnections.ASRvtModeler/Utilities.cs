// Stand-in for the steel link library: registers modeler factories and chooses the active modeler.
using System.Collections.Generic;

namespace Autodesk.SteelConnections.ASRvtModeler
{
    public static class Utilities
    {
        private static readonly List<RevitModelerFactory> s_factories = new List<RevitModelerFactory>();

        /// <summary>Stand-in plumbing: the active modeler.</summary>
        public static int ActiveModelerType { get; private set; }

        /// <summary>Registers the factory; its id is its place among the registered ones.</summary>
        public static int RegisterExternalModelerFactory(RevitModelerFactory factory)
        {
            s_factories.Add(factory);
            return s_factories.Count - 1;
        }

        public static void SetModelerType(int modelerType) => ActiveModelerType = modelerType;
    }
}
