/*
 * Defines the serializable root of the model exceptions, deriving from DataStorageException in the
 * client-server exceptions namespace. ModelAccessException and the incompatible-version, missing
 * and new-version exceptions derive from it.
 */
namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.Exceptions
{
    using System;

    using ClientServer.Helper.Exceptions;
    using System.Runtime.Serialization;

    [Serializable]
    public class ModelException : DataStorageException
    {
        public ModelException(string errMsg, System.Exception innerException)
            : base(errMsg, innerException)
        {
        }

        public ModelException(string errMsg)
            : this(errMsg, null) { }

        public ModelException()
        { }

        protected ModelException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
