/*
 * Carries a path and an access key, secret key and session token that are valid until Expiration.
 * GetWriteDataCredentials returns it and GetWriteDataTask takes it.
 */
using System;

namespace Autodesk.Revit.CloudWorksharing.ModelData.DataContracts
{
    public class DataWritingCredentials
    {
        public string Path { get; set; }
        public string AccessKey { get; set; }
        public string SecretAccessKey { get; set; }
        public string SessionToken { get; set; }
        public DateTime Expiration { get; set; }
    }
}
