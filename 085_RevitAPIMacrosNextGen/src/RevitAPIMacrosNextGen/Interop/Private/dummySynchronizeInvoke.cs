/*
 * Implements ISynchronizeInvoke as a no-op: every invoke method returns null without running the
 * delegate.
 */
using System;
using System.ComponentModel;

namespace RevitAPIMacrosNextGen.Interop.Private
{
    public class dummySynchronizeInvoke : ISynchronizeInvoke
    {
        public virtual IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            return null;
        }

        public virtual object EndInvoke(IAsyncResult result)
        {
            return null;
        }

        public virtual object Invoke(Delegate method, object[] args)
        {
            return null;
        }

        /// <summary>
        /// False tells callers to call delegates directly on their own thread instead of going
        /// through Invoke.
        /// </summary>
        public virtual bool InvokeRequired
        {
            get
            {
                return false;
            }
        }
    }
}
