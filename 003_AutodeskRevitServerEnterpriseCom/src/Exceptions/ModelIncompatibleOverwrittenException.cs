/*
 * Defines a serializable ModelException subtype with constructors only. The message-only
 * constructor goes straight to the base two-argument constructor with a null inner exception, and
 * the protected constructor serves deserialization.
 */
namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class ModelIncompatibleOverwrittenException : ModelException
    {
        public ModelIncompatibleOverwrittenException(string errMsg, System.Exception innerException)
            : base(errMsg, innerException)
        {
        }

        public ModelIncompatibleOverwrittenException(string errMsg)
            : base(errMsg, null) { }

        public ModelIncompatibleOverwrittenException()
        { }

        protected ModelIncompatibleOverwrittenException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
