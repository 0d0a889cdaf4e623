using System.Diagnostics;

namespace Autodesk.ExtractorUtility
{
    public  class MemoryUtility
    {
        /// <summary>
        /// return peak memory used by process, unit is in MB.
        /// </summary>
        /// <param name="process"></param>
        /// <returns></returns>
        public static string PeakMemoryUsageString(Process process)
        {
            var peakMemoryUsageInBytes = process.PeakWorkingSet64;
            return FileUtility.ByteConvertMB(peakMemoryUsageInBytes, false);
        }
    }
}
