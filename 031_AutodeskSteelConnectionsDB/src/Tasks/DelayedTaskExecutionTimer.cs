using System.Diagnostics;

namespace Autodesk.SteelConnectionsDB.Tasks
{
    /// <summary>
    /// Lets a delayed task run once a period has passed since the timer was last reset or let one
    /// run; until then it holds the task back.
    /// </summary>
    internal class DelayedTaskExecutionTimer
    {
        private readonly long _periodMilliseconds;
        private readonly Stopwatch _watch = Stopwatch.StartNew();

        public DelayedTaskExecutionTimer(int periodMilliseconds)
        {
            _periodMilliseconds = periodMilliseconds;
        }

        /// <summary>True, and the period starts again, once the period has passed.</summary>
        public bool Process()
        {
            if (_watch.ElapsedMilliseconds < _periodMilliseconds)
                return false;
            _watch.Restart();
            return true;
        }

        public void Reset() => _watch.Restart();
    }
}
