/*
 * Defines a serializable ModelAccessException subtype with no added fields. The message-only
 * constructor chains to the two-argument constructor with a null inner exception, and the
 * protected constructor rebuilds an instance during deserialization.
 */
namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class ModelDataAccessTokenExpiredException : ModelAccessException
    {
        public ModelDataAccessTokenExpiredException(string errMsg, System.Exception innerException)
            : base(errMsg, innerException)
        {
        }

        public ModelDataAccessTokenExpiredException(string errMsg)
            : this(errMsg, null) { }

        public ModelDataAccessTokenExpiredException()
        { }

        protected ModelDataAccessTokenExpiredException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
