namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// Message reports status
    /// </summary>
    public class StackTraceHashCodeStatusReportMsg : StatusReportMsg
    {
        /// <summary>
        /// Stays -1 unless set, as ErrorWithStackTraceHashCode does.
        /// </summary>
        public int StackTraceHashCode
        {
            get; set;
        } = -1;
    }
}
