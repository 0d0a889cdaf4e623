// Stand-in for the model server's client-server library: a file system or other system error of the data storage.
using System;
using System.Runtime.Serialization;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Exceptions
{
    [Serializable]
    public class DataStorageSystemException : DataStorageException
    {
        public DataStorageSystemException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected DataStorageSystemException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
