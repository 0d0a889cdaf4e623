// Stand-in for the model server's client-server library: the error that an asynchronous upload of a file failed.
using System;
using System.Runtime.Serialization;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Exceptions
{
    [Serializable]
    public class AsynchronousFileUploadException : DataStorageException
    {
        public AsynchronousFileUploadException(string message)
            : base(message)
        {
        }

        protected AsynchronousFileUploadException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
