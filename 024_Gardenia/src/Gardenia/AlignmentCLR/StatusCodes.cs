/*
 * Classifies a StatusCode by its integer value: anything below 100 counts as success, and 1
 * through 99 counts as success with a warning.
 */
using System.Runtime.InteropServices;

namespace Gardenia.AlignmentCLR
{
    public class StatusCodes
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Warning(StatusCode statusCode)
        {
            // Subtracting 1 and casting to uint wraps 0 to a huge value, so only 1 to 99 pass: 0
            // gives false, 50 true, 100 false.
            return ((uint)((int)statusCode - 1)) <= 98u;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Succeeded(StatusCode statusCode, [In, Out] ref bool isWarning)
        {
            bool warning = ((uint)((int)statusCode - 1)) <= 98u;
            bool retVal = ((int)statusCode) < 100;
            isWarning = warning;
            return retVal;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Succeeded(StatusCode statusCode)
        {
            return ((int)statusCode) < 100;
        }
    }
}
