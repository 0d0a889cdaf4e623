/*
 * Defines a ModelException subtype with constructors only. The message-only constructor forwards
 * to the two-argument one with a null inner exception, and a ModelException handler also catches
 * this type.
 */
namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.Exceptions
{
    using System;

    public class ModelResourceNotFoundException : ModelException
    {
        public ModelResourceNotFoundException(string errMsg, System.Exception innerException)
            : base(errMsg, innerException)
        {
        }

        public ModelResourceNotFoundException(string errMsg)
            : this(errMsg, null) { }

        public ModelResourceNotFoundException()
        { }

        protected ModelResourceNotFoundException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
