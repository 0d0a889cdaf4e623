// Stand-in for the host CAD program: the user leaves the host alone for a while ("IDLE:2", seconds): the host stays idle,
// raising Idling and running the external events raised meanwhile, e.g. while a program that an add-in started calls back.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

namespace Host
{
    internal static class IdleJob
    {
        public static string Wait(HostSession session)
        {
            var seconds = double.TryParse(session.JobArguments, NumberStyles.Float, CultureInfo.InvariantCulture, out var given) ? given : 1;
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed < TimeSpan.FromSeconds(seconds))
            {
                session.Idle();
                Thread.Sleep(50);
            }
            return $"idle for {seconds.ToString(CultureInfo.InvariantCulture)} s";
        }
    }
}
