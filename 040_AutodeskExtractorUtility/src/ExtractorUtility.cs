/*
 * Declares shared namespace types: a TimeBomb callback, thread run states, and worker environment
 * codes.
 */
using Microsoft.Win32;
using System.Collections.Concurrent;
using System.IO.Pipes;
using System.ServiceProcess;

namespace Autodesk.ExtractorUtility
{ 
    public delegate void TimeoutDelegate(TimeBomb bomb);

    internal enum ThreadStatus
    {
        Unstarted,
        Running,
        /// <summary>
        /// The two stop states record whether the user or a watcher ended the thread.
        /// </summary>
        StopByUser,
        StopByWatcher
    }

    public enum WorkerEnvironmentCode
    {
        dev,
        stg,
        prod,

        pue2,
        sfrue2,
        pfrue2,
    }
}
