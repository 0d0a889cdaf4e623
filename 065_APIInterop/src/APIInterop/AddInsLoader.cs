/*
 * Supplies small helpers for the add-in loader: an empty AddInAssembly class, an ILogger that
 * writes comments to standard output and errors to standard error, and Lock, which enters a
 * monitor on construction and exits it on Dispose so that a using block holds the lock for its
 * whole body even if that body throws.
 */
using System;
using System.Threading;
using AddInLoader;
using Microsoft.Win32;

namespace APIInterop
{
    #region class AddInAssembly
    internal class AddInAssembly
    {
        public AddInAssembly()
        {
        }
    }
    #endregion

    #region AddInLoaderLogger
    /// <summary>
    /// Hands the loader's messages on to the host's console: comments to the output, errors to the
    /// error stream.
    /// </summary>
    internal class AddInLoaderLogger : ILogger
    {
        public AddInLoaderLogger() {}

        public void WriteComment(string message)
        {
            Console.WriteLine(message);
        }

        public void ReportError(string errorMessage)
        {
            Console.Error.WriteLine(errorMessage);
        }
    }
    #endregion

    #region Lock
    internal class Lock : IDisposable
    {
        private object m_pObject;

        /// <summary>
        /// Blocks until this thread owns the monitor. The same thread must dispose the Lock,
        /// because Monitor.Exit throws SynchronizationLockException when called by a thread that
        /// does not own it.
        /// </summary>
        public Lock(object pObject)
        {
            m_pObject = pObject;
            Monitor.Enter(m_pObject);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reports only whether the calling thread holds the monitor, not whether some other thread
        /// does.
        /// </summary>
        public static bool IsAlreadyLockedByThread(object pObject)
        {
            return Monitor.IsEntered(pObject);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Monitor.Exit(m_pObject);
                GC.KeepAlive(this);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
    #endregion
}
