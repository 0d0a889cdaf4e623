using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Autodesk.ExtractorUtility.Log
{
    using ILog = log4net.ILog;

    /// <summary>
    /// An accumulative timer accumulates elapsed time, when timer is started with
    /// <code>using(new AccumulativeLogTimer.Accumulator(id)) { /* Timed runner */ }</code> 
    /// </summary>
    public class AccumulativeLogTimer
    {
        /// <summary>
        /// Reports accumulated iterated count and elapsed time to log.
        /// </summary>
        public static void Report()
        {
            // Only ids present in both maps are listed, one per line. Example: "<< load: #3 --
            // 00:00:01.5000000". With nothing recorded, an empty string is logged.
            Log.Info(string.Join("\n",
                                      CountMap.Join(ElapsedMap,
                                          count => count.Key,
                                          elapsed => elapsed.Key,
                                          (count, elapsed) => $"<< {count.Key}: #{count.Value} -- {elapsed.Value}")));
        }

        /// <summary>
        /// Resets any accumulated value in this utility
        /// </summary>
        public static void Reset()
        {
            // Clears the totals only. Accumulators still running add to fresh totals when
            // disposed.
            CountMap.Clear();
            ElapsedMap.Clear();
        }

        /// <summary>
        /// Stops all timers by disposing all active accumulators
        /// </summary>
        public static void Stop()
        {
            // The values are copied to a list first, because each Dispose removes its entry from
            // AccumulatorMap during the loop.
            var accumulators = AccumulatorMap.Select(entry => entry.Value).ToList();
            accumulators.ForEach(accumulator => accumulator.Dispose());
        }

        /// <summary>
        /// Registers an accumulator into registry.
        /// </summary>
        /// <param name="id">Accumulator ID</param>
        /// <param name="accumulator">Accumulator</param>
        private static void RegisterAccumulator(string id, Accumulator accumulator)
        {
            // A second accumulator with the same id replaces the first here. Disposing either one
            // still adds to the shared totals.
            AccumulatorMap[id] = accumulator;
        }

        /// <summary>
        /// A callback when an accumulator is disposed.
        /// </summary>
        /// <param name="id">Timer ID of the accumulator</param>
        /// <param name="elapsed">Elapsed time for the timed operation on disposed accumulator.</param>
        private static void OnAccumulatorDispose(string id, TimeSpan elapsed)
        {
            // The first disposal for an id creates zero entries, so the increment and add below
            // always find a key.
            if (!CountMap.ContainsKey(id))
            {
                CountMap[id] = 0L;
            }

            if (!ElapsedMap.ContainsKey(id))
            {
                ElapsedMap[id] = TimeSpan.Zero;
            }

            ++CountMap[id];
            // Example: disposals after 1 s and 0.5 s give a count of 2 and an elapsed time of 1.5
            // s.
            ElapsedMap[id] = ElapsedMap[id].Add(elapsed);

            // Remove from the ongoing registry
            if (AccumulatorMap.ContainsKey(id))
            {
                // Removes by id only, so whichever accumulator is registered under this id is
                // dropped.
                AccumulatorMap.Remove(id);
            }
        }

        /// <summary>
        /// An accumulator permits more than one event to be measured by a single id for accumulated statistics.
        /// For a more simple measurement look at LogTimer class.
        /// </summary>
        public sealed class Accumulator : IDisposable
        {
            /// <summary>
            /// Creates a timer bound to an ID for accumulating accumulated metrics.
            /// </summary>
            /// <param name="id">Timer ID shared by other timers measuring performance in similar manner.</param>
            public Accumulator(string id)
            {
                _id = id;
                // UTC time is not affected by local clock changes such as daylight saving. This is
                // still wall-clock time.
                _start = DateTime.UtcNow;
                // Registered at construction, so Stop can end timers whose using block has not
                // finished.
                RegisterAccumulator(id, this);
            }

            /// <summary>
            /// Notifys when the timer is disposed, callbacks <code>AccumulativeLogTimer.OnAccumulatorDispose</code> method.
            /// </summary>
            public void Dispose()
            {
                // Each call adds one more count and its elapsed time. Nothing prevents a second
                // Dispose from counting twice.
                OnAccumulatorDispose(_id, DateTime.UtcNow - _start);
            }

            /// <summary>
            /// Id of the accumulator timer.
            /// </summary>
            private readonly string _id;

            /// <summary>
            /// Timer starting time.
            /// </summary>
            private readonly DateTime _start;
        }

        /// <summary>
        /// An Accumulative Log Timer Logger
        /// </summary>
        private static readonly ILog Log = log4net.LogManager.GetLogger(typeof(AccumulativeLogTimer));

        /// <summary>
        /// Counter of total hits of a certain timed operation by ID.
        /// </summary>
        private static readonly IDictionary<string, long> CountMap = new ConcurrentDictionary<string, long>();

        /// <summary>
        /// Timer elapsed of total elapsed hits of a certain timed operation by ID.
        /// </summary>
        private static readonly IDictionary<string, TimeSpan> ElapsedMap = new ConcurrentDictionary<string, TimeSpan>();

        /// <summary>
        /// Holds the running accumulators by id, for Stop.
        /// </summary>
        private static readonly IDictionary<string, Accumulator> AccumulatorMap = new ConcurrentDictionary<string, Accumulator>();
    }
}
