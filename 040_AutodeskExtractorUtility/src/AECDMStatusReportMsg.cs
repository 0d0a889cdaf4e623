namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// Log Level defiend based on log4net
    /// </summary>
    public enum AECDMLogLevel
    {
        /// <summary>
        /// Without a string converter, Newtonsoft writes these as numbers from Trace = 0 to System
        /// = 6. Reordering them changes what receivers read.
        /// </summary>
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal,
        System
    }

    /// <summary>
    /// Send Log information to AECDM.
    /// </summary>
    public class AECDMStatusReportMsg : Message
    {
        public string Message { get; set; }

        public AECDMLogLevel LogLevel { get; set; }
    }
}
