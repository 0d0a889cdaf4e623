/*
 * Defines a serializable ModelException subtype that can optionally name the missing model. Only
 * the constructors taking modelName set ModelName; the message-based ones call the base
 * constructors directly.
 */
namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class ModelMissingException : ModelException
    {
        /// <summary>
        /// Null unless a modelName constructor was used, so a handler must allow for a missing
        /// name.
        /// </summary>
        public string ModelName { get; private set; }

        public ModelMissingException(string modelName, string errMsg, System.Exception innerException)
            : base(errMsg, innerException)
        {
            ModelName = modelName;
        }

        public ModelMissingException(string modelName, string errMsg)
            : this(modelName, errMsg, null) 
        { }

        public ModelMissingException(string errMsg, System.Exception innerException)
            : base(errMsg, innerException)
        { }

        public ModelMissingException(string errMsg)
            : base(errMsg) { }

        public ModelMissingException()
        { }

        protected ModelMissingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
