// Stand-in for the host's API: the host's patient loop around an access to a central model that another user holds.
// The host repeats the access while it is not done, tells the user through the central-locked callback that it waits,
// and lets the user dismiss the wait. Here the wait between attempts and the attempts before the wait is dismissed are
// settings (as the user's answer would be).
using System;
using System.Threading;
using ManagedServices;

namespace DataStorageServices
{
    public static class PatientModelAccessService
    {
        /// <summary>Stand-in plumbing: the wait between two attempts.</summary>
        public static TimeSpan RetryInterval { get; set; } = TimeSpan.FromSeconds(1);

        /// <summary>Stand-in plumbing: the attempts made before the user is taken to dismiss the wait.</summary>
        public static int MaxAttempts { get; set; } = 10;

        /// <summary>Stand-in plumbing: the descriptions of the accesses that had to wait, as the host shows them.</summary>
        public static System.Collections.Generic.List<string> Waits { get; } = new System.Collections.Generic.List<string>();

        public static void invokePatientModelAccess(IAccessSurrogate accessSurrogate, object sessionToken, string accessDescription, object centralLockedCallBackWrapper)
        {
            for (int attempt = 1; ; attempt++)
            {
                accessSurrogate.doAccess();
                if (accessSurrogate.IsDone)
                    return;
                if (attempt >= MaxAttempts)
                {
                    accessSurrogate.cancel();
                    return;
                }
                lock (Waits)
                    Waits.Add(accessDescription);
                Thread.Sleep(RetryInterval);
            }
        }
    }
}
