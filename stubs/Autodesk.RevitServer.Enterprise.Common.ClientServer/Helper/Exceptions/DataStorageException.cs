// Stand-in for the model server's client-server library: the base of the data storage errors.
using System;
using System.Runtime.Serialization;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Exceptions
{
    [Serializable]
    public class DataStorageException : Exception
    {
        public DataStorageException()
        {
        }

        public DataStorageException(string message)
            : base(message)
        {
        }

        public DataStorageException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected DataStorageException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
