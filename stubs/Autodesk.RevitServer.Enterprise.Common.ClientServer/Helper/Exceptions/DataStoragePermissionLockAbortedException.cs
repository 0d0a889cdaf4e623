// Stand-in for the model server's client-server library: the error that a model's permissions lock was aborted.
using System;
using System.Runtime.Serialization;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Exceptions
{
    [Serializable]
    public class DataStoragePermissionLockAbortedException : DataStorageException
    {
        public DataStoragePermissionLockAbortedException(string message)
            : base(message)
        {
        }

        protected DataStoragePermissionLockAbortedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
