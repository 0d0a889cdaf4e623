// Stand-in for the host's UI framework services: the analytics session of this run of the host.
using System;

namespace UIFrameworkServices
{
    public static class ADPInformation
    {
        private static readonly string s_sessionId = Guid.NewGuid().ToString();

        /// <summary>The id of this run's analytics session (nothing is sent anywhere).</summary>
        public static string SessionId() => s_sessionId;
    }
}
