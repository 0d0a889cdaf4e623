/*
 * Defines a model exception that can also carry the name of the model it concerns, so a handler
 * can read ModelName next to the message and inner exception. The model-name constructors chain to
 * the base message constructors.
 */
namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.Exceptions
{
    using System;

    public class DataStorageModelAlreayExistsException : ModelException
    {
        /// <summary>
        /// Set only by the two constructors that take a model name; every other constructor leaves
        /// it null.
        /// </summary>
        public string ModelName { get; private set; }

        public DataStorageModelAlreayExistsException(string modelName, string errMsg, System.Exception innerException)
            : base(errMsg, innerException)
        {
            ModelName = modelName;
        }

        public DataStorageModelAlreayExistsException(string modelName, string errMsg)
            : this(modelName, errMsg, null) { }

        public DataStorageModelAlreayExistsException()
        { }

        public DataStorageModelAlreayExistsException(string message) : base(message) { }
        public DataStorageModelAlreayExistsException(string message, Exception innerException) : base(message, innerException) { }
        protected DataStorageModelAlreayExistsException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
