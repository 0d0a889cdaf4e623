/*
 * Defines a serializable subtype of ModelAccessException with no state of its own. Catch blocks
 * for ModelAccessException or ModelException also receive it, and the message-only constructor
 * passes a null inner exception.
 */
namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class ModelAccessDeniedException : ModelAccessException
    {
        public ModelAccessDeniedException(string errMsg, System.Exception innerException)
            : base(errMsg, innerException)
        {
        }

        public ModelAccessDeniedException(string errMsg)
            : this(errMsg, null) { }

        public ModelAccessDeniedException()
        { }

        protected ModelAccessDeniedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
