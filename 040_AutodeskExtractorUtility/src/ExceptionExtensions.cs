using System;

namespace Autodesk.ExtractorUtility
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// A hash of the exception's stack trace that stays the same from run to run, so the same failure groups
        /// together; -1 when there is no exception or it was never thrown.
        /// </summary>
        public static int GetStackTraceHashCode(this Exception exception)
        {
            var stackTrace = exception?.StackTrace;
            if (stackTrace == null)
            {
                return -1;
            }
            unchecked
            {
                int hash = 17;
                foreach (var c in stackTrace)
                {
                    hash = hash * 31 + c;
                }
                return hash;
            }
        }
    }
}
