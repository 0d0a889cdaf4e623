// Stand-in for the steel modelling library: sets a value for the length of a scope and puts the old one back after.
using System;

namespace Autodesk.AdvanceSteel.Modelling
{
    public class ScopedReset<T> : IDisposable
    {
        private readonly Action<T> m_setter;
        private readonly T m_old;

        public ScopedReset(Func<T> getter, Action<T> setter, T value)
        {
            m_setter = setter;
            m_old = getter();
            setter(value);
        }

        public void Dispose() => m_setter(m_old);
    }
}
