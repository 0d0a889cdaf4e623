/*
 * Defines a ModelAccessException subtype that adds nothing beyond constructors. A handler for
 * ModelAccessException or ModelException catches it too, and the message-only constructor forwards
 * with a null inner exception.
 */
namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.Exceptions
{
    using System;

    public class ModelDataAccessTokenInvalidException : ModelAccessException
    {
        public ModelDataAccessTokenInvalidException(string errMsg, System.Exception innerException)
            : base(errMsg, innerException)
        {
        }

        public ModelDataAccessTokenInvalidException(string errMsg)
            : this(errMsg, null) { }

        public ModelDataAccessTokenInvalidException()
        { }

        protected ModelDataAccessTokenInvalidException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
