/*
 * Watches deadlines for long-running steps and kills the current process when any deadline passes.
 * Callers get the single AppWatcher through GetInstance, register a deadline in seconds with
 * NewBomb, and cancel it with StopBomb once the guarded step finishes. Enable starts a background
 * thread that polls the shared TimeBombCollection every five seconds. The collection is guarded by
 * a reader-writer lock, so worker threads can add and remove entries while the poller reads. On
 * the first expired entry found, the poller raises OnTimeout, logs, and kills the process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using log4net;

namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// A named deadline. Name is fixed at construction and is the key used for lookup and removal.
    /// </summary>
    public class TimeBomb
    {
        /// <summary>
        /// Labels callers can pass as Type. Nothing here checks that Type is one of them.
        /// </summary>
        public const string View2DExport = "View2D_Export_Timeout";
        public const string OpenRvt = "Open_Rvt_Timeout";
        public const string CloseRvt = "Close_Rvt_Timeout";
        public const string RvtConversion = "Rvt_Conversion_Timeout";
        public const string CreateInitialBubble = "Create_Initial_Bubble_Timeout";
        public const string SvfExport = "Svf_Export_Timeout";
        public const string PngExport = "Png_Export_Timeout";
        public const string ProperDbToUrnExport = "PropertyDb_To_Urn_Export_Timeout";

        public TimeBomb(string type, string name) :
            this(type, name, null)
        {
        }

        /// <summary>
        /// Deadline stays at DateTime.MinValue until assigned, and IsTimeout treats that value as
        /// already expired.
        /// </summary>
        public TimeBomb(string type, string name, string desc)
        {
            this.Type = type;
            this.Name = name;
            this.Desc = desc;
        }

        public string Type { get; set; }
        public string Name { get; }
        public string Desc { get; set; }
        public DateTime Deadline { get; set; }
    }

    /// <summary>
    /// Add does not reject duplicate names. AppWatcher checks IsUnique before adding.
    /// </summary>
    internal class TimeBombCollection
    {
        public TimeBombCollection()
        {
            m_locker = new ReaderWriterLockSlim();
            m_collection = new List<TimeBomb>();
        }

        public bool Contains(string name)
        {
            m_locker.EnterReadLock();

            try
            {
                return GetItem(name) != null;
            }
            finally
            {
                m_locker.ExitReadLock();
            }
        }

        public void Add(TimeBomb item)
        {
            m_locker.EnterWriteLock();

            try
            {
                m_collection.Add(item);
            }
            finally
            {
                m_locker.ExitWriteLock();
            }
        }

        /// <summary>
        /// The upgradeable read lock lets the lookup escalate to a write lock without releasing it.
        /// Only one thread may hold it at a time. Returns false when no item has that name.
        /// </summary>
        public bool Remove(string name)
        {
            m_locker.EnterUpgradeableReadLock();

            try
            {
                var instance = GetItem(name);
                if (instance != null)
                {
                    m_locker.EnterWriteLock();

                    try
                    {
                        m_collection.Remove(instance);
                    }
                    finally
                    {
                        m_locker.ExitWriteLock();
                    }
                    return true;
                }
                return false;
            }
            finally
            {
                m_locker.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// Returns the first item, in insertion order, whose deadline has passed, or null if none
        /// has.
        /// </summary>
        public TimeBomb FindTimeoutItem()
        {
            m_locker.EnterReadLock();

            try
            {
                return m_collection.Find(IsTimeout);
            }
            finally
            {
                m_locker.ExitReadLock();
            }
        }

        private bool IsTimeout(TimeBomb item)
        {
            // Uses local time, the same clock AddBomb used to set the deadline.
            return DateTime.Now >= item.Deadline;
        }

        /// <summary>
        /// Linear scan with case-insensitive ordinal matching, so "ABC" finds "abc". The caller
        /// must already hold a lock.
        /// </summary>
        private TimeBomb GetItem(string name)
        {
            TimeBomb item = null;

            foreach (var i in m_collection)
            {
                if (string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    item = i;
                    break;
                }
            }

            return item;
        }

        private readonly List<TimeBomb> m_collection;
        private readonly ReaderWriterLockSlim m_locker;
    }

    public class AppWatcher
    {
        private Thread m_thread;
        private ThreadStatus m_status = ThreadStatus.Unstarted;
        private readonly TimeBombCollection m_Bombs = null;
        private static readonly object s_Locker = new object();
        private static readonly ILog logger = LogManager.GetLogger(typeof(AppWatcher));

        /// <summary>
        /// Singleton.
        /// </summary>
        private static AppWatcher s_Instance = null;

        /// <summary>
        /// The outer check skips locking once the instance exists. The inner check stops two racing
        /// threads from each creating one.
        /// </summary>
        public static AppWatcher GetInstance()
        {
            if (s_Instance == null) // for performance
            {
                lock (s_Locker)
                {
                    if (s_Instance == null)
                    {
                        s_Instance = new AppWatcher();
                    }
                }
            }

            return s_Instance;
        }

        public event TimeoutDelegate OnTimeout;

        /// <summary>
        /// Timeout is in seconds. The name is a new GUID, so it is unique. Keep the returned bomb
        /// to pass to StopBomb.
        /// </summary>
        public TimeBomb NewBomb(string type, int timeout, string desc)
        {
            return AddBomb(type, Guid.NewGuid().ToString(), timeout, desc);
        }

        /// <summary>
        /// Accepts null, so a null result from NewBomb can be passed straight in. Stopping a bomb
        /// that was already removed does nothing.
        /// </summary>
        public void StopBomb(TimeBomb bomb)
        {
            if (bomb != null)
            {
                RemoveBomb(bomb.Name);
            }
        }

        /// <summary>
        /// Calling this while the thread is running does nothing. Because the status is reset
        /// first, calling it after the watcher has stopped starts a new poll thread.
        /// </summary>
        public void Enable()
        {
            lock (s_Locker)
            {
                if (m_status != ThreadStatus.Running)
                {
                    m_status = ThreadStatus.Running;
                    m_thread = new Thread(new ThreadStart(Checkup));
                    m_thread.IsBackground = true; //it should not keep main thread alive
                    m_thread.Start();
                }
            }
        }

        /// <summary>
        /// Join waits for the poll loop to notice the status change, which can take up to one
        /// five-second sleep.
        /// </summary>
        public void Disable()
        {
            lock (s_Locker)
            {
                if (m_status == ThreadStatus.Running)
                {
                    m_status = ThreadStatus.StopByUser;
                    m_thread.Join();
                }
            }
        }

        private TimeBomb AddBomb(string type, string name, int secondsFromNow, string desc)
        {
            if (!IsUnique(name))
            {   // Bomb name should be unique
                return null;
            }

            // The int is widened to long by TicksPerSecond, so 90 seconds becomes 900,000,000
            // ticks.
            var span = new TimeSpan(secondsFromNow * TimeSpan.TicksPerSecond);
            TimeBomb timeBomb = new TimeBomb(type, name);
            timeBomb.Deadline = DateTime.Now + span;
            timeBomb.Desc = desc;
            m_Bombs.Add(timeBomb);
            return timeBomb;
        }

        private void RemoveBomb(string name)
        {
            m_Bombs.Remove(name);
        }

        /// <summary>
        /// Singleton. Use GetInstance to get instance of this class.
        /// </summary>
        protected AppWatcher()
        {
            m_Bombs = new TimeBombCollection();
            m_status = ThreadStatus.Unstarted;
        }

        /// <summary>
        /// Deadlines are checked only between sleeps, so a bomb can fire up to about five seconds
        /// after its deadline.
        /// </summary>
        private void Checkup()
        {
            while (m_status == ThreadStatus.Running)
            {
                TimeBomb timeoutTimeBomb = m_Bombs.FindTimeoutItem();

                if (timeoutTimeBomb != null)
                {
                    // The status is changed before handlers run, so the loop would end rather than
                    // fire again. OnTimeout handlers run on this watcher thread before the process
                    // is killed.
                    m_status = ThreadStatus.StopByWatcher;
                    OnTimeout?.Invoke(timeoutTimeBomb);

                    DeadFish(timeoutTimeBomb);
                }
                Thread.Sleep(1000 * 5); // 5 seconds
            }
        }

        private bool IsUnique(string name)
        {
            if (m_Bombs.Contains(name))
            {
                logger.Error(string.Format("Bomb name \"{0}\" has been used.", name));
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Logs the bomb's Desc, then forcibly ends the whole current process, including every
        /// other thread.
        /// </summary>
        private void DeadFish(TimeBomb timeBomb)
        {
            var currentProcess = Process.GetCurrentProcess();
            var currentProcessName = currentProcess.ProcessName;
            logger.InfoFormat("Process {0} is ready to be killed for its task {1} is hanging over too long.", currentProcessName, timeBomb.Desc);
            currentProcess.Kill();
        }
    }
}
