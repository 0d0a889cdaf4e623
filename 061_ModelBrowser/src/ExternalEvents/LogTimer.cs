/*
 * Times an operation with a Stopwatch and writes its elapsed milliseconds once into a given
 * dictionary under a key, "duration" by default; disposing the timer stops it and records it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ModelBrowser.ExternalEvents
{
    public class LogTimer : IDisposable
    {
        private readonly Stopwatch _sw = new Stopwatch();
        private readonly IDictionary<string, object> _map;
        private readonly string _key;
        private bool _alreadyRecorded = false;

        public LogTimer(IDictionary<string, object> map)
            : this(map, "duration") { }

        public LogTimer(IDictionary<string, object> map, string key)
        {
            _map = map;
            _key = key;
        }

        #region Properties
        public TimeSpan Elapsed
        {
            get { return _sw.Elapsed; }
        }

        public long ElapsedMilliseconds
        {
            get { return _sw.ElapsedMilliseconds; }
        }
        #endregion

        #region Public methods

        public void Start()
        {
            _sw.Start();
        }

        public void Stop()
        {
            _sw.Stop();
        }

        /// <summary>
        /// Writes only the first time it is called, until Reset; a null map only marks the timer as
        /// recorded.
        /// </summary>
        public void Record()
        {
            if (_alreadyRecorded) return;

            if (_map != null)
                _map[_key] = (_sw.ElapsedMilliseconds);

            _alreadyRecorded = true;
        }

        /// <summary>
        /// Clears both the elapsed time and the recorded mark, so the next Record writes again.
        /// </summary>
        public void Reset()
        {
            _sw.Reset();
            _alreadyRecorded = false;
        }

        #region IDisposable
        // Implement IDisposable.
        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            // Stop timing and record the elapsed time
            _sw.Stop();
            // Has no effect when Record was already called, so a value recorded earlier stays in
            // the map.
            Record();
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable

        #endregion
    }
}
