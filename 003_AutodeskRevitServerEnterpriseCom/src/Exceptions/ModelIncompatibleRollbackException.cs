/*
 * Defines a serializable ModelException subtype with no added state. Its message-only constructor
 * calls the base constructor with a null inner exception instead of chaining through its own
 * two-argument constructor.
 */
namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class ModelIncompatibleRollbackException : ModelException
    {
        public ModelIncompatibleRollbackException(string errMsg, System.Exception innerException)
            : base(errMsg, innerException)
        {
        }

        public ModelIncompatibleRollbackException(string errMsg)
            : base(errMsg, null) { }

        public ModelIncompatibleRollbackException()
        { }

        protected ModelIncompatibleRollbackException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
