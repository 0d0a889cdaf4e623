/*
 * Defines the serializable common base of the contention, denied, token-expired and token-invalid
 * exceptions, deriving from ModelException. It adds no state, only constructors that pass message
 * and inner exception upward.
 */
namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class ModelAccessException : ModelException
    {
        public ModelAccessException(string errMsg, System.Exception innerException)
            : base(errMsg, innerException)
        {
        }

        public ModelAccessException(string errMsg)
            : this(errMsg, null) { }

        public ModelAccessException()
        { }

        protected ModelAccessException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
