/*
 * Defines a serializable ModelException subtype named for the STC case, with no added state. The
 * message-only constructor passes a null inner exception straight to the base, and the protected
 * constructor supports deserialization.
 */
namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class ModelIncompatibleSTCWithoutSaveException : ModelException
    {
        public ModelIncompatibleSTCWithoutSaveException(string errMsg, System.Exception innerException)
            : base(errMsg, innerException)
        {
        }

        public ModelIncompatibleSTCWithoutSaveException(string errMsg)
            : base(errMsg, null) { }

        public ModelIncompatibleSTCWithoutSaveException()
        { }

        protected ModelIncompatibleSTCWithoutSaveException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
