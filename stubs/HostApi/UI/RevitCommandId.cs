// Stand-in for the host's API: the id of one of the host's own commands; the host's commands are the names that begin with ID_.
using System.Collections.Generic;

namespace Autodesk.Revit.UI
{
    public class RevitCommandId
    {
        private static readonly Dictionary<string, RevitCommandId> s_commands = new Dictionary<string, RevitCommandId>();

        private RevitCommandId(string name, int id)
        {
            Name = name;
            Id = id;
        }

        public string Name { get; }
        public int Id { get; }
        public bool CanHaveBinding => true;
        public bool HasBinding => false;

        /// <summary>The id of a command an add-in may post: the id named after it ("ID_" and its name in capitals).</summary>
        public static RevitCommandId LookupPostableCommandId(PostableCommand postableCommand) => LookupCommandId("ID_" + postableCommand.ToString().ToUpperInvariant());

        public static RevitCommandId LookupCommandId(string name)
        {
            lock (s_commands)
            {
                // The host names its commands ID_… (a few of its dialogs IDS_…).
                if (string.IsNullOrEmpty(name) || !name.StartsWith("ID_") && !name.StartsWith("IDS_"))
                {
                    return null;
                }
                if (!s_commands.TryGetValue(name, out var id))
                {
                    id = new RevitCommandId(name, s_commands.Count + 1);
                    s_commands[name] = id;
                }
                return id;
            }
        }

        public override string ToString() => Name;
    }
}
