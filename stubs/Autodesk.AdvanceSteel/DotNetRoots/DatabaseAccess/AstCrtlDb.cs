// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.DotNetRoots.DatabaseAccess.AstCrtlDb, the library's control database of user texts and settings.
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
