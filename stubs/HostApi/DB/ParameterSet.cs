// Stand-in for the host's API: a set of an element's parameters.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ParameterSet : IEnumerable
    {
        private readonly List<Parameter> m_parameters;

        public ParameterSet(IEnumerable<Parameter> parameters)
        {
            m_parameters = new List<Parameter>(parameters);
        }

        public int Size => m_parameters.Count;
        public bool IsEmpty => m_parameters.Count == 0;

        public ParameterSetIterator ForwardIterator() => new ParameterSetIterator(m_parameters.GetEnumerator());

        public IEnumerator GetEnumerator() => m_parameters.GetEnumerator();
    }
}
