/*
 * Hooks the current AppDomain's AssemblyResolve event for as long as an instance lives, keeping
 * the add-in directory in a field; disposing the instance unhooks it, so wrap dependent loading in
 * a using block.
 */
using System;

namespace RevitAPIMacrosNextGen.Interop
{
    internal partial class AssemblyResolveScope : IDisposable
    {
        private string m_addinDir;

        public AssemblyResolveScope(string addinDir)
        {
            m_addinDir = addinDir;
            AppDomain domain = AppDomain.CurrentDomain;
            ResolveEventHandler handler = new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            domain.AssemblyResolve += handler;
        }

        private void UnregisterResolveHandler()
        {
            AppDomain domain = AppDomain.CurrentDomain;
            ResolveEventHandler handler = new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            // A fresh delegate still unsubscribes, because delegates compare equal when they wrap
            // the same method on the same instance.
            domain.AssemblyResolve -= handler;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnregisterResolveHandler();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
