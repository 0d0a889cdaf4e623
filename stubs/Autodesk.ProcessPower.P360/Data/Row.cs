// Stand-in for the plant cloud data library: a row of a project's table; its columns are dynamic properties.
using System.Collections.Generic;

namespace Autodesk.ProcessPower.P360.Data
{
    public class Row
    {
        public string Id { get; set; }

        /// <summary>The row's columns by name (the entry's properties that the class has no member for).</summary>
        public IDictionary<string, object> Properties { get; set; } = new Dictionary<string, object>();
    }
}
