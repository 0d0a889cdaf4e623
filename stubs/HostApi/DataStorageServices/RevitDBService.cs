// Stand-in for the host's API: the host's data storage service as managed code sees it: whether server calls are
// allowed now, whether a wait on the main thread lets the host's messages through, and the progress of a transfer.
using System.Collections.Generic;

namespace DataStorageServices
{
    public static class RevitDBService
    {
        /// <summary>Stand-in plumbing: false while the host forbids server calls (as it does while it plays a journal back offline).</summary>
        public static bool ServerBasedOperationAllowed { get; set; } = true;

        /// <summary>Stand-in plumbing: whether a wait on the main thread is cut in slices that let the host's messages through.</summary>
        public static bool SliceTaskWait { get; set; }

        /// <summary>Stand-in plumbing: each transfer progress reported, as (done, total) bytes.</summary>
        public static List<KeyValuePair<long, long>> TransferStatus { get; } = new List<KeyValuePair<long, long>>();

        public static bool serverBasedOperationIsAllowed() => ServerBasedOperationAllowed;

        public static bool sliceTaskWait() => SliceTaskWait;

        public static void reportDataTransferStatus(long transferred, long total)
        {
            lock (TransferStatus)
                TransferStatus.Add(new KeyValuePair<long, long>(transferred, total));
        }
    }
}
