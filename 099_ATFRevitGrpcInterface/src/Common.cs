using System;

namespace ATFRevitGrpcInterface
{
    public static class Common
    {
        /// <summary>
        /// Computed on each read, but GetVersion caches after the first call, so the value is fixed
        /// for the process lifetime.
        /// </summary>
        public static Version Version { get { return Utilities.GetVersion(); } }

        /// <summary>
        /// HTTP/2 transport is used in .NET Framework 4.8 like client applications
        /// and named pipes cannot be used for transport
        /// => disable named pipes
        /// </summary>
        public static readonly string Address = @"http://localhost";

        /// <summary>
        /// Built once at type initialization from the major version, which GetVersion offsets by
        /// 2000; a file version 24.x gives "ATFRevitBroker/2024".
        /// </summary>
        public static readonly string Pipe = string.Format(@"ATFRevitBroker/{0}", Version.Major);

        public static string Url { get { return string.Format(@"{0}/{1}", Address, Pipe); } }

        /// <summary>
        /// Proposed operation timeout to be used in Broker-Host communication
        /// </summary>
        public static TimeSpan OperationTimeout = TimeSpan.FromHours(24);
    }

}
