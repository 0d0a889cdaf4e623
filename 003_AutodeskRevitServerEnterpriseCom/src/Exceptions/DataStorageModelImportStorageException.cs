/*
 * Defines a ModelException subtype that records the name of the model involved along with the
 * message and optional inner exception. The two-argument model-name constructor passes a null
 * inner exception through the three-argument one.
 */
namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.Exceptions
{
    using System;

    public class DataStorageModelImportStorageException : ModelException
    {
        /// <summary>
        /// Assigned only by the constructors whose first argument is a model name; the message-only
        /// and serialization constructors leave it null.
        /// </summary>
        public string ModelName { get; private set; }

        public DataStorageModelImportStorageException(string modelName, string errMsg, System.Exception innerException)
            : base(errMsg, innerException)
        {
            ModelName = modelName;
        }

        public DataStorageModelImportStorageException(string modelName, string errMsg)
            : this(modelName, errMsg, null) { }

        public DataStorageModelImportStorageException()
        { }

        public DataStorageModelImportStorageException(string message) : base(message) { }
        public DataStorageModelImportStorageException(string message, Exception innerException) : base(message, innerException) { }
        protected DataStorageModelImportStorageException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
