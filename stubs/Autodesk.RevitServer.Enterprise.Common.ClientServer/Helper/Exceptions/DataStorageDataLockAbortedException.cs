// Stand-in for the model server's client-server library: the error that a model's data lock was aborted.
using System;
using System.Runtime.Serialization;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Exceptions
{
    [Serializable]
    public class DataStorageDataLockAbortedException : DataStorageException
    {
        public DataStorageDataLockAbortedException(string message)
            : base(message)
        {
        }

        protected DataStorageDataLockAbortedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
