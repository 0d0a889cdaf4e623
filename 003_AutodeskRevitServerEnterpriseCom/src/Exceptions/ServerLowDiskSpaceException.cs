/*
 * Defines a serializable ServiceException subtype, not a ModelException, so it is caught by
 * ServiceException or DataStorageException handlers. The message-only constructor passes a null
 * inner exception.
 */
namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class ServerLowDiskSpaceException : ServiceException
    {
        public ServerLowDiskSpaceException(string errMsg, System.Exception innerException)
            : base(errMsg, innerException)
        {
        }

        public ServerLowDiskSpaceException(string errMsg)
            : this(errMsg, null) { }

        public ServerLowDiskSpaceException()
        { }

        protected ServerLowDiskSpaceException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
