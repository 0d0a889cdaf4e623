/*
 * Defines a serializable ModelException subtype with no state of its own. Catching ModelException
 * or DataStorageException also catches it, and the message-only constructor chains to the
 * two-argument one with a null inner exception.
 */
namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.Exceptions
{
    using System;

    using ClientServer.Helper.Exceptions;
    using System.Runtime.Serialization;

    [Serializable]
    public class ModelHasNewVersionException : ModelException
    {
        public ModelHasNewVersionException(string errMsg, System.Exception innerException)
            : base(errMsg, innerException)
        {
        }

        public ModelHasNewVersionException(string errMsg)
            : this(errMsg, null) { }

        public ModelHasNewVersionException()
        { }

        protected ModelHasNewVersionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
