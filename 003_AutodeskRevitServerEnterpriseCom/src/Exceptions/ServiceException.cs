/*
 * Defines the service branch of DataStorageException, alongside ModelException.
 * ServerLowDiskSpaceException and DataStorageModelLocationDbException derive from it, and the
 * message-only constructor passes a null inner exception.
 */
namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.Exceptions
{
    using System;

    using ClientServer.Helper.Exceptions;

    public class ServiceException : DataStorageException
    {
        public ServiceException(string errMsg, System.Exception innerException)
            : base(errMsg, innerException) { }

        public ServiceException(string errMsg)
            : this(errMsg, null) { }

        public ServiceException()
        { }

        protected ServiceException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
