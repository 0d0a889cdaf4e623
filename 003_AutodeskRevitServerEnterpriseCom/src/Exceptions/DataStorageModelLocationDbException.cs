/*
 * Defines a ServiceException subtype, and so a DataStorageException, with no extra state. The
 * message-only constructor forwards to the two-argument one with a null inner exception, and the
 * protected constructor supports serialization.
 */
namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.Exceptions
{
    using System;

    public class DataStorageModelLocationDbException : ServiceException
    {
        public DataStorageModelLocationDbException(string errMsg, System.Exception innerException)
            : base(errMsg, innerException) { }

        public DataStorageModelLocationDbException(string errMsg)
            : this(errMsg, null) { }

        public DataStorageModelLocationDbException()
        { }

        protected DataStorageModelLocationDbException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
