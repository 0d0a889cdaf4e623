// Stand-in for the cloud model service client: the queue of users waiting to synchronize a model.
using System;

namespace Autodesk.C4R.Model.Client.DataContracts.SyncQueue
{
    public class SyncQueue
    {
        public DateTime LastUpdated { get; set; }
    }
}
