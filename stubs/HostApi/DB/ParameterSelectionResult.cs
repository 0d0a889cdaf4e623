// Stand-in for the host's API: what an external parameter server hands back: the parameters picked, none when the user cancelled.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ParameterSelectionResult
    {
        public ParameterSelectionResult() : this(new List<ForgeSchemaClosure>()) { }

        public ParameterSelectionResult(IList<ForgeSchemaClosure> closures)
        {
            Closures = new List<ForgeSchemaClosure>(closures);
        }

        public IList<ForgeSchemaClosure> Closures { get; }
    }
}
