/*
 * Defines a serializable ModelException subtype with no fields of its own. Its message-only
 * constructor calls the base two-argument constructor directly with a null inner exception, which
 * gives the same result as chaining through this class.
 */
namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.Exceptions
{
    using System;

    using ClientServer.Helper.Exceptions;
    using System.Runtime.Serialization;

    [Serializable]
    public class ModelIncompatibleOldVersionException : ModelException
    {
        public ModelIncompatibleOldVersionException(string errMsg, System.Exception innerException)
            : base(errMsg, innerException)
        {
        }

        public ModelIncompatibleOldVersionException(string errMsg)
            : base(errMsg, null) { }

        public ModelIncompatibleOldVersionException()
        { }

        protected ModelIncompatibleOldVersionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
