using System.Collections.Generic;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>Audit data of the add-in's work.</summary>
    internal class Audit
    {
        /// <summary>The time spent on each kind of work, added up over the session.</summary>
        internal class Timers
        {
            public static Timers Instance { get; } = new Timers();

            /// <summary>Milliseconds spent by kind of work.</summary>
            internal Dictionary<string, long> Totals { get; } = new Dictionary<string, long>();

            public void AddTime(string name, long milliseconds) => Totals[name] = (Totals.TryGetValue(name, out var total) ? total : 0) + milliseconds;
        }
    }
}
