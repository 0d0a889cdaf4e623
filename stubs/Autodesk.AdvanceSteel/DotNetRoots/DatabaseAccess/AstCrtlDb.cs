// Stand-in for the steel modelling library: the texts of the steel engine that the add-ins read by number (the names of the steel commands), from the engine's text table; an unknown number reads as the number.
using System.Collections.Generic;

namespace Autodesk.AdvanceSteel.DotNetRoots.DatabaseAccess
{
    public class AstCrtlDb
    {
        /// <summary>The texts the add-ins read by number (transaction and undo names of the steel commands).</summary>
        private static readonly Dictionary<int, string> s_texts = new Dictionary<int, string>
        {
            { 120631, "Update Steel Connection Parameters" },
            { 120632, "Set Steel Connection Code Check Status" },
        };

        public static AstCrtlDb Instance { get; } = new AstCrtlDb();

        /// <summary>The user text of the given number; an unknown number reads as its number.</summary>
        public string readUPS_PRP(int id) => s_texts.TryGetValue(id, out var text) ? text : "#" + id;
    }
}
