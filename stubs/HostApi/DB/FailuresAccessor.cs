// Stand-in for the host's API: the failures (warnings) that a transaction posted, as its preprocessor sees them.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FailuresAccessor
    {
        private readonly List<FailureMessageAccessor> m_warnings;

        public FailuresAccessor(IEnumerable<FailureMessageAccessor> warnings)
        {
            m_warnings = warnings.ToList();
        }

        public IList<FailureMessageAccessor> GetFailureMessages() => m_warnings.ToList();

        public void DeleteAllWarnings() => m_warnings.Clear();
    }
}
