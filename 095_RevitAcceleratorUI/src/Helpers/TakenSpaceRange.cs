/*
 * Sorts cache usage, as a percentage of total storage, into one of two ranges, each with a dark
 * and a light tray icon. The list is ordered by rising bound, and selection takes the first range
 * whose bound is at or above the percentage.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using RevitAccelerator.UI.Properties;

namespace RevitAccelerator.UI.Helpers
{
    public class TakenSpaceRange
    {
        private static readonly List<TakenSpaceRange> _ranges =
            new List<TakenSpaceRange>
            {
                new TakenSpaceRange
                {
                    // Using the constants before their declaration works because const values are
                    // fixed at compile time, not set when the type is initialised.
                    PercentBound = LessThan98PercentBound,
                    DarkIcon = Resources.Blue_Space_Remaining_on_Local_Device_Dark,
                    LightIcon = Resources.Blue_Space_Remaining_on_Local_Device_Light
                },
                new TakenSpaceRange
                {
                    PercentBound = MoreThan98PercentBound,
                    DarkIcon = Resources.Yellow_Space_Remaining_on_Local_Device_Dark,
                    LightIcon = Resources.Yellow_Space_Remaining_on_Local_Device_Light
                },
            };

        public const int LessThan98PercentBound = 98;
        public const int MoreThan98PercentBound = 100;

        public static TakenSpaceRange GetDefault() => _ranges.First();

        public static IEnumerable<TakenSpaceRange> GetAllRanges() => _ranges;

        public static TakenSpaceRange SelectLocatedCacheSpaceRange(
            long usedSpaceBytes, long totalStorageAvailableBytes)
        {
            // Zero total storage, or usage above the total, goes to the last and highest range;
            // this also prevents dividing by zero.
            if (totalStorageAvailableBytes == 0 || usedSpaceBytes > totalStorageAvailableBytes)
                return _ranges.Last();

            // Integer division truncates: 49 used of 50 gives 4900 / 50 = 98, which picks the 98
            // bound; 99 of 100 gives 99, which picks 100.
            var percentage = 100 * usedSpaceBytes / totalStorageAvailableBytes;
            // Once the checks above pass, usage is at most the total, so the percentage is at most
            // 100 and the 100 bound always matches.
            return _ranges.First(d => d.PercentBound >= percentage);
        }

        public int PercentBound { get; private set; }
        public Icon DarkIcon { get; private set; }
        public Icon LightIcon { get; private set; }
    }
}
