/*
 * Defines a serializable ModelAccessException subtype, so a handler catching ModelAccessException
 * or ModelException also catches it. The message-only constructor forwards to the two-argument one
 * with a null inner exception.
 */
namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class ModelAccessContentionException : ModelAccessException
    {
        public ModelAccessContentionException(string errMsg, System.Exception innerException)
            : base(errMsg, innerException)
        {
        }

        public ModelAccessContentionException(string errMsg)
            : this(errMsg, null) { }

        public ModelAccessContentionException()
        { }

        protected ModelAccessContentionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
